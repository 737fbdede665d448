/*
 * Models a packaging carrier tree that is loaded from database rows and serialized to XML as
 * nested carrier and product elements. The constructors fill flat fields from a SqlDataReader or a
 * DataRow, and both the depth and the package kind come from the FullPath column.
 * BuildParentalLinks then links a flat list into a tree through parent ids. After that, the
 * traversal helpers (ToList, getAllChildCarriers, SelectAll, SelectFirstBox) walk both
 * ChildCarriers and the homogeneous carriers held inside ProductList. CheckAndFixHomogeneity
 * rewrites box quantities from the deepest level upward. GroupByProduct moves homogeneous children
 * into ProductBO entries and UngroupByProduct moves them back, while the GroupByProductPo methods
 * gather descendants into one shared ProductPO list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.EmailXml
{
    /// <summary>
    /// One node of the carrier tree. Only CarrierType, PackageType, Sgtin, SerialNumber,
    /// ChildCarriers and ProductList take part in XML serialization; every other public property is
    /// marked XmlIgnore.
    /// </summary>
    [XmlRoot("carrier")]
    // ReSharper disable once InconsistentNaming
    public class CarrierBO
    {
        private string _itemId = string.Empty;
        private string _serialNumber = string.Empty;
        private string _productId = string.Empty;
        private string _plantId = string.Empty;
        private string _orderId = string.Empty;
        private string _orderType = string.Empty;
        private string _lineId = string.Empty;
        private string _lotNumber = string.Empty;
        private string _poNumber = string.Empty;
        private string _linStu = string.Empty;
        private string _staId = string.Empty;
        /// <summary>
        /// The identity used by Equals, and therefore by List.Contains and RemoveAll on carrier
        /// lists.
        /// </summary>
        private long _id;
        /// <summary>
        /// Null marks a carrier with no parent. IsParentOf and IsChildOf never match it as a child.
        /// </summary>
        private long? _parentId;
        private int? _boxQuantity;
        private int? _unitOfMeasure;
        private string _expiryDate = string.Empty;
        /// <summary>
        /// Cache for FamilySize. It is filled on the first read and not refreshed when the tree
        /// changes later.
        /// </summary>
        private int? _familySize;
        /// <summary>
        /// Stays -1 for carriers built with the parameterless constructor, for example by the XML
        /// serializer. CheckAndFixHomogeneity raises such a level to 1.
        /// </summary>
        private int _level = -1;
        private string _productDescription = string.Empty;
        private List<ProductBO> _productList;
        private List<CarrierBO> _childCarriers;
        private CarrierBO _father;
        /// <summary>
        /// Read back only through BoxProduct, which hides this value unless the carrier is
        /// homogeneous and not a box.
        /// </summary>
        private CarrierBO _boxProduct;
        private ReturnStatus? _status;
        private string _langDisplay;
        private bool _selected;
        private string _keyVal;
        private DateTime _prodDate;
        private DateTime _expiryDateFormat;
        private string _parentQtyuom;
        private string _matTyp;
        
        public CarrierBO() { }

        /// <summary>
        /// ID, IDMST, PNTID, ORDID, LINID, LOTNO, PRODID, ITEMID, SERNO, FullPath, EXPDAT and
        /// QTYBOX are read directly, so a missing column throws. ID and any non-null IDMST must
        /// hold long values because they are unboxed with a cast.
        /// </summary>
        public CarrierBO(SqlDataReader row)
        {
            // Column names are read once so that each optional column can be tested before it is
            // accessed.
            Collection<string> columnnames = BaseRoutine.GetColumnNames(row);
            _id = (long)row["ID"];
            _parentId = row["IDMST"].GetType() == typeof(DBNull) ? (long?)null : (long)row["IDMST"];
            _plantId = row["PNTID"].ToString();
            _orderId = row["ORDID"].ToString();
            _lineId = row["LINID"].ToString();
            _lotNumber = row["LOTNO"].ToString();
            if (columnnames.Contains("PONUMBER"))
            {
                _poNumber = row["PONUMBER"].ToString();
            }
            if (columnnames.Contains("LINSTU"))
            {
                _linStu = row["LINSTU"].ToString();
            }
            if (columnnames.Contains("STAID"))
            {
                _staId = row["STAID"].ToString();
            }
            _productId = row["PRODID"].ToString();
            _itemId = row["ITEMID"].ToString();
            _serialNumber = row["SERNO"].ToString();
            // Level is the character count of FullPath. For example, "3210" gives level 4, so
            // deeper carriers carry longer paths.
            _level = row["FullPath"].ToString().Length;
            // An absent OrdTyp column gives null rather than the empty-string default.
            _orderType = columnnames.Contains("OrdTyp") ? row["OrdTyp"].ToString() : null;
            // A blank EXPDAT gives null. Otherwise the value is parsed with the invariant culture
            // and rewritten as yyyyMMdd, and a value that does not parse throws here.
            _expiryDate = row["EXPDAT"].ToString().Trim().Length < 1 ? null : DateTime.Parse(row["EXPDAT"].ToString().Trim(), CultureInfo.InvariantCulture).ToString("yyyyMMdd");
            // The same EXPDAT value is also kept as a DateTime. A DBNull or unparsable value is
            // swallowed and leaves default(DateTime), which IsProducedFromPo then compares.
            try
            {
                _expiryDateFormat = Convert.ToDateTime(row["EXPDAT"], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // no logging at this point
            }

            // The unit of measure is the last digit of FullPath, but only when the trimmed path
            // holds only the digits 0 to 4. For example, "3210" gives 3210 % 10 = 0, while "3215"
            // fails the pattern and gives null.
            _unitOfMeasure = !(new Regex("^[0-4]+$")).IsMatch(row["FullPath"].ToString().Trim()) ? (int?)null : int.Parse(row["FullPath"].ToString().Trim(), CultureInfo.InvariantCulture) % 10;
            // A DBNull, blank or non-digit quantity gives null; for example " 12 " is trimmed and
            // parsed to 12.
            _boxQuantity = row["QTYBOX"] == DBNull.Value ? (int?)null : !(new Regex(@"^\d+$")).IsMatch(row["QTYBOX"].ToString().Trim()) ? (int?)null : int.Parse(row["QTYBOX"].ToString().Trim(), CultureInfo.InvariantCulture);
            // Without these optional columns the description keeps its empty-string default, and
            // the key value stays null.
            if (columnnames.Contains("MATNAM"))
            {
                _productDescription = row["MATNAM"].ToString();
            }
            if (columnnames.Contains("KEYVAL"))
            {
                _keyVal = row["KEYVAL"].ToString();
            }
            // A production date that fails to convert leaves ProdDate at default(DateTime).
            if (columnnames.Contains("PRODDAT"))
            {
                try
                {
                    _prodDate = Convert.ToDateTime(row["PRODDAT"], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    // no logging at this point
                }
            }
            _parentQtyuom = columnnames.Contains("ParentQtyuom") ? row["ParentQtyuom"].ToString() : null;
            _matTyp = columnnames.Contains("MATTYP") ? row["MATTYP"].ToString() : null;
        }

        /// <summary>
        /// Maps the same columns as the reader constructor, with three differences. Absent optional
        /// columns give null instead of the empty-string default. MATNAM is not read.
        /// ExpiryDateFormat and ProdDate stay at default(DateTime), which affects the expiry
        /// comparisons in the ProductPO matching methods.
        /// </summary>
        public CarrierBO(DataRow row)
        {
            _id = (long)row["ID"];
            _parentId = row["IDMST"].GetType() == typeof(DBNull) ? (long?)null : (long)row["IDMST"];
            _plantId = row["PNTID"].ToString();
            _orderId = row["ORDID"].ToString();
            _lineId = row["LINID"].ToString();
            _lotNumber = row["LOTNO"].ToString();
            _poNumber = row.Table.Columns.Contains("PONUMBER") ? row["PONUMBER"].ToString() : null;
            _linStu = row.Table.Columns.Contains("LINSTU") ? row["LINSTU"].ToString() : null;
            _staId = row.Table.Columns.Contains("STAID") ? row["STAID"].ToString() : null;
            _productId = row["PRODID"].ToString();

            _itemId = row["ITEMID"].ToString();
            _serialNumber = row["SERNO"].ToString();

            _level = row["FullPath"].ToString().Length;
            _orderType = row.Table.Columns.Contains("OrdTyp") ? row["OrdTyp"].ToString() : null;
            // Only an empty string gives null here; the value is trimmed only just before parsing.
            _expiryDate = string.IsNullOrEmpty(row["EXPDAT"].ToString()) ? null : DateTime.Parse(row["EXPDAT"].ToString().Trim(), CultureInfo.InvariantCulture).ToString("yyyyMMdd");
            _unitOfMeasure = !(new Regex("^[0-4]+$")).IsMatch(row["FullPath"].ToString().Trim()) ? (int?)null : int.Parse(row["FullPath"].ToString().Trim(), CultureInfo.InvariantCulture) % 10;
            // DBNull.ToString() is empty, so a null quantity fails the first test and yields null.
            // For example, "5" yields 5 and "5a" yields null.
            _boxQuantity = !string.IsNullOrEmpty(row["QTYBOX"].ToString()) && (new Regex(@"^\d+$")).IsMatch(row["QTYBOX"].ToString().Trim()) ? int.Parse(row["QTYBOX"].ToString().Trim(), CultureInfo.InvariantCulture) : (int?)null;
            _keyVal = row.Table.Columns.Contains("KEYVAL") ? row["KEYVAL"].ToString() : null;
            _parentQtyuom = row.Table.Columns.Contains("ParentQtyuom") ? row["ParentQtyuom"].ToString() : null;
            _matTyp = row.Table.Columns.Contains("MATTYP") ? row["MATTYP"].ToString() : null;
        }

        [XmlIgnore]
        public string PlantId
        {
            get { return _plantId; }
        }

        [XmlIgnore]
        public string OrderType
        {
            get { return _orderType; }
        }

        [XmlIgnore]
        public string OrderId
        {
            get { return _orderId; }
        }

        [XmlIgnore]
        public string LineId
        {
            get { return _lineId; }
        }

        [XmlIgnore]
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        [XmlIgnore]
        public long ID
        {
            get { return _id; }
        }

        [XmlIgnore]
        public long? ParentID
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        [XmlIgnore]
        public string ItemId
        {
            get { return _itemId; }
        }

        [XmlIgnore]
        public int? UnitOfMeasure
        {
            get { return _unitOfMeasure; }
        }

        [XmlIgnore]
        public int? BoxQuantity
        {
            get { return _boxQuantity; }
            set { _boxQuantity = value; }
        }

        /// <summary>
        /// Lazily counts this carrier plus every descendant from ToList. The setter can replace the
        /// cached count.
        /// </summary>
        [XmlIgnore]
        public int FamilySize
        {
            get
            {
                if (!_familySize.HasValue)
                {
                    _familySize = ToList().Count;
                }
                return _familySize.Value;
            }
            set { _familySize = value; }
        }

        /// <summary>
        /// Homogeneous means a positive box quantity. CheckAndFixHomogeneity is what writes these
        /// quantities across the tree.
        /// </summary>
        [XmlIgnore]
        public bool IsHomogeneous
        {
            get { return _boxQuantity.HasValue && (_boxQuantity > 0); }
        }

        [XmlIgnore]
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }

        [XmlIgnore]
        public string LotNumber
        {
            get { return _lotNumber; }
            set { _lotNumber = value; }
        }

        [XmlIgnore]
        public string PONumber
        {
            get { return _poNumber; }
            set { _poNumber = value; }
        }
        [XmlIgnore]
        public string LinStu
        {
            get { return _linStu; }
            set { _linStu = value; }
        }
        [XmlIgnore]
        public string StaId
        {
            get { return _staId; }
            set { _staId = value; }
        }

        [XmlIgnore]
        public int Level
        {
            get { return _level; }
        }

        /// <summary>
        /// The deepest Level among this carrier and all of its descendants, recomputed on every
        /// read.
        /// </summary>
        [XmlIgnore]
        public int MaxLevel
        {
            get { return getMaxLevel(ToList()); }
        }

        [XmlIgnore]
        public string ProductDescription
        {
            get { return _productDescription; }
        }

        /// <summary>
        /// Setting Father also rewrites ParentID to the father's ID, or to null, so the two never
        /// disagree after an assignment.
        /// </summary>
        [XmlIgnore]
        public CarrierBO Father
        {
            get { return _father; }
            set
            {
                _father = value;
                _parentId = _father == null ? (long?)null : _father.ID;
            }
        }

        [XmlIgnore]
        public ReturnStatus? Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                }
            }
        }

        [XmlIgnore]
        public string LangDisplay
        {
            get { return _langDisplay; }
            set
            {
                if (_langDisplay != value)
                    _langDisplay = value;
            }
        }

        [XmlIgnore]
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// A stored box product is returned only while the carrier is homogeneous. Clearing
        /// BoxQuantity therefore hides it without erasing it.
        /// </summary>
        [XmlIgnore]
        public CarrierBO BoxProduct
        {
            get
            {
                // the carrier may be a box (-> 0) so there is no box product is the box itself
                // the carrier could be homogeneous so the box product is a referenced by the BoxProduct property
                return PackageType == PackagesType.Box ? this : (IsHomogeneous ? _boxProduct : null);
            }
            set
            {
                // only if the carrier is homogeneous, we set the BoxProduct property, otherwise it has no signification
                if (PackageType != PackagesType.Box)
                    _boxProduct = value;
            }
        }

        [XmlIgnore]
        public string KeyVal
        {
            get { return _keyVal; }
            set { _keyVal = value; }
        }

        [XmlIgnore]
        public DateTime ProdDate
        {
            get { return _prodDate; }
            set { _prodDate = value; }
        }

        [XmlIgnore]
        public DateTime ExpiryDateFormat
        {
            get { return _expiryDateFormat; }
            set { _expiryDateFormat = value; }
        }

        [XmlIgnore]
        public string ParentQtyuom
        {
            get { return _parentQtyuom; }
        }

        [XmlIgnore]
        public string MatTyp
        {
            get { return _matTyp; }
        }

        /// <summary>
        /// A homogeneous carrier that is not a shipment is written as Sscc, and every other carrier
        /// as Sgtin. The empty setter discards a deserialized value, so the type is always
        /// recomputed.
        /// </summary>
        [XmlAttribute("type")]
        public CarriersType CarrierType
        {
            get { return IsHomogeneous && PackageType != PackagesType.Shipment ? CarriersType.Sscc : CarriersType.Sgtin; }
            set { }
        }

        /// <summary>
        /// The package kind is the unit of measure cast to the enum. A null unit casts a fixed
        /// negative number, so integer checks such as &gt; 0 in BuildParentalLinks treat it as
        /// below every positive kind.
        /// </summary>
        [XmlAttribute("package")]
        public PackagesType PackageType
        {
            get { return (PackagesType)(_unitOfMeasure == null ? -99999 : _unitOfMeasure.Value); }
            set { _unitOfMeasure = (int)value; }
        }

        /// <summary>
        /// The item id attribute is emitted only for Sgtin carriers, because XmlSerializer skips
        /// null attributes. The setter writes the item id regardless of type.
        /// </summary>
        [XmlAttribute("itemid")]
        public string Sgtin
        {
            get { return CarrierType == CarriersType.Sgtin ? _itemId : null; }
            set { _itemId = value; }
        }

        [XmlAttribute("serialno")]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        /// <summary>
        /// Assigning a list makes this carrier the Father of each entry, which also rewrites each
        /// child's ParentID to this ID. Assigning null leaves the former children's links
        /// untouched.
        /// </summary>
        [XmlElement("carrier", typeof(CarrierBO))]
        public List<CarrierBO> ChildCarriers
        {
            get { return _childCarriers; }
            set { if ((_childCarriers = value) != null) _childCarriers.ForEach(carrier => carrier.Father = this); }
        }

        [XmlElement("product", typeof(ProductBO))]
        public List<ProductBO> ProductList
        {
            get { return _productList; }
            set { _productList = value; }
        }

        /// <summary>
        /// True only when the given carrier has a parent id equal to this ID, so a root carrier is
        /// never anyone's child.
        /// </summary>
        public bool IsParentOf(CarrierBO carrier)
        {
            return (carrier._parentId.HasValue) && (_id == carrier._parentId);
        }

        public bool IsChildOf(CarrierBO carrier)
        {
            return (_parentId.HasValue) && (_parentId == carrier._id);
        }

        /// <summary>
        /// Takes from the flat list every carrier whose parent id equals this ID, so the list may
        /// also hold unrelated carriers. A null list sets ChildCarriers to null. A box returns
        /// before changing anything.
        /// </summary>
        public void BuildParentalLinks(List<CarrierBO> carrierList, bool recursive)
        {
            if (PackageType == PackagesType.Box) return; // avoid build child if the carrier is a box, to avoid bugs with subshipping
            ChildCarriers = carrierList == null ? null : carrierList.FindAll(IsParentOf);
            // Recursion happens only when requested, and only when this package value is above 1.
            // It then descends only into children whose value is above 0, so a carrier of value 1
            // gets its direct children linked but not theirs.
            if (!recursive || _childCarriers == null || (int)PackageType <= 1) return;
            _childCarriers.ForEach(carrier =>
            {
                if ((int)carrier.PackageType > 0)
                    carrier.BuildParentalLinks(carrierList, recursive);
            });
        }

        // each carrier can be gathered into a ProductBO object form which the carrier become a child element 
        public void GroupByProduct()
        {
            if (_childCarriers == null) return;
            // Moved children are collected first and removed afterwards, because the child list
            // cannot change while the foreach runs over it.
            var childCarriers = new List<CarrierBO>();

            foreach (CarrierBO child in _childCarriers)
            {
                if (child.IsHomogeneous)
                {
                    ProductBO product = new ProductBO(child);
                    if (_productList == null)
                        _productList = new List<ProductBO>();
                    _productList.Add(product);
                    childCarriers.Add(child);
                }
            }

            // Contains uses the ID-based Equals, so any child sharing an ID with a moved child is
            // removed as well.
            _childCarriers.RemoveAll(childCarriers.Contains);

            foreach (CarrierBO child in _childCarriers)
                child.GroupByProduct();

        }

        /// <summary>
        /// Reverses GroupByProduct. Each product's homogeneous carrier is appended back to
        /// ChildCarriers unless a carrier with the same ID is already there, and the product's
        /// reference is cleared. The product list is then emptied, and every child, restored ones
        /// included, is ungrouped recursively.
        /// </summary>
        public void UngroupByProduct()
        {
            if ((_childCarriers == null || _childCarriers.Count == 0) && (_productList == null || _productList.Count == 0))
            { return; }

            if (_productList != null)
            {
                ProductList.ForEach(product =>
                {
                    if (product != null && product.HomogeneousCarrier != null)
                    {
                        if (_childCarriers == null)
                            _childCarriers = new List<CarrierBO>();
                        if(!_childCarriers.Contains(product.HomogeneousCarrier))
                        _childCarriers.Add(product.HomogeneousCarrier);
                        product.HomogeneousCarrier = null;
                    }
                });
                ProductList.Clear();
            }
            if(_childCarriers != null)
                _childCarriers.ForEach(carrier => carrier.UngroupByProduct());
        }

        /// <summary>
        /// Processes levels from the deepest one up to this carrier's level, so children already
        /// hold corrected quantities when their parents count them. A box is forced to 1. Any other
        /// carrier gets the summed quantity of its homogeneous children, or null when mixed or
        /// childless. Returns only the carriers whose quantity changed. For example, a case holding
        /// two boxes of one lot and product becomes 2, and a pallet with three such cases becomes
        /// 6.
        /// </summary>
        public List<CarrierBO> CheckAndFixHomogeneity()
        {
            List<CarrierBO> carrierList = ToList();
            List<CarrierBO> carriers = null;
            var carriersFixed = new List<CarrierBO>();
            int carriersMaxLevel = getMaxLevel(carrierList);
            // A level below 1, such as the default -1, is raised to 1 so the loop still has a
            // lower bound.
            int level = _level < 1 ? 1 : _level;
            int? numberOfHomogeneousChildren = null;
            // for the current carrier and all its children carrier, we check if box quantities corresponding to the lower part are correctly set homogeneous
            for (var i = carriersMaxLevel; i >= level; i--)
            {
                carriers = selectAll(carrierList, i);

                foreach (CarrierBO carrier in carriers)
                {
                    if (carrier.PackageType == PackagesType.Box)
                    {
                        // box must have homogeneity = 1
                        if (carrier._boxQuantity == null || carrier._boxQuantity != 1)
                        {
                            carrier._boxQuantity = 1;
                            carriersFixed.Add(carrier);
                        }
                        continue;
                    }
                    // This call can throw on an orphan child. It can also set BoxProduct on this
                    // carrier and on its children.
                    numberOfHomogeneousChildren = carrier.CountHomogeneousChildren();

                    if (numberOfHomogeneousChildren != null)
                    {
                        if (carrier._boxQuantity == null || carrier._boxQuantity < 1 || carrier._boxQuantity != numberOfHomogeneousChildren.GetValueOrDefault(0))
                        {
                            carrier._boxQuantity = numberOfHomogeneousChildren.GetValueOrDefault(0);
                            carriersFixed.Add(carrier);
                        }
                    }
                    else
                    {
                        if (carrier._boxQuantity != null)
                        {
                            carrier._boxQuantity = null;
                            carriersFixed.Add(carrier);
                        }
                    }
                }
            }

            return carriersFixed;
        }

        // This method will count the number of box quantity of homogeneous children, which might be on different sub levels.
        // At the same time, it sets the box product for all complete child carriers
        // box products are homogeneous on each carrier even on a different level but have the same box product
        private int? CountHomogeneousChildren()
        {
            if (PackageType == PackagesType.Box) return 1;

            List<CarrierBO> carrierList = getAllChildCarriers();

            if (carrierList == null || carrierList.Count == 0)
                return null;

            int? count = 0;
            CarrierBO carrierBoxProduct = null;
            int i = 0;

            foreach (CarrierBO carrier in carrierList)
            {
                // An orphan has no box product, a null quantity and an empty but non-null child
                // list. Its serial number, and those of up to two ancestors, go into the thrown
                // message.
                if (carrier.BoxProduct == null && (carrier.BoxQuantity == null && carrier.ChildCarriers != null && carrier.ChildCarriers.Count == 0))
                {
                    var message = string.Empty;
                    message = "Orphan Detected :";
                    if (carrier.Father != null && carrier.Father.SerialNumber != null)
                    {
                        if (carrier.Father.Father != null && carrier.Father.Father.SerialNumber != null)
                            message += " Father Level : " + carrier.Father.Father.Level + " SN:" + carrier.Father.Father.ItemId + "/" + carrier.Father.Father.SerialNumber;
                        message += " Father Level : " + carrier.Father.Level + " SN:" + carrier.Father.ItemId + "/" + carrier.Father.SerialNumber;
                    }
                    message += " Orphan Level : " + carrier.Level + " SN :" + carrier.ItemId + "/" + carrier.SerialNumber;
                    throw new Exception(message);
                }

                if (carrier.BoxProduct == null)
                    carrier.BoxProduct = carrier.SelectFirstBox();

                if (i == 0)
                {
                    carrierBoxProduct = carrier.BoxProduct;
                    // Only the first child sets the reference box product; a null quantity on it
                    // counts as 0.
                    count = count + (carrier.BoxQuantity.HasValue ? carrier.BoxQuantity.GetValueOrDefault(0) : 0);
                    i++;
                    continue;
                }

                // A single child with a different box product, or a mixed first child (no box
                // product), makes this carrier mixed, so its box product is cleared and null is
                // returned.
                if (carrierBoxProduct == null || !carrierBoxProduct.IsSameBoxProductAs(carrier.BoxProduct))
                {
                    BoxProduct = null;
                    return null;
                }

                // Nullable addition here means that a later child with a null quantity makes the
                // count null for the rest of the loop. The method then returns null while still
                // storing the box product.
                count = count + carrier.BoxQuantity;
            }
            BoxProduct = carrierBoxProduct;
            return count;
        }

        /// <summary>
        /// Requires both carriers to be boxes with the same lot and product id; serial numbers are
        /// not compared.
        /// </summary>
        private bool IsSameBoxProductAs(CarrierBO carrier)
        {
            return carrier != null && PackageType == PackagesType.Box && carrier.PackageType == PackagesType.Box &&
                carrier._lotNumber == _lotNumber && carrier._productId == _productId;
        }

        /// <summary>
        /// Walks the descendants depth-first through ChildCarriers only, so carriers held inside
        /// ProductList are not visited. productList is the accumulator shared by the whole
        /// recursion.
        /// </summary>
        public void GroupByProductPo(ref List<ProductPO> productList)
        {
            if (_childCarriers == null) return;
            foreach (CarrierBO carrier in _childCarriers)
            {
                // test if carriers is already existing productList  
                var p = new ProductPO(carrier);
                // A carrier that matches no existing entry is added as its own new ProductPO.
                // Otherwise it is appended to the ListCarriers of every matching entry, not just
                // the first one.
                ProductPO testProductPo = productList.Find(product => carrier.IsProducedFromPo(product));

                if (testProductPo == null)
                {
                    productList.Add(p);
                }
                else
                {
                    // the test is positive so we have to add the carrier to the productPO element
                    foreach (ProductPO product in productList)
                    {
                        if (!carrier.IsProducedFromPo(product))
                            continue;

                        if (product.ListCarriers == null)
                            product.ListCarriers = new List<CarrierBO>();
                        product.ListCarriers.Add(carrier);
                    }
                }

                if (carrier.ChildCarriers != null)
                    carrier.GroupByProductPo(ref productList);
            }
        }


        /// <summary>
        /// Works like GroupByProductPo, but builds entries with the second ProductPO constructor
        /// and matches them with IsProducedFromPoAndNeedConvertSSCCProdidToBoxProdid.
        /// </summary>
        public void GroupByProductPoAndNeedConvertSSCCProdidToBoxProdid(ref List<ProductPO> productList)
        {
            if (_childCarriers == null) return;
            foreach (CarrierBO carrier in _childCarriers)
            {
                // test if carriers is already existing productList  
                var p = new ProductPO(carrier, true);
                ProductPO testProductPo = productList.Find(product => carrier.IsProducedFromPoAndNeedConvertSSCCProdidToBoxProdid(product));

                if (testProductPo == null)
                {
                    productList.Add(p);
                }
                else
                {
                    // the test is positive so we have to add the carrier to the productPO element
                    foreach (ProductPO product in productList)
                    {
                        if (!carrier.IsProducedFromPoAndNeedConvertSSCCProdidToBoxProdid(product))
                            continue;

                        if (product.ListCarriers == null)
                            product.ListCarriers = new List<CarrierBO>();
                        product.ListCarriers.Add(carrier);
                    }
                }

                if (carrier.ChildCarriers != null)
                    carrier.GroupByProductPoAndNeedConvertSSCCProdidToBoxProdid(ref productList);
            }
        }

        // comparison used for groupByProductPo method
        public bool IsProducedFromPoAndNeedConvertSSCCProdidToBoxProdid(ProductPO product)
        {
            if (UnitOfMeasure != 0 && IsHomogeneous && BoxProduct != null)
                return (BoxProduct.ProductId == product.ProductId && _lotNumber == product.LotNumber && _expiryDateFormat == product.ExpiryDateFormat);
            else
                return (_productId == product.ProductId && _lotNumber == product.LotNumber && _expiryDateFormat == product.ExpiryDateFormat);
        }

        /// <summary>
        /// All five keys must be equal. Expiry is compared as a DateTime, so a carrier built from a
        /// DataRow, whose expiry is the default value, matches only entries with that same default.
        /// </summary>
        public bool IsProducedFromPo(ProductPO product)
        {
            return (_orderId == product.OrderId && _productId == product.ProductId && _lotNumber == product.LotNumber && _lineId == product.LineId && _expiryDateFormat == product.ExpiryDateFormat);
        }

        /// <summary>
        /// True only when every listed carrier contains a box with the same lot and product as the
        /// first carrier's first box. An empty or null list, or a first carrier with no box, gives
        /// false.
        /// </summary>
        private static bool AreHomogeneous(List<CarrierBO> carrierList)
        {
            CarrierBO currentCarrierBoxProduct;
            if (carrierList == null || carrierList.Count < 1)
                return false;

            bool testOk = false;
            CarrierBO fistCarrierBoxProduct = carrierList[0].SelectFirstBox();

            if (fistCarrierBoxProduct == null)
                return false;

            List<CarrierBO> t = null;
            t = carrierList.FindAll(carrier => ((currentCarrierBoxProduct = carrier.SelectTop1(PackagesType.Box)) != null) && (currentCarrierBoxProduct._lotNumber == fistCarrierBoxProduct._lotNumber) && (currentCarrierBoxProduct._productId == fistCarrierBoxProduct._productId));
            if (t != null && t.Count == carrierList.Count)
                testOk = true;
            return testOk;
        }

        /// <summary>
        /// Relies on the package values ordering the tree. A carrier whose value is below the
        /// requested one returns an empty list without searching its descendants. A match on this
        /// carrier returns it alone.
        /// </summary>
        public List<CarrierBO> SelectAll(PackagesType packageType)
        {
            if (PackageType == packageType) return new List<CarrierBO> { this };
            if ((int)PackageType < (int)packageType) return new List<CarrierBO>();
            return ToList().FindAll(carrier => carrier.PackageType == packageType);
        }

        /// <summary>
        /// Returns the first match in ToList order, which visits each carrier before its children.
        /// </summary>
        public CarrierBO SelectTop1(PackagesType packageType)
        {
            if (PackageType == packageType) return this;
            if ((int)PackageType < (int)packageType) return null;
            return ToList().Find(carrier => carrier.PackageType == packageType);
        }

        /// <summary>
        /// Depth-first search for the first box. Orphan-like children, meaning no box product, a
        /// null quantity and an empty child list, are skipped rather than thrown on. Returns null
        /// when no box is reachable.
        /// </summary>
        public CarrierBO SelectFirstBox()
        {
            if (PackageType == PackagesType.Box) return this;
            CarrierBO box = null;
            List<CarrierBO> children = getAllChildCarriers();
            if (children == null) return box;
            foreach (var carrier in children)
            {
                if (carrier.BoxProduct == null && (carrier.BoxQuantity == null && carrier.ChildCarriers != null && carrier.ChildCarriers.Count == 0))
                {
                    continue;
                }
                if (carrier.PackageType == PackagesType.Box) return carrier;
                if ((box = carrier.SelectFirstBox()) != null) return box;
            }
            return box;
        }

        /// <summary>
        /// Selects by Level depth. It descends only through children whose level is still below the
        /// target, and returns an empty list when this carrier is already deeper than the target.
        /// </summary>
        public List<CarrierBO> SelectAll(int level)
        {
            if (_level == level) return new List<CarrierBO> { this };
            if (_level > level) return new List<CarrierBO>();
            var carrierList = new List<CarrierBO>();
            List<CarrierBO> listOfChildren = getAllChildCarriers();
            if (listOfChildren != null)
            {
                foreach (var carrier in listOfChildren)
                {
                    if (carrier.Level == level) carrierList.Add(carrier);
                    else if (carrier.Level < level) carrierList.AddRange(carrier.SelectAll(level));
                }
            }
            return carrierList;
        }

        private static List<CarrierBO> selectAll(List<CarrierBO> carrierList, int level)
        {
            return carrierList.FindAll(carrier => carrier.Level == level);
        }

        /// <summary>
        /// Max throws on an empty list. ToList always supplies at least the carrier itself.
        /// </summary>
        private static int getMaxLevel(List<CarrierBO> carrierList)
        {
            return carrierList.Max(carrier => carrier._level);
        }

        /// <summary>
        /// Produces a pre-order list: this carrier first, then each child's subtree in turn,
        /// including carriers held inside ProductList. A box yields only itself.
        /// </summary>
        public List<CarrierBO> ToList()
        {
            List<CarrierBO> carrierList;
            if (PackageType == PackagesType.Box) return new List<CarrierBO> { this };
            carrierList = new List<CarrierBO>();
            List<CarrierBO> listOfChildren = getAllChildCarriers();
            carrierList.Add(this);
            if (listOfChildren != null)
            {
                listOfChildren.ForEach(carrier =>
                {
                    if (carrier.PackageType == PackagesType.Box)
                        carrierList.Add(carrier);
                    else
                        carrierList.AddRange(carrier.ToList());
                });
            }

            return carrierList;
        }

        /// <summary>
        /// Combines the direct children from ChildCarriers with the homogeneous carriers held by
        /// ProductList entries. It returns null, not an empty list, when there are none, except
        /// that a box returns an empty list, so callers check for both.
        /// </summary>
        private List<CarrierBO> getAllChildCarriers()
        {
            List<CarrierBO> carrierList;
            if (PackageType == PackagesType.Box) return new List<CarrierBO>();

            carrierList = new List<CarrierBO>();
            if (_childCarriers != null)
                _childCarriers.ForEach(carrier => carrierList.Add(carrier));

            if (_productList != null)
            {
                foreach (ProductBO product in _productList)
                {
                    if (product.HomogeneousCarrier != null)
                        carrierList.Add(product.HomogeneousCarrier);
                }
            }
            return (carrierList.Count == 0) ? null : carrierList;
        }

        /// <summary>
        /// Counts the box carriers in the subtree, including this carrier itself when it is a box.
        /// </summary>
        public int CountBoxQuantity()
        {
            return ToList().Count(carrier => carrier.PackageType == PackagesType.Box); ;
        }

        /// <summary>
        /// For example, a mixed pallet holding one homogeneous case and one mixed case returns the
        /// homogeneous case, followed by whatever the mixed case's children return in turn.
        /// </summary>
        public List<CarrierBO> GetTopHomogeneousCarriers(bool includeShipments)
        {
            var carrierList = new List<CarrierBO>();
            // A carrier with package type 0, or a homogeneous one (a shipment only when shipments
            // are included), is returned as is; any other is split into its children.
            if ((int)PackageType == 0 || (IsHomogeneous && (includeShipments || PackageType != PackagesType.Shipment)))
            {
                carrierList.Add(this);
            }
            else
            {
                var children = getAllChildCarriers();
                if (children != null)
                {
                    foreach (CarrierBO carrier in children)
                    {
                        carrierList.AddRange(carrier.GetTopHomogeneousCarriers(includeShipments));
                    }
                }
            }
            return carrierList;

        }

        /// <summary>
        /// Serializes into memory, then rewinds the stream to position 0 so the XmlDocument loads
        /// from the start of what was just written.
        /// </summary>
        public XmlDocument ToXml()
        {
            var serializer = new XmlSerializer(typeof (CarrierBO));
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            serializer.Serialize(writer, this);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            var document = new XmlDocument();
            document.Load(reader);
            return document;
        }

        /// <summary>
        /// Two carriers are equal whenever their IDs match, whatever their other fields hold.
        /// </summary>
        public override bool Equals(object obj)
        {
            var carrier = obj as CarrierBO;
            return carrier != null && _id == carrier._id;
        }

        public override int GetHashCode()
        {
            return ItemId.Length;
        }

        /// <summary>
        /// Produces the package kind's enum name followed by item id and serial number, for example
        /// "Box: item/serial".
        /// </summary>
        public override string ToString()
        {
            return PackageType + ": " + ItemId + "/" + SerialNumber;
        }
    }
}
