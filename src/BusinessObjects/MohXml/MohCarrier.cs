/*
 * Models one node of a packaging hierarchy read from database rows and serialised as nested
 * "carrier" elements. Each node is built from a SqlDataReader row. BuildHierarchy, called on a
 * root with the flat list of all rows, attaches children by parent id. It keeps non-box children
 * as nested carriers and folds box rows into MohProductList groups of serial numbers, recursing
 * down the tree. RefreshBoxQuantity, CountBoxes, GetBoxProductInfo and GetAllMohProductLists then
 * walk the finished tree. The ID, Father and ChildCarriers setters keep parent ids and levels
 * consistent between nodes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;


namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml
{
    #region MOH xml output

    /// <summary>
    /// Only carrierLabel, containerType, nested carriers and product lists reach the XML; all other
    /// properties are XmlIgnore.
    /// </summary>
    [XmlRoot("carrier")]
    public class MohCarrier
    {
        #region fields

        private long _id = 0;
        private long? _parentId = null;
        private bool _isBox;
        /// <summary>
        /// Box-level children live in _productList as grouped serial numbers, while all other
        /// children stay as full nodes in _childCarriers.
        /// </summary>
        private List<MohProductList> _productList;
        private List<MohCarrier> _childCarriers;
        /// <summary>
        /// Depth in the tree: 0 for a root made by the parameterless constructor, the FullPath
        /// length for a row-built node, and parent level + 1 once Father is assigned.
        /// </summary>
        private int? _level;
        private string _poNumber = null;
        private string _boxGtin = string.Empty;
        private string _boxLotNumber = string.Empty;

        /// <summary>
        /// Changing the id re-assigns Father on every existing child, so their ParentID follows the
        /// new value.
        /// </summary>
        [XmlIgnore]
        public long ID { get { return this._id; } set { if (this._id != value) { this._id = value; if (this._childCarriers != null)this._childCarriers.ForEach(child => child.Father = this); } } }
        [XmlIgnore]
        public long? ParentID { get { return this._parentId; } set { if (this._parentId != value) this._parentId = value; } }

        private string _gtin = string.Empty;
        [XmlIgnore]
        public string GTIN
        {
            get { return this._gtin; }
            set { this._gtin = value; }
        }

        private string _serialNumber = string.Empty;
        [XmlIgnore]
        public string PONUMBER
        {
            get { return this._poNumber; }
            set { this._poNumber = value; }
        }

        [XmlIgnore]
        public string SerialNumber
        {
            get { return this._serialNumber; }
            set { this._serialNumber = value; }
        }

        private string _lotNumber = string.Empty;

        /// <summary>
        /// GTIN and serial number reach the XML only through this combined label. Serialising
        /// composes it with BarCode, and deserialising splits it back into both fields.
        /// </summary>
        [XmlAttribute("carrierLabel")]
        public string CarrierLabel
        {
            get
            {
                return new BarCode { GTIN = this._gtin, SerialNumber = this._serialNumber }.ToString();
            }
            set
            {
                BarCode temp = new BarCode(value);
                this._gtin = temp.GTIN;
                this._serialNumber = temp.SerialNumber;
            }
        }

        private string _expirationDate = string.Empty;

        /// <summary>
        /// Only affects the container type of code "4", choosing T instead of P.
        /// </summary>
        [XmlIgnore]
        public bool IsTransportShippingPackaging { get; set; }
        private string _containerType = string.Empty;
        [XmlAttribute("containerType")]
        public string ContainerType
        {
            // Maps the quantity-of-measure code to a letter: "0" B, "1" S, "2" C, "3" P, and "4" T
            // or P depending on IsTransportShippingPackaging. A null or unknown code falls to
            // default and gives P.
            get
            {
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

                        if (IsTransportShippingPackaging)
                        {
                            return MohCarrierFormatPTS.T.ToString();
                        }
                        else
                        {
                            return MohCarrierFormatPTS.P.ToString();
                        }
                    default:
                        return MohCarrierFormatPTS.P.ToString();

                }
            }
            // Reverses the getter's mapping, and any unrecognised letter is stored as code "4".
            // For example, setting "X" stores "4", which reads back as T only when
            // IsTransportShippingPackaging is set and otherwise as P.
            set
            {
                if (value == MohCarrierFormatPTS.B.ToString())
                {
                    this._qtyuom = "0";
                }
                else if (value == MohCarrierFormatPTS.S.ToString())
                {
                    this._qtyuom = "1";
                }
                else if (value == MohCarrierFormatPTS.C.ToString())
                {
                    this._qtyuom = "2";
                }
                else if (value == MohCarrierFormatPTS.P.ToString())
                {
                    this._qtyuom = "3";
                }
                else if (value == MohCarrierFormatPTS.T.ToString())
                {
                    this._qtyuom = "4";
                }
                else
                {
                    this._qtyuom = "4";
                }

                this._containerType = value;
            }
        }

        private int _familySize = 1;
        private int? _boxQuantity = null;
        [XmlIgnore]
        public int? BoxQuantity
        {
            get { return _boxQuantity; }
            set { _boxQuantity = value; }
        }

        #endregion fields
        #region properties

        /// <summary>
        /// Assigning a list makes this node the Father of each entry, which updates their parent id
        /// and level. The list must be non-null because ForEach runs on it.
        /// </summary>
        [XmlElement("carrier", typeof(MohCarrier))]
        public List<MohCarrier> ChildCarriers
        {
            get { return this._childCarriers; }
            set
            {
                this._childCarriers = value;
                this._childCarriers.ForEach(carrier => carrier.Father = this);
            }
        }

        [XmlElement("productList", typeof(MohProductList))]
        public List<MohProductList> ProductList
        {
            get { return this._productList; }
            set { this._productList = value; }
        }
        [XmlIgnore]
        public int FamilySize
        {
            get { return this._familySize; }
            set { this._familySize = value; }
        }

        private MohCarrier _father = null;

        /// <summary>
        /// The value must be non-null, because its _id is read first. The level becomes the
        /// father's level + 1, with a null father level counted as 0. For example, a father at
        /// level 2 puts this node at 3.
        /// </summary>
        [XmlIgnore]
        public MohCarrier Father
        {
            get { return this._father; }
            set
            {
                this._father = value;
                this._parentId = value._id;
                this._level = this._father != null ? (this._father._level ?? 0) + 1 : 0;
            }
        }

        /// <summary>
        /// An explicit code wins: "0" Box, "1" Shrink, "2" Case, "3" Pallet, anything else
        /// Shipment. Without a code, a level-0 node is a Shipment. A node with exactly one product
        /// list and no child carriers is a Shrink. Anything else is a Case.
        /// </summary>
        [XmlIgnore]
        public MohCarrierFormat CarrierFormat
        {
            get
            {
                if (!string.IsNullOrEmpty(this._qtyuom))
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
                else
                {
                    if (this._level == 0)
                        return MohCarrierFormat.Shipment;
                    if (this._productList != null && this._productList.Count == 1 && (this._childCarriers == null || this._childCarriers.Count == 0))
                        return MohCarrierFormat.Shrink;
                    return MohCarrierFormat.Case;
                }
            }
        }

        /// <summary>
        /// BoxGtin and BoxLotNumber stay empty until GetBoxProductInfo finds uniform box content
        /// under this node.
        /// </summary>
        [XmlIgnore]
        public string BoxGtin
        {
            get { return this._boxGtin; }
        }
        [XmlIgnore]
        public string BoxLotNumber
        {
            get { return this._boxLotNumber; }
        }

        /// <summary>
        /// Null unless the row has a QTYUOM column or ContainerType is assigned; null sends
        /// CarrierFormat to its level-based rules.
        /// </summary>
        private string _qtyuom = null;

        private string _productionDate = null;

        #endregion properties

        #region methods

        public MohCarrier()
        {
            this._level = 0;
        }

        /// <summary>
        /// ID must arrive as a 64-bit integer for the cast to succeed. PONUMBER and QTYUOM are
        /// optional and read only when the column-name list contains them.
        /// </summary>
        public MohCarrier(SqlDataReader row, bool isTransportShippingPackaging)
        {
            this.IsTransportShippingPackaging = isTransportShippingPackaging;
            var columns = BaseRoutine.GetColumnNames(row);

            _id = (long)row["ID"];
            // A database null parent makes this row a root that IsChildOf never matches.
            this._parentId = row["IDMST"].GetType() == typeof(System.DBNull) ? (long?)null : (long?)row["IDMST"];
            this._gtin = row["ITEMID"].ToString();
            this._serialNumber = row["SERNO"].ToString();

            this._lotNumber = row["LOTNO"].ToString();
            if (columns.Contains("PONUMBER"))
            {
                this._poNumber = row["PONUMBER"].ToString();
            }
            // A blank expiry becomes null; otherwise it is parsed with the invariant culture and
            // rewritten as yyyy-MM-dd.
            _expirationDate = (row["EXPDAT"].ToString().Trim().Length < 1) ? null : DateTime.Parse(row["EXPDAT"].ToString().Trim(), CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
            // A FullPath ending in "0" marks a box row, and the path length sets the initial
            // level. For example, FullPath "120" gives a box at level 3.
            this._isBox = row["FullPath"].ToString().EndsWith("0", StringComparison.OrdinalIgnoreCase);
            this._level = row["FullPath"].ToString().Length;

            if (columns.Contains("QTYUOM"))
            {
                this._qtyuom = row["QTYUOM"].ToString();
            }
        }

        /// <summary>
        /// Scans the whole flat list for this node's children on every call, so a recursive build
        /// costs roughly nodes times list size. For example, a case with PO "P1" over two boxes
        /// sharing GTIN and lot (serials S1, S2) plus one pallet child gets one product list
        /// holding [S1, S2] and ChildCarriers [pallet].
        /// </summary>
        public void BuildHierarchy(List<MohCarrier> carrierList, bool recursive)
        {
            List<MohCarrier> childs = carrierList.FindAll(carrier => carrier.IsChildOf(this));
            foreach (var item in childs)
            {
                // A child without its own PO inherits the parent's before grouping. This makes the
                // PO part of the grouping key and lets it pass further down when the child is
                // built recursively.
                if (string.IsNullOrEmpty(item._poNumber))
                {
                    item._poNumber = this._poNumber;
                }
            }
            // Going through the property setter re-parents each non-box child, replacing its
            // FullPath-based level with this level + 1.
            this.ChildCarriers = childs.FindAll(carrier => !carrier._isBox);
            
             childs = childs.FindAll(carrier => carrier._isBox);
            // A list is created only when box children exist, so a node without boxes keeps a null
            // _productList.
            if (childs.Count > 0 && this._productList == null)
                this._productList = new List<MohProductList>();

            MohProductList currentProductList = null;
            foreach (MohCarrier carrier in childs)
            {
                // Boxes matching an existing group's GTIN, batch, production date and PO join it;
                // otherwise a new group starts from this box's values.
                currentProductList = this._productList.Find(product => carrier.IsProducedFrom(product));
                if (currentProductList == null)
                {
                    currentProductList = new MohProductList
                    {
                        GTIN = carrier._gtin,
                        LotNumber = carrier._lotNumber,
                        PONumber = carrier._poNumber,
                        ProductionDate = carrier._productionDate,
                        ExpirationDate = carrier._expirationDate,
                        SerialNumberList = new List<string>()
                    };
                    this._productList.Add(currentProductList);
                }
                // A serial number already in the group is not added twice.
                if (!currentProductList.SerialNumberList.Contains(carrier._serialNumber))
                    currentProductList.SerialNumberList.Add(carrier._serialNumber);
            }

            // Only non-box children recurse; boxes end as serial entries and need no hierarchy of
            // their own.
            if (recursive)
                if (this.ChildCarriers != null)
                    this.ChildCarriers.ForEach(carrier => carrier.BuildHierarchy(carrierList, recursive));
        }

        private bool IsChildOf(MohCarrier carrier)
        {
            return (this._parentId.HasValue && this._parentId == carrier._id);
        }

        /// <summary>
        /// Expiry is not part of the key, so a group keeps the expiry of the first box that created
        /// it.
        /// </summary>
        private bool IsProducedFrom(MohProductList product)
        {
            return this._isBox &&
                this._gtin == product.GTIN &&
                this._lotNumber == product.LotNumber &&
                this._productionDate == product.ProductionDate &&
                this._poNumber == product.PONumber;
        }

        /// <summary>
        /// Sums the quantities of child subtrees, with null counted as 0, then adds the serial
        /// counts of this node's own groups. If its own groups are not all equal by
        /// MohProductList's equality, the node stores null and returns at once, dropping the child
        /// total, although children were already refreshed. A total of 0 is stored as null. For
        /// example, two child cases with 3 and 2 boxes and no own groups give 5.
        /// </summary>
        public int? RefreshBoxQuantity()
        {
            int? totalBoxQuantity = 0;
            if (this._childCarriers != null)
            {
                foreach (MohCarrier carrier in this._childCarriers)
                    totalBoxQuantity = totalBoxQuantity + (carrier.RefreshBoxQuantity() ?? 0);
            }
            if (this._productList != null && this._productList.Count > 0)
            {
                if (this._productList.Distinct().Count() != 1)
                {
                    this._boxQuantity = null;
                    return null;
                }
                this._productList.ForEach(products => totalBoxQuantity += (products.SerialNumberList == null ? 0 : products.SerialNumberList.Count));
            }
            this._boxQuantity = totalBoxQuantity == 0 ? null : totalBoxQuantity;
            return this._boxQuantity;
        }

        /// <summary>
        /// Collects depth first: this node's groups first, then each child subtree in order. The
        /// result holds the same group instances and is never null.
        /// </summary>
        public List<MohProductList> GetAllMohProductLists()
        {
            List<MohProductList> allProductLists = new List<MohProductList>();
            if (this._productList != null)
                allProductLists.AddRange(this._productList);


            if (this._childCarriers != null)
                this._childCarriers.ForEach(
                    carrier =>
                    {
                        List<MohProductList> tempProductList = carrier.GetAllMohProductLists();
                        if (tempProductList != null)
                        {
                            if (allProductLists == null)
                                allProductLists = new List<MohProductList>();
                            allProductLists.AddRange(tempProductList);
                        }
                    });

            return allProductLists;
        }

        /// <summary>
        /// Counts every serial number in the subtree without checking uniformity and never returns
        /// null. For example, groups of 2 and 3 serials plus a child holding 4 give 9.
        /// </summary>
        public int CountBoxes()
        {
            int totalBoxQuantity = 0;
            if (this._productList != null)
                this._productList.ForEach(
                    products => totalBoxQuantity += (products != null && products.SerialNumberList != null ? products.SerialNumberList.Count : 0));
            if (this._childCarriers != null)
                this._childCarriers.ForEach(carrier => totalBoxQuantity += carrier == null ? 0 : carrier.CountBoxes());
            return totalBoxQuantity;
        }

        /// <summary>
        /// Returns one group describing all boxes below this node, or null when contents differ.
        /// All of this node's own groups must be equal to the first, and each child's result must
        /// pass IsSameBatchGtinAs against the reference. On success it records the group's GTIN,
        /// batch and PO on this node; children cache their own values during the recursive calls.
        /// </summary>
        public MohProductList GetBoxProductInfo()
        {
            MohProductList returnValue = null;
            // Stays true when there are no children, so a node with only uniform own groups
            // returns its first group.
            bool allTheSame = true;
            if (this._productList != null && this._productList.Count > 0)
            {
                returnValue = this._productList[0];
                if (this._productList.Count > 1)
                {
                    foreach (MohProductList item in this._productList)
                    {
                        if (!returnValue.Equals(item))
                            return null;
                    }
                }
            }

            if (this._childCarriers != null && this._childCarriers.Count > 0)
            {
                MohProductList resultProduct = null;
                foreach (MohCarrier carrier in this._childCarriers)
                {
                    resultProduct = carrier.GetBoxProductInfo();
                    // With no own groups, the first child's result becomes the reference for the
                    // remaining children.
                    if (returnValue == null)
                        returnValue = resultProduct;
                    // When both this node and the first child yield null, the content is treated
                    // as mixed.
                    if (returnValue == null || !returnValue.IsSameBatchGtinAs(resultProduct))
                        allTheSame = false;
                }
            }
            // On success the PO number is overwritten with the group's PO as well as setting
            // BoxGtin and BoxLotNumber.
            if (returnValue != null && allTheSame)
            {
                this._boxGtin = returnValue.GTIN;
                this._boxLotNumber = returnValue.LotNumber;
                this._poNumber = returnValue.PONumber;
            }
            return allTheSame ? returnValue : null;
        }

        #endregion methods
        #region overrides

        public override string ToString()
        {
            return "GTIN: " + this._gtin + " - SERNO: " + this._serialNumber;
        }

        public override int GetHashCode()
        {
            return this._gtin == null ? 0 : this._gtin.Length;
        }

        /// <summary>
        /// Identity is the database id alone, so two nodes with the same ID are equal whatever
        /// their GTIN or contents.
        /// </summary>
        public override bool Equals(object obj)
        {
            var entity = obj as MohCarrier;
            return entity != null && entity._id == this._id;
        }

        #endregion overrides

        /// <summary>
        /// Serialises this node with its whole subtree (nested carriers and product lists) into a
        /// memory stream. It then rewinds to position 0 so the reader parses the output from its
        /// start into an XmlDocument.
        /// </summary>
        public XmlDocument ToXml()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MohCarrier));

            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            serializer.Serialize(writer, this);
            
            stream.Position = 0;
            StreamReader reader = new StreamReader(stream);

            XmlDocument document = new XmlDocument();
            document.Load(reader);

            return document;
        }
    }

    #endregion MOH xml output
}
