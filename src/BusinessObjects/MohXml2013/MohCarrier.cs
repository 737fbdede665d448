/*
 * Models one carrier of a package-transfer XML document, read either from a database row or by
 * XmlSerializer, and nests carriers into a tree. Once rows are loaded into a flat list,
 * BuildHierarchy on a top carrier attaches non-box children as child carriers and groups box
 * children into product lists of serial numbers. RefreshBoxQuantity, CountBoxes and
 * GetBoxProductInfo then walk that tree. Setting ChildCarriers or ID assigns each child's Father,
 * which sets its ParentID and level. The package code in _qtyuom drives both ContainerType and
 * CarrierFormat. Only CarrierLabel, ContainerType, child carriers and product lists are mapped to
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013
{
    [XmlRoot("carrier")]
    public class MohCarrier
    {
        private long _id;
        private long? _parentId;
        private string _gtin = string.Empty;
        private string _serialNumber = string.Empty;
        private string _lotNumber = string.Empty;
        private string _poNumber = null;
        private string _productionDate = null;
        private string _expirationDate = string.Empty;
        private List<MohProductList> _productList;
        private List<MohCarrier> _childCarriers;
        private int _familySize = 1;
        private int? _boxQuantity;
        private MohCarrier _father;
        private bool _isBox;
        /// <summary>
        /// Depth in the tree. It is 0 from the default constructor, the FullPath length for a
        /// database row, or the father's level plus one once Father is set; CarrierFormat reads 0
        /// as a shipment.
        /// </summary>
        private int? _level;
        private string _boxGtin = string.Empty;
        private string _boxLotNumber = string.Empty;
        private string _qtyuom;
        private string _containerType = string.Empty;

        [XmlIgnore]
        public long ID
        {
            get
            {
                return _id;
            }
            set
            {
                // When the ID changes, each existing child is re-pointed to this carrier so that
                // its ParentID follows the new value.
                if (_id != value)
                {
                    _id = value;

                    if (this._childCarriers != null)
                    {
                        this._childCarriers.ForEach(child => child.Father = this);
                    }
                }
            }
        }

        [XmlIgnore]
        public long? ParentID
        {
            get
            {
                return _parentId;
            }
            set
            {
                if (_parentId != value)
                {
                    _parentId = value;
                }
            }
        }

        [XmlIgnore]
        public string GTIN
        {
            get
            {
                return this._gtin;
            }
            set
            {
                _gtin = value;
            }
        }
        [XmlIgnore]
        public string PONUMBER
        {
            get
            {
                return this._poNumber;
            }
        }

        [XmlIgnore]
        public string SerialNumber
        {
            get
            {
                return this._serialNumber;
            }
            set
            {
                _serialNumber = value;
            }
        }

        [XmlAttribute("carrierLabel")]
        public string CarrierLabel
        {
            get
            {
                // The label is rebuilt on every read from GTIN and serial number, so an empty GTIN
                // prints as an SSCC.
                return new BarCode()
                {
                    GTIN = this._gtin,
                    SerialNumber = this._serialNumber
                }.ToString();
            }
            set
            {
                // A label that yields no valid code throws ArcException, which makes
                // deserialization of the carrierLabel attribute fail.
                var barCode = new BarCode(value);
                this._gtin = barCode.GTIN;
                this._serialNumber = barCode.SerialNumber;
            }
        }

        [XmlIgnore]
        public bool IsTransportShippingPackaging
        {
            get;
            set;
        }

        [XmlAttribute("containerType")]
        public string ContainerType
        {
            get
            {

                // Maps the package code to a format letter: 0 gives B, 1 gives S, 2 gives C and 3
                // gives P. Code 4 gives T only for transport shipping packaging, otherwise P. Any
                // other code, null included, gives P.
                switch (_qtyuom)
                {
                    case "0":
                        return MohCarrierFormatPTS.B.ToString();
                    case "1":
                        return MohCarrierFormatPTS.S.ToString();
                    case "2":
                        return MohCarrierFormatPTS.C.ToString();
                    case "3":
                        return MohCarrierFormatPTS.P.ToString();
                    case "4":
                        if (IsTransportShippingPackaging)
                            return MohCarrierFormatPTS.T.ToString();
                        else
                            return MohCarrierFormatPTS.P.ToString();                            
                    default:
                        return MohCarrierFormatPTS.P.ToString();
                }

            }
            set
            {
                // Reverse mapping: B, S, C and P become 0 to 3, while T or any unknown letter
                // becomes 4. Setting T on a carrier that is not transport shipping packaging
                // therefore reads back as P.
                if(value == MohCarrierFormatPTS.B.ToString())
                    _qtyuom = "0";
                else if(value == MohCarrierFormatPTS.S.ToString())
                    _qtyuom = "1";
                else if(value == MohCarrierFormatPTS.C.ToString())
                    _qtyuom = "2";
                else if (value == MohCarrierFormatPTS.P.ToString())
                    _qtyuom = "3";
                else if (value == MohCarrierFormatPTS.T.ToString())
                    _qtyuom = "4";
                else
                    _qtyuom = "4";

                _containerType = value;
            }
        }

        [XmlElement("carrier", typeof(MohCarrier))]
        public List<MohCarrier> ChildCarriers
        {
            get
            {
                return _childCarriers;
            }
            set
            {
                _childCarriers = value;
                // Each child gets this carrier as Father, which copies this ID into its ParentID
                // and sets its level one deeper.
                _childCarriers.ForEach(carrier => carrier.Father = this);
            }
        }

        [XmlElement("productList", typeof(MohProductList))]
        public List<MohProductList> ProductList
        {
            get
            {
                return _productList;
            }
            set
            {
                _productList = value;

            }
        }

        [XmlIgnore]
        public int FamilySize
        {
            get
            {
                return _familySize;
            }
            set
            {
                _familySize = value;
            }
        }

        [XmlIgnore]
        public int? BoxQuantity
        {
            get
            {
                return _boxQuantity;
            }
            set
            {
                _boxQuantity = value;
            }
        }
        [XmlIgnore]
        public MohCarrier Father
        {
            get
            {
                return _father;
            }
            set
            {
                _father = value;
                this._parentId = value._id;
                // The level is one more than the father's, treating an unset father level as 0.
                this._level = this._father != null ? (this._father._level ?? 0) + 1 : 0;
            }
        }

        [XmlIgnore]
        public MohCarrierFormat CarrierFormat
        {
            get
            {



                // An explicit package code wins; any code outside 0 to 4 counts as a shipment.
                if (!string.IsNullOrEmpty(_qtyuom))
                {
                    //get from package type
                    switch (_qtyuom)
                    {
                        case "0":
                            return MohCarrierFormat.Box;
                        case "1":
                            return MohCarrierFormat.Shrink;
                        case "2":
                            return MohCarrierFormat.Case;
                        case "3":
                            return MohCarrierFormat.Pallet;
                        case "4":
                            return MohCarrierFormat.Shipment;
                        default:
                            return MohCarrierFormat.Shipment;
                    }
                }
                // Without a code, a top carrier is a shipment, and a carrier with exactly one
                // product list and no child carriers is a shrink. Anything else is a case. A
                // carrier read from a row has a level equal to its FullPath length, so it is 0
                // only for an empty path.
                if (_level == 0)
                {
                    return MohCarrierFormat.Shipment;
                }
                else if(_productList != null && _productList.Count == 1 && (_childCarriers == null || _childCarriers.Count == 0))
                {
                    return MohCarrierFormat.Shrink;
                }
                else
                    return MohCarrierFormat.Case;
            }
        }

        /// <summary>
        /// Filled only by a successful GetBoxProductInfo; it stays empty until then.
        /// </summary>
        [XmlIgnore]
        public string BoxGtin
        {
            get
            {
                return this._boxGtin;
            }
        }

        [XmlIgnore]
        public string BoxLotNumber
        {
            get
            {
                return this._boxLotNumber;
            }
        }

        public MohCarrier()
        {
            // XmlSerializer needs this parameterless constructor. Level 0 treats the carrier as
            // top-level until a father is set.
            this._level = 0;
        }

        public MohCarrier(SqlDataReader row, bool isTransportShippingPackaging)
        {
            this.IsTransportShippingPackaging = isTransportShippingPackaging;

            // PONUMBER and QTYUOM are read only when the row has them, so the same constructor
            // serves queries with or without those columns.
            var columnNames = BaseRoutine.GetColumnNames(row);
            
            this._id = (long)row["ID"];
            // A DBNull IDMST means there is no parent, and BuildHierarchy never picks such a row
            // up as a child.
            this._parentId = row["IDMST"].GetType() == typeof(DBNull) ? (long?)null : (long)row["IDMST"];
            this._gtin = row["ITEMID"].ToString();
            this._serialNumber = row["SERNO"].ToString();
            this._lotNumber = row["LOTNO"].ToString();
            
            if (columnNames.Contains("PONUMBER"))
            {
                 
                this._poNumber = row["PONUMBER"].ToString();
                 
            }
           
            // A blank expiry date stays null. Otherwise it is parsed with the invariant culture
            // and rewritten as year-month-day, and an unparsable value throws FormatException.
            this._expirationDate = row["EXPDAT"].ToString().Trim().Length < 1 ? null : DateTime.Parse(row["EXPDAT"].ToString().Trim(), System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
            // FullPath sets both the box flag, when it ends in 0, and the level, its length in
            // characters. For example, a three-character path ending in 0 is a box at level 3.
            this._isBox = row["FullPath"].ToString().EndsWith("0", StringComparison.OrdinalIgnoreCase);
            this._level = row["FullPath"].ToString().Length;

            if (columnNames.Contains("QTYUOM"))
            {

                this._qtyuom = row["QTYUOM"].ToString();
            }
        }

        /// <summary>
        /// Children are found by scanning the whole flat list for a ParentID equal to this ID, so
        /// the list must hold every carrier of the subtree. With recursive set, each non-box child
        /// repeats the full scan.
        /// </summary>
        public void BuildHierarchy(List<MohCarrier> carrierList,bool recursive)
        {
            var childCarrierList = carrierList.FindAll(carrier => carrier.IsChildOf(this));
            // Children lacking a PO number inherit this one before grouping. The PO used to match
            // product lists, and passed down on recursion, therefore comes from the nearest
            // ancestor that has one.
            foreach(MohCarrier carrier in childCarrierList)
            {
                if (String.IsNullOrEmpty(carrier._poNumber))
                {
                    carrier._poNumber = this._poNumber;
                }
            }
            // Non-box children become child carriers, and the setter re-links their Father. Boxes
            // are not carriers in the tree; they become serial numbers inside product lists.
            this.ChildCarriers = childCarrierList.FindAll(carrier => !carrier._isBox);

            childCarrierList = childCarrierList.FindAll(carrier => carrier._isBox);

            // A product list is created only when there are boxes, and an existing list is
            // extended, not replaced. Because each serial is added once per product, a repeated
            // call adds no duplicates.
            if (childCarrierList.Count > 0 && this._productList == null)
                this._productList = new List<MohProductList>();

            MohProductList tempProduct = null;
            foreach (var d in childCarrierList)
            {
                // Boxes that share GTIN, lot, production date and PO number go into one product
                // list. For example, three boxes with the same GTIN and lot but two PO numbers
                // give two lists.
                tempProduct = this._productList.Find(product => d.IsProducedFrom(product));
                if (tempProduct == null)
                {
                    tempProduct = new MohProductList()
                    {
                        GTIN = d._gtin,
                        LotNumber = d._lotNumber,
                        PONumber = d._poNumber,
                        ProductionDate = d._productionDate,
                        ExpirationDate = d._expirationDate,
                        SerialNumberList = new List<string>()
                    };
                    this._productList.Add(tempProduct);
                }

                if (!tempProduct.SerialNumberList.Contains(d._serialNumber))
                    tempProduct.SerialNumberList.Add(d._serialNumber);
            }

            // Recursion follows only non-box children, since boxes never receive child carriers
            // here.
            if (recursive && this.ChildCarriers != null)
                this.ChildCarriers.ForEach(carrier => carrier.BuildHierarchy(carrierList,recursive));
        }

        private bool IsChildOf(MohCarrier carrier)
        {
            // A null ParentID never matches, so a top-level carrier is never anyone's child.
            return _parentId != null && _parentId == carrier._id;
        }

        private bool IsProducedFrom(MohProductList product)
        {
            return this._isBox && this._gtin == product.GTIN &&
                    this._lotNumber == product.LotNumber &&
                    this._productionDate == product.ProductionDate && this._poNumber == product.PONumber;
        }

        /// <summary>
        /// Returns the number of box serial numbers in this carrier's subtree and stores it in
        /// BoxQuantity, where null means zero or mixed products.
        /// </summary>
        public int? RefreshBoxQuantity()
        {
            int? totalBoxQuantity = 0;

            if (this._childCarriers != null)
            {
                foreach (MohCarrier carrier in this._childCarriers)
                {
                    // Every child is refreshed first, even if this carrier later proves mixed. A
                    // child returning null adds 0.
                    totalBoxQuantity += carrier.RefreshBoxQuantity() ?? 0;
                }
            }

            if (this._productList != null && this._productList.Count > 0)
            {
                // Distinct relies on MohProductList equality (GTIN, lot, production and expiry
                // date). If this carrier's own lists are not all equal, its quantity becomes null
                // regardless of its children.
                if (this._productList.Distinct().Count() != 1)
                {
                    return this._boxQuantity = null;
                }
                this._productList.ForEach(products => totalBoxQuantity += products.SerialNumberList == null ? 0 : products.SerialNumberList.Count);
            }

            // Example: children refreshing to 3 and null, plus one product list of 4 serials, give
            // 7. A total of 0 is stored as null.
            return this._boxQuantity = totalBoxQuantity == null || totalBoxQuantity == 0 ? null : totalBoxQuantity;
        }

        /// <summary>
        /// Collects product lists depth-first, this carrier's own first, then each child's whole
        /// subtree in order. The returned list is new, but its entries are the tree's own product
        /// list objects.
        /// </summary>
        public List<MohProductList> GetAllMohProductLists()
        {
            List<MohProductList> allProductLists = new List<MohProductList>();
            if (this._productList != null)
                allProductLists.AddRange(this._productList);

            if (this._childCarriers != null)
            {
                this._childCarriers.ForEach(carrier =>
                {
                    var tempProductList = carrier.GetAllMohProductLists();
                    if (tempProductList != null)
                    {
                        if (allProductLists == null)
                            allProductLists = new List<MohProductList>();
                        allProductLists.AddRange(tempProductList);
                    }
                });
            }
            return allProductLists;
        }

        /// <summary>
        /// Unlike RefreshBoxQuantity, this counts every serial number in the subtree whatever the
        /// products, never returns null and stores nothing. Null entries count as zero.
        /// </summary>
        public int CountBoxes()
        {
            int totalBoxQuantity = 0;

            if (this._productList != null)
            {
                this._productList.ForEach(products => totalBoxQuantity += products == null || products.SerialNumberList == null ? 0 : products.SerialNumberList.Count);
            }
            if (this._childCarriers != null)
                this._childCarriers.ForEach(carrier => totalBoxQuantity += carrier == null ? 0 : carrier.CountBoxes());

            return totalBoxQuantity;
        }

        /// <summary>
        /// Returns the product shared by the whole subtree, or null when it is mixed. A carrier
        /// whose own lists differ fails at once. Children are compared on GTIN and lot only. A
        /// child returning null, or a childless carrier with no products, leaves the state null,
        /// and a null state when comparing a child marks the result mixed. On success it records
        /// BoxGtin, BoxLotNumber and the PO number.
        /// </summary>
        public MohProductList  GetBoxProductInfo()
        {
            MohProductList currentMohProductList = null;
            bool boxProductListIsNormal = true;
            if (_productList != null && _productList.Count > 0)
            {
                currentMohProductList = _productList[0];

                if (_productList.Count > 1)
                {
                    foreach (MohProductList tempProductList in _productList)
                    {
                        // This uses Equals, which also checks production and expiry dates and is
                        // stricter than the GTIN-and-lot check applied to children. Returning here
                        // skips the children, so their box info is not recorded.
                        if (!currentMohProductList.Equals(tempProductList))
                        {
                            return null;
                        }
                    }
                }
            }

            if (_childCarriers != null && _childCarriers.Count > 0)
            {
                MohProductList childProduct = null;
                // The loop visits every child even after a mismatch, so each child still records
                // its own BoxGtin and BoxLotNumber.
                foreach (var childCarrier in _childCarriers) 
                {
                   childProduct = childCarrier.GetBoxProductInfo();
                    if(currentMohProductList == null)
                    {
                        // With no products of its own, the carrier uses the first child's result
                        // as the reference for comparing later children.
                        currentMohProductList = childProduct;
                    }
                    if(currentMohProductList == null || !currentMohProductList.IsSameBatchGtinAs(childProduct))
                    {
                        boxProductListIsNormal = false;
                    }
                }
            }
            
            if( currentMohProductList != null && boxProductListIsNormal)
            {
                _boxGtin = currentMohProductList.GTIN;
                _boxLotNumber = currentMohProductList.LotNumber;
                // On success the carrier's PO number is overwritten with that of the shared
                // product list.
                _poNumber = currentMohProductList.PONumber;
            }
            
            if (boxProductListIsNormal)
                return currentMohProductList;
            else
                return null;
        }

        public override string ToString()
        {
            return "GTIN: " + this.GTIN + " - SERNO: " + this.SerialNumber;
        }

        public override int GetHashCode()
        {
            return this.GTIN == null ? 0 : this.GTIN.Length;
        }

        public override bool Equals(object obj)
        {
            MohCarrier carrier = obj as MohCarrier;
            // Carriers are equal when their IDs match, regardless of GTIN or serial.
            return carrier != null && carrier._id == this._id;
        }

        /// <summary>
        /// Serializes only this carrier, with carrier as the root. The memory stream is rewound so
        /// that XmlDocument.Load reads from the start.
        /// </summary>
        public XmlDocument ToXml()
        {

            var serializer = new XmlSerializer(typeof(MohCarrier));
            var memoryStream = new System.IO.MemoryStream();
            var streamWriter = new System.IO.StreamWriter(memoryStream);

            serializer.Serialize(streamWriter, this);

            memoryStream.Position = 0;

            var streamReader = new System.IO.StreamReader(memoryStream);

            var result = new XmlDocument();
            result.Load(streamReader);
            return result;
        }

    }
}
