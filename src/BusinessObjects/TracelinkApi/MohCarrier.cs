/*
 * Models one carrier node of a packaging tree that is serialized as a carrier XML element with a
 * label, a container type, nested carriers and product lists. BuildHierarchy takes a flat list
 * linked by parent id and turns it into a tree: non-box children become ChildCarriers, and box
 * children are folded into productList entries keyed by GTIN, lot, production date and PO. The
 * Father setter keeps _parentId and _level in step with the parent, and the ID and ChildCarriers
 * setters re-run it on every child. RefreshBoxQuantity, KOCountBoxes and GetBoxProductInfo walk
 * the finished tree recursively. CarrierFormat and ContainerType are both derived from the _qtyuom
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.TracelinkApi
{
    [XmlRoot("carrier")]
    public class MohCarrier
    {
        /// <summary>
        /// Identity of the carrier. Equals compares it, IsChildOf matches children's _parentId
        /// against it, and the Father setter copies it into each child.
        /// </summary>
        private long _id;

        private string _gtin = string.Empty;

        private string _serialNumber = string.Empty;

        private string _lotNumber = string.Empty;

        private string _poNumber = null;

        private string _productionDate = null;

        private string _expirationDate = string.Empty;

        /// <summary>
        /// Links this carrier to the carrier whose _id matches. A null value means IsChildOf never
        /// succeeds, so such a carrier is only ever a root.
        /// </summary>
        private long? _parentId;

        private int _familySize = 1;

        /// <summary>
        /// Written by RefreshBoxQuantity. It becomes null when the count is zero or when the
        /// carrier's own product lists differ.
        /// </summary>
        private int? _boxQuantity;

        private string _boxGtin = string.Empty;

        private string _boxLotNumber = string.Empty;

        /// <summary>
        /// Boxes are not kept as child carriers. BuildHierarchy and CreateProduct fold them into
        /// the parent's product lists.
        /// </summary>
        private bool _isBox;

        private string _containerType = string.Empty;

        private List<MohProductList> _productList;

        private List<MohCarrier> _childCarriers;

        private MohCarrier _father;

        /// <summary>
        /// Depth in the tree: 0 at a root, and the father's level plus one once Father is set.
        /// </summary>
        private int? _level;

        /// <summary>
        /// Holds a packaging code from "0" to "4". ContainerType and CarrierFormat map it, and the
        /// ContainerType setter writes it.
        /// </summary>
        private string _qtyuom;

        public MohCarrier()
        {
            _level = 0;
        }

        public MohCarrier(string parGtin, string parSerialNumer, string parLotNumber, DateTime parExpirationDate, bool parIsBox, string parQtyUom, int parId)
        {
            this._id = parId;

            this._gtin = parGtin;

            this._serialNumber = parSerialNumer;

            this._lotNumber = parLotNumber;

            if (parExpirationDate.ToString().Trim().Length < 1)
            {
                this._expirationDate = null;
            }
            else
            {
                // Stores the date as a zero-padded year, month and day joined by hyphens, the form
                // the MohProductList date attributes require.
                this._expirationDate = parExpirationDate.Year.ToString("0000") + "-" + parExpirationDate.Month.ToString("00") + "-" + parExpirationDate.Day.ToString("00");
            }
            this._isBox = parIsBox;

            this._qtyuom = parQtyUom;

            this._level = 0;
        }

        [XmlIgnore]
        public long ID
        {
            get { return _id; }
            set
            {
                // When the id changes, each child gets Father assigned again, so its _parentId
                // follows the new id and its level is recomputed.
                if (_id != value)
                {
                    _id = value;
                    if (this._childCarriers != null)
                        this._childCarriers.ForEach(child => child.Father = this);
                }
            }
        }

        [XmlIgnore]
        public long? ParentID
        {
            get { return _parentId; }
            set
            {
                if (this._parentId != value)
                    this._parentId = value;
            }
        }

        [XmlIgnore]
        public string GTIN
        {
            get { return _gtin; }
            set { _gtin = value; }
        }

        [XmlIgnore]
        public string QTYUOM
        {
            get { return _qtyuom; }
        }

        [XmlIgnore]
        public string PONUMBER
        {
            get { return _poNumber; }
        }

        [XmlIgnore]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        //###################### Serilize kullanilanlar ###############

        [XmlAttribute("carrierLabel")]
        public string CarrierLabel
        {
            // The getter builds the label through BarCode.ToString. The setter parses it with the
            // BarCode constructor, so an invalid carrierLabel in incoming XML throws ArcException.
            get { return new BarCode() { GTIN = this._gtin, SerialNumber = this._serialNumber }.ToString(); }
            set
            {
                BarCode barCode = new BarCode(value);
                this._gtin = barCode.GTIN;
                this._serialNumber = barCode.SerialNumber;
            }
        }

        [XmlIgnore]
        public bool IsTransportShippingPackaging { get; set; }

        [XmlAttribute("containerType")]
        public string ContainerType
        {
            get
            {
                // Code 4 gives T only when IsTransportShippingPackaging is set, and otherwise
                // gives P. A null or unknown code also falls to P.
                switch (this._qtyuom)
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
                        if (this.IsTransportShippingPackaging)
                            return MohCarrierFormatPTS.T.ToString();
                        else
                            return MohCarrierFormatPTS.P.ToString();
                    default:
                        return MohCarrierFormatPTS.P.ToString();
                }
            }
            set
            {
                // This setter does not touch IsTransportShippingPackaging, so after setting T the
                // getter reports T only if that flag is already true. Any unrecognised value is
                // stored as code 4.
                if (value == MohCarrierFormatPTS.B.ToString())
                    this._qtyuom = "0";
                else if (value == MohCarrierFormatPTS.S.ToString())
                    this._qtyuom = "1";
                else if (value == MohCarrierFormatPTS.C.ToString())
                    this._qtyuom = "2";
                else if (value == MohCarrierFormatPTS.P.ToString())
                    this._qtyuom = "3";
                else if (value == MohCarrierFormatPTS.T.ToString())
                    this._qtyuom = "4";
                else
                    this._qtyuom = "4"; // Unitl BOX bulunmadigi icin shipment
                this._containerType = value;
            }
        }

        [XmlElement("carrier", typeof(MohCarrier))]
        public List<MohCarrier> ChildCarriers
        {
            get
            {
                return this._childCarriers;
            }
            set
            {
                this._childCarriers = value;
                // Assigning Father on every child recomputes its _parentId and level. The list
                // passed in must not be null, because ForEach is called on it directly.
                this._childCarriers.ForEach(carrier => carrier.Father = this);
            }
        }

        [XmlElement("productList", typeof(MohProductList))]
        public List<MohProductList> ProductList
        {
            get
            {
                return this._productList;
            }
            set
            {
                this._productList = value;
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
                this._familySize = value;
            }
        }

        //piyasa arza raporu icin kullanilacak alan. Carrier.Boxquantity her zaman dolu olmasi gerekmez.
        //ProductList sadece box olan lowestlarda dolu. Bunlarla beraber DeSerialize da _boxQuantity alani her zaman populate edilerek tarafimda olusturulabilmekte
        //Geri kalan yerlerde _productList null oldugundan child carrierdan bak ona
        [XmlIgnore]
        public int? BoxQuantity
        {
            get
            {
                return _boxQuantity;
            }
            set { this._boxQuantity = value; }
        }
        //###########################################################

        [XmlIgnore]
        public MohCarrier Father
        {
            get { return _father; }
            set
            {
                this._father = value;
                // The child's parent id and depth are derived from the new father. For example, a
                // father at level 1 makes this carrier level 2.
                this._parentId = value._id;
                this._level = _father == null ? 0 : (_father._level ?? 0) + 1;
            }
        }

        [XmlIgnore]
        public MohCarrierFormat CarrierFormat
        {
            get
            {
                // When no code is set, the format is derived from the tree. A root is Shipment. A
                // carrier with exactly one product list and no child carriers is Shrink.
                // Everything else is Case.
                if (!string.IsNullOrEmpty(_qtyuom))//MIII de kullanmak icin yazildi
                {
                    switch (this._qtyuom)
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
                else //MII de kullanilir
                    if (this._level == 0)
                    return MohCarrierFormat.Shipment;
                else
                        if (this._productList != null && this._productList.Count == 1 && (this._childCarriers == null || this._childCarriers.Count == 0))
                    return MohCarrierFormat.Shrink;
                else
                    return MohCarrierFormat.Case;
            }
        }

        [XmlIgnore]
        public string BoxGtin
        {
            get { return _boxGtin; }
        }
        [XmlIgnore]
        public string BoxLotNumber
        {
            get { return _boxLotNumber; }
        }

        private bool IsChildOf(MohCarrier carrier)
        {
            // Only direct children match. A grandchild's _parentId points at its own parent, not
            // at this carrier.
            return this._parentId.HasValue && this._parentId == carrier._id;
        }

        /// <summary>
        /// Only carriers in carrierList whose _parentId equals this _id are picked up. With
        /// recursive set, every non-box child repeats the search over the whole list.
        /// </summary>
        public void BuildHierarchy(List<MohCarrier> carrierList, bool recursive)
        {
            List<MohCarrier> allChildren = carrierList.FindAll(carrier => carrier.IsChildOf(this));

            foreach (MohCarrier carrier in allChildren)
            {
                // Children inherit the parent's PO number before grouping. This way the PO used by
                // IsProducedFrom and copied into new product lists is already filled.
                if (string.IsNullOrEmpty(carrier._poNumber))
                {
                    carrier._poNumber = this._poNumber;
                }
            }

            // Going through the ChildCarriers setter also sets Father on each non-box child.
            this.ChildCarriers = allChildren.FindAll(carrier => carrier._isBox == false);

            allChildren = allChildren.FindAll(carrier => carrier._isBox == true);

            // _productList is created only when boxes exist, so the loop below never reads a null
            // list.
            if (allChildren.Count > 0 && _productList == null)
                this._productList = new List<MohProductList>();

            MohProductList product = null;
            foreach (MohCarrier child in allChildren)
            {
                // Boxes that share GTIN, lot, production date and PO land in one product list. For
                // example, two boxes of one lot with serials S1 and S2 give one list holding both
                // serials. A repeated serial is stored once.
                product = this._productList.Find(_product => child.IsProducedFrom(_product));
                if (product == null)
                {
                    product = new MohProductList() { GTIN = child._gtin, LotNumber = child._lotNumber, PONumber = child._poNumber, ProductionDate = child._productionDate, ExpirationDate = child._expirationDate, SerialNumberList = new List<string>() };
                    this._productList.Add(product);
                }

                if (!product.SerialNumberList.Contains(child._serialNumber))
                    product.SerialNumberList.Add(child._serialNumber);
            }

            if (recursive && ChildCarriers != null)
            {
                this.ChildCarriers.ForEach(carrier => carrier.BuildHierarchy(carrierList, recursive));
            }
        }

        /// <summary>
        /// Only a box can match. Expiration date is not compared, unlike MohProductList.Equals.
        /// </summary>
        private bool IsProducedFrom(MohProductList product)
        {
            return this._isBox && this._gtin == product.GTIN && this._lotNumber == product.LotNumber && this._productionDate == product.ProductionDate && this._poNumber == product.PONumber;
        }

        /// <summary>
        /// First sums the children's quantities, counting a null as 0. If this carrier has its own
        /// product lists, that sum is discarded and the lists' serials are counted instead.
        /// </summary>
        public int? RefreshBoxQuantity()
        {
            int? totalBoxQuantity = 0;

            //ONEMLI: Buradaki recursif algoritma sayesinde carrier sadece ilk cagirildigi yerden yapilmalidir!
            if (_childCarriers != null)
            {
                foreach (MohCarrier child in this._childCarriers)
                {
                    totalBoxQuantity += child.RefreshBoxQuantity() ?? 0;
                }
            }


            if (_productList != null && _productList.Count > 0)
            {
                //ONEMLI: Bulunacak boxQuantity tum batchleri toplarsa, hepsi ayni batchten uretilirse calisir. Oyle oldugunu bilmiyorum!!
                totalBoxQuantity = 0;
                // Distinct uses MohProductList.Equals, which ignores PO. Two lists with the same
                // GTIN, lot and dates but different POs count as one kind, and their serials are
                // added together. For example, 3 and 2 serials give 5.
                if (_productList.Distinct().Count() == 1)
                {
                    _productList.ForEach(products =>
                    {
                        totalBoxQuantity += products.SerialNumberList == null ? 0 : products.SerialNumberList.Count;
                    }
                    );
                }
                else
                {
                    // Product lists with differing batches or dates make the quantity unknown. The
                    // method returns null without further counting.
                    this._boxQuantity = totalBoxQuantity = null;
                    return totalBoxQuantity;
                }
            }

            // A total of zero is stored and returned as null. For example, a carrier whose
            // children all report null ends up null.
            this._boxQuantity = totalBoxQuantity = totalBoxQuantity == 0 ? null : totalBoxQuantity;

            return totalBoxQuantity;
        }

        /// <summary>
        /// Returns this carrier's own lists as soon as it has any, even an empty list, without
        /// descending further. Otherwise it concatenates the children's results. The result is
        /// never null.
        /// </summary>
        public List<MohProductList> GetAllMohProductLists()
        {
            List<MohProductList> allProductLists = new List<MohProductList>();
            List<MohProductList> tempProductList;
            if (this._productList != null)
            {
                allProductLists.AddRange(this._productList);
                return allProductLists;
            }

            if (this._childCarriers != null)
                this._childCarriers.ForEach(carrier =>
                    {
                        if ((tempProductList = carrier.GetAllMohProductLists()) != null)
                        {
                            if (allProductLists == null)
                                allProductLists = new List<MohProductList>();
                            allProductLists.AddRange(tempProductList);
                        }
                    }
                    );
            return allProductLists;
        }

        /// <summary>
        /// Counts serials in this carrier's lists and in all of its descendants. Unlike
        /// RefreshBoxQuantity, it adds both and does not give up on mixed batches.
        /// </summary>
        public int KOCountBoxes()
        {
            int totalBoxQuantity = 0;

            if (_productList != null)
            {
                _productList.ForEach(products => totalBoxQuantity += products == null || products.SerialNumberList == null ? 0 : products.SerialNumberList.Count);
            }

            if (_childCarriers != null)
                _childCarriers.ForEach(carrier => totalBoxQuantity += carrier == null ? 0 : carrier.KOCountBoxes());

            return totalBoxQuantity;
        }

        /// <summary>
        /// Returns the product list describing every box under this carrier, or null if they
        /// disagree. Its own lists must all be Equal to the first one. Each child's result must
        /// then share GTIN and lot with that reference.
        /// </summary>
        public MohProductList GetBoxProductInfo()
        {
            MohProductList product = null;

            if (this._productList != null && this._productList.Count > 0)
            {
                product = this._productList[0];

                if (this._productList.Count > 1)
                {
                    foreach (MohProductList _aProduct in this._productList)
                    {
                        // Any own list that differs in GTIN, lot or dates returns null at once,
                        // and children are not visited.
                        if (!product.Equals(_aProduct))
                            return null;
                    }
                }
            }

            bool isSameBatchGtinAsChildren = true;

            if (this._childCarriers != null && this._childCarriers.Count > 0)
            {
                MohProductList childProduct = null;
                foreach (MohCarrier carrier in this._childCarriers)
                {
                    // Every child is visited even after a mismatch, so descendants still fill in
                    // their own BoxGtin and BoxLotNumber.
                    childProduct = carrier.GetBoxProductInfo();
                    // Without its own lists, the first child's result becomes the reference.
                    // Children returning lists with GTIN G and lot L1 and G and L1 give that list.
                    // A child returning null makes the whole result null.
                    if (product == null)
                        product = childProduct;

                    if (product == null || !product.IsSameBatchGtinAs(childProduct))
                        isSameBatchGtinAsChildren = false;
                }
            }

            // When everything agrees, the GTIN, lot and PO are cached in BoxGtin, BoxLotNumber and
            // the PO field.
            if (product != null && isSameBatchGtinAsChildren)
            {
                this._boxGtin = product.GTIN;
                this._boxLotNumber = product.LotNumber;
                this._poNumber = product.PONumber;
            }

            if (isSameBatchGtinAsChildren)
                return product;
            else
                return null;
        }

        /// <summary>
        /// A carrier with no child carriers gets a product list built from its own GTIN, lot, dates
        /// and serial. A carrier with children groups its box children the way BuildHierarchy does,
        /// then recurses into every child.
        /// </summary>
        public void CreateProduct()
        {
            MohProductList product = null;

            //Box ise
            if (this.ChildCarriers == null || this.ChildCarriers.Count == 0)
            {
                if (this._productList == null)
                    this._productList = new List<MohProductList>();
                // IsProducedFrom requires _isBox, so for a non-box leaf this search never finds a
                // match.
                product = _productList.Find(_product => IsProducedFrom(_product));
                if (product == null)
                {
                    product = new MohProductList() { GTIN = this._gtin, LotNumber = this._lotNumber, PONumber = this._poNumber, ProductionDate = this._productionDate, ExpirationDate = this._expirationDate, SerialNumberList = new List<string>() };
                    product.SerialNumberList.Add(this._serialNumber);
                }

                this._productList.Add(product);
            }
            //Box degilse, alt carrier lari olmasi sebebiyle box olarak yolla
            else
            {
                List<MohCarrier> allChildren = this.ChildCarriers.FindAll(carrier => carrier._isBox == true);

                if (allChildren.Count > 0 && this._productList == null)
                    this._productList = new List<MohProductList>();

                foreach (MohCarrier child in allChildren)
                {
                    product = this._productList.Find(_product => child.IsProducedFrom(_product));
                    if (product == null)
                    {
                        product = new MohProductList() { GTIN = child._gtin, LotNumber = child._lotNumber, PONumber = child._poNumber, ProductionDate = child._productionDate, ExpirationDate = child._expirationDate, SerialNumberList = new List<string>() };
                        this._productList.Add(product);
                    }

                    if (!product.SerialNumberList.Contains(child._serialNumber))
                        product.SerialNumberList.Add(child._serialNumber);
                }

                // All children are visited here, boxes included, so each box leaf also builds its
                // own product list.
                if (ChildCarriers != null)
                    this.ChildCarriers.ForEach(carrier => carrier.CreateProduct());
            }
        }

        /// <summary>
        /// Matches by label parts, whereas Equals matches only by _id.
        /// </summary>
        public bool IsSameGTINSN(MohCarrier carrier)
        {
            return this._gtin == carrier.GTIN && this._serialNumber == carrier.SerialNumber;
        }

        public override string ToString()
        {
            return "GTIN: " + GTIN + " - SERNO: " + SerialNumber;
        }

        public override int GetHashCode()
        {
            return this.GTIN == null ? 0 : this.GTIN.Length;
        }

        public override bool Equals(object obj)
        {
            MohCarrier carrier = obj as MohCarrier;
            // Equality depends only on _id. All carriers left at the default id of 0 compare equal
            // to one another.
            return carrier != null && carrier._id == this._id;
        }

        public System.Xml.XmlDocument ToXml()
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(MohCarrier));
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
            serializer.Serialize(writer, this);

            // The stream is rewound so that XmlDocument.Load reads the serialized carrier from its
            // start.
            stream.Position = 0;
            System.IO.StreamReader reader = new System.IO.StreamReader(stream);
            System.Xml.XmlDocument resultXmlDoc = new System.Xml.XmlDocument();
            resultXmlDoc.Load(reader);

            return resultXmlDoc;
        }
    }
}
