/*
 * Helper routines for the engine. They build GS1 element strings and EPC URNs from item, serial
 * and company data, compute and check GS1 mod-10 check digits, and resolve error messages against
 * a ResourceManager. They also map packaging-level numbers to names, convert between text, bytes
 * and hex, pull simple XML tags out of strings, post PML observations over HTTP, pick numbered
 * file names, create SQL parameters and handle XML serialization and parsing. The error-message
 * routines use getxml to read MessageID, Parameters and MessageString out of messages that start
 * with '<ArcError>', and CheckGSICheckDigit reuses AddGS1CheckDigit. The one mutable shared state
 * is _globTypeBoxDB: it starts as the same five names as _globTypeBox, and InitializeGlobTypeBoxDB
 * overwrites or grows it. Most failures turn into fallback strings rather than exceptions, and
 * getxml, getxmldel and send_to_sap also write them to EventLogManager.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.ServiceModel;
using System.Resources;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.ComponentModel;
using System.Linq;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// All members are static, so the type-box arrays and lookup tables are shared by every caller
    /// in the process.
    /// </summary>
    public static class BaseRoutine
    {
        #region GTIN LABEL

        /// <summary>
        /// Permet de récupérer le GTIN ou le SERNO ou le Label
        /// </summary>
        /// <param name="parItemId"></param>
        /// <param name="parSerno"></param>
        /// <param name="parMattyp"></param>
        /// <returns></returns>
        public static string tracelinkGetGtinSerno(string parItemId, string parSerno, string parMattyp)
        {
            // This value is returned when no material type matches, no length rule applies and the
            // item id is empty. For example, a 12-character serial with an empty item id comes
            // back unchanged.
            string returnGTinOrLabel = parSerno;
            if (!string.IsNullOrEmpty(parMattyp))
            {
                // The material type is compared after ToUpper, so 'sgtin-96' hits the same case as
                // 'SGTIN-96'. A type outside these lists falls through to the length checks below
                // instead of failing.
                switch (parMattyp.ToUpper())
                {
                    case "GTIN-96":
                    case "GTIN-64":
                    case "GTIN":
                    case "SGTIN":
                    case "SGTIN-96":
                        // Builds a GS1 element string with no separators: identifier 01, then the
                        // item id, then identifier 21, then the serial. Example: item
                        // 12345678901231 with serial ABC gives 011234567890123121ABC.
                        return "01" + parItemId + "21" + parSerno;

                    case "SSCC":
                    case "SSCC-96":
                        // SSCC form, which puts identifier 00 in front of the serial. The serial
                        // is expected to already be the 18 digits listed for 00 in _gs1_AI_Ocs.
                        return "00" + parSerno;

                    case "EDMC-CN":
                    case "CN_EDMC":
                    case "EDMC":
                        // For these types the serial is already the complete label, so no
                        // identifier is added.
                        return parSerno;
                }
            }

            // Without a matching type, the shape of the input decides. A 20-character serial with
            // no item id is returned as is, and an 18-character one is treated as an SSCC and gets
            // 00. Any non-empty item id produces the 01/21 form whatever the serial length.
            // parSerno is dereferenced here, so a null serial throws NullReferenceException on
            // this path.
            if ((parSerno.Length == 20) && (string.IsNullOrEmpty(parItemId)))
                return parSerno;
            else if ((parSerno.Length == 18) && (string.IsNullOrEmpty(parItemId)))
                return "00" + parSerno;
            else if (!string.IsNullOrEmpty(parItemId))
                return "01" + parItemId + "21" + parSerno;

            return returnGTinOrLabel;
        }

        /// <summary>
        /// Retrun TagFormat 96-bit (SGTIN-96)
        /// </summary>
        /// <param name="gTin"></param>
        /// <param name="sErno"></param>
        /// <param name="cOmpagnyCode"></param>
        /// <returns></returns>
        public static string transformToEpcTag(string gTin, string sErno, string cOmpagnyCode)
        {
            // The company prefix length defaults to 7 digits. Only the length of cOmpagnyCode is
            // used, never its characters, so any 9-character string moves the split to 9 digits.
            int CompagnyNumDigit = 7;
            // Null inputs become empty strings so that the Length checks below never throw.
            if (gTin == null) gTin = String.Empty;
            if (sErno == null) sErno = String.Empty;
            if (cOmpagnyCode == null) cOmpagnyCode = String.Empty;

            if (cOmpagnyCode.Length > 0) CompagnyNumDigit = cOmpagnyCode.Length;

            // Input already in URN form (any gTin containing 'urn:') is returned untouched, and
            // the serial and company code are then ignored.
            if ((gTin.Length > 0) && (gTin.Contains("urn:")))
            {
                return gTin;
            }
            else
            {
                string sagtinCode = String.Empty;
                // Branch order matters. A 14-character gTin wins over the 13-character case, and
                // the serial is only read as an SSCC when gTin has neither length.
                if (gTin.Length == 14)
                {
                    // SGTIN URN. The company prefix is gTin characters 1 to N, the leading
                    // indicator digit moves in front of the item reference, and the trailing check
                    // digit is dropped. Example with 7 digits: gTin 10614141007346 and serial 42
                    // give urn:epc:id:sgtin:0614141.100734.42. A company code longer than 12
                    // characters makes Substring throw ArgumentOutOfRangeException.
                    sagtinCode = "urn:epc:id:sgtin:" + gTin.Substring(1, CompagnyNumDigit) + "."
                    + gTin.Substring(0, 1) + gTin.Substring(CompagnyNumDigit + 1, 14 - CompagnyNumDigit - 2) + "."
                    + sErno;
                }
                else
                if (gTin.Length == 13)
                {
                    // A 13-character value is read as a GLN. The first N digits are the company
                    // prefix, the digits up to but not including the check digit are the location
                    // reference, and the extension is fixed at 0. Example with 7 digits:
                    // 0614141000012 gives urn:epc:id:sgln:0614141.00001.0.
                    sagtinCode = "urn:epc:id:sgln:" + gTin.Substring(0, CompagnyNumDigit) + "."
                    + gTin.Substring(CompagnyNumDigit, 13 - CompagnyNumDigit - 1) + ".0";
                }
                else
                    if (sErno.Length == 18)
                    {
                        // SSCC URN from an 18-digit serial. The company prefix is serial
                        // characters 1 to N, the extension digit at position 0 moves in front of
                        // the serial reference, and the final check digit is dropped. Example with
                        // 7 digits: 106141410000000017 gives urn:epc:id:sscc:0614141.1000000001.
                        sagtinCode = "urn:epc:id:sscc:" + sErno.Substring(1, CompagnyNumDigit) + "."
                        + sErno.Substring(0, 1) + sErno.Substring(CompagnyNumDigit + 1, 18 - CompagnyNumDigit - 2);
                    }
                    else
                    {
                        // Any other shape is rejected with an ArcException that echoes all three
                        // inputs.
                        throw new ArcException("TransformToEpcTag, GTIN/GLN:" + gTin + " ,Serno:" + sErno + " ,Compagny Code:" + cOmpagnyCode + " Not Accepted");
                    }
                return sagtinCode;
            }
        }


        #endregion

        #region DATETIME

        /// <summary>
        /// Avoir le décalage du fuseau horaire par rapport au GMT
        /// </summary>
        /// <param name="dateTimeOffset"></param>
        /// <returns></returns>
        public static string getDateOffsetAttp(System.DateTime dateTimeOffset)
        {
            // The offset comes from the machine's local time zone at the given instant, so a date
            // in daylight saving time gets the summer offset.
            TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(dateTimeOffset);
            // TimeSpan.ToString gives [-]hh:mm:ss. Negative offsets carry a minus sign; zero and
            // positive ones carry no sign.
            string returnOffset = offset.ToString();
            // Only unsigned results get a '+'. Two hours east becomes +02:00:00, zero becomes
            // +00:00:00, and -05:00:00 stays as it is.
            switch (returnOffset.Substring(0, 1))
            {
                case "+":
                case "-":
                    break;
                default:
                    returnOffset = "+" + returnOffset;
                    break;
            }
            return returnOffset;
        }
        #endregion

        #region GS1 General

        /// <summary>
        /// Maps GS1 application identifiers to a readable label, with the GS1 data format in
        /// brackets: N18 is 18 digits, X..20 is up to 20 characters. Keys are the exact identifier
        /// strings, so '1' does not find '01'.
        /// </summary>
        static Dictionary<string, string> _gs1_AI_Ocs = new Dictionary<string, string>
  {
      {"00","[00] SSCC (N18)"},
      {"01","[01] GTIN (N14)"},
      {"10","[10] Batch or Lot Number (X..20)"},
      {"11","[11] Production Date (N6)"},
      {"13","[13] Packaging Date (N6)"},
      {"17","[17] Expiration Date (N6)"},
      {"30","[30] Count of Items (N..8)"},
      {"91","[91] Company Internal Information (X..30)"},
      {"240","[240] Additional Item Identification (X..30)"},
      {"241","[241] Customer Part Number (X..30)"}

  };

        #region Retrun Gs1_AI_Ocs(string gs1Id)
        /// <summary>
        /// Get the explanation of the Application Identifier GS1
        /// </summary>
        /// <param name="gs1Id"></param>
        /// <returns></returns>
        public static string Getgs1_AI_Ocs(string gs1Id)
        {
            string value;
            // An unknown identifier gives null rather than throwing. A null gs1Id makes
            // TryGetValue throw ArgumentNullException.
            if (_gs1_AI_Ocs.TryGetValue(gs1Id, out value))
            {
                return value;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region processQueueReturn / GetProcessQueueResult
        /// <summary>
        /// Outcome of processing a queue item, which GetgprocessQueueResult turns into a success
        /// flag.
        /// </summary>
        public enum processQueueResultValue { OK, KO, DEC };
        /// <summary>
        /// OK and DEC both count as success; only KO counts as failure.
        /// </summary>
        static Dictionary<processQueueResultValue, bool> _processQueueResult = new Dictionary<processQueueResultValue, bool>
        {
          {processQueueResultValue.OK,true},
          {processQueueResultValue.KO,false},
          {processQueueResultValue.DEC,true},
        };

        public static bool GetgprocessQueueResult(processQueueResultValue processCodeResult)
        {
            bool value;
            // A value outside the three members, possible through a cast from int, is not in the
            // table and reads as failure.
            if (_processQueueResult.TryGetValue(processCodeResult, out value))
            {
                return value;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region CheckGSICheckDigit / AddGS1CheckDigit
        /// <summary>
        /// Check Check GS1 Digit
        /// </summary>
        /// <param name="GS1code"></param>
        /// <returns></returns>
        public static bool CheckGSICheckDigit(string GS1code)
        {
            // Recomputes the check digit over everything except the last character and compares it
            // with that character. Example: 1234565 is accepted because AddGS1CheckDigit("123456")
            // ends in 5. An empty string throws ArgumentOutOfRangeException from Substring, and a
            // non-digit in the body throws FormatException inside AddGS1CheckDigit.
            bool returnValue = true;
            string calculCheckDigit = GS1code.Substring(GS1code.Length - 1, 1);

            string tmpGS1RepeatLabel = AddGS1CheckDigit(GS1code.Substring(0, GS1code.Length - 1));
            if (calculCheckDigit != tmpGS1RepeatLabel.Substring(tmpGS1RepeatLabel.Length - 1, 1)) returnValue = false;
            return returnValue;
        }

        /// <summary>
        /// Calculer Modulo 10
        /// </summary>
        /// <param name="GS1code"></param>
        /// <returns></returns>
        public static string AddGS1CheckDigit(string GS1code)
        {
            // Weights start at 3 on the rightmost digit and alternate 3, 1, 3 moving left, so the
            // result does not depend on whether the body length is odd or even.
            int multiplier = 3;
            string tosend = string.Empty;
            string ToTell = string.Empty;
            int total = 0;
            for (int i = 0; i < GS1code.Length; i++)
            {
                tosend = GS1code.Substring((GS1code.Length - 1) - i, 1);
                // Each character is converted on its own, so any non-digit throws FormatException.
                // The body must be all digits.
                total = total + (Convert.ToInt32(tosend, CultureInfo.InvariantCulture) * multiplier);
                if (multiplier == 3) multiplier = 1; else multiplier = 3;
            }

            // The check digit is the distance from total up to the next multiple of ten. The
            // branches find that multiple by taking every digit of total except the last, adding
            // one and multiplying by ten, and a single-digit total uses 10 - total. Example: body
            // 123456 gives 6*3+5+4*3+3+2*3+1 = 45, so (4+1)*10-45 = 5 and the result is 1234565.
            ToTell = Convert.ToString(total, CultureInfo.InvariantCulture);
            // A total that already ends in 0, including the 0 from an empty body, gets 0 appended
            // instead.
            if (ToTell.Substring(ToTell.Length - 1, 1) != "0")
            {
                // A four-digit total keeps its first three digits: 1234 gives (123+1)*10-1234 = 6.
                // The branches together cover totals from 1 to 9999.
                if (total > 999)
                {
                    total = ((Convert.ToInt32(ToTell.Substring(0, 3), CultureInfo.InvariantCulture) + 1) * 10) - total;
                }
                else
                {
                    if (total > 99)
                    {
                        total = ((Convert.ToInt32(ToTell.Substring(0, 2), CultureInfo.InvariantCulture) + 1) * 10) - total;
                    }
                    else if (total > 9)
                    {
                        total = ((Convert.ToInt32(ToTell.Substring(0, 1), CultureInfo.InvariantCulture) + 1) * 10) - total;
                    }
                    else total = 10 - total;
                }
                GS1code = GS1code + Convert.ToString(total, CultureInfo.InvariantCulture);
            }
            else GS1code = GS1code + "0";
            return GS1code;
        }
        #endregion


        #endregion

        #region TagCap Value StringCheck

        /// <summary>
        /// Retourne la chaine dans le fischier des LOC tag Msg.Param2TagCap
        /// </summary>
        /// <param name="LocRM"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static string GetStringCheck(ResourceManager LocRM, Exception exception)
        {
            try
            {
                String LocName;
                String[] Param;

                // Only messages starting exactly with '<ArcError>' are treated as structured.
                // Their MessageID and Parameters tags are read with getxml, and Parameters is
                // split on commas with empty entries dropped, so 'A,,B' yields two arguments.
                if (exception.Message.StartsWith("<ArcError>"))
                {
                    LocName = BaseRoutine.getxml(exception.Message, "MessageID");
                    Param = BaseRoutine.getxml(exception.Message, "Parameters").Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    // A plain message leaves LocName null and is returned unchanged below.
                    LocName = null;
                    Param = null;
                }

                // getxml returns an empty string rather than null for a missing tag. So every
                // '<ArcError>' message goes on to a resource lookup, even one without MessageID.
                if (LocName == null)
                {
                    return exception.Message;
                }
                else if ((Param != null) && (Param.Length >= 1))
                {
                    // With at least one parameter, the formatting overload fills the placeholders.
                    // Otherwise the resource string is returned as stored, with any {n} left in
                    // place.
                    return GetStringCheck(LocRM, LocName, Param);
                }
                else
                {
                    return GetStringCheck(LocRM, LocName);
                }
            }
            catch
            {
                // Any exception while parsing or looking up falls back to the raw message text.
                return exception.Message;
            }
        }

        /// <summary>
        /// Retourne la chaine dans le fischier des LOC tag Msg.Param2TagCap
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static string GetStringCheck(Exception exception)
        {
            try
            {
                // Unlike the ResourceManager overloads, this one returns the text carried in the
                // MessageString tag and does no resource lookup or parameter substitution.
                if (exception.Message.StartsWith("<ArcError>"))
                {
                    String returnException = BaseRoutine.getxml(exception.Message, "MessageString");
                    // An empty or missing MessageString returns the whole '<ArcError>' text.
                    if (string.IsNullOrEmpty(returnException))
                        return exception.Message;
                    else
                        return returnException;
                }
                else
                {
                    return exception.Message;
                }
            }
            catch
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// Retourne la chaine dans le fischier des LOC tag Msg.Param2TagCap
        /// </summary>
        /// <param name="LocRM"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        public static string GetStringCheckErrorTag(ResourceManager LocRM, String Message)
        {


            try
            {
                String LocName;
                String[] Param;

                // Same flow as GetStringCheck(ResourceManager, Exception), but on a message string
                // already in hand. A null Message throws inside the try, and the catch returns it
                // as null.
                if (Message.StartsWith("<ArcError>"))
                {
                    LocName = BaseRoutine.getxml(Message, "MessageID");
                    Param = BaseRoutine.getxml(Message, "Parameters").Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    LocName = null;
                    Param = null;
                }

                if (LocName == null)
                {
                    return Message;
                }
                else if ((Param != null) && (Param.Length >= 1))
                {
                    return GetStringCheck(LocRM, LocName, Param);
                }
                else
                {
                    return GetStringCheck(LocRM, LocName);
                }
            }
            catch
            {
                return Message;
            }
        }



        /// <summary>
        /// Retourne la chaine dans le fischier des LOC tag Msg.Param2TagCap
        /// </summary>
        /// <param name="LocRM"></param>
        /// <param name="LocName"></param>
        /// <returns></returns>
        public static string GetStringCheck(this ResourceManager LocRM, string LocName)
        {
            // Default text when the key is absent or the lookup fails; for example, key E12 gives
            // 'E12 TAG MESSAGE UNKNOWN'.
            String ValueReturn = LocName + " TAG MESSAGE UNKNOWN";
            try
            {
                // GetString returns null for a missing key, which keeps the default. A null LocRM,
                // a null key or a missing resource set throws, and the catch below swallows it,
                // also leaving the default.
                String ValueLoc = LocRM.GetString(LocName);
                if (ValueLoc != null)
                {
                    ValueReturn = ValueLoc;
                }
            }
            catch (Exception)
            {
                //Pas de traitement !
            }
            return ValueReturn;
        }



        /// <summary>
        /// Retourne la chaine dans le fischier des LOC tag Msg.Param2TagCap
        /// </summary>
        /// <param name="LocRM"></param>
        /// <param name="LocName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string GetStringCheck(this ResourceManager LocRM, string LocName, params string[] param)
        {
            // An explicit null params argument is treated as no parameters.
            if (param == null) param = new string[0];
            // The template is resolved first through the single-key overload, so an unknown key is
            // formatted as '<key> TAG MESSAGE UNKNOWN'.
            String Getresult = BaseRoutine.GetStringCheck(LocRM, LocName);

            int nmaxparam = -1;
            try
            {
                // Finds the highest plain {n} placeholder index; nmaxparam stays -1 when there is
                // none. Placeholders with a format or alignment, such as {1:D}, are not counted.
                // An index too large for Int32 throws, and the empty catch keeps whatever maximum
                // had been reached.
                Regex myRegexIndexPlus = new Regex(@"{(?<value>\d+)}");
                if (myRegexIndexPlus.IsMatch(Getresult))
                {
                    int tmp_int = -1;
                    foreach (Match m in myRegexIndexPlus.Matches(Getresult))
                    {
                        if (nmaxparam < (tmp_int = Int32.Parse(m.Groups["value"].Value)))
                            nmaxparam = tmp_int;
                    }
                }
            }
            catch { }

            try
            {
                // Turns the highest index into the number of arguments needed. Example: 'Lot {0}
                // on line {2}' needs 3. With params {L1, 3} only 2 are supplied, so the result is
                // the template followed by ' ERROR NBR PARAM ', ' /L1' and ' /3'.
                nmaxparam = (nmaxparam + 1);
                if (nmaxparam > param.Length)
                {
                    Getresult += " ERROR NBR PARAM ";
                    foreach (String s in param)
                        Getresult += " /" + s;
                }
                else
                {
                    // With enough arguments, placeholders are filled using the invariant culture,
                    // and surplus arguments are ignored. String.Format still runs when there are
                    // no placeholders, so doubled braces in the resource text become single
                    // braces.
                    Getresult = String.Format(CultureInfo.InvariantCulture, Getresult, param);
                }
            }
            catch (Exception)
            {
                // Reached when String.Format throws, for example on a stray brace or a formatted
                // placeholder beyond the argument list. The template is kept and ' ERROR PARAM '
                // plus each argument is appended.
                Getresult += " ERROR PARAM ";
                foreach (String s in param)
                    Getresult += " /" + s;
            }
            return Getresult;
        }

        #endregion


        #region Type Box

        /// <summary>
        /// Packaging level names indexed by level number 0 to 4. globTypeBox converts in both
        /// directions between number and name.
        /// </summary>
        static string[] _globTypeBox = { "BOX", "SHRINK", "CASE", "PALLET", "SHIP" };

        /// <summary>
        /// Type small_box, Shrink ,Carton ,pallet ,Conteneur
        /// </summary>
        /// <param name="typeUom"></param>
        /// <returns></returns>
        public static string globTypeBox(int typeUom)
        {
            try
            {


                // An in-range number gives the name: 3 gives PALLET. Anything else gives 'LEV '
                // and the number: 7 gives LEV 7 and -1 gives LEV -1.
                if ((typeUom >= 0) && (typeUom <= _globTypeBox.Length - 1))
                {
                    return _globTypeBox[typeUom];
                }
                else
                {
                    return "LEV " + typeUom.ToString();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Type small_box, Shrink ,Carton ,pallet ,Conteneur
        /// </summary>
        /// <param name="typeUom"></param>
        /// <returns></returns>
        public static string globTypeBox(string typeUom)
        {
            try
            {
                // Numeric text goes through the int overload, so '3' gives PALLET. Convert.ToInt16
                // returns 0 for null, so a null input gives BOX. Non-numeric text, or a number
                // outside Int16, throws and is handled in the catch.
                return globTypeBox(Convert.ToInt16(typeUom, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                // Reverse lookup by exact, case-sensitive name, returning the index as text: CASE
                // gives 2, but case comes back unchanged. Unmatched text, including out-of-range
                // numbers such as 70000, is returned as given.
                for (int i = 0; i < _globTypeBox.Length; i++)
                {
                    try
                    {
                        if (_globTypeBox[i] == typeUom) return Convert.ToString(i, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        return "Level " + typeUom;
                    }
                }
                if (typeUom != null)
                {
                    return typeUom;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Type small_box, Shrink ,Carton ,pallet ,Conteneur
        /// </summary>
        /// <returns></returns>
        public static string[] globTypeBox()
        {
            // Returns the static array itself, not a copy, so a caller that writes into it changes
            // what globTypeBox returns to every later caller.
            return _globTypeBox;
        }

        #endregion

        #region Type Box DB

        /// <summary>
        /// Database-backed level names. They start equal to the built-in list, so lookups work
        /// before InitializeGlobTypeBoxDB runs, and the array is shared process-wide once that
        /// method changes it.
        /// </summary>
        static string[] _globTypeBoxDB = { "BOX", "SHRINK", "CASE", "PALLET", "SHIP" };

        public static void InitializeGlobTypeBoxDB(string plant, SqlManager mSQL)
        {
            // SqlManager.GetADCSTATU supplies the query and parameters for this plant with 'UOM'.
            // Each result row is read as column 0 = level number and column 1 = level name.
            SqlParam mSqlEntitiesLevel = SqlManager.GetADCSTATU(plant, "UOM");
            SqlQueryResult mSqlQueryResult = mSQL.ExecuteQuery(mSqlEntitiesLevel.SqlString, mSqlEntitiesLevel.GetSqlCustParameter());
            // A failed query or an empty result leaves the current names untouched.
            if (mSqlQueryResult.IsSuccess)
            {
                if (mSqlQueryResult.Table.Rows.Count > 0)
                {
                    // A fresh array sized to the row count is created only while the current array
                    // is shorter than the five built-in names. With the initial five entries, rows
                    // overwrite and extend the existing array, so defaults the query does not
                    // return stay in place.
                    if (_globTypeBoxDB.Length < _globTypeBox.Length) _globTypeBoxDB = new string[mSqlQueryResult.Table.Rows.Count];
                    for (int i = 0; i < mSqlQueryResult.Table.Rows.Count; i++)
                    {
                        // Rows whose first column does not parse as an integer are skipped, and so
                        // is the literal int.MinValue. Example: rows (1, SHRINK2) and (7, TRUCK)
                        // replace entry 1 and grow the array to 8 entries. Entries 5 and 6 are
                        // left null, and globTypeBoxDB(5) then returns null.
                        int tmp_int = int.MinValue;
                        // A parsed index beyond the end grows the array. A negative index throws
                        // IndexOutOfRangeException, which is not caught here.
                        if ((Int32.TryParse(mSqlQueryResult.Table.Rows[i].ItemArray[0].ToString(), out tmp_int)) && (tmp_int != int.MinValue))
                        {
                            if (tmp_int >= _globTypeBoxDB.Length) Array.Resize(ref _globTypeBoxDB, tmp_int + 1);
                            _globTypeBoxDB[tmp_int] = mSqlQueryResult.Table.Rows[i].ItemArray[1].ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Type small_box, Shrink ,Carton ,pallet ,Conteneur
        /// </summary>
        /// <param name="typeUom"></param>
        /// <returns></returns>
        public static string globTypeBoxDB(int typeUom)
        {
            try
            {

                // Same rule as globTypeBox(int), but over the database list, which can hold more
                // than five entries after initialization.
                if ((typeUom >= 0) && (typeUom <= _globTypeBoxDB.Length - 1))
                {
                    return _globTypeBoxDB[typeUom];
                }
                else
                {
                    return "LEV " + typeUom.ToString();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Type small_box, Shrink ,Carton ,pallet ,Conteneur
        /// </summary>
        /// <param name="typeUom"></param>
        /// <returns></returns>
        public static string globTypeBoxDB(string typeUom)
        {
            try
            {
                // Same two-way conversion as globTypeBox(string), over the database list. A null
                // entry left by a gap in the indexes never equals a non-null input, so gaps are
                // simply passed over.
                return globTypeBoxDB(Convert.ToInt16(typeUom, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                for (int i = 0; i < _globTypeBoxDB.Length; i++)
                {
                    try
                    {
                        if (_globTypeBoxDB[i] == typeUom) return Convert.ToString(i, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        return "Level " + typeUom;
                    }
                }
                if (typeUom != null)
                {
                    return typeUom;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Type small_box, Shrink ,Carton ,pallet ,Conteneur
        /// </summary>
        /// <returns></returns>
        public static string[] globTypeBoxDB()
        {
            // Returns the live shared array. Array.Resize in InitializeGlobTypeBoxDB puts a new
            // array in the field, so a reference a caller keeps afterwards still points to the old
            // one.
            return _globTypeBoxDB;
        }

        #endregion

        #region conversion String Byte Hexa

        #region conversion UTF8


        #region BaseRoutine.ConvertUnicodeStringToHexaString(string _szStr)

        /// <summary>
        /// Retourne une chaine unicode sous format hexa
        /// </summary>
        /// <param name="_szStr"></param>
        /// <returns></returns>
        public static string ConvertUnicodeStringToHexaString(string _szStr)
        {
            // Each UTF-16 little-endian byte becomes two upper-case hex digits, low byte first for
            // each character. 'A' gives 4100 and 'AB' gives 41004200. Empty input gives an empty
            // string; null makes GetBytes throw ArgumentNullException.
            string ValueReturn = string.Empty;

            //  Get a Unicode byte array for the characters
            byte[] arr = System.Text.Encoding.Unicode.GetBytes(_szStr);

            //  Convert the values into Hex strings
            foreach (byte b in arr)
            {
                if (b < 16) ValueReturn = ValueReturn + "0" + b.ToString("X");
                else ValueReturn += b.ToString("X");
            }

            return ValueReturn;
        }

        /// <summary>
        /// Retourne une chaine unicode sous format hexa
        /// </summary>
        /// <param name="_szStr"></param>
        /// <returns></returns>
        public static string Convert8StringToHexaString(string _szStr)
        {
            // Produces one byte per character. The UTF-16 hex is built as in
            // ConvertUnicodeStringToHexaString, then only the first two digits of every four, the
            // low byte, are kept.
            string ValueReturn = string.Empty;

            //  Get a Unicode byte array for the characters
            byte[] arr = System.Text.Encoding.Unicode.GetBytes(_szStr);

            //  Convert the values into Hex strings
            foreach (byte b in arr)
            {
                if (b < 16) ValueReturn = ValueReturn + "0" + b.ToString("X");
                else ValueReturn += b.ToString("X");
            }
            string tmpstring = "";
            // Example: 'AB' gives 41004200, and keeping 41 and 42 yields 4142. A character above
            // U+00FF loses its high byte: U+20AC gives AC20 and only AC survives, so such text
            // does not come back unchanged through ConvertHexaStringTo8String.
            for (int i = 0; i < ValueReturn.Length; i += 4)
            {
                tmpstring += ValueReturn.Substring(i, 2);
            }
            ValueReturn = tmpstring;

            return ValueReturn;
        }

        #endregion

        #region BaseRoutine.ConvertHexaStringToUnicodeString(string _szStr)

        /// <summary>
        /// Retourne une chaine en string unicode
        /// </summary>
        /// <param name="_szStr"></param>
        /// <returns></returns>
        public static string ConvertHexaStringToUnicodeString(string _szStr)
        {
            // Reverses ConvertUnicodeStringToHexaString by reading pairs of hex digits as UTF-16
            // little-endian bytes, so 4100 gives 'A'. An odd final digit is ignored because the
            // loop runs Length/2 times, and a non-hex pair throws FormatException.
            int ibytelocal = 0;
            string ValueReturn = string.Empty;
            //  Create a newly sized byte array
            byte[] newArr = new byte[_szStr.Length / 2];

            //  Convert the values back
            for (int i = 0; i < _szStr.Length / 2; i++)
            {
                newArr[ibytelocal] = (byte)Int32.Parse(_szStr.Substring(i * 2,
    2), System.Globalization.NumberStyles.HexNumber);
                ibytelocal++;
            }

            //  Convert a Unicode byte array back to a string
            char[] newChar = new char[System.Text.Encoding.Unicode.GetCharCount(newArr, 0, newArr.Length)];
            System.Text.Encoding.Unicode.GetChars(newArr, 0, newArr.Length, newChar, 0);
            ValueReturn = new string(newChar);

            return ValueReturn;
        }


        /// <summary>
        /// Retourne une chaine en string unicode non compactee
        /// </summary>
        /// <param name="_szStr"></param>
        /// <returns></returns>
        public static string ConvertHexaStringTo8String(string _szStr)
        {
            string tmpstring = "";
            // Widens the one-byte form from Convert8StringToHexaString by adding a 00 high byte
            // after each pair. 4142 becomes 41004200 and then 'AB', so every character comes back
            // in the range U+0000 to U+00FF. An odd-length input makes the last Substring(i, 2)
            // throw ArgumentOutOfRangeException.
            for (int i = 0; i < _szStr.Length; i = i + 2)
            {
                tmpstring = tmpstring + _szStr.Substring(i, 2) + "00";
            }
            _szStr = tmpstring;

            int ibytelocal = 0;
            string ValueReturn = string.Empty;
            //  Create a newly sized byte array
            byte[] newArr = new byte[_szStr.Length / 2];

            //  Convert the values back
            for (int i = 0; i < _szStr.Length / 2; i++)
            {
                newArr[ibytelocal] = (byte)Int32.Parse(_szStr.Substring(i * 2,
    2), System.Globalization.NumberStyles.HexNumber);
                ibytelocal++;
            }

            //  Convert a Unicode byte array back to a string
            char[] newChar = new char[System.Text.Encoding.Unicode.GetCharCount(newArr, 0, newArr.Length)];
            System.Text.Encoding.Unicode.GetChars(newArr, 0, newArr.Length, newChar, 0);
            ValueReturn = new string(newChar);
            return ValueReturn;
        }

        #endregion
        #endregion

        #region conversion ASCII

        #region BaseRoutine.ConvertAsciiStringToHexaString(string _szStr)
        /// <summary>
        /// Retourne une chaine escii sous format hexa
        /// </summary>
        /// <param name="_szStr"></param>
        /// <returns></returns>
        public static string ConvertAsciiStringToHexaString(string _szStr)
        {
            // Encoding.ASCII replaces any character above U+007F with '?', so 'é' comes out as 3F
            // and cannot be recovered. Plain ASCII 'AB' gives 4142.
            string ValueReturn = string.Empty;

            //  Get an ASCII byte array for the characters
            byte[] arr = System.Text.Encoding.ASCII.GetBytes(_szStr);

            //  Convert the values into Hex strings
            foreach (byte b in arr)
            {
                if (b < 16) ValueReturn = ValueReturn + "0" + b.ToString("X");
                else ValueReturn += b.ToString("X");
            }

            return ValueReturn;
        }
        #endregion

        #region BaseRoutine.ConvertHexaStringToAsciiString(string _szStr)
        /// <summary>
        /// Retourne une chaine en string ascii
        /// </summary>
        /// <param name="_szStr"></param>
        /// <returns></returns>
        public static string ConvertHexaStringToAsciiString(string _szStr)
        {
            // Pairs of hex digits become bytes, decoded as ASCII: 4142 gives 'AB', while bytes 80
            // to FF such as E9 decode to '?'. An odd trailing digit is ignored, and a non-hex pair
            // throws FormatException.
            int ibytelocal = 0;
            string ValueReturn = string.Empty;

            //  Create a newly sized byte array
            byte[] newArr = new byte[_szStr.Length / 2];

            //  Convert the values back
            for (int i = 0; i < _szStr.Length / 2; i++)
            {
                newArr[ibytelocal] = (byte)Int32.Parse(_szStr.Substring(i * 2,
    2), System.Globalization.NumberStyles.HexNumber);
                ibytelocal++;
            }

            //  Convert an ASCII byte array back to a string
            char[] newChar = new char[System.Text.Encoding.ASCII.GetCharCount(newArr, 0, newArr.Length)];
            System.Text.Encoding.ASCII.GetChars(newArr, 0, newArr.Length, newChar, 0);
            ValueReturn = new string(newChar);

            return ValueReturn;
        }
        #endregion

        #endregion

        #endregion

        #region Find InBuffer

        /// <summary>
        /// Cherche "ToFind" dans "buf" à partir de la position "start".
        /// </summary>
        /// <returns></returns>
        public static int FindInBuffer(string ToFind, int start, byte[] buf)
        {
            // Forward search for the first occurrence of ToFind at or after start. Each byte is
            // compared with the character code, so only characters up to U+00FF can match. A match
            // that would run past the end of buf does not count: 'AB' in bytes 'xxA' gives -1. An
            // empty ToFind throws IndexOutOfRangeException on ToFind[0] once a position is
            // scanned, and a negative start throws on buf[i].
            for (int i = start; i < buf.Length; i++)
            {
                if (buf[i] == ToFind[0])
                {
                    int j = 1;
                    for (; j < ToFind.Length; j++)
                    {
                        if (i + j >= buf.Length)
                            break;
                        if (buf[i + j] != ToFind[j])
                            break;
                    }
                    // j reaches ToFind.Length only when every following character matched; a
                    // mismatch or the end of the buffer breaks out early.
                    if (j == ToFind.Length)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Cherche "ToFind" dans "buf" à partir de la position "start".
        /// </summary>
        /// <returns></returns>
        public static int FindInBuffer(char[] ToFind, int start, byte[] buf)
        {
            // Same search as the string overload, over a char array.
            for (int i = start; i < buf.Length; i++)
            {
                if (buf[i] == ToFind[0])
                {
                    int j = 1;
                    for (; j < ToFind.Length; j++)
                    {
                        if (i + j >= buf.Length)
                            break;
                        if (buf[i + j] != ToFind[j])
                            break;
                    }
                    if (j == ToFind.Length)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Cherche "ToFind" deparr from the end dans "buf" à partir de la position "start".
        /// </summary>
        /// <returns></returns>
        public static int FindInBufferInv(string ToFind, int start, byte[] buf)
        {
            // Scans from the last byte back down to start + 1 and returns the last occurrence;
            // position start itself is never tested. Example: 'AB' in 'ABAB' with start 0 gives 2,
            // and with start 2 gives -1. An occurrence at index 0 is found only with start -1.
            for (int i = buf.Length - 1; i > start; i--)
            {
                if (buf[i] == ToFind[0])
                {
                    int j = 1;
                    for (; j < ToFind.Length; j++)
                    {
                        // Matching still runs forward from i, so a candidate whose remaining bytes
                        // fall off the end is rejected, as in FindInBuffer.
                        if (i + j >= buf.Length)
                            break;
                        if (buf[i + j] != ToFind[j])
                            break;
                    }
                    if (j == ToFind.Length)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Cherche "ToFind" deparr from the end dans "buf" à partir de la position "start".
        /// </summary>
        /// <returns></returns>
        public static int FindInBufferInv(char[] ToFind, int start, byte[] buf)
        {
            // Same backward search, over a char array.
            for (int i = buf.Length - 1; i > start; i--)
            {
                if (buf[i] == ToFind[0])
                {
                    int j = 1;
                    for (; j < ToFind.Length; j++)
                    {
                        if (i + j >= buf.Length)
                            break;
                        if (buf[i + j] != ToFind[j])
                            break;
                    }
                    if (j == ToFind.Length)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Permet de construire un tableao byte avec des caracteres ascii
        /// </summary>
        /// <returns></returns>
        public static byte[] StringToByte(byte[] b, string str)
        {
            // The array passed in is replaced locally, so only the returned array holds the data.
            // Each character keeps its low 8 bits under the default unchecked cast: 'A' gives 0x41
            // and U+20AC gives 0xAC.
            b = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                b[i] = (byte)str[i];
            }
            return b;
        }


        /// <summary>
        /// Permet de construire une chaine a partir du mtableaon
        /// </summary>
        /// <returns></returns>
        public static string ByteToString(byte[] b, int start)
        {
            // Maps each byte from start to the end onto the character with the same code (U+0000
            // to U+00FF), undoing StringToByte for such characters. A start at or past the end
            // gives an empty string; a negative start throws.
            string str = "";
            for (int i = start; i < b.Length; i++)
            {
                str += ((char)b[i]).ToString();
            }
            return str;
        }


        #endregion

        #region extraction xml

        /// <summary>
        /// Cette fonction permet de retourner le contenu d'une baliseXML
        /// </summary>
        /// <param name="var_xml">Chaine XML dans laquelle la recherche se fait</param>
        /// <param name="var_tag">Balise XML contenant les infos recherchees</param>
        /// <returns></returns>
        public static string getxml(string var_xml, string var_tag)
        {
            int deb = -1;
            int fin = -1;
            String s = "";

            try
            {
                // Case-insensitive search for the first opening tag written exactly as <tag>, so a
                // tag with attributes or spaces inside the brackets is not found. The closing tag
                // is looked for only after the opening one, or from index 0 when the opening tag
                // is missing; the check below then rejects that case.
                deb = var_xml.IndexOf("<" + var_tag + ">", StringComparison.InvariantCultureIgnoreCase);
                fin = var_xml.IndexOf("</" + var_tag + ">", deb + 1, StringComparison.InvariantCultureIgnoreCase);
                // Content runs from just after '<tag>' (deb + tag length + 2 for the brackets) up
                // to the closing tag. Example: in <a><MessageID>E12</MessageID></a>, deb is 3,
                // content starts at 14 and fin is 17, so the length is 17-3-9-2 = 3 and the result
                // is E12. With repeated tags only the first is read, and a missing tag gives an
                // empty string.
                if ((fin != 0) && (deb < fin) && (deb > -1))
                {
                    s = var_xml.Substring(deb + var_tag.Length + 2, fin - deb - var_tag.Length - 2);
                }
                return s;
            }
            catch (Exception ex)
            {
                // A null var_xml or var_tag throws inside the try and is logged here. The empty
                // string returned means an empty element, a missing tag or a failure alike.
                EventLogManager.WriteEntry("ERROR GETXML XML : " + var_xml + " ERROR " + ex.ToString(), EventLogEntryType.Error);
                return "";
            }

        }

        /// <summary>
        /// Cette fonction permet de retourner le contenu d'une baliseXML
        /// et de supprimer la balise 
        /// </summary>
        /// <param name="var_xml">Chaine XML dans laquelle la recherche se fait</param>
        /// <param name="var_tag">Balise XML contenant les infos recherchees</param>
        /// <returns></returns>
        public static string getxmldel(ref string var_xml, string var_tag)
        {
            int deb = -1;
            int fin = -1;
            String s = "";

            try
            {
                // Same lookup as getxml, but on success var_xml is cut to the text after the
                // closing tag, so everything up to and including the element is removed. Repeated
                // calls therefore walk through sibling elements: <A>1</A><A>2</A> returns 1 and
                // leaves <A>2</A>, and the next call returns 2 and leaves an empty string.
                deb = var_xml.IndexOf("<" + var_tag + ">", StringComparison.InvariantCultureIgnoreCase);
                fin = var_xml.IndexOf("</" + var_tag + ">", deb + 1, StringComparison.InvariantCultureIgnoreCase);
                if ((fin != 0) && (deb < fin) && (deb > -1))
                {
                    s = var_xml.Substring(deb + var_tag.Length + 2, fin - deb - var_tag.Length - 2);
                    if (fin < var_xml.Length)
                    {
                        // fin + tag length + 3 skips the whole '</tag>', whose slash and brackets
                        // add three characters. When the tag is missing, var_xml is left as it
                        // was.
                        var_xml = var_xml.Substring(fin + var_tag.Length + 2 + 1);
                    }
                }
                return s;
            }
            catch (Exception ex)
            {
                EventLogManager.WriteEntry("ERROR GETXMLDEL  XML : " + var_xml + " ERROR " + ex.ToString(), EventLogEntryType.Error);
                return "";
            }
        }


        /// <summary>
        /// Permetde créer le message Sap et d'envoyer l'infromation ne cas de connexion individuelle
        /// </summary>
        /// <param name="var_id"></param>
        /// <param name="msg"></param>
        /// <param name="name_sap"></param>
        /// <param name="var_Url"></param>
        /// <param name="var_Method"></param>
        /// <returns></returns>
        public static string send_to_sap(string var_id, RFIDReaderMsgBase msg, string name_sap, string var_Url, string var_Method)
        {
            // msg and var_id are read before the try, so a null message or null id list throws to
            // the caller rather than returning KO. var_id holds several tag ids separated by '|'.
            String sap_reader_id = msg.Param1;
            String sap_Command = msg.Param2;
            String[] Tag_id = var_id.Split(new char[] { '|' });
            int i;
            try
            {
                String Txt_xml;

                // The request goes to var_Url with the caller's HTTP method. The body is a PML
                // Sensor document built by string concatenation, with name_sap as the sensor id.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(var_Url));
                StreamWriter myWriter = null;
                request.Method = var_Method;
                request.Referer = "";
                request.ContentType = "text/html ";
                Txt_xml = "<pmlcore:Sensor xmlns:pmlcore=\"urn:autoid:specification:interchange:PMLCore:xml:schema:1\" xmlns:pmluid=\"urn:autoid:specification:universal:Identifier:xml:schema:1\">\r\n";
                Txt_xml = Txt_xml + " <pmluid:ID>" + name_sap + "</pmluid:ID>";
                Txt_xml = Txt_xml + "   <pmlcore:Observation> \r\n";
                // The observation id is name_sap followed by a number from Hasard.RandomMinMax(1,
                // 999999999), formatted with the invariant culture.
                Txt_xml = Txt_xml + " <pmluid:ID>" + name_sap + Hasard.RandomMinMax(1, 999999999).ToString(CultureInfo.InvariantCulture) + "</pmluid:ID>\r\n";
                // The message timestamp is converted to UTC and written as
                // yyyy-MM-ddTHH:mm:ss.fff.
                Txt_xml = Txt_xml + " <pmlcore:DateTime>" + msg.TimeStamp.ToUniversalTime().ToString("yyyy-MM-dd") + "T" + msg.TimeStamp.ToUniversalTime().ToString("HH") + ":" + msg.TimeStamp.ToUniversalTime().ToString("mm:ss.fff") + "</pmlcore:DateTime>\r\n";
                Txt_xml = Txt_xml + " <pmlcore:Command>" + sap_Command + "</pmlcore:Command> \r\n";
                // Empty segments, such as one from a trailing '|', are skipped. Ids longer than 16
                // characters get schemeID EPC_1.30 and others EPC_1.27: a 24-character id gets
                // EPC_1.30, a 16-character one EPC_1.27.
                for (i = 0; i <= Tag_id.Length - 1; i++)
                {
                    if (Tag_id[i].Length > 0)
                    {
                        if (Tag_id[i].Length > 16)
                        {
                            Txt_xml = Txt_xml + " <pmlcore:Tag> <pmluid:ID schemeID=\"EPC_1.30\">" + Tag_id[i].ToString() + "</pmluid:ID> </pmlcore:Tag>\r\n";
                        }
                        else
                        {
                            Txt_xml = Txt_xml + " <pmlcore:Tag> <pmluid:ID schemeID=\"EPC_1.27\">" + Tag_id[i].ToString() + "</pmluid:ID> </pmlcore:Tag>\r\n";
                        }
                    }
                }
                Txt_xml = Txt_xml + " <pmlcore:Data> <pmlcore:XML> <ReaderID>" + sap_reader_id + "</ReaderID> </pmlcore:XML> </pmlcore:Data>\r\n";
                Txt_xml += " </pmlcore:Observation> </pmlcore:Sensor>";
                // The content length is the UTF-8 byte count of the body. A StreamWriter over a
                // stream writes UTF-8 without a byte-order mark, so the bytes sent match this
                // length even for non-ASCII text.
                request.ContentLength = Encoding.UTF8.GetByteCount(Txt_xml);
                myWriter = new StreamWriter(request.GetRequestStream());
                myWriter.Write(Txt_xml);
                // Closing the writer closes the request stream, which has to happen before
                // GetResponse is called.
                myWriter.Close();
                myWriter = null;
                StreamReader sr = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream());

                String TransmitRetour = sr.ReadToEnd();
                sr.Close();
                myWriter = null;
                // Success means a response body of exactly OK. Any other body is logged as an
                // error and still returned to the caller as it is.
                if (TransmitRetour != "OK")
                {
                    EventLogManager.WriteEntry("ERROR SAP  " + TransmitRetour, EventLogEntryType.Error);
                }
                return TransmitRetour;

            }
            catch (Exception ex)
            {
                // URI, network and HTTP error-status failures (GetResponse throws WebException for
                // those statuses) are logged and reported as KO.
                EventLogManager.WriteEntry("ERROR SAP " + ex.ToString(), EventLogEntryType.Error);
                return "KO";
            }

        }


        #endregion

        #region Auto Rename
        /// <summary>
        /// Permet d'ajouter un index incremental
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="fileName"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static string AutoRename(string directory, string fileName, string fileExtension)
        {
            #region Check Arguments
            // Check Filename
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("Filename cannot be empty: " + fileName);
            // Check Extension
            string extension = (string.IsNullOrEmpty(fileExtension)) ? string.Empty :
              (fileExtension.StartsWith(".", StringComparison.OrdinalIgnoreCase)) ? fileExtension : "." + fileExtension;
            // Initialize the Index
            int index = 1;
            // Test local Path
            bool isFullPath = (new Regex(@"^(.:[\\])|(.+://)|(\\\\.+)")).IsMatch(directory);
            // Directory Created
            bool directoryCreated = false;
            // A directory that is not drive-rooted, a URL or a UNC path, and that starts with '\',
            // '.\' or '..\', gets '.\' in front. Other relative names are kept as they are and
            // resolve against the current directory.
            if (!isFullPath)
                directory = (new Regex(@"^\.?\.?\\[^\\].*").IsMatch(directory)) ? @".\" + directory : directory;
            // Nonexistent directory?
            if (!Directory.Exists(directory))
            {
                // A missing target directory is created. If a file already occupies that path, a
                // timestamp suffix on the 12-hour clock is added to the directory name first. A
                // new directory holds no numbered files, so the scan below is skipped and the
                // index stays 1.
                directory = (File.Exists(directory)) ? (directory + "_" + DateTime.Now.ToString("yyy-MM-dd_hhHmm-ss")) : directory;
                Directory.CreateDirectory(directory);
                directoryCreated = true;
            }
            // Checks end character from Directory path
            string pathSeparator = (directory.Contains("://")) ? "/" : "\\";
            // Ensures a trailing separator: '/' for paths containing ://, '\' otherwise.
            directory = (directory.EndsWith(pathSeparator, StringComparison.InvariantCultureIgnoreCase)) ? directory : directory + pathSeparator;

            List<string> listFiles;
            List<int> listIndex;
            #endregion
            #region Create Index
            // Check indexes in Directory
            if (!directoryCreated)
            {
                // Generate the Index Finder
                Regex regexIndex = new Regex(fileName + @"_(?<index>\d+)" + ((string.IsNullOrEmpty(extension)) ? "$" : extension));
                // Locate matching files
                listFiles = new List<string>(Directory.GetFiles(directory, fileName + "_*" + extension));
                // GetFiles narrows by wildcard, then the regex keeps only names with digits
                // between '_' and the extension. fileName and extension go into the pattern
                // unescaped, so a '.' in either matches any character and other regex characters
                // change the pattern. Without an extension the pattern ends with $.
                listFiles = listFiles.FindAll((file) => regexIndex.IsMatch(file));
                // Selects bigger index if there are maching files
                if (listFiles.Count > 0)
                {
                    listIndex = new List<int>();
                    // The next index is the highest existing one plus one: report_1.txt and
                    // report_4.txt give report_5.txt, and no matching files give report_1.txt. A
                    // digit run too large for Int32 makes int.Parse throw OverflowException. Only
                    // the name is computed; no file is created.
                    foreach (string file in listFiles) listIndex.Add(int.Parse(regexIndex.Match(file).Groups["index"].ToString()));
                    listIndex.Sort();
                    listIndex.Reverse();
                    if (listIndex.Count > 0) index += listIndex[0];
                }
            }
            // Generate the output name
            string outFile = directory + fileName + "_" + index + extension;
            // Return the output name
            return outFile;
            #endregion
        }

        /// <summary>
        /// Runs the same directory checks and index search as AutoRename, including creating a
        /// missing directory, but returns a bare name with no directory or extension. Example: with
        /// report_4.csv present, parLastIndex true gives report_5 and false gives report.
        /// </summary>
        public static string AutoRenameNameFile(string directory, string fileName, string fileExtension, bool parLastIndex)
        {
            #region Check Arguments
            // Check Filename
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("Filename cannot be empty: " + fileName);
            // Check Extension
            string extension = (string.IsNullOrEmpty(fileExtension)) ? string.Empty :
              (fileExtension.StartsWith(".", StringComparison.OrdinalIgnoreCase)) ? fileExtension : "." + fileExtension;
            // Initialize the Index
            int index = 1;
            // Test local Path
            bool isFullPath = (new Regex(@"^(.:[\\])|(.+://)|(\\\\.+)")).IsMatch(directory);
            // Directory Created
            bool directoryCreated = false;
            if (!isFullPath)
                directory = (new Regex(@"^\.?\.?\\[^\\].*").IsMatch(directory)) ? @".\" + directory : directory;
            // Nonexistent directory?
            if (!Directory.Exists(directory))
            {
                directory = (File.Exists(directory)) ? (directory + "_" + DateTime.Now.ToString("yyy-MM-dd_hhHmm-ss")) : directory;
                Directory.CreateDirectory(directory);
                directoryCreated = true;
            }
            // Checks end character from Directory path
            string pathSeparator = (directory.Contains("://")) ? "/" : "\\";
            directory = (directory.EndsWith(pathSeparator, StringComparison.InvariantCultureIgnoreCase)) ? directory : directory + pathSeparator;

            List<string> listFiles;
            List<int> listIndex;
            #endregion
            #region Create Index
            // Check indexes in Directory
            if (!directoryCreated)
            {
                // Generate the Index Finder
                Regex regexIndex = new Regex(fileName + @"_(?<index>\d+)" + ((string.IsNullOrEmpty(extension)) ? "$" : extension));
                // Locate matching files
                listFiles = new List<string>(Directory.GetFiles(directory, fileName + "_*" + extension));
                listFiles = listFiles.FindAll((file) => regexIndex.IsMatch(file));
                // Selects bigger index if there are maching files
                if (listFiles.Count > 0)
                {
                    listIndex = new List<int>();
                    foreach (string file in listFiles) listIndex.Add(int.Parse(regexIndex.Match(file).Groups["index"].ToString()));
                    listIndex.Sort();
                    listIndex.Reverse();
                    if (listIndex.Count > 0) index += listIndex[0];
                }
            }
            // Generate the output name
            string outFile;
            // The index is computed even when parLastIndex is false, so the directory is still
            // scanned and possibly created.
            if (parLastIndex)
                outFile = fileName + "_" + index;
            else
                outFile = fileName;
            // Return the output name
            return outFile;
            #endregion
        }


        #endregion

        #region convert binding Source exportBusinessObjects / importBusinessObjects
        /// <summary>
        /// Convertir le binding source en list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static List<T> ExtractBusinessObjects<T>(BindingSource source)
        {
            // Copies the BindingSource's items in list order. foreach casts each one to T, so an
            // item of another type throws InvalidCastException, and a null source throws
            // NullReferenceException.
            List<T> list = new List<T>();
            foreach (T item in source) list.Add(item);
            return list;
        }
        /// <summary>
        /// Convertir la list en bindingsource
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="list"></param>
        public static void EmbedBusinessObjects<T>(BindingSource source, List<T> list)
        {
            // A null source or list leaves the binding untouched. Otherwise the source is cleared
            // and refilled in list order, so it ends up holding exactly the list's items.
            if (source == null || list == null) return;
            source.Clear();
            list.ForEach(item => source.Add(item));
        }
        #endregion

        #region return GetColumnNames

        /// <summary>
        /// Get Column Name
        /// </summary>
        /// <param name="sqlDataReader"></param>
        /// <returns></returns>
        public static Collection<string> GetColumnNames(SqlDataReader sqlDataReader)
        {
            // VisibleFieldCount leaves out hidden columns, so only visible columns are listed, in
            // ordinal order. A null reader gives an empty collection.
            Collection<string> columns = new Collection<string>();
            if (sqlDataReader != null)
            {
                for (int index = 0; index < sqlDataReader.VisibleFieldCount; index++) columns.Add(sqlDataReader.GetName(index));
            }
            return columns;
        }

        /// <summary>
        /// Get Column Name
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static Collection<string> GetColumnNames(DataRow row)
        {
            // Returns the column names of the row's table in column order; a null row gives an
            // empty collection.
            Collection<string> columns = new Collection<string>();
            if ((row != null) && (row.Table != null) && (row.Table.Columns != null))
            {
                foreach (DataColumn column in row.Table.Columns) columns.Add(column.ColumnName);
            }
            return columns;
        }

        /// <summary>
        /// True only when the row's table has a column with that name; a null row gives false.
        /// </summary>
        public static bool ContainColumnName(DataRow row, String columnName)
        {
            bool columns = false;
            if ((row != null) && (row.Table != null) && (row.Table.Columns != null))
                return row.Table.Columns.Contains(columnName);
            else
                return columns;
        }
        #endregion

        #region Sql Routine

        /// <summary>
        /// Permet la création de paramete sql
        /// </summary>
        /// <param name="strParam"></param>
        /// <param name="enumSqlDbType"></param>
        /// <param name="intSize"></param>
        /// <param name="objValue"></param>
        /// <returns></returns>
        public static SqlParameter CreateSQLParam(string strParam,
                                                 SqlDbType enumSqlDbType,
                                                 int intSize,
                                                 Object objValue)
        {
            //Creation du paramètre
            SqlParameter sqlPrm = new SqlParameter(strParam, enumSqlDbType, intSize);

            //Pas de valeur
            if ((objValue == null) || ((enumSqlDbType == SqlDbType.Decimal) && (objValue.Equals(Decimal.MinValue))))
            {
                // Null, or Decimal.MinValue for a Decimal parameter, is sent as DBNull, so
                // Decimal.MinValue serves as the no-value marker. The marker only applies when
                // objValue is a boxed decimal, and 0m stays 0.
                sqlPrm.Value = System.DBNull.Value;
            }
            else
            {
                sqlPrm.Value = objValue;
            }

            return sqlPrm;
        }
        #endregion

        #region Serialize/Deserialize Class to XML
        /// <summary>
        /// Serialize Class to XML File
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="classObj"></param>
        /// <param name="xmlSerializerNamespaces"></param>
        /// <returns></returns>
        public static string SerializeClassToXML<T>(T classObj, XmlSerializerNamespaces xmlSerializerNamespaces)
        {
            try
            {
                string Serializexml = string.Empty;

                //Création des paramètres de formatage
                XmlWriterSettings xmlSetting = new XmlWriterSettings();
                // Output is tab-indented with no XML declaration. OmitXmlDeclaration suppresses
                // the declaration even though WriteStartDocument is called below.
                xmlSetting.Indent = true;
                xmlSetting.OmitXmlDeclaration = true;
                xmlSetting.IndentChars = "\t";
                //Création des espaces de nom
                if (xmlSerializerNamespaces == null)
                {
                    // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                    // adding the xsi and xsd namespace declarations to the root element.
                    xmlSerializerNamespaces = new XmlSerializerNamespaces();
                    xmlSerializerNamespaces.Add(String.Empty, String.Empty);
                }


                XmlSerializer serializer = new XmlSerializer(typeof(T));
                StringWriter MyTextWriter = new StringWriter();

                using (XmlWriter myWriter = XmlWriter.Create(MyTextWriter, xmlSetting))
                {
                    myWriter.WriteStartDocument();
                    serializer.Serialize(myWriter, classObj, xmlSerializerNamespaces);
                    myWriter.WriteEndDocument();
                    myWriter.Flush();
                    myWriter.Close();
                    // The text is read from the StringWriter after the XmlWriter has flushed and
                    // closed, so the whole document is included.
                    Serializexml = MyTextWriter.ToString();
                }
                return Serializexml;

            }
            catch (Exception e)
            {
                // Any failure, including a type XmlSerializer cannot handle, becomes an
                // ArcException carrying only the original message; the original exception is not
                // attached.
                throw new ArcException(" Error:" + e.Message);
            }
        }
        /// <summary>
        /// Permet de dé-serializer un fichier xml en classe c# generic
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlObj"></param>
        /// <returns></returns>
        public static T DeserializeXMLToClass<T>(string xmlObj)
        {
            // The whole string is read as one document of type T. A failure in the XmlSerializer
            // constructor happens before the try and propagates unchanged.
            StringReader MyTextLocalReader = new StringReader(xmlObj);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            T localContol;
            try
            {
                localContol = (T)serializer.Deserialize(MyTextLocalReader);
            }
            catch (Exception exp)
            {
                // Deserialize failures are rethrown as a plain Exception whose message is '
                // Error:' followed by the original message; the original exception is not kept as
                // the inner exception.
                throw new Exception(" Error:" + exp.Message);

            }
            return localContol;
        }

        #endregion

        #region reflection

        /// <summary>
        /// Collects the fields declared at each level of the hierarchy, most derived first,
        /// stopping after System.Object. Using DeclaredOnly with recursion brings in private and
        /// static fields of base classes, which GetFields on the derived type alone would not
        /// return, and lists each field once. A null type gives an empty sequence.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            if (t == null)
                return Enumerable.Empty<FieldInfo>();

            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic |
                             BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            // Each call fetches its own level and recurses at once, so the whole chain is walked
            // when GetAllFields is called rather than when the result is enumerated.
            return t.GetFields(flags).Concat(GetAllFields(t.BaseType));
        }
        #endregion

        #region Conversion

        #region ConvertToInt

        /// <summary>
        /// NumberStyles.Number with the invariant culture accepts surrounding spaces, a leading or
        /// trailing sign, ',' group separators and a '.' decimal point. '1,234' gives 1234 and
        /// '12.00' gives 12. '12.5', empty text, null and values beyond Int32 give null.
        /// </summary>
        static public int? ConvertToInt(String parValue)
        {
            int convertValue = 0;
            if (Int32.TryParse(parValue, NumberStyles.Number, CultureInfo.InvariantCulture, out convertValue))
                return convertValue;
            else
                return null;

        }
        #endregion

        #region ConvertToLong

        /// <summary>
        /// Same parsing rules as ConvertToInt over the Int64 range; unparsable or out-of-range text
        /// gives null.
        /// </summary>
        static public long? ConvertToLong(String parValue)
        {
            long convertValue = 0;
            if (Int64.TryParse(parValue, NumberStyles.Number, CultureInfo.InvariantCulture, out convertValue))
                return convertValue;
            else
                return null;
        }
        #endregion

        #region ConvertToChar

        /// <summary>
        /// Accepts exactly one character: 'A' gives 'A', while empty text, null or 'AB' give null.
        /// </summary>
        static public Char? ConvertToChar(String parValue)
        {
            Char convertValue = Char.MinValue;
            if (Char.TryParse(parValue, out convertValue))
                return convertValue;
            else
                return null;
        }
        #endregion

        #region ConvertToDecimal

        /// <summary>
        /// Uses the invariant number format, so '1,234.50' gives 1234.50. Exponent notation such as
        /// '1E3' is not allowed by NumberStyles.Number and gives null. TryParse overwrites the
        /// Decimal.MinValue start value, and that value is never returned.
        /// </summary>
        static public Decimal? ConvertToDecimal(String parValue)
        {
            Decimal convertValue;
            convertValue = Decimal.MinValue;
            if (Decimal.TryParse(parValue, NumberStyles.Number, CultureInfo.InvariantCulture, out convertValue))
                return convertValue;
            else
                return null;
        }
        #endregion

        #region ConvertToDateTime

        /// <summary>
        /// Invariant culture rules apply whatever the machine's regional settings, so text written
        /// in a local day-first format can fail or be read month-first. Unparsable text or null
        /// gives null.
        /// </summary>
        static public DateTime? ConvertToDateTime(String parValue)
        {
            DateTime convertValue = DateTime.MinValue;
            if (DateTime.TryParse(parValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out convertValue))
                return convertValue;
            else
                return null;
        }

        #endregion

        #endregion

        #region Enumeration

        /// <summary>
        /// Renvoyer la description dans une enumeration
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetEnumDescriptionValue(Enum value)
        {
            // Finds the single public static field of the enum type whose value equals value and
            // reads its Description attribute; without the attribute the member name is returned.
            // EUHubReportTypes.Pack_Disclosure gives 'Pack Disclosure'. Single throws
            // InvalidOperationException when no member matches, such as an undefined cast value or
            // a flags combination, or when two members share the value. A null value throws
            // NullReferenceException.
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(value.GetType().GetFields(BindingFlags.Static | BindingFlags.Public).Single((FieldInfo x) => x.GetValue(null).Equals(value)), typeof(DescriptionAttribute));
            if (descriptionAttribute != null)
                return descriptionAttribute.Description;
            else
                return value.ToString();
        }

        #endregion


        #region EUHubReport
        /// <summary>
        /// Report kinds whose Description texts are read through GetEnumDescriptionValue.
        /// </summary>
        public enum EUHubReportTypes
        {
            [Description("Batch Recall")]
            Batch_Recall,
            [Description("Pack Disclosure")]
            Pack_Disclosure,
            [Description("Product Master Data")]
            Product_Master_Data,
            [Description("Pack Status By Batch")]
            Pack_Status_By_Batch,
        }

        #endregion


        #region OpcUaClientTypOf
        public enum OpcUaClientTypOf
        {
            NoDefine = 0
        }
        #endregion

        #region autoRTSTypOf
        public enum autoRTSTypOf
        {
            RTS_SQL_PROC = 0
        }
        #endregion

        #region erpTypOf
        /// <summary>
        /// Explicit numbers 0 to 3 keep each member's underlying value fixed regardless of
        /// declaration order.
        /// </summary>
        public enum erpTypOf
        {
            RFCOpen = 0,
            PSE_DB = 1,
            PSE_PUSH_MODE = 2,
            ZITS_EFATURA_ISL = 3
        }
        #endregion

        #region mohTypOf
        /// <summary>
        /// There are no explicit values, so members are numbered 0 to 15 in declaration order.
        /// Inserting or reordering members changes the numbers of the ones after them.
        /// </summary>
        public enum mohTypOf
        { 
            Production,
            Desactivation,
            Exportation,
            Sold,
            SaleCancellation,
            GoodsPurchasing,
            PackageSending,
            PackageReceiving,
            ITSRequest,
            GoodsReturning,
            GoodsPurchasing2013,
            GoodsReturning2013,
            Sold2013,
            SaleCancellation2013,
            PTSProduction,
            ManualSalesCancel2013
        }
        #endregion

        #region OrdTypes / OrderOrigin / OrdTypGlobPL / OrdTypWarehouse / OrdTypSales / OrdTypPack / OrdTypPPCM
        /// <summary>
        /// Numbered implicitly from 0 (ARC) to 8 (PSE_PUSH_MODE) in declaration order.
        /// </summary>
        public enum orderOrigin
        {
            ARC,
            R3,
            R3_ARC,
            KNOWN,
            PSE,
            PSE_WS,
            PSE_CMO,
            PSE_CHANGE_TO_INTERNALSNR,
            /// <summary>
            ///  For PSE_PUSH_MODE Order Creation           
            /// </summary>
            PSE_PUSH_MODE
        }

        /// <summary>
        /// Single-letter order types whose names double as the codes in the string constants below;
        /// orderTypes.T.ToString() equals OrdtypGlobPL. Only T, W, S, P and E have constants.
        /// </summary>
        public enum orderTypes { T,W,S,P,R,G,C,E };
        public const string OrdtypGlobPL = "T";
        public const string OrdtypWarehouse = "W";
        public const string OrdTypSales = "S";
        public const string OrdTypPack = "P";
        public const string OrdTypPPCM = "E";
        #endregion

        #region rBTypOf
        public enum rBTypOf
        {
            BatchRegistration = 0,
        }
        #endregion

        #region sapIDOCTypOf
        public enum sapIDOCTypOf
        {
            ZSFCLIV1
        }
        #endregion

        #region soapServer
        public enum soapServer
        {
            snrequest = 0
        }
        #endregion

        #region tracelinkAPITypOf
        public enum tracelinkAPITypOf
        {
            GetSerializedHierarchy,
            GetSerializedEntity,
            Disaggregate,
            Destroy,
            TakeSample,
            GetReturnItem,
            GetItemStatus
        }
        #endregion

        #region tracelinkV2APITypOf
        /// <summary>
        /// The first seven members match tracelinkAPITypOf by name and position, so they share
        /// underlying values 0 to 6. The MSG members follow as 7 to 10.
        /// </summary>
        public enum tracelinkV2APITypOf
        {
            GetSerializedHierarchy,
            GetSerializedEntity,
            Disaggregate,
            Destroy,
            TakeSample,
            GetReturnItem,
            GetItemStatus, 
            CommissionFromMSG,
            DestroyFromMSG,
            AggregateFromMSG,
            DestroyFromMSGReturn
        }
        #endregion
    }
}
