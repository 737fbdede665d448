/*
 * Defines XML-serialisable data objects for a sales document: InvoiceBO is the "sales" root
 * holding wholesaler and owner GLNs, an invoice number and a list of carrier elements. ProductBO
 * and ProductPO each summarise a CarrierBO as a product line with product id, batch and quantity
 * attributes. ProductBO takes its product details from the carrier's box-level entry. ProductPO
 * keeps the carrier itself in a list and copies order, line and date details that stay out of the
 * XML. Equality is value-based on product fields, and both hash codes derive from the product id
 * so equal objects hash alike.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.EmailXml
{
    #region EmailOrder

    /// <summary>
    /// Maps to the "sales" root; OrderType is kept in memory only, while the other values become
    /// child elements.
    /// </summary>
    [XmlRoot("sales")]
    public class InvoiceBO
    {
        [XmlIgnore]
        public string OrderType { get { return this._orderType; } set { this._orderType = value; } }
        [XmlElement("wholesaler_GLN")]
        public string Wholesaler { get { return this._wholesaler; } set { this._wholesaler = value; } }
        [XmlElement("owner_GLN")]
        public string Owner { get { return this._owner; } set { this._owner = value; } }
        [XmlElement("invoice_number")]
        public string InvoiceNumber { get { return this._invoiceNumber; } set { this._invoiceNumber = value; } }
        /// <summary>
        /// The getter wraps the internal list in a Collection instead of copying it, so items added
        /// through the returned object land in _shipments. The setter copies the given sequence
        /// into a new list.
        /// </summary>
        [XmlElement("carrier", typeof(CarrierBO))]
        public Collection<CarrierBO> Shipments { get { return new Collection<CarrierBO>(this._shipments); } set { this._shipments = new List<CarrierBO>(value); } }

        /// <summary>
        /// Defaulting to string.Empty makes an unset value serialise as an empty element rather
        /// than being left out.
        /// </summary>
        private string _orderType = string.Empty;
        private string _wholesaler = string.Empty;
        private string _owner = string.Empty;
        private string _invoiceNumber = string.Empty;
        private List<CarrierBO> _shipments = new List<CarrierBO>();
    }

    #endregion EmailOrder

    /// <summary>
    /// Serialises as a "product" element with productid, batch, expirydate and quantity attributes
    /// plus one nested carrier element; PoNumber stays out of the XML.
    /// </summary>
    [XmlRoot("product")]
    public class ProductBO
    {
        #region Declaration
        private string _productId = string.Empty;

        [XmlAttribute("productid")]
        public string ProductId
        {
            get { return this._productId; }
            set { this._productId = value; }
        }

        private string _lotNumber = string.Empty;
        [XmlAttribute("batch")]
        public string LotNumber
        {
            get { return this._lotNumber; }
            set { this._lotNumber = value; }
        }

        private string _poNumber = string.Empty;

        [XmlIgnore]
        public string PoNumber
        {
            get { return this._poNumber; }
            set { this._poNumber = value; }
        }

        private string _expiryDate = string.Empty;
        [XmlAttribute("expirydate")]
        public string ExpiryDate
        {
            get { return this._expiryDate; }
            set { this._expiryDate = value; }
        }

        private int? _boxQuantity = null;
        /// <summary>
        /// Holds the numeric quantity for code; BoxQuantityXml below is the string form the
        /// serializer reads and writes, because a nullable int cannot be an XML attribute directly.
        /// </summary>
        [XmlIgnore]
        public int? BoxQuantity { get { return _boxQuantity; } set { _boxQuantity = value; } }
        [XmlAttribute("quantity")]
        public string BoxQuantityXml
        {
            // A null quantity serialises as an empty attribute and reads back as null, but
            // reading a non-numeric attribute back throws in int.Parse.
            get { return _boxQuantity.ToString(); }
            set { this._boxQuantity = string.IsNullOrEmpty(value) ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture); }
        }



        private CarrierBO _homogeneousCarrier;
        [XmlElement("carrier", typeof(CarrierBO))]
        public CarrierBO HomogeneousCarrier
        {
            get { return this._homogeneousCarrier; }
            set { _homogeneousCarrier = value; }
        }
        #endregion

        public ProductBO()
        {

        }
        /// <summary>
        /// carrier must not be null, nor may SelectTop1(PackagesType.Box) return null, because
        /// members of both are read directly. The quantity comes from the carrier itself, while
        /// product id, batch, expiry and PO number come from that box-level entry.
        /// </summary>
        public ProductBO(CarrierBO carrier)
        {
            this._homogeneousCarrier = carrier;
            this._boxQuantity = carrier.BoxQuantity;
            CarrierBO boxLevel = carrier.SelectTop1(PackagesType.Box);
            this._productId = boxLevel.ProductId;
            this._lotNumber = boxLevel.LotNumber;
            this._expiryDate = boxLevel.ExpiryDate;
            this._poNumber = boxLevel.PONumber;
        }

        /// <summary>
        /// Two products are equal when product id and batch match; expiry, quantity, PO number and
        /// carrier are ignored. For example, two instances with id "A" and batch "L1" but
        /// quantities 5 and 7 compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ProductBO other = obj as ProductBO;
            return other != null && this._productId == other._productId && this._lotNumber == other._lotNumber;
        }

        /// <summary>
        /// Equal products share a product id and therefore its length, so this stays consistent
        /// with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this._productId.Length;
        }
    }

    /// <summary>
    /// Serialises as "productPo" with only productid, batch, quantity and the carrier list visible.
    /// Order, line, key, unit of measure, dates and PO number are in-memory only.
    /// </summary>
    [XmlRoot("productPo")]
    public class ProductPO
    {
        #region Declaration

        private string _productId = string.Empty;

        [XmlAttribute("productid")]
        public string ProductId
        {
            get { return this._productId; }
            set { this._productId = value; }
        }

        private string _lotNumber = string.Empty;
        [XmlAttribute("batch")]
        public string LotNumber
        {
            get { return this._lotNumber; }
            set { this._lotNumber = value; }
        }

        private string _poNumber = string.Empty;

        [XmlIgnore]
        public string PoNumber
        {
            get { return _poNumber; }
            set { _poNumber = value; }
        }

        [XmlIgnore]
        public DateTime ExpiryDateFormat
        {
            get { return _expiryDateFormat; }
            set { _expiryDateFormat = value; }
        }

        private string _orderId = string.Empty;

        [XmlIgnore]
        public string OrderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }

        private int? _boxQuantity = null;

        [XmlIgnore]
        public int? BoxQuantity { get { return _boxQuantity; } set { _boxQuantity = value; } }
        [XmlAttribute("quantity")]
        public string BoxQuantityXml
        {
            get { return _boxQuantity.ToString(); }
            set { this._boxQuantity = string.IsNullOrEmpty(value) ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture); }
        }

        private string _lineId = string.Empty;
        [XmlIgnore]
        public string LineId
        {
            get { return _lineId; }
            set { _lineId = value; }
        }

        private DateTime _prodDate;
        [XmlIgnore]
        public DateTime ProdDate
        {
            get { return _prodDate; }
            set { _prodDate = value; }
        }

        /// <summary>
        /// Stays null after the parameterless constructor, so such an instance serialises no
        /// carrier elements until a list is assigned.
        /// </summary>
        private List<CarrierBO> _listCarriers;
        [XmlElement("carrier", typeof(CarrierBO))]
        public List<CarrierBO> ListCarriers
        {
            get { return this._listCarriers; }
            set { _listCarriers = value; }
        }

        private string _keyVal;
        [XmlIgnore]
        public string KeyVal
        {
            get { return this._keyVal; }
            set { _keyVal = value; }
        }

        private int? _unitOfMeasure;
        [XmlIgnore]
        public int? UnitOfMeasure
        {
            get { return this._unitOfMeasure; }
            set { _unitOfMeasure = value; }
        }

        private string _orderType;
        [XmlIgnore]
        public string OrderType
        {
            get { return this._orderType; }
            set { this._orderType = value; }
        }

        #endregion

        public ProductPO()
        {
        }

        /// <summary>
        /// Keeps the source carrier as the first list entry and copies its identifying fields. With
        /// the flag on, a homogeneous carrier with a non-zero UnitOfMeasure and a BoxProduct
        /// reports the box product's id. For example, UnitOfMeasure 2 with BoxProduct set yields
        /// BoxProduct.ProductId, while UnitOfMeasure 0 keeps carrier.ProductId. Neither constructor
        /// sets the quantity, so it stays null.
        /// </summary>
        public ProductPO(CarrierBO carrier, bool isNeedConvertSSCCProdidToBoxProdid)
        {
            // The field has no initialiser, so the list is created here before the carrier is
            // added.
            if (ListCarriers == null)
                ListCarriers = new List<CarrierBO>();
            this.ListCarriers.Add(carrier);
            if (isNeedConvertSSCCProdidToBoxProdid && carrier.UnitOfMeasure != 0 && carrier.IsHomogeneous && carrier.BoxProduct != null)
                this._productId = carrier.BoxProduct.ProductId;
            else
                this._productId = carrier.ProductId;
            this._lotNumber = carrier.LotNumber;
            this._expiryDateFormat = carrier.ExpiryDateFormat;
            this._poNumber = carrier.PONumber;
            this._orderId = carrier.OrderId;
            this._keyVal = carrier.KeyVal;
            this._prodDate = carrier.ProdDate;
            this._lineId = carrier.LineId;
            this._unitOfMeasure = carrier.UnitOfMeasure;
            this._orderType = carrier.OrderType;
        }

        /// <summary>
        /// Same as the two-argument form with the flag off, so the product id always comes from the
        /// carrier.
        /// </summary>
        public ProductPO(CarrierBO carrier)
        {
            if (ListCarriers == null)
                ListCarriers = new List<CarrierBO>();
            this.ListCarriers.Add(carrier);
            this._productId = carrier.ProductId;
            this._lotNumber = carrier.LotNumber;
            this._expiryDateFormat = carrier.ExpiryDateFormat;
            this._poNumber = carrier.PONumber;
            this._orderId = carrier.OrderId;
            this._keyVal = carrier.KeyVal;
            this._prodDate = carrier.ProdDate;
            this._lineId = carrier.LineId;
            this._unitOfMeasure = carrier.UnitOfMeasure;
            this._orderType = carrier.OrderType;
        }

        /// <summary>
        /// The expiry is held as a DateTime, takes part in Equals and is never serialised. It is
        /// default(DateTime) for a parameterless instance.
        /// </summary>
        private DateTime _expiryDateFormat;

        /// <summary>
        /// Equality needs order id, product id, batch and expiry to all match. Line id, quantity,
        /// PO number and carriers are ignored, so two lines of one order for the same batch and
        /// expiry count as one product.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ProductPO;
            return other != null && _orderId == other._orderId &&
                   _productId == other._productId && _lotNumber == other._lotNumber &&
                   _expiryDateFormat == other._expiryDateFormat;
        }

        public override int GetHashCode()
        {
            return _productId.Length;
        }
    }
}
