using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows;
using System.Globalization;
using System.Text.RegularExpressions;


namespace EVTAVAN.ARC.Engine.BusinessObjects
{
    /// <summary>
    /// Reply for container info from method ItemScan
    /// </summary>
    public class InfoPackHeader
    {
        /// <summary>
        /// Fields are set only by the SqlDataReader constructor; the parameterless constructor
        /// leaves them at default values.
        /// </summary>
        private Boolean exist;
        private string itemId;
        private string itemIdmst;
        private int qtyBox;
        private Boolean isHomogene;
        private string qtyUom;
        private string linStu;
        private string boxGtin;
        private string boxGtinZero;
        private string boxLotNo;
        private DateTime boxExpDat;
        private string boxOrdTyp;
        private string boxOrdId;
        private string boxOrdIdSplit;
        private string boxOrdLine;
        private string boxOrdStatus;
        private string itemMst;
        private string sernoMst;
        private string qtyTra;
        private string staId;
        private string contenair;
        private string matId;
        
        private string id;
        private string idMST;
        /// <summary>
        /// TRUE if fill from SqlReader
        /// </summary>
        public Boolean Exist
        {
            get
            {
                return exist;
            }
        }
        /// <summary>
        /// ItemId if box is not Homogéne
        /// </summary>
        public string ItemId
        {
            get
            {
                return itemId;
            }
        }
        /// <summary>
        /// ItemId master from OrderLine if box is not Homogene (no relation)
        /// </summary>
        public string ItemIdMst
        {
            get
            {
                return itemIdmst;
            }
        }
        /// <summary>
        /// Qty of ItemId or ContainerId if box homogène else collection of Items 
        /// </summary>
        public int QtyBox
        {
            get
            {
                return qtyBox;
            }
        }
        /// <summary>
        /// true if box is homogène else false 
        /// </summary>
        public Boolean IsHomogene
        {
            get
            {
                return isHomogene;
            }
        }
        /// <summary>
        /// information of box contenair 
        /// </summary>
        public string QtyUom
        {
            get
            {
                return qtyUom;
            }
            internal set
            {
                // Only a single digit from 0 to 5 is accepted after trimming; a null value throws
                // on Trim.
                Regex regExp = new Regex("^[0-5]$");

                if (regExp.IsMatch(value.Trim()))
                {
                    qtyUom = value.Trim();
                    int iQtyUom = Convert.ToInt32(qtyUom, System.Globalization.CultureInfo.InvariantCulture);
                    // Contenair is derived from the unit of measure, so it changes whenever QtyUom
                    // is set.
                    contenair = BaseRoutine.globTypeBox(iQtyUom);
                }
                else
                {
                    throw new ArgumentException("Invalid UOM " + value);
                }
            }
        }
        /// <summary>
        /// status of box O=open (Stock IN), C=Close (Picking), T=Transit 
        /// </summary>
        public string LinStu
        {
            get
            {
                return linStu;
            }
        }
        /// <summary>
        /// GTIN EAN without checksum for this box 
        /// </summary>
        public string BoxGtin
        {
            get
            {
                return boxGtin;
            }
        }
        /// <summary>
        /// GTIN14 with checksum for this box 
        /// </summary>
        public string BoxGtinZero
        {
            get
            {
                return boxGtinZero;
            }
        }
        /// <summary>
        /// LotNo for this box 
        /// </summary>
        public string BoxLotNo
        {
            get
            {
                return boxLotNo;
            }
        }
        /// <summary>
        /// BBD date for this box 
        /// </summary>
        public DateTime BoxExpDat
        {
            get
            {
                return boxExpDat;
            }
        }
        /// <summary>
        /// Order type 
        /// </summary>
        public string BoxOrdTyp
        {
            get
            {
                return boxOrdTyp;
            }
        }
        /// <summary>
        /// Order Id
        /// </summary>
        public string BoxOrdId
        {
            get
            {
                return boxOrdId;
            }
        }
        /// <summary>
        /// Order split of this box
        /// </summary>
        public string BoxOrdIdSplit
        {
            get
            {
                return boxOrdIdSplit;
            }
        }
        /// <summary>
        /// IFLIN of command
        /// </summary>
        public string BoxOrdLine
        {
            get
            {
                return boxOrdLine;
            }
        }
        /// <summary>
        /// Order status
        /// </summary>
        public string BoxOrdStatus
        {
            get
            {
                return boxOrdStatus;
            }
        }
        /// <summary>
        /// Mrp article minimum unit , no relation with this container
        /// </summary>
        public string ItemMst
        {
            get
            {
                return itemMst;
            }
        }
        /// <summary>
        /// Serial number minimum unit , no relation with this container
        /// </summary>
        public string SernoMst
        {
            get
            {
                return sernoMst;
            }
        }
        /// <summary>
        /// QTYTRA read in WIP table 
        /// </summary>
        public string QtyTra
        {
            get
            {
                return qtyTra;
            }
            set
            {
                qtyTra = value;
            }
        }
        /// <summary>
        /// Status of box in stock O=open (Stock IN), C=Close (Picking), T=Transit 
        /// </summary>
        public string StaId
        {
            get
            {
                return staId;
            }
        }
        public string Contenair
        {
            get
            {
                return contenair;
            }
        }
        /// <summary>
        /// ID of MATID or MATEXT table
        /// </summary>
        public string MatId
        {
            get
            {
                return matId;
            }
        }
        /// <summary>
        /// Database Id of box AWMSSTO table
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }
        /// <summary>
        /// ID of MST  table
        /// </summary>
        public string IdMST
        {
            get
            {
                return idMST;
            }
        }
        /// <summary>
        /// Constructor for an empty InfoPackHeader (acts like a NULL NfoPackHeader)
        /// </summary>
        public InfoPackHeader()
        {
        }
        /// <summary>
        /// Set filed from correct SqlReader
        /// </summary>
        /// <param name="sqlrequest"></param>
        public InfoPackHeader(SqlDataReader sqlrequest)
        {
            // Reads only the first row; a reader with no rows throws, while a row whose IFEXIST is
            // not "Y" leaves Exist false with every field at its default.
            if (sqlrequest.HasRows)
            {
                sqlrequest.Read();
                if (sqlrequest["IFEXIST"].ToString() == "Y")
                {
                    exist = true;
                    //Box homogener 
                    string txtQtyBox = sqlrequest["QTYBOX"] == null ? null : sqlrequest["QTYBOX"].ToString();
                    // The unit of measure is set before the homogeneity checks because the qtyUom
                    // == "0" test below relies on it.
                    QtyUom = sqlrequest["QTYUOM"] == null ? null : sqlrequest["QTYUOM"].ToString();

                    // An empty QTYBOX marks a mixed box with quantity 0.
                    if (string.IsNullOrEmpty(txtQtyBox))
                    {
                        //qtybox isn't fill, box not homogen
                        isHomogene = false;
                        txtQtyBox = "0";
                    }
                    else
                        isHomogene = true;
                    // Unit of measure "0" means a single piece, so it overrides the checks above:
                    // homogeneous with a quantity of 1.
                    if (qtyUom == "0")
                    {
                        //piece box
                        isHomogene = true;
                        txtQtyBox = "1";
                    }
                    qtyBox = Convert.ToInt32(txtQtyBox, System.Globalization.CultureInfo.InvariantCulture);
                    linStu = sqlrequest["LINSTU"] == null ? null : sqlrequest["LINSTU"].ToString();
                    boxLotNo = sqlrequest["LOTNO"] == null ? null : sqlrequest["LOTNO"].ToString();
                    boxGtin = sqlrequest["GTINCHILD"] == null ? null : sqlrequest["GTINCHILD"].ToString();
                    // A 14-digit GTIN that does not start with 0 is rebuilt as "0" plus digits 2
                    // to 13 and then given a new check digit; for example 1 + 12 digits + check
                    // becomes 0 + the same 12 digits + a recomputed check.
                    if (isHomogene && boxGtin.Length == 14 && boxGtin.Substring(0, 1) != "0")
                    {
                        boxGtinZero = BaseRoutine.AddGS1CheckDigit("0" + boxGtin.Substring(1, 12));
                    }
                    else
                    {
                        boxGtinZero = boxGtin;
                    }
                    // Mixed boxes never expose a GTIN or lot, even when the row supplies them.
                    if (!isHomogene)
                    {
                        boxGtin = "";
                        boxGtinZero = "";
                        boxLotNo = "";
                    }
                    //box expdat is not notnull
                    if (!string.IsNullOrEmpty(sqlrequest["EXPDAT"].ToString()))
                    {
                        boxExpDat = Convert.ToDateTime(sqlrequest["EXPDAT"], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    boxOrdTyp = sqlrequest["ORDTYP"] == null ? null : sqlrequest["ORDTYP"].ToString();
                    boxOrdId = sqlrequest["ORDID"] == null ? null : sqlrequest["ORDID"].ToString();
                    boxOrdIdSplit = sqlrequest["ORDSPLIT"] == null ? null : sqlrequest["ORDSPLIT"].ToString();
                    boxOrdLine = sqlrequest["LINID"] == null ? null : sqlrequest["LINID"].ToString();
                    boxOrdStatus = sqlrequest["STAIDOR"] == null ? null : sqlrequest["STAIDOR"].ToString();

                    itemMst = sqlrequest["ITEMMST"] == null ? null : sqlrequest["ITEMMST"].ToString();
                    sernoMst = sqlrequest["SERNOMST"] == null ? null : sqlrequest["SERNOMST"].ToString();

                    qtyTra = sqlrequest["QTYTRA"] == null ? null : sqlrequest["QTYTRA"].ToString();
                    staId = sqlrequest["STAID"] == null ? null : sqlrequest["STAID"].ToString();
                    matId = sqlrequest["MATID"] == null ? null : sqlrequest["MATID"].ToString();

                    id = sqlrequest["ID"] == null ? null : sqlrequest["ID"].ToString();
                    idMST = sqlrequest["IDMST"] == null ? null : sqlrequest["IDMST"].ToString();
                }
            }
            else
            {
                throw new ArcException("Proc Item scan NO hash" + sqlrequest);
            }
        }
    }
}
