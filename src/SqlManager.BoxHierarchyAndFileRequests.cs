/*
 * Walks the container tree stored in AWMSTUTR, where a row's IDMST points at the ID of the row
 * that holds it, and renders it as nested box and carrier markup. The same code also builds SQL
 * text for updates and checks declaration status. The two hierarchy walkers recurse once per
 * carrier row and share caller-owned ref state: the depth counter, the running box count, and the
 * GTIN, lot and expiry of the last box, so a parent sees its child's changes. Each walker hands
 * its rendered children out through the hiearchy ref at the end and returns "OK" or an error
 * message as status. Declaration status reads ITEM_DECLARATION and reports through two ref flags,
 * while three static builders return UPDATE text without running it.
 */
using EVTAVAN.ARC.Engine;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Linq;
using ENG = EVTAVAN.ARC.Engine;



namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager: System.IDisposable
    {
        /// <summary>
        /// Renders the children of the unit identified by parPlant, parGtinNo and parSerialNo,
        /// recursing into carriers, and flags a mixed box level through the trait ref. When a box's
        /// GTIN differs from boxGtin (ignoring its first character) and trait is false, the call
        /// sets trait, undoes its level increment and returns "ok" at once, leaving hiearchy
        /// untouched and trait still set. The parent that sees trait set discards what it built and
        /// records its own level in levelTrt. It then renders its rows again in a second pass,
        /// where boxes at that level are wrapped one by one in DEBlastHomo with quantity 1.
        /// </summary>
        public string Search_box_hierachy3(SqlManager mSQL, string parPlant, string parGtinNo, string parSerialNo, ref string hiearchy, ref int posHiearchy, ref int level, string state, ref System.IO.StreamWriter sw, ref bool pack_homogene, ref string boxGtin, ref string boxLotno, ref System.DateTime boxExpdat, ref int qtyBox, ref bool trait, int levelTrt)
        {
            string localHiearchy = string.Empty;
            string result = "OK";
            // Accumulates the rendered rows of this call; it is emptied when a child reports a
            // mixed level so the second pass can rebuild it.
            string local = "";
            // Value of trait on entry; the second-pass test and the final reset compare the
            // current trait against it to tell whether a mixed level was reported while this call
            // ran.
            bool branchTrait = trait;

            SqlQueryResult x = null;
            // Kept so the catch block can put the shared depth back to its entry value after an
            // exception.
            int levelIn = level;
            try
            {
                // Depth is shared through ref: a call adds one on entry and takes one off before a
                // normal return, so a caller that starts at -1 sees level 0 for the top unit's
                // direct children.
                level = level + 1;
                // Selects the active child rows whose IDMST equals the ID of the active parent
                // row; an empty or "0" GTIN makes the parent lookup match on an empty ITEMID
                // instead.
                if (!string.IsNullOrEmpty(parGtinNo) && parGtinNo != "0") localHiearchy = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID='" + EscapeLiteral(parPlant) +
                     "' and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID='" + EscapeLiteral(parPlant) + "' and W3.ITEMID='" + EscapeLiteral(parGtinNo) +
                    "' and W3.SERNO='" + EscapeLiteral(parSerialNo) + "' and W3.ACTIVE=1) AND ACTIVE=1";
                else localHiearchy = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID='" + EscapeLiteral(parPlant) +
                    "' and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID='" + EscapeLiteral(parPlant) + "' and W3.ITEMID='" + ""  +
                           "' and W3.SERNO='" + EscapeLiteral(parSerialNo) + "' and W3.ACTIVE=1) AND ACTIVE=1";
                x = mSQL.ExecuteQuery(localHiearchy);
                if (x.IsSuccess == true)
                {
                    // Pass 0 builds the normal output; pass 1 exists for the call that set
                    // levelTrt after a child reported a mixed level, and rebuilds every row from
                    // scratch.
                    for (int xTraiteOut = 0; xTraiteOut < 2; xTraiteOut++)
                    {
                        // Pass 1 is skipped unless trait is now set, this call's level is the
                        // recorded levelTrt and trait changed since entry. A child started by the
                        // second pass already had trait set on entry, so its own pass 1 is skipped
                        // and carriers nested inside it are not descended.
                        if (xTraiteOut == 1 && (trait == false || level != levelTrt || branchTrait == trait)) break;
                        for (int i = 0; i < x.Table.Rows.Count; i++)
                        {
                            // At depth 0 the homogeneity flag and box count start fresh for every
                            // top-level row, so one row's result does not carry into the next.
                            if (level == 0)
                            {
                                pack_homogene = true;
                                qtyBox = 0;
                            }
                            string retourFils = "";
                            bool gtinOK = true;
                            // Columns are looked up by name on every row; a missing column gives
                            // index -1, which throws and ends the call through the catch.
                            string gtin = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("ITEMID")].ToString();
                            string localState = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("LINSTU")].ToString().Trim();
                            string serno = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("SERNO")].ToString();
                            string typeColis = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("QTYUOM")].ToString();
                            string typeColisT = "";
                            // QTYUOM codes 0 to 3 map to the type labels below; any other code
                            // leaves the label empty. Every code other than 0 is rendered as a
                            // carrier.
                            if (typeColis == "0") typeColisT = "Bx";
                            if (typeColis == "1") typeColisT = "Sx";
                            if (typeColis == "2") typeColisT = "Cx";
                            if (typeColis == "3") typeColisT = "Px";
                            if (typeColis == "0")
                            {// it's a box of items
                                // Compares the GTINs without their first character, so two codes
                                // that differ only there count as the same product. An empty gtin
                                // throws on Substring(1) and lands in the catch.
                                if (!string.IsNullOrEmpty(boxGtin) && ((String)boxGtin).Substring(1) != gtin.Substring(1)) // we keep only the 12 last characters
                                {
                                    pack_homogene = false;
                                    // Only the first mismatch aborts a call; once trait is set,
                                    // for instance during the second pass, later mismatches just
                                    // clear pack_homogene and rendering continues.
                                    if (!trait)
                                    {
                                        trait = true;
                                        level = level - 1;
                                        return "ok";
                                    }

                                }
                                // else hierarchy homogene
                                if (!string.IsNullOrEmpty(state))
                                {
                                    // With a non-empty state filter, a box whose LINSTU differs is
                                    // left out of the output and the count, but the GTIN check
                                    // above has already run for it.
                                    if (state != localState)
                                    {
                                        gtinOK = false;
                                    }
                                }
                                if (gtinOK)
                                {
                                    // else hierarchy homogene
                                    boxGtin = gtin;
                                    // boxGtin now holds this box's GTIN so the next box is
                                    // compared with it; qtyBox counts emitted boxes until a
                                    // DEBlastHomo block closes and resets it.
                                    qtyBox = qtyBox + 1;
                                    retourFils = "<box>";
                                    // A box is wrapped on its own at depth 0, or at the level
                                    // being re-rendered after a mixed-level report; the block is
                                    // closed further down with a quantity of 1.
                                    if (level == 0 || (level > 0 && (trait && levelTrt == level)))
                                    {
                                        retourFils += "<DEBlastHomo>";
                                    }
                                    // posHiearchy counts emitted boxes across the whole walk; it
                                    // is set to -1 when a mixed level is reported.
                                    posHiearchy = posHiearchy + 1;
                                    retourFils += "<box_gtin>";
                                    retourFils += gtin;
                                    retourFils += "</box_gtin>";
                                    retourFils += "<box_serialnumber>";
                                    retourFils += serno;
                                    retourFils += "</box_serialnumber>";
                                    string ordid = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("ORDID")].ToString().Trim();
                                    string ordtyp = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("ORDTYP")].ToString().Trim();
                                    string linid = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("LINID")].ToString().Trim();
                                    string ordidW = string.Empty;

                                    // Lot and expiry are looked up only when the row carries an
                                    // order id, an order type and a line id.
                                    if (!string.IsNullOrEmpty(ordid) && !string.IsNullOrEmpty(ordtyp) && !string.IsNullOrEmpty(linid))
                                    {
                                        // Drops the last underscore and what follows from the
                                        // order id, e.g. "A12_3" becomes "A12"; an id without an
                                        // underscore is used as it is.
                                        if (ordid.LastIndexOf('_') > -1)
                                        {
                                            ordidW = ordid.Substring(0, ordid.LastIndexOf('_'));
                                        }
                                        else ordidW = ordid;
                                        // GetFDCWORDT returns a parameterised query for the order
                                        // line; only its first result row is read, for LOTNO,
                                        // PRODID and EXPDAT.
                                        SqlParam param = (SqlParam)GetFDCWORDT(parPlant, "", ordidW, "", default(DateTime), default(DateTime), "", "", 1, linid, ordtyp, "", "");
                                        SqlQueryResult pSqlRes = mSQL.ExecuteQuery(param.SqlString, param.GetSqlCustParameter());
                                        if (pSqlRes.IsSuccess == true)
                                        {
                                            if (pSqlRes.Table.Rows.Count > 0)
                                            {
                                                string lotno = pSqlRes.Table.Rows[0].ItemArray[pSqlRes.Table.Columns.IndexOf("LOTNO")].ToString().Trim();
                                                gtin = pSqlRes.Table.Rows[0].ItemArray[pSqlRes.Table.Columns.IndexOf("PRODID")].ToString().Trim();
                                                // The expiry read here overwrites the shared
                                                // boxExpdat, and the lot sets boxLotno, so the
                                                // caller sees the values of the last box that had
                                                // order data. A value that cannot be converted
                                                // throws and ends the call through the catch.
                                                boxExpdat = Convert.ToDateTime(pSqlRes.Table.Rows[0].ItemArray[pSqlRes.Table.Columns.IndexOf("EXPDAT")], CultureInfo.InvariantCulture);
                                                boxLotno = lotno;
                                                retourFils += "<box_lot>";
                                                retourFils += lotno;
                                                retourFils += "</box_lot>";
                                                retourFils += "<box_expiredate>";
                                                // Expiry is written as six digits, two each for
                                                // year, month and day.
                                                retourFils += boxExpdat.ToString("yyMMdd");
                                                retourFils += "</box_expiredate>";

                                            }
                                        }
                                        pSqlRes = null;

                                    }

                                    // Closes the single-box block opened above: the quantity text
                                    // is 1 and the running count restarts.
                                    if (level == 0 || (level > 0 && (trait && levelTrt == level)))
                                    {
                                        qtyBox = 0;
                                        retourFils += "1</DEBlastHomo>";
                                    }

                                    retourFils += "</box>";
                                }
                            }
                            else
                            {
                                // A non-box row becomes a carrier element holding its type label,
                                // its GTIN when it has one, its serial number and then its
                                // rendered children.
                                retourFils += "<carrier>";
                                retourFils += "<carrier_type>";
                                retourFils += typeColisT;
                                retourFils += "</carrier_type>";
                                // A GTIN that is empty or "0" is left out of the carrier element.
                                if (!string.IsNullOrEmpty(gtin) &&  gtin != "0") {
                                    retourFils += "<carrier_gtin>";
                                    retourFils += gtin;
                                    retourFils += "</carrier_gtin>";
                                }
                                retourFils += "<carrier_serialnumber>";
                                retourFils += serno;
                                retourFils += "</carrier_serialnumber>";
                                // In pass 0 a carrier is descended only while no mixed level has
                                // been reported; once trait is set, pass 1 takes over the rows.
                                if (xTraiteOut == 0)
                                {
                                    if (!trait)
                                    {
                                        // Cleared before the call because the child writes its
                                        // output into hiearchy; the count restarts when this level
                                        // is the recorded levelTrt.
                                        hiearchy = "";
                                        if (levelTrt == level) {
                                            qtyBox = 0;
                                        }
                                        // levelTrt of -1 means the child does not treat its own
                                        // depth as the re-render level, so it renders in normal
                                        // mode.
                                        string retourRec = Search_box_hierachy3(mSQL, parPlant, gtin, serno, ref hiearchy, ref posHiearchy, ref level,
                                                    state, ref sw, ref pack_homogene, ref boxGtin, ref boxLotno, ref boxExpdat, ref qtyBox, ref trait, -1);
                                        // Any status other than "OK" in any letter case replaces
                                        // this call's result; the lowercase "ok" returned on a
                                        // mixed level therefore counts as success.
                                        if (!string.Equals(retourRec, "OK", StringComparison.OrdinalIgnoreCase)) result = retourRec;

                                        // A child found mixed boxes. Everything built in this pass
                                        // is thrown away, this level becomes levelTrt, and the
                                        // loop stops so that pass 1 can rebuild the rows.
                                        if (trait)
                                        {
                                            hiearchy = "";
                                            local = "";
                                            retourFils = "";
                                            posHiearchy = -1;
                                            qtyBox = 0;
                                            levelTrt = level;
                                            break;
                                        }
                                        // At depth 0 a homogeneous carrier with counted boxes gets
                                        // its children wrapped in one DEBlastHomo block with the
                                        // count appended. For example, three matching boxes give
                                        // the children followed by "3" inside the block. Otherwise
                                        // the children are appended as they are.
                                        if (level == 0)
                                        {
                                            if (pack_homogene && qtyBox > 0)
                                            {
                                                retourFils = retourFils + "<DEBlastHomo>" + hiearchy;
                                                retourFils = retourFils + qtyBox.ToString(CultureInfo.InvariantCulture) + "</DEBlastHomo>";
                                                qtyBox = 0;
                                            }
                                            else retourFils += hiearchy;
                                        }
                                        else {
                                            // Below depth 0 the children are wrapped with the
                                            // count only when this level is the recorded levelTrt.
                                            if (levelTrt == level)
                                            {
                                                retourFils = retourFils + "<DEBlastHomo>" + hiearchy;
                                                retourFils = retourFils + qtyBox.ToString(CultureInfo.InvariantCulture) + "</DEBlastHomo>";
                                                qtyBox = 0;
                                            }
                                            else retourFils += hiearchy;


                                        }
                                    }
                                }
                                else
                                {
                                    // Pass 1 in the call that recorded levelTrt: each carrier is
                                    // descended with its own trait flag set and with levelTrt one
                                    // level deeper. The child therefore wraps each of its boxes on
                                    // its own and does not descend further.
                                    if (trait)
                                    {
                                        bool x1 = true;
                                        qtyBox = 0;
                                        hiearchy = "";
                                        string retourRec = Search_box_hierachy3(mSQL, parPlant, gtin, serno, ref hiearchy, ref posHiearchy, ref level,
                                                    state, ref sw, ref pack_homogene, ref boxGtin, ref boxLotno, ref boxExpdat, ref qtyBox, ref x1, level + 1);
                                        if (!string.Equals(retourRec, "OK", StringComparison.OrdinalIgnoreCase)) result = retourRec;
                                        retourFils += hiearchy;
                                        if (level == levelTrt  && branchTrait == trait)
                                        {
                                            retourFils = retourFils + "<DEBlastHomo>" + hiearchy;
                                            retourFils = retourFils + qtyBox.ToString(CultureInfo.InvariantCulture) + "</DEBlastHomo>";
                                        }
                                        
                                    }
                                    
                                }
                                retourFils += "</carrier>";

                            }
                            // Rows are appended in query order; the whole text reaches the caller
                            // through hiearchy at the end.
                            local += retourFils;
                        }

                    }
                }
                else
                {
                    // A failed query yields an error status, marks the pack non-homogeneous and
                    // clears boxGtin; level is still decremented below and hiearchy ends empty.
                    result = " check_homogene SQL error: " + x.ErrorMessage;
                    pack_homogene = false;
                    boxGtin = "";
                    x = null;

                }
                // In the call that handled a mixed level, the shared box count, GTIN and lot are
                // cleared before returning, so the parent's next comparison starts afresh.
                if (level == levelTrt && ! (trait == branchTrait))
                {

                    qtyBox = 0;
                    boxGtin = "";
                    boxLotno = "";
                }
                // trait is cleared here on a normal exit, so a mixed-level report reaches only the
                // immediate parent; the early return above skips this line and leaves trait set.
                trait = false;
                level = level - 1;
            }
            catch (Exception e)
            {
                // On an exception the depth is restored, the pack is marked non-homogeneous and
                // the message becomes the status; hiearchy still receives whatever was built
                // before the failure.
                level = levelIn;
                pack_homogene = false;
                boxGtin = "";
                result = "ERROR IN check_homogene: " + e.Message;
            }
            // The built children are handed out through hiearchy; the return value carries only
            // the status.
            hiearchy = local;
            return result;
        }
        /// <summary>
        /// Renders the same container tree but decides homogeneity per carrier, writes product
        /// elements instead of DEBlastHomo blocks, and reads only rows with order type T or W in
        /// serial-number order. Pass 0 renders with running counts and records for each row its
        /// GTIN, serial, state, a Y/N homogeneity flag and its type label. If any carrier came back
        /// non-homogeneous, the output is discarded and pass 1 renders again, giving each box a
        /// product element with quantity 1 and passing each carrier's flag to its child as
        /// pack_homogene_father. bcl is the caller's pass number; in pass 0, a mismatched box makes
        /// the call return "ok" at once.
        /// </summary>
        public string Search_box_hierachy4(SqlManager mSQL, string parPlant, string parGtinNo, string parSerialNo, ref string hiearchy, ref int posHiearchy, ref int level, string state, ref System.IO.StreamWriter sw, ref bool pack_homogene, ref string boxGtin, ref string boxLotno, ref System.DateTime boxExpdat, ref int qtyBox, string pack_homogene_father, bool check_homo, int bcl)
        {
            string localHiearchy = string.Empty;
            string result = "OK";
            string local = "";

            SqlQueryResult x = null;
            int levelIn = level;
            // The recursive calls below pass a fresh true flag here, so this quick exit applies to
            // an outer call made with pack_homogene already false and bcl 0.
            if (!pack_homogene && bcl == 0)
            {
                return "OK";
            }
            try
            {
                // Per-call table of row facts, indexed by row number; a result with more rows than
                // its first dimension throws and ends in the catch.
                string[,] identification = new string[500000,5];
                level = level + 1;
                // Same child query as the other walker, limited to order types T and W and ordered
                // by SERNO so both passes see the rows in the same order.
                if (!string.IsNullOrEmpty(parGtinNo) && parGtinNo != "0") localHiearchy = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID='" + EscapeLiteral(parPlant) +
                     "'  and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID='" + EscapeLiteral(parPlant) + "' and W3.ITEMID='" + EscapeLiteral(parGtinNo) +
                    "' and W3.SERNO='" + EscapeLiteral(parSerialNo) + "' and W3.ACTIVE=1) and (ORDTYP='T' OR ORDTYP='W')  AND ACTIVE=1 ORDER BY SERNO";
                else localHiearchy = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID='" + EscapeLiteral(parPlant) +
                    "'  and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID='" + EscapeLiteral(parPlant) + "' and W3.ITEMID='" + "" +
                           "' and W3.SERNO='" + EscapeLiteral(parSerialNo) + "' and W3.ACTIVE=1) and (ORDTYP='T' OR ORDTYP='W')  AND ACTIVE=1  ORDER BY SERNO";

                x = mSQL.ExecuteQuery(localHiearchy);
                if (x.IsSuccess == true)
                {
                    bool check_homo_all = true;
                    
                    // check_homo_all becomes false when any carrier child reports non-homogeneous
                    // in pass 0, and that is what triggers pass 1.
                    for (int check_level0 = 0; check_level0 < 2; check_level0++)
                    {
                        for (int i = 0; i < x.Table.Rows.Count; i++)
                        {
                            if (level == 0)
                            {
                                pack_homogene = true;
                                qtyBox = 0;
                            }
                            string retourFils = "";
                            bool gtinOK = true;
                            string gtin = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("ITEMID")].ToString();
                            string localState = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("LINSTU")].ToString().Trim();
                            string serno = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("SERNO")].ToString();
                            string typeColis = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("QTYUOM")].ToString();
                            string typeColisT = "";
                            if (typeColis == "0") typeColisT = "Bx";
                            if (typeColis == "1") typeColisT = "Sx";
                            if (typeColis == "2") typeColisT = "Cx";
                            if (typeColis == "3") typeColisT = "Px";
                            if (typeColis == "0")
                            {// it's a box of items
                                // Box facts are recorded in pass 0 only; pass 1 relies on the
                                // flags recorded then.
                                if (check_level0 == 0)
                                {
                                    identification[i, 0] = gtin;
                                    identification[i, 1] = serno;
                                    identification[i, 2] = localState;
                                    identification[i, 3] = "Y";
                                    identification[i, 4] = typeColisT;
                                }
                                // Same GTIN test as the other walker, ignoring the first
                                // character. When bcl is 0, the call returns "ok" with the level
                                // restored, hiearchy untouched and pack_homogene false for the
                                // caller to read.
                                if (!string.IsNullOrEmpty(boxGtin) && ((String)boxGtin).Substring(1) != gtin.Substring(1)) // we keep only the 12 last characters
                                {
                                    pack_homogene = false;

                                    if (bcl == 0)
                                    {
                                        level = level - 1;
                                        return "ok";
                                    }
                                }
                                // else hierarchy homogene
                                if (!string.IsNullOrEmpty(state))
                                {
                                    if (state != localState)
                                    {
                                        gtinOK = false;
                                    }
                                }
                                if (gtinOK)
                                {
                                    // else hierarchy homogene
                                    boxGtin = gtin;
                                    qtyBox = qtyBox + 1;
                                    retourFils = "<box>";
                                    // A product element with quantity 1 is written for a box at
                                    // depth 0, under a parent flagged "N", and for every box in
                                    // pass 1.
                                    if ((level == 0 || pack_homogene_father == "N") || (check_level0 == 1))
                                    {
                                        retourFils += "<product><product_GTIN>" + boxGtin + "</product_GTIN><product_quantity>1</product_quantity></product>";
                                    }
                                    posHiearchy = posHiearchy + 1;
                                    retourFils += "<box_serialnumber>";
                                    retourFils += serno;
                                    retourFils += "</box_serialnumber>";
                                    string ordid = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("ORDID")].ToString().Trim();
                                    string ordtyp = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("ORDTYP")].ToString().Trim();
                                    string linid = x.Table.Rows[i].ItemArray[x.Table.Columns.IndexOf("LINID")].ToString().Trim();
                                    string ordidW = string.Empty;

                                    if (!string.IsNullOrEmpty(ordid) && !string.IsNullOrEmpty(ordtyp) && !string.IsNullOrEmpty(linid))
                                    {
                                        if (ordid.LastIndexOf('_') > -1)
                                        {
                                            ordidW = ordid.Substring(0, ordid.LastIndexOf('_'));
                                        }
                                        else ordidW = ordid;
                                        SqlParam param = (SqlParam)GetFDCWORDT(parPlant, "", ordidW, "", default(DateTime), default(DateTime), "", "", 1, linid, ordtyp, "", "");
                                        SqlQueryResult pSqlRes = mSQL.ExecuteQuery(param.SqlString, param.GetSqlCustParameter());
                                        if (pSqlRes.IsSuccess == true)
                                        {
                                            if (pSqlRes.Table.Rows.Count > 0)
                                            {
                                                string lotno = pSqlRes.Table.Rows[0].ItemArray[pSqlRes.Table.Columns.IndexOf("LOTNO")].ToString().Trim();
                                                gtin = pSqlRes.Table.Rows[0].ItemArray[pSqlRes.Table.Columns.IndexOf("PRODID")].ToString().Trim();
                                                boxExpdat = Convert.ToDateTime(pSqlRes.Table.Rows[0].ItemArray[pSqlRes.Table.Columns.IndexOf("EXPDAT")], CultureInfo.InvariantCulture);
                                                boxLotno = lotno;
                                                retourFils += "<box_lot>";
                                                retourFils += lotno;
                                                retourFils += "</box_lot>";
                                                retourFils += "<box_expiredate>";
                                                retourFils += boxExpdat.ToString("yyMMdd");
                                                retourFils += "</box_expiredate>";

                                            }
                                        }
                                        pSqlRes = null;

                                    }

                                    // In those same cases the running count restarts, so a count
                                    // builds up only across boxes that are summarised at their
                                    // carrier.
                                    if ((level == 0 || pack_homogene_father == "N") || (check_level0 == 1))
                                    {
                                        qtyBox = 0;
                                    }

                                    retourFils += "</box>";
                                }
                            }
                            else
                            {
                                retourFils += "<carrier>";
                                retourFils += "<carrier_type>";
                                retourFils += typeColisT;
                                retourFils += "</carrier_type>";
                                if (!String.IsNullOrEmpty(gtin) && gtin != "0")
                                {
                                    retourFils += "<carrier_gtin>";
                                    retourFils += gtin;
                                    retourFils += "</carrier_gtin>";
                                }
                                retourFils += "<carrier_serialnumber>";
                                retourFils += serno;
                                retourFils += "</carrier_serialnumber>";
                                // Cleared because the child writes its rendered rows into
                                // hiearchy.
                                hiearchy = "";
                                bool check_homo_tmp = true;
                                // The child gets a fresh homogeneity flag to report into and this
                                // row's recorded Y/N flag as pack_homogene_father, which is still
                                // unset for a carrier in pass 0. It also gets the current pass
                                // number as bcl, so a child started in pass 1 never returns early.
                                string retourRec = Search_box_hierachy4(mSQL, parPlant, gtin, serno, ref hiearchy, ref posHiearchy, ref level,
                                    state, ref sw, ref check_homo_tmp, ref boxGtin, ref boxLotno, ref boxExpdat, ref qtyBox,identification[i, 3],true,check_level0);
                                if (!string.Equals(retourRec, "OK", StringComparison.OrdinalIgnoreCase)) result = retourRec;
                                // Pass 0 records the carrier's result; pack_homogene takes the
                                // flag of the latest carrier, while check_homo_all remembers
                                // whether any carrier was non-homogeneous.
                                if (check_level0 == 0)
                                {
                                    identification[i, 0] = gtin;
                                    identification[i, 1] = serno;
                                    identification[i, 2] = "";
                                    if (!check_homo_tmp)
                                    {
                                        identification[i, 3] = "N";
                                        check_homo_all = false;
                                    }
                                    else 
                                    { 
                                        identification[i, 3] = "Y"; 
                                    }
                                    identification[i, 4] = typeColisT;
                                    pack_homogene = check_homo_tmp;
                                }
                                // A homogeneous carrier with counted boxes gets one product
                                // element, carrying boxGtin and the count, placed before its
                                // children; this applies at depth 0, under an "N" parent or in
                                // pass 1. For example, four matching boxes give a product_quantity
                                // of 4.
                                if ((qtyBox > 0 & check_homo_tmp) && ((level == 0) || (pack_homogene_father == "N") || (check_level0 == 1)))
                                {
                                    retourFils = retourFils + "<product><product_GTIN>" + boxGtin + "</product_GTIN><product_quantity>" +
                                        qtyBox.ToString(CultureInfo.InvariantCulture) + "</product_quantity></product>" + hiearchy;
                                    qtyBox = 0;
                                }
                                else retourFils += hiearchy;
                                
                                retourFils += "</carrier>";

                            }
                            // Each row's text is appended in query order; in pass 1 this rebuilds
                            // the output that was emptied after pass 0.
                            local += retourFils;
                        }
                        // If every carrier in pass 0 was homogeneous, that output stands;
                        // otherwise the output and count are dropped and pass 1 rebuilds the rows.
                        if (check_level0 == 0) 
                        {
                            if (check_homo_all)
                            {
                                break;
                            }
                            // reset to generate good hierarchy
                            local = "";
                            qtyBox = 0;
                        }
                        // After a pass with any non-homogeneous carrier, this call reports
                        // non-homogeneous to its caller.
                        if (!check_homo_all) {
                            pack_homogene = false;
                        }
                        }
                    }
                else
                {
                    result = " check_homogene SQL error: " + x.ErrorMessage;
                    pack_homogene = false;
                    boxGtin = "";
                    x = null;

                }
                // Undoes the entry increment on the normal path; the early return on a mismatch
                // undoes it itself.
                level = level - 1;
            }
            catch (Exception e)
            {
                // On an exception the depth goes back to its entry value, the pack is marked
                // non-homogeneous and the message becomes the status.
                level = levelIn;
                pack_homogene = false;
                boxGtin = "";
                result = "ERROR IN check_homogene: " + e.Message;
            }
            hiearchy = local;
            return result;
        }
        /// <summary>
        /// Reports declaration status for one order through two 1/0 flags. nbrKO is 1 when some
        /// matching ITEM_DECLARATION row has ISVALIDE 0. With parNbrOrder 0, nbrOK is 1 when any
        /// matching row exists, checked only when nbrKO is 0; otherwise nbrOK is 1 when the count
        /// of valid rows equals parNbrOrder.
        /// </summary>
        public static void Check_Item_declaration_status(SqlManager mSQL, string parPlant, string parClientName, string parShemeId, string parOrdtyp, string parOrderId, Int32 parNbrOrder, ref int nbrOK, ref Int32 nbrKO)
        {
            // Both flags start at 1, which is the value they keep when a query fails or its result
            // cannot be converted.
            nbrKO = 1;
            nbrOK = 1;
            // The CASE yields 1 when a row with ISVALIDE 0 exists for this plant, client, scheme,
            // order type and order id, and 0 otherwise.
            string localHiearchy = "SELECT "+
            "(CASE WHEN (SELECT TOP 1 1 FROM ITEM_DECLARATION WHERE PNTID='" + EscapeLiteral(parPlant) + "' AND CLIENTNAME='" + EscapeLiteral(parClientName) + "' AND SCHEMEID='" + EscapeLiteral(parShemeId) + "' AND ORDTYP='" + EscapeLiteral(parOrdtyp) + "' AND ORDID='" + EscapeLiteral(parOrderId) + "' AND ISVALIDE = 0) = 1 THEN 1 ELSE 0 END"+")";
            SqlQueryResult x = mSQL.ExecuteQuery(localHiearchy);
            if (x.IsSuccess == true)
            {                
                {try{ nbrKO = Convert.ToInt32 (x.Table.Rows[0].ItemArray[0], CultureInfo.InvariantCulture);}catch(InvalidCastException){}}
                    
            }
            x = null;

            if (parNbrOrder == 0)
            {
                // When invalid rows exist, nbrOK is left at its starting 1.
                if (nbrKO == 0)
                {
                    localHiearchy = "SELECT " +
                        "(CASE WHEN (SELECT TOP 1 1 FROM ITEM_DECLARATION WHERE PNTID='" + EscapeLiteral(parPlant) + "' AND CLIENTNAME='" + EscapeLiteral(parClientName) + "' AND SCHEMEID='" + EscapeLiteral(parShemeId) + "' AND ORDTYP='" + EscapeLiteral(parOrdtyp) + "' AND ORDID='" + EscapeLiteral(parOrderId) + "' ) = 1 THEN 1 ELSE 0 END" + ")";
                    x = mSQL.ExecuteQuery(localHiearchy);
                    if (x.IsSuccess == true)
                    {
                        { try { nbrOK = Convert.ToInt32(x.Table.Rows[0].ItemArray[0], CultureInfo.InvariantCulture); } catch (InvalidCastException) { } }

                    }
                    x = null;
                }
            }
            else 
            { 
                // Counts valid declarations for the order; the count is then turned into a 1/0
                // flag by comparing it with the expected number.
                localHiearchy = "SELECT count(*) FROM ITEM_DECLARATION WHERE PNTID='" + EscapeLiteral(parPlant) + "' AND CLIENTNAME='" + EscapeLiteral(parClientName) +
                    "' AND SCHEMEID='" + EscapeLiteral(parShemeId) + "' AND ORDTYP='" + EscapeLiteral(parOrdtyp) + "' AND ORDID='" + EscapeLiteral(parOrderId) + "'  AND ISVALIDE = 1";
                x = mSQL.ExecuteQuery(localHiearchy);
                if (x.IsSuccess == true)
                {
                    { try { nbrOK = Convert.ToInt32(x.Table.Rows[0].ItemArray[0], CultureInfo.InvariantCulture); } catch (InvalidCastException) { } }

                }
                x = null;
                // For example, parNbrOrder 5 with 5 valid rows gives 1, and with 4 gives 0. If the
                // count query failed, nbrOK is still 1 here, so the flag is 1 only when
                // parNbrOrder is 1.
                if (nbrOK == parNbrOrder) nbrOK = 1; else nbrOK = 0;;
        
            }
        }
        /// <summary>
        /// Builds, without running, an UPDATE that stamps upddat with the server time and sets
        /// idmst and staid. It targets the active AWMSTUTR row matching the plant, machine group
        /// and id, order type, order id and line, item and serial number, with values passed
        /// through EscapeLiteral before quoting.
        /// </summary>
        public static string SetMstAWMSTUTR(string parPlantId, string parMacGrp, string parMacid, string parOrdTyp, string parOrdid, string parOrdLine, string parMattyp, string parItemId, string parIdMst, string parSerno, string parStaid)
        {
            string strSen = string.Empty;
            strSen = "UPDATE AWMSTUTR set ";
            strSen += "upddat = getdate(),";
            strSen = strSen + "idmst='" + EscapeLiteral(parIdMst) + "',";
            strSen = strSen + "staid='" + EscapeLiteral(parStaid) + "'";
            strSen = strSen + " where (pntid='" + EscapeLiteral(parPlantId) + "')";
            strSen = strSen + " and (macgrp='" + EscapeLiteral(parMacGrp) + "') and (macid='" + EscapeLiteral(parMacid) + "')";
            strSen = strSen + " and (ordtyp='" + EscapeLiteral(parOrdTyp) + "') and (ordid='" + EscapeLiteral(parOrdid) + "') and (linid='" + EscapeLiteral(parOrdLine) + "')";
            strSen = strSen + " and (itemid='" + EscapeLiteral(parItemId) + "') and (serno='" + EscapeLiteral(parSerno) + "')";
            strSen += " AND ACTIVE=1 ";
            return strSen;
        }
        /// <summary>
        /// Builds, without running, an UPDATE that sets cntid and stamps upddat on ADCCOUNTTR rows
        /// whose staid is AVA, for the given plant, order line, machine and material.
        /// </summary>
        public static string SetADCCOUNTTR_CNTID(string parPlantId, string  parOrdTyp, string parOrdid, string parOrdLine, string parMacGrp,string parMacid, string parMatid, string parCntid)
        {
            string strSen = string.Empty;
            strSen = "UPDATE ADCCOUNTTR set ";
            strSen += "upddat = getdate(),";
            strSen = strSen + "cntid='" + EscapeLiteral(parCntid) + "'";
            strSen = strSen + " where (pntid='" + EscapeLiteral(parPlantId) + "')";
            strSen = strSen + " and (ordtyp='" + EscapeLiteral(parOrdTyp) + "') and (ordid='" + EscapeLiteral(parOrdid) + "') and (linid='" + EscapeLiteral(parOrdLine) + "')";
            strSen = strSen + " and (macgrp='" + EscapeLiteral(parMacGrp) + "') and (macid='" + EscapeLiteral(parMacid) + "')";
            strSen = strSen + " and (staid='AVA') and (matid='" + EscapeLiteral(parMatid) + "')";
            return strSen;
        }

        /// <summary>
        /// Builds, without running, an UPDATE on the named table from up to three column
        /// assignments and up to six key conditions; a slot whose name is "$" or empty is skipped.
        /// Table and column names go into the text as given, while values pass through
        /// EscapeLiteral inside quotes.
        /// </summary>
        public static string SetFileRequest(string parFileName, string parPlantID, string parClef1, string valClef1, string parClef2, string valClef2, string parClef3, string valClef3, string parClef4, string valClef4, string parClef5, string valClef5, string parClef6, string valClef6, string parUpd1, string valUpd1, string parUpd2, string valUpd2, string parUpd3, string valUpd3) 
        { 
            string slqReturn = string.Empty;
            string strFixedStatus = string.Empty;
            string strClef = string.Empty;
            // The SET list starts with a fixed item so it is never empty: upddat=getdate() for
            // most tables, and pntid set to the plant for AWMSTUTR.
            if (parFileName != "AWMSTUTR") strFixedStatus = "upddat=getdate()"; else strFixedStatus = "pntid='" + EscapeLiteral(parPlantID) + "'";
            if (parUpd1 != "$" && ! string.IsNullOrEmpty(parUpd1))
            {
                // A value of NULL or getdate(), in any letter case, is written unquoted. A name
                // starting with + or - adds to or subtracts from the column's own value, e.g.
                // "+QTY" with "2" gives ",QTY=QTY + '2'". Anything else becomes a quoted
                // assignment.
                if (valUpd1.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd1.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd1 + "=" + valUpd1;
                }
                else if (parUpd1.Substring(0, 1) == "+")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " + '" + EscapeLiteral(valUpd1) + "'";
                } 
                else if (parUpd1.Substring(0, 1) == "-")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " - '" + EscapeLiteral(valUpd1) + "'";
                }
                else
                {
                    strFixedStatus = strFixedStatus + "," + parUpd1 + "='" + EscapeLiteral(valUpd1) + "'";
                }

            }

            // Second assignment slot, following the same rules as the first.
            if (parUpd2 != "$" && ! string.IsNullOrEmpty(parUpd2))
            {
                if (valUpd2.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd2.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd2 + "=" + valUpd2;
                }
                else if (parUpd2.Substring(0, 1) == "+")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " + '" + EscapeLiteral(valUpd2) + "'";
                }
                else if (parUpd2.Substring(0, 1) == "-")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " - '" + EscapeLiteral(valUpd2) + "'";
                }
                else
                {
                    strFixedStatus = strFixedStatus + "," + parUpd2 + "='" + EscapeLiteral(valUpd2) + "'";
                }
            }

            // Third assignment slot, following the same rules as the first.
            if (parUpd3 != "$" && ! string.IsNullOrEmpty(parUpd3))
            {
                if (valUpd3.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd3.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd3 + "=" + valUpd3;
                }
                else if (parUpd3.Substring(0, 1) == "+")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " + '" + EscapeLiteral(valUpd3) + "'";
                }
                else if (parUpd3.Substring(0, 1) == "-")
                {
                    strFixedStatus = strFixedStatus + "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " - '" + EscapeLiteral(valUpd3) + "'";
                }
                else
                {
                    strFixedStatus = strFixedStatus + "," + parUpd3 + "='" + EscapeLiteral(valUpd3) + "'";
                }
            }

            // The first key condition is written without a leading and, and later ones with one,
            // so the conditions join into valid text when slot 1 is filled.
            strClef = " ";
            // A value starting with ! gives a not-equal test on the rest of the value; an empty
            // value tests for an empty string.
            if (parClef1 != "$" && ! string.IsNullOrEmpty(parClef1))
            {
                if (valClef1.Length > 0)
                {
                    if (valClef1.Substring(0, 1) == "!") strClef = strClef + " (" + parClef1 + "<>'" + EscapeLiteral(valClef1.Substring(1)) + "')"; else strClef = strClef + " (" + parClef1 + "='" + EscapeLiteral(valClef1) + "')";
                }
                else strClef = strClef + " (" + parClef1 + "='')";
            }

            // Slots 2 to 6 follow the same rules, each prefixed with and.
            if (parClef2 != "$" && ! string.IsNullOrEmpty(parClef2))
            {
                if (valClef2.Length > 0)
                {
                    if (valClef2.Substring(0, 1) == "!") strClef = strClef + " and (" + parClef2 + "<>'" + EscapeLiteral(valClef2.Substring(1)) + "')"; else strClef = strClef + " and (" + parClef2 + "='" + EscapeLiteral(valClef2) + "')";
                }
                else strClef = strClef + " and (" + parClef2 + "='')";
            }

            if (parClef3 != "$" && ! string.IsNullOrEmpty(parClef3))
            {
                if (valClef3.Length > 0)
                {
                    if (valClef3.Substring(0, 1) == "!") strClef = strClef + " and (" + parClef3 + "<>'" + EscapeLiteral(valClef3.Substring(1)) + "')"; else strClef = strClef + " and (" + parClef3 + "='" + EscapeLiteral(valClef3) + "')";
                }
                else strClef = strClef + " and (" + parClef3 + "='')";
            }

            if (parClef4 != "$" && ! string.IsNullOrEmpty(parClef4))
            {
                if (valClef4.Length > 0)
                {
                    if (valClef4.Substring(0, 1) == "!") strClef = strClef + " and (" + parClef4 + "<>'" + EscapeLiteral(valClef4.Substring(1)) + "')"; else strClef = strClef + " and (" + parClef4 + "='" + EscapeLiteral(valClef4) + "')";
                }
                else strClef = strClef + " and (" + parClef4 + "='')";
            }

            if (parClef5 != "$" && ! string.IsNullOrEmpty(parClef5))
            {
                if (valClef5.Length > 0)
                {
                    if (valClef5.Substring(0, 1) == "!") strClef = strClef + " and (" + parClef5 + "<>'" + EscapeLiteral(valClef5.Substring(1)) + "')"; else strClef = strClef + " and (" + parClef5 + "='" + EscapeLiteral(valClef5) + "')";
                }
                else strClef = strClef + " and (" + parClef5 + "='')";
            }

            if (parClef6 != "$" && ! string.IsNullOrEmpty(parClef6))
            {
                if (valClef6.Length > 0)
                {
                    if (valClef6.Substring(0, 1) == "!") strClef = strClef + " and (" + parClef6 + "<>'" + EscapeLiteral(valClef6.Substring(1)) + "')"; else strClef = strClef + " and (" + parClef6 + "='" + EscapeLiteral(valClef6) + "')";
                }
                else strClef = strClef + " and (" + parClef6 + "='')";
            }
            // With a plant id, the WHERE clause starts with pntid and appends the key conditions
            // after an and; without one, the key conditions form the whole WHERE clause.
            if (!string.IsNullOrEmpty(parPlantID))
            {
                slqReturn = "update " + parFileName + " set " + strFixedStatus;
                slqReturn = slqReturn + " where (pntid='" + EscapeLiteral(parPlantID) + "')";
                slqReturn = slqReturn + " and " + strClef;
            }
            else
            {
                slqReturn = "update " + parFileName + " set " + strFixedStatus;
                slqReturn = slqReturn + " where " + strClef;
                
            }
            return slqReturn;

        }

        /// <summary>
        /// Convenience overload that forwards every argument to the overload taking a
        /// SqlTransaction, passing null for it.
        /// </summary>
        public string GetFileRequest(string parFileName, string parPlantID
                                    , string parClef1, string valClef1
                                    , string parClef2, string valClef2
                                    , string parClef3, string valClef3
                                    , string parClef4, string valClef4
                                    , string parClef5, string valClef5
                                    , string parClef6, string valClef6
                                    , string varSel1, string varSel2, string varSel3)
        {
            return GetFileRequest(parFileName, parPlantID
                                    , parClef1, valClef1
                                    , parClef2, valClef2
                                    , parClef3, valClef3
                                    , parClef4, valClef4
                                    , parClef5, valClef5
                                    , parClef6, valClef6
                                    , varSel1, varSel2, varSel3
                                    , (SqlTransaction)null);
        }

    }


}
