/*
 * Builds parameterized SQL Server queries and returns them as SqlParam objects holding the SQL
 * text and its parameter array; no method here opens a connection or runs a query. Rows in
 * AWMSTUTR and AWMSTUTR_TEMP form a hierarchy: IDMST holds the ID of the parent row. The queries
 * read the top-level items of an order, the children of one parent, or a single parent row. Each
 * static method builds its parameters, appends optional clauses only for non-empty arguments, then
 * sets SqlString and calls SetSqlCustParameter, so calls share no state. Two more queries read
 * AWMSTUTR_SUP by ID and a WDCBOMDT/WDCBOMHD join.
 */
using EVTAVAN.ARC.Engine;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Lists the active items of one order line and leaves out rows whose STAID is 'DEL', with
        /// each row's parent shown in PACK. ORDID and LINID are matched exactly, and child rows are
        /// kept, so packed and unpacked items both appear.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_DEL( string parTop, string parPntid, string parOrdtyp, string parOrdSplit, string parLinId, string parSerNoFrom, string parSerNoTo)
        {
            SqlParam result = new SqlParam();

            // Parameters are bound by name, so this array does not need to follow their order in
            // the SQL text. parTop is a string placed in an Int parameter, so it must hold text
            // that converts to an integer when the command runs.
            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    // Size limits what is sent: SqlClient truncates longer text to 6 characters,
                    // so a longer plant code is cut rather than rejected.
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parOrdSplit",
                    Value = parOrdSplit,
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 24
                },
                new SqlParameter()
                {
                    ParameterName ="@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                },
                new SqlParameter()
                {
                    ParameterName ="@parLinId",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parLinId
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoFrom",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoFrom
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoTo",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoTo
                },
                new SqlParameter()
                {
                    ParameterName ="@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
            };

            string strSql = "";

            // When IDMST is null the row has no parent and PACK is '/'. Otherwise the correlated
            // subquery reads the parent row in the same plant and joins its ITEMID and SERNO, so a
            // parent with ITEMID 'BOX' and SERNO '0007' gives 'BOX/0007'. SN joins the row's own
            // ITEMID and SERNO the same way. A parTop of "0" returns no rows here, unlike the pack
            // queries below.
            strSql = "select top (@parTop) ID, (ITEMID + '/' + SERNO) AS SN ,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR as AW2 where AW2.PNTID = @parPntid and AW2.ID = AW1.IDMST) end) as PACK , QTYUOM, QTYBOX , STAID, MATTYP from AWMSTUTR as AW1 ";
            strSql += " where AW1.PNTID = @parPntid ";
            strSql += " and AW1.ORDTYP = @parOrdtyp  and AW1.ORDID = @parOrdSplit ";
            strSql += " and AW1.LINID = @parLinId";
            // Each serial bound is added to the text only when it is given; its parameter stays in
            // the array either way. SERNO is compared as text, so with a lower bound of '5' the
            // serial '10' is excluded, because '1' sorts before '5'.
            if (!string.IsNullOrEmpty(parSerNoFrom))
            {
                strSql += " and AW1.SERNO >=@parSerNoFrom ";
            }
            if (!string.IsNullOrEmpty(parSerNoTo))
            {
                strSql += " and AW1.SERNO <=@parSerNoTo ";
            }
            // ACTIVE = 1 applies as well, so inactive rows are left out whatever their STAID.
            strSql += " and AW1.ACTIVE = 1 and AW1.STAID <> 'DEL'";
            // SQL Server puts null IDMST values first in ascending order, so top-level items come
            // before children. Children of the same parent are grouped together and sorted by
            // serial.
            strSql += " ORDER BY AW1.IDMST, AW1.SERNO ASC ";

            // The method only fills the SqlParam; running the query is left to the caller.
            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Has the same shape as the line query above but reads AWMSTUTR_TEMP and keeps only rows
        /// without a parent. Because IDMST is null on every returned row, PACK is '/' for each of
        /// them.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_ExpectedItem(string parTop, string parPntid, string parOrdtyp, string parOrdSplit, string parLinId, string parSerNoFrom, string parSerNoTo)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parOrdSplit",
                    Value = parOrdSplit,
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 24
                },
                new SqlParameter()
                {
                    ParameterName ="@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                },
                new SqlParameter()
                {
                    ParameterName ="@parLinId",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parLinId
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoFrom",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoFrom
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoTo",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoTo
                },
                new SqlParameter()
                {
                    ParameterName ="@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
            };

            string strSql = "";
            // The SERNO alias here holds the joined ITEMID/SERNO text, not the bare serial column,
            // so callers reading SERNO get the combined value.
            strSql = "select top (@parTop) ID, (ITEMID + '/' + SERNO) AS SERNO ,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR_TEMP as AW2 where AW2.PNTID = @parPntid and AW2.ID = AW1.IDMST) end) as PACK , QTYUOM, QTYBOX , STAID from AWMSTUTR_TEMP as AW1 ";
            strSql += " where AW1.PNTID = @parPntid ";
            strSql += " and AW1.ORDTYP = @parOrdtyp  and AW1.ORDID = @parOrdSplit ";
            strSql += " and AW1.IDMST is null";
            if (!string.IsNullOrEmpty(parSerNoFrom))
            {
                strSql += " and AW1.SERNO >=@parSerNoFrom ";
            }
            if (!string.IsNullOrEmpty(parSerNoTo))
            {
                strSql += " and AW1.SERNO <=@parSerNoTo ";
            }
            // STAID is not filtered here, so active rows of any status are returned, including
            // 'DEL'.
            strSql += " and AW1.ACTIVE = 1";

            strSql += " ORDER BY AW1.SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Lists the top-level active items of AWMSTUTR for an order type and split pattern. IDMST
        /// must be null, so PACK is '/' on every row.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_Return(string parTop, string parPntid, string parOrdtyp, string parOrdSplit, string parLinId, string parSerNoFrom, string parSerNoTo)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parOrdSplit",
                    Value = parOrdSplit,
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 24
                },
                new SqlParameter()
                {
                    ParameterName ="@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                },
                new SqlParameter()
                {
                    ParameterName ="@parLinId",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parLinId
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoFrom",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoFrom
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoTo",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoTo
                },
                new SqlParameter()
                {
                    ParameterName ="@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
            };

            string strSql = "";
            strSql = "select top (@parTop) ID, (ITEMID + '/' + SERNO) AS SERNO ,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR as AW2 where AW2.PNTID = @parPntid and AW2.ID = AW1.IDMST) end) as PACK , QTYUOM, QTYBOX , STAID from AWMSTUTR as AW1 ";
            strSql += " where AW1.PNTID = @parPntid ";
            // ORDID uses LIKE, so the caller can pass a pattern such as a prefix followed by '%'.
            // A value without wildcards behaves like an exact match.
            strSql += " and AW1.ORDTYP = @parOrdtyp  and AW1.ORDID LIKE @parOrdSplit ";
            strSql += " and AW1.IDMST is null";
            if (!string.IsNullOrEmpty(parSerNoFrom))
            {
                strSql += " and AW1.SERNO >=@parSerNoFrom ";
            }
            if (!string.IsNullOrEmpty(parSerNoTo))
            {
                strSql += " and AW1.SERNO <=@parSerNoTo ";
            }
            strSql += " and AW1.ACTIVE = 1";

            strSql += " ORDER BY AW1.SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Unlike the list queries, this one has no TOP and no ordering and returns an aggregate
        /// over the whole order split.
        /// </summary>
        public static SqlParam GetAWMSTUTR_QTYUOM_Max(string parPntid, string parOrderType, string parOrdSplit)
        {
            SqlParam result = new SqlParam();
            // The result is a single value. It is NULL when no active row has LINSTU '111' for
            // this order split. The split parameter here is sized 24, as in the other methods.
            string strSql = @"SELECT MAX(QTYUOM) FROM AWMSTUTR where PNTID=@parPntid and ORDTYP=@parOrderType and ORDID = @parOrdSplit and LINSTU='111' and ACTIVE = 1";

            // @parOrderType is listed last but bound by name, so its position here has no effect.
            SqlParameter[] paramaters =
            {
               new SqlParameter()
               {
                   ParameterName = "@parPntid",
                   SqlDbType = System.Data.SqlDbType.VarChar,
                   Size = 6,
                   Value = parPntid
               },
               new SqlParameter()
               {
                   ParameterName ="@parOrdSplit",
                   SqlDbType = System.Data.SqlDbType.VarChar,
                   Size = 24,
                   Value =parOrdSplit
               },
                new SqlParameter()
               {
                   ParameterName ="@parOrderType",
                   SqlDbType = System.Data.SqlDbType.VarChar,
                   Size = 6,
                   Value = parOrderType
               }
            };

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Both ORDID and LINID use LIKE, so either can carry wildcards; for example, '%' for LINID
        /// covers every line of a split. Child rows are kept, so PACK can show a parent's
        /// ITEMID/SERNO. QTYBOX is cast to int here, while the other line queries return it as
        /// stored.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_like(string parTop, string parPntid, string parOrdtyp, string parOrdSplit, string parLinId, string parSerNoFrom, string parSerNoTo)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parOrdSplit",
                    Value = parOrdSplit,
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 24
                },
                new SqlParameter()
                {
                    ParameterName ="@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                },
                new SqlParameter()
                {
                    ParameterName ="@parLinId",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parLinId
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoFrom",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoFrom
                },
                new SqlParameter()
                {
                    ParameterName ="@parSerNoTo",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSerNoTo
                },
                new SqlParameter()
                {
                    ParameterName ="@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
            };

            string strSql = "";
            strSql = "select top (@parTop) ID, (ITEMID + '/' + SERNO) AS SERNO ,CAST(QTYTRA AS int) as SUBITEM, LINSTU,  (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR as AW2 where AW2.PNTID = @parPntid AND AW2.ID = AW1.IDMST) end) as PACK, QTYUOM , CAST (QTYBOX AS int) as QTYBOX , STAID    from AWMSTUTR as AW1 ";
            strSql += " where AW1.PNTID = @parPntid ";
            strSql += " and AW1.ORDTYP = @parOrdtyp  and AW1.ORDID like @parOrdSplit ";
            // LINID has no AW1 prefix but still refers to the outer table, since AW1 is the only
            // table in the outer FROM.
            strSql += " and LINID like @parLinId";
            if (!string.IsNullOrEmpty(parSerNoFrom))
            {
                strSql += " and AW1.SERNO >=@parSerNoFrom ";
            }
            if (!string.IsNullOrEmpty(parSerNoTo))
            {
                strSql += " and AW1.SERNO <=@parSerNoTo ";
            }
            strSql += " and AW1.ACTIVE = 1";

            strSql += " ORDER BY AW1.SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);

            return result;
        }

        /// <summary>
        /// Lists the active children of one parent identified by its ITEMID and SERNO. A subquery
        /// finds the parent's ID, which is matched against each row's IDMST. Since every row shares
        /// that parent, PACK is built straight from the two parameters with no lookup.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_pack(string parTop, string parPntid, string parOrdtyp, string parItemmst, string parSernomst)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
                new SqlParameter()
                {
                    ParameterName = "@parItemmst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parItemmst
                },
                new SqlParameter()
                {
                    ParameterName = "@parSernomst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSernomst
                },
                new SqlParameter(){
                    ParameterName = "@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                }
            };

            // Only the exact text "0" leaves out TOP and returns every child. Any other text,
            // including "00", adds TOP (@parTop), because the check compares strings.
            string strSql = "select";
            if (parTop != "0")
            {
                strSql += " top (@parTop) ";
            }
            strSql += " ID,(ITEMID + '/' + SERNO) AS SN,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (@parItemmst + '/' + @parSernomst) as PACK, ITEMID, SERNO, QTYUOM, MATTYP, PACKTYP, ORDID, ORDTYP, LINID  from AWMSTUTR";
            strSql += " where PNTID = @parPntid ";
            // The order-type filter is optional: null or empty searches children of every order
            // type. The parent found by the subquery is never filtered by order type.
            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                strSql += " and ORDTYP = @parOrdtyp ";
            }
            // The subquery is compared with =, so it must yield at most one active row for this
            // plant, item and serial. With none, IDMST = NULL matches nothing and the result is
            // empty; with more than one, SQL Server stops the query with an error.
            strSql += " and IDMST = (select W3.ID from AWMSTUTR as W3 where W3.PNTID = @parPntid and W3.ITEMID = @parItemmst and W3.SERNO = @parSernomst and W3.ACTIVE=1)";
            strSql += " and ACTIVE = 1";

            strSql += " ORDER BY SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Runs the same child lookup as the method above, adds STAID and QTYBOX to the columns,
        /// and leaves out rows whose STAID is 'DEL'.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_pack_DEL(string parTop, string parPntid, string parOrdtyp, string parItemmst, string parSernomst)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
                new SqlParameter()
                {
                    ParameterName = "@parItemmst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parItemmst
                },
                new SqlParameter()
                {
                    ParameterName = "@parSernomst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSernomst
                },
                new SqlParameter(){
                    ParameterName = "@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                }
            };

            string strSql = "select";
            // The TOP rule is the same as in the pack query above: exactly "0" means no limit.
            if (parTop != "0")
            {
                strSql += " top (@parTop) ";
            }
            strSql += " ID,(ITEMID + '/' + SERNO) AS SN,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (@parItemmst + '/' + @parSernomst) as PACK, ITEMID, SERNO, QTYUOM, MATTYP, PACKTYP, ORDID, ORDTYP, LINID,STAID, QTYBOX  from AWMSTUTR";
            strSql += " where PNTID = @parPntid ";
            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                strSql += " and ORDTYP = @parOrdtyp ";
            }
            strSql += " and IDMST = (select W3.ID from AWMSTUTR as W3 where W3.PNTID = @parPntid and W3.ITEMID = @parItemmst and W3.SERNO = @parSernomst and W3.ACTIVE=1)";
            strSql += " and ACTIVE = 1 and STAID <> 'DEL'";

            strSql += " ORDER BY IDMST, SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Lists the children of a parent given by its numeric ID rather than by item and serial.
        /// All three string inputs are trimmed, and parIdmst is converted with Convert.ToInt64
        /// while the parameters are built. A null argument or a non-numeric ID therefore throws
        /// here, before any SQL exists. For example, " 42 " becomes 42.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_pack_Id(string parTop, string parPntid, string parOrdtyp, string parIdmst)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid.Trim()
                },
                new SqlParameter()
                {
                    ParameterName = "@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
                new SqlParameter()
                {
                    ParameterName = "@parIdmst",
                    SqlDbType = System.Data.SqlDbType.BigInt,
                    Value = Convert.ToInt64(parIdmst.Trim())
                },
                new SqlParameter(){
                    ParameterName = "@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp.Trim()
                }
            };

            string strSql = "select";
            if (parTop != "0")
            {
                strSql += " top (@parTop) ";
            }
            // Every matched row has IDMST = @parIdmst, so PACK gives that parent's ITEMID/SERNO
            // when the parent exists in the same plant.
            strSql += " ID,(ITEMID + '/' + SERNO) AS SN,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR as AW2 where AW2.PNTID = @parPntid AND AW2.ID = AW1.IDMST) end) as PACK, ITEMID, SERNO, QTYUOM, MATTYP, PACKTYP, ORDID, ORDTYP, LINID  from AWMSTUTR AS AW1";
            strSql += " where AW1.PNTID = @parPntid ";
            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                strSql += " and AW1.ORDTYP = @parOrdtyp ";
            }
            strSql += " and AW1.IDMST = @parIdmst";
            strSql += " and AW1.ACTIVE = 1";

            strSql += " ORDER BY AW1.SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Reads a single active row by exact ITEMID and SERNO. PACK shows that row's own parent,
        /// or '/' when it has none.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_father(string parTop, string parPntid, string parOrdtyp, string parItemmst, string parSernomst)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
                new SqlParameter()
                {
                    ParameterName = "@parItemmst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parItemmst
                },
                new SqlParameter()
                {
                    ParameterName = "@parSernomst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSernomst
                },
                new SqlParameter(){
                    ParameterName = "@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                }
            };

            // TOP 1 is written into the text, so at most one row comes back whatever parTop holds.
            // If several rows match, they all share the same SERNO, so the ORDER BY does not
            // decide which row is returned.
            string strSql = "select top 1";
            strSql += @" ID,(ITEMID + '/' + SERNO) AS SN,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR as AW2 where AW2.PNTID = @parPntid and AW2.ID = AW1.IDMST) end) as PACK, ITEMID, SERNO, QTYUOM, MATTYP, PACKTYP, ORDID, ORDTYP, LINID  from AWMSTUTR  AS AW1";
            strSql += " where AW1.PNTID = @parPntid ";
            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                strSql += " and AW1.ORDTYP = @parOrdtyp ";
            }
            strSql += " and AW1.ITEMID = @parItemmst";
            strSql += " and AW1.SERNO = @parSernomst";
            strSql += " and AW1.ACTIVE = 1";

            strSql += " ORDER BY AW1.SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Runs the same single-row lookup against AWMSTUTR_TEMP. The PACK subquery also reads
        /// AWMSTUTR_TEMP, so child and parent come from the same table.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_father_ExpectedItem(string parTop, string parPntid, string parOrdtyp, string parItemmst, string parSernomst)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
                new SqlParameter()
                {
                    ParameterName = "@parItemmst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parItemmst
                },
                new SqlParameter()
                {
                    ParameterName = "@parSernomst",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parSernomst
                },
                new SqlParameter(){
                    ParameterName = "@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                }
            };

            string strSql = "select top 1";
            strSql += @" ID,(ITEMID + '/' + SERNO) AS SN,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR_TEMP as AW2 where AW2.PNTID = @parPntid and AW2.ID = AW1.IDMST) end) as PACK, ITEMID, SERNO, QTYUOM, MATTYP, PACKTYP, ORDID, ORDTYP, LINID  from AWMSTUTR_TEMP  AS AW1";
            strSql += " where AW1.PNTID = @parPntid ";
            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                strSql += " and AW1.ORDTYP = @parOrdtyp ";
            }
            strSql += " and AW1.ITEMID = @parItemmst";
            strSql += " and AW1.SERNO = @parSernomst";
            strSql += " and AW1.ACTIVE = 1";

            strSql += " ORDER BY AW1.SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Reads one active row by its own ID. Passing a child's IDMST returns that parent, with
        /// PACK naming the parent's own parent or '/'. parIdmst is already a long, so no string
        /// conversion takes place, unlike in the pack-by-ID query.
        /// </summary>
        public static SqlParam GetAWMSTUTR_Items_Idfather(string parTop, string parPntid, string parOrdtyp, long parIdmst)
        {
            SqlParam result = new SqlParam();

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parTop",
                    SqlDbType = System.Data.SqlDbType.Int,
                    Value = parTop
                },
                new SqlParameter()
                {
                    ParameterName = "@parIdmst",
                    SqlDbType = System.Data.SqlDbType.BigInt,
                    Value = parIdmst
                },
                new SqlParameter(){
                    ParameterName = "@parOrdtyp",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp
                }
            };

            string strSql = "select top 1";

            strSql += @" ID,(ITEMID + '/' + SERNO) AS SN,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR as AW2 where AW2.PNTID = @parPntid AND AW2.ID = AW1.IDMST) end) as PACK, ITEMID, SERNO, QTYUOM, MATTYP, PACKTYP, ORDID, ORDTYP, LINID  from AWMSTUTR AS AW1 ";
            strSql += " where AW1.PNTID = @parPntid ";
            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                strSql += " and AW1.ORDTYP = @parOrdtyp ";
            }
            strSql += " and AW1.ID = @parIdmst";
            strSql += " and AW1.ACTIVE = 1";

            strSql += " ORDER BY AW1.SERNO ASC ";

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);
            return result;
        }

        /// <summary>
        /// Loads ID, FIELDNAME and FIELDVALUE rows from AWMSTUTR_SUP for a comma-separated list of
        /// IDs. A null or empty list adds no WHERE clause, so every row of the table is returned.
        /// </summary>
        public static SqlParam GetAWMSTUTR_SUP_Items_With_IDs(string strIDs)
        {
            SqlParam result = new SqlParam();
            string strSql = "select ID,FIELDNAME,FIELDVALUE FROM AWMSTUTR_SUP ";

            if (!string.IsNullOrEmpty(strIDs))
            {
                List<SqlParameter> idParameters = new List<SqlParameter>();
                foreach (string idText in strIDs.Split(','))
                {
                    long id;
                    // Each piece is trimmed of spaces and then of leading and trailing single
                    // quotes, so quoted lists parse too. Pieces that are not 64-bit integers,
                    // including out-of-range values, are skipped. For example, "12, '15',x" gives
                    // @parId0 = 12 and @parId1 = 15, and x is dropped.
                    if (long.TryParse(idText.Trim().Trim('\''), out id))
                    {
                        // Each name is taken from the count before the Add, so the names run
                        // @parId0, @parId1 and so on with no gaps, even when pieces are skipped.
                        idParameters.Add(new SqlParameter()
                        {
                            ParameterName = "@parId" + idParameters.Count,
                            SqlDbType = System.Data.SqlDbType.BigInt,
                            Value = id
                        });
                    }
                }

                if (idParameters.Count > 0)
                {
                    // This produces text such as " WHERE ID IN (@parId0,@parId1) ". Only parameter
                    // names enter the SQL; the values travel as BigInt parameters. A repeated ID
                    // only repeats inside IN and does not duplicate rows.
                    strSql = strSql + " WHERE ID IN (" + string.Join(",", idParameters.Select(p => p.ParameterName)) + ") ";
                    result.SetSqlCustParameter(idParameters.ToArray());
                }
                else
                {
                    // When text was given but no piece parsed, WHERE 1 = 0 returns the columns
                    // with no rows instead of falling back to the whole table.
                    strSql = strSql + " WHERE 1 = 0 ";
                }
            }

            result.SqlString = strSql;
            return result;
        }

        /// <summary>
        /// Reads BOM detail rows together with their header for one plant and one PRODID, which is
        /// supplied as parCntVal.
        /// </summary>
        public static SqlParam GetWDCBOMDT_China(string parPntid, string parCntVal)
        {
            SqlParam result = new SqlParam();

            string strSql = " SELECT WDCBOMDT.MATID, WDCBOMDT.CNCODELEVEL, WDCBOMDT.CNCASCADE, WDCBOMDT.CNCODEVERSION, WDCBOMDT.CNRESCODE,";
            strSql += " WDCBOMHD.EXTERID, WDCBOMHD.EXTERIDTYPE, WDCBOMHD.CNPACKAGESPEC,WDCBOMHD.OWNERGLN, WDCBOMHD.PRODUCERGLN, WDCBOMHD.VENDORGLN,";
            strSql += " WDCBOMHD.TLITEMCODE, WDCBOMHD.NTIN, WDCBOMHD.NHRN, WDCBOMDT.FILTERVAL, WDCBOMDT.PARTKEYVAL, WDCBOMDT.PARTITEM,";
            strSql += " WDCBOMHD.AGGRNOCHILD, WDCBOMDT.REUSEDSN, WDCBOMDT.ALLFREESN, WDCBOMDT.PPCM";
            strSql += " FROM  WDCBOMDT  ";
            // The inner join drops detail rows that have no matching header. Joining on PNTID as
            // well as MATID keeps a header from another plant with the same MATID out of the
            // result.
            strSql += " INNER JOIN WDCBOMHD ON WDCBOMDT.MATID = WDCBOMHD.MATID AND WDCBOMDT.PNTID = WDCBOMHD.PNTID ";
            strSql += " where WDCBOMDT.PNTID = @parPntid ";
            strSql += " AND WDCBOMDT.PRODID = @parCntVal ";

            SqlParameter[] paramaters =
            {
                new SqlParameter()
                {
                    ParameterName = "@parPntid",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid
                },
                new SqlParameter()
                {
                    ParameterName = "@parCntVal",
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 20,
                    Value = parCntVal
                }
            };

            result.SqlString = strSql;
            result.SetSqlCustParameter(paramaters);

            return result;
        }
    }
}
