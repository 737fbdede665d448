/*
 * Works out the next serial number for a packaging unit and builds the SQL for item-serial and
 * message tables. GetNextSerialNo_v3 first picks a counter type and counter value. It takes them
 * from the order, the lot or today's date, or, for scanned packaging, from BOM header/detail rows
 * and the ADCCONFIG PACKDEC row. It then checks the format and lets an optional caller-named
 * procedure replace the counter value. Next it calls ProcGetNextSN inside the caller's transaction
 * and turns the result into packGTIN and packSerialNumber. It reports failures as its returned
 * string instead of throwing. The static builders only return SQL text, or one parameterized
 * delete, for the caller to run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ServiceModel;
using EVTAVAN.ARC.Engine;

namespace EVTAVAN.ARC.Engine
{
	public partial class SqlManager : IDisposable
	{

		/// <summary>
		/// Returns "OK" on success. Otherwise it returns the ArcException message unchanged, or any
		/// other exception's message prefixed with the method name. Every query runs on the
		/// supplied transaction. packGTIN and packSerialNumber are written only when the counter
		/// type resolves to SSCC, EDMC or GTIN, and only after ProcGetNextSN reports "OK". For any
		/// other type, or on failure, they keep the caller's values.
		/// </summary>
		public string GetNextSerialNo_v3(string parPlant, string parOrdtyp, string parOrdid, string parOrdlinid, string parOrdsplit,
																		string parLotno, string parProdid, string parMatid, string parKeyval, string parCompany,
																		string parMacgrp, string parPorW, string parPackUom, bool parHomogeneous, bool parComplete,
																		string parSNTyp, string parSerialRandom, string parPrefix, string parPrefix1, string parPrefix2,
																		string parFormat, ref string packGTIN, ref string packSerialNumber, SqlTransaction transaction, string parCustomSQLProc)
		{
			// Stays true only when parSNTyp is none of ORDER, BATCH/LOT or DATE. Only that case
			// reads BOM and ADCCONFIG master data.
			bool blScanned = true;
			string auxRetVal = "OK";
			string globSerialNumber = string.Empty;
			string globCntType = string.Empty;
			string globCntType1 = string.Empty;
			string globCntvalPack = string.Empty;
			string globCntvalNotCompletePack = string.Empty;
			string globCntvalCompanyPack = string.Empty;
			string globCntTypePack = string.Empty;
			string globCntTypeCompletePack = string.Empty;
			string globCntTypeCompanyPack = string.Empty;
			string tCntTypeComplete = string.Empty;
			string globCntTypeTemp = string.Empty;
			string globKeyValTemp = string.Empty;
            // Runs before the try block. parPackUom must be empty (treated as "0") or parse as an
            // Int16, otherwise the conversion exception reaches the caller instead of becoming the
            // returned message.
            string globBoxType = BaseRoutine.globTypeBox(Convert.ToInt16(string.IsNullOrEmpty(parPackUom) ? "0" : parPackUom, CultureInfo.InvariantCulture));
            string globSerialPrefix = string.Empty;
            string globSerialPrefix1 = string.Empty;
            string globSerialPrefixComplete = string.Empty;
            // Sent as @FILTERVAL. It stays "*" unless a BOM detail row supplies DTFILTERVAL.
            string globFilterVal = "*";
            string globMacgrp = string.Empty;
            string globSerialNumberPrefix = string.Empty;
            // True once a BOM detail lookup is tried. It drops back to false when that lookup
            // gives no product, so the ADCCONFIG PACKDEC route decides the counter type instead.
            bool fundEADORDMAST = false;
            SqlQueryResult dbReader = null;
			int cSerialPrefixLength = 0;
			int cSerialFormat = 0;
			// Used as the minimum number of GTIN serial characters beyond the prefix, and as the
			// default length added to the prefix when no format is given.
			int cSerialMaxFormat = 5;
			int cSerialRandom = 0;
			int cSerialComplementLenght = 0;


            // Fin Variables
            try
			{
				// These four inputs must not be null: ToUpper on null throws, which is caught
				// below and returned as a prefixed message.
				parPrefix1 = parPrefix1.ToUpper(CultureInfo.InvariantCulture);
				parPrefix2 = parPrefix2.ToUpper(CultureInfo.InvariantCulture);
				parSNTyp = parSNTyp.ToUpper(CultureInfo.InvariantCulture);
				parKeyval = parKeyval.ToUpper(CultureInfo.InvariantCulture);
				

				globCntvalPack = parProdid;
				globCntTypeTemp = parKeyval;
				globKeyValTemp = parKeyval;
				// The counter type is the key text before the first dash, split only when the dash
				// sits past index 1. For example "SGTIN-96" gives "SGTIN", which is then mapped to
				// "GTIN", while "SSCC" has no dash and stays whole.
				int idx = parKeyval.IndexOf('-');
				if (idx > 1) globCntTypeTemp = parKeyval.Substring(0,idx);
				if (globCntTypeTemp == "SGTIN") globCntTypeTemp = "GTIN";
                // Se comprueba si el tipo de packaging que llega como parametro
                // hace referencia a alguna de las ordenes de produccion cargada
                if (parSNTyp == "ORDER")
                {
                    if (!string.IsNullOrEmpty(parOrdid))
                    {
                        // In ORDER, BATCH/LOT and DATE modes the mode name becomes @CNTTYP and the
                        // order, lot or date becomes @CNTVAL. globCntTypeTemp still comes from
                        // parKeyval, so the formatting after the procedure call follows parKeyval
                        // in these modes.
                        globKeyValTemp = "ORDER";
                        globCntvalPack = parOrdid;
                        blScanned = false;
                    }
                    else
                    {
                        throw new ArcException("Order parameter is not valide");
                    }
                }
                // Comprobación si el tipo de packaging es un lote de produccion
                if (parSNTyp == "BATCH/LOT")
                {
                    if (!string.IsNullOrEmpty(parLotno))
                    {
                        globKeyValTemp = "BATCH/LOT";
                        globCntvalPack = parLotno;
                        blScanned = false;
                    }
                    else
                    {
                        throw new ArcException("Batch/Lot parameter is not valide");
                    }
                }
                // Comprobación si el tipo de packaging es una fecha
                if (parSNTyp == "DATE")
                {
                    globKeyValTemp = "DATE";
                    // Uses the local clock, so the counter value changes at local midnight; for
                    // example "20240105".
                    globCntvalPack = DateTime.Now.ToString("yyyyMMdd");
                    blScanned = false;
                }
                // En caso de que no coincida ninguna de las comprobaciones anteriores, se continua el proceso
                // Caso 1º Generación de nº CSB <--------------------------------------------------------------------
                if (blScanned)
				{

				    // Calculo para construir el prefix con los valores informados en  parPrefix1 y parPrefix2
				    if (parPrefix1 == "FIXED") globSerialPrefix = parPrefix;
				    if (parPrefix1 == "PLLINE") globSerialPrefix = parMacgrp;
				    if (parPrefix1 == "NULL") globSerialPrefix = "";
				    if (parPrefix2 == "FIXED") globSerialPrefix1 = parPrefix;
				    if (parPrefix2 == "PLLINE") globSerialPrefix1 = parMacgrp;
				    if (parPrefix2 == "NULL") globSerialPrefix1 = "";
				    // Each of the two prefix parts comes from parPrefix (FIXED), the machine group
				    // (PLLINE) or nothing. Any other keyword leaves its part empty. The combined
				    // value is passed only to the custom procedure as @PREFIX.
				    globSerialPrefixComplete = globSerialPrefix + globSerialPrefix1;

				    // When a material is given and its BOM header row exists, that row's COMPANY
				    // replaces parCompany. The SSCC cases below use it to build the counter value.
				    // With no row, the caller's company is kept.
				    if (!string.IsNullOrEmpty(parMatid))
				    {
				        SqlParam sqlTmp1 = GetWDCBOMHD(parPlant, "", parMatid);
				        dbReader = ExecuteQuery(sqlTmp1.SqlString, sqlTmp1.GetSqlCustParameter(), transaction);

                        // A plain Exception here, not an ArcException, so the returned message
                        // carries the method-name prefix.
                        if (dbReader.IsSuccess == false) throw new Exception("SQL error when GetWDCBOMHD " + dbReader.ErrorMessageMini);

                        if (dbReader.Table.Rows.Count > 0)
                        {
                            parCompany = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("COMPANY")].ToString();
                        }
                        dbReader = null;
                    }

				    // The BOM detail row for this material and packaging level can supply the
				    // product, key type, partial-pack item and key, and filter value. All of these
				    // override the inputs.
				    if ((!string.IsNullOrEmpty(parMatid) && !string.IsNullOrEmpty(parPackUom)))
                    {
                        fundEADORDMAST = true;
				        SqlParam sqlTmp2 = GetWDCBOMDT(parPlant, "", parMatid, parPackUom);
                        dbReader = ExecuteQuery(sqlTmp2.SqlString, sqlTmp2.GetSqlCustParameter(), transaction);

                        if (dbReader.IsSuccess == false) throw new Exception("FDCBOMDT Error : MATID:" + parMatid + " Level:" + parPackUom + " " + dbReader.ErrorMessageMini);

                        if (dbReader.Table.Rows.Count > 0)
                        {
                            parProdid = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("DTPRODID")].ToString();
                            globKeyValTemp = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("DTKEYVAL")].ToString();
                            globMacgrp = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("DTPARTITEM")].ToString();
                            globCntvalNotCompletePack = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("DTPARTKEYVAL")].ToString();
                            globFilterVal = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("DTFILTERVAL")].ToString();
                            // For an incomplete pack whose level key is GTIN-96, the partial item
                            // and partial key replace the product and key, but only when both
                            // partial fields are filled. parKeyval is replaced too, so the
                            // consistency checks compare against the partial key.
                            if (parComplete == false)
                            {
                                if (globKeyValTemp == "GTIN-96" && globMacgrp.Length > 0 && globCntvalNotCompletePack.Length > 0)
                                {
                                    parProdid = globMacgrp;
                                    globKeyValTemp = globCntvalNotCompletePack;
                                    parKeyval = globCntvalNotCompletePack;
                                }
                            }
                            // An empty DTKEYVAL falls back to the caller's key, so the master data
                            // can leave the key type to the order.
                            if (string.IsNullOrEmpty(globKeyValTemp) && !string.IsNullOrEmpty(parKeyval)) globKeyValTemp = parKeyval;
                            if (!string.IsNullOrEmpty(globKeyValTemp))
                            {
                                // A key mismatch is rejected only for complete packs and only when
                                // the caller supplied a key. For example, order key "SSCC" against
                                // master key "GTIN-96" on a complete pack fails.
                                if (!string.IsNullOrEmpty(parKeyval) && globKeyValTemp != parKeyval & parComplete == true) throw new ArcException("Inconsistency between order and master data: " + parKeyval + " / " + globKeyValTemp);
                                globCntTypeTemp = globKeyValTemp;
                                idx = globKeyValTemp.IndexOf('-');
                                if (idx > 1) globCntTypeTemp = globKeyValTemp.Substring(0, idx);
                                if (globCntTypeTemp == "SGTIN") globCntTypeTemp = "GTIN";
                            }
                            // An empty DTPRODID, not replaced by a partial item, clears
                            // fundEADORDMAST so ADCCONFIG decides the counter instead.
                            if (!string.IsNullOrEmpty(parProdid)) globCntvalPack = parProdid; else fundEADORDMAST = false;
                        }
                        else
                        {
                            // With no detail row, the master route is still skipped unless the
                            // product is empty and the key is SSCC.
                            if (string.IsNullOrEmpty(parProdid) && parKeyval == "SSCC") fundEADORDMAST = false;
                        }
                        dbReader = null;
				    }

				    // The PACKDEC row for this P/W flag and packaging level must exist.
				    // USERFLD1/USERFLD2 hold the complete and incomplete pack codes, and
				    // USERFLD3/USERFLD4 the homogeneous and non-homogeneous codes.
				    if (fundEADORDMAST == false)
				    {
				        SqlParam sqlTmp3 = GetADCCONFIG(parPlant, "PACKDEC", parPorW, parPackUom);
                        dbReader = ExecuteQuery(sqlTmp3.SqlString, sqlTmp3.GetSqlCustParameter(), transaction);

                        if (dbReader.IsSuccess == false) throw new Exception("SQL error when GetADCCONFIG " + dbReader.ErrorMessage);
                        if (dbReader.Table.Rows.Count == 0) throw new ArcException("Table ADCCONFIG is empty " + dbReader.ErrorMessage);

                        globCntType = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("USERFLD1")].ToString();
				        globCntType1 = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("USERFLD2")].ToString();
				        globSerialNumberPrefix = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("USERFLD3")].ToString();
				        globCntvalCompanyPack = dbReader.Table.Rows[0].ItemArray[dbReader.Table.Columns.IndexOf("USERFLD4")].ToString();
				        dbReader = null;
				        if (parHomogeneous)
				            globCntTypeCompanyPack = globSerialNumberPrefix;
				        else globCntTypeCompanyPack = globCntvalCompanyPack;

				        globCntTypePack = globCntTypeCompanyPack;
				        // A three-character code is split into a two-character type and a third
				        // character used below; any other length is used whole as the type. For
				        // example "004" gives type "00" and third character "4".
				        if (globCntTypeCompanyPack.Length == 3)
				            globCntTypePack = globCntTypeCompanyPack.Substring(0, 2);
				        if (parComplete)
				            globCntTypeCompletePack = globCntType;
				        else globCntTypeCompletePack = globCntType1;

				        tCntTypeComplete = globCntTypeCompletePack;
				        if (globCntTypeCompletePack.Length == 3)
				            tCntTypeComplete = globCntTypeCompletePack.Substring(0, 2);

				        // "N" rejects the level outright. "D" defers to the complete or incomplete
				        // pack code. "00" builds an SSCC counter and "01" a GTIN counter. Any
				        // other type keeps the values chosen earlier. A two-character "00" or "01"
				        // code makes Substring(2,1) throw, which returns as a prefixed message.
				        switch (globCntTypePack)
				        {
				            case "N":
				                throw new ArcException("Homogene packaging for " + globBoxType + " is not allowed: " + globCntTypeCompanyPack);
				            case "D":
				                switch (tCntTypeComplete)
				                {
				                    case "N":
				                        throw new ArcException("Not Complete packaging for " + globBoxType + " is not allowed: " + globCntTypeCompletePack);
				                    case "D":
				                        throw new ArcException("Not Complete packaging for " + globBoxType + " is not allowed: " + globCntTypeCompletePack);
				                    case "00":
				                        globCntvalPack = globCntTypeCompletePack.Substring(2, 1) + parCompany;
				                        globKeyValTemp = "SSCC";
				                        globCntTypeTemp = "SSCC";
				                        break;
				                    case "01":
				                        if (string.IsNullOrEmpty(parProdid)) throw new ArcException("GTIN is undefined when trying to create SGTIN number");
				                        // The third code character replaces the product's first
				                        // character, the last character is dropped, and
				                        // AddGS1CheckDigit builds the counter value from the rest.
				                        // For example code "011" with product "05012345678900"
				                        // gives "1501234567890" before the check digit.
				                        globSerialPrefix = globCntTypeCompletePack.Substring(2, 1) + parProdid.Substring(1);
				                        globCntvalPack = BaseRoutine.AddGS1CheckDigit(globSerialPrefix.Substring(0, globSerialPrefix.Length - 1));
				                        globKeyValTemp = "GTIN-96";
				                        globCntTypeTemp = "GTIN";
				                        break;
				                }
				                break;
				            case "00":
				                // The SSCC counter value is the third code character followed by
				                // the company. For example "004" with company "1234567" gives
				                // "41234567".
				                globCntvalPack = globCntTypeCompanyPack.Substring(2, 1) + parCompany;
				                globKeyValTemp = "SSCC";
				                globCntTypeTemp = "SSCC";
				                break;
				            case "01":
				                if (string.IsNullOrEmpty(parProdid)) throw new ArcException("GTIN is undefined when trying to create SGTIN number");
				                globSerialPrefix = globCntTypeCompanyPack.Substring(2, 1) + parProdid.Substring(1);
				                globCntvalPack = BaseRoutine.AddGS1CheckDigit(globSerialPrefix.Substring(0, globSerialPrefix.Length - 1));
				                globKeyValTemp = "GTIN-96";
				                globCntTypeTemp = "GTIN";
				                break;
				            default:
				                break;
				        }
				    }
				    // Scanned mode only. It passes when either key contains the other, for example
				    // "SGTIN-96" with "GTIN", and fails for "SSCC" against "GTIN". An empty
				    // parKeyval always passes, because every string contains "".
				    if (!parKeyval.Contains(globCntTypeTemp) && !globCntTypeTemp.Contains(parKeyval)) throw new ArcException("Inconsistency between order and master data: " + parKeyval + " / " + globCntTypeTemp);
				}

                //SSCC
                if (globCntTypeTemp == "SSCC")
                {
                    // With padding (see below), the SSCC body is 17 characters before the check
                    // digit is added. Random is forced to 1 and the prefix cleared.
                    cSerialFormat = 17; //No considerar el caracter verificador
                    parPrefix = "";
                    cSerialRandom = 1;
                }

                //EDMC
                if (globCntTypeTemp == "EDMC")
                {
                    // EDMC uses a fixed format of 20 with random forced to 1. Its result below is
                    // used unpadded.
                    cSerialFormat = 20;
                    parPrefix = "";
                    cSerialRandom = 1;
                }

                //GTIN
                if (globCntTypeTemp == "GTIN")
				{
					// A non-numeric random setting falls back to 1. A number too large for Int32
					// throws OverflowException, which is not caught here and comes back as a
					// prefixed message.
					if (!string.IsNullOrEmpty(parSerialRandom))
					{
						try { cSerialRandom = Convert.ToInt32(parSerialRandom, CultureInfo.InvariantCulture); } catch (FormatException) { cSerialRandom = 1; }
					}
					else cSerialRandom = 1;
					// With no format, the total length defaults to 5 plus the prefix length. For
					// example prefix "AB" gives 7.
					if (parPrefix.Length > 0) cSerialPrefixLength = parPrefix.Length;
					if (!string.IsNullOrEmpty(parFormat))
					{
						try { cSerialFormat = Convert.ToInt32(parFormat, CultureInfo.InvariantCulture); } catch (FormatException) { cSerialFormat = cSerialMaxFormat + cSerialPrefixLength; }
					}
					else cSerialFormat = cSerialMaxFormat + cSerialPrefixLength;
					// At least 5 characters must remain after the prefix, and the total may not
					// exceed 20. For example format 6 with prefix "AB" leaves 4 and is rejected.
					if (cSerialFormat - cSerialPrefixLength < cSerialMaxFormat)
					{
						cSerialPrefixLength = 0;
						parPrefix = "";
						throw new ArcException("Format serial number for GTIN is too short " + cSerialFormat);
					}
					if (cSerialFormat > 20)
					{
						cSerialPrefixLength = 0;
						parPrefix = "";
						throw new ArcException("Format serial number for GTIN is too long " + cSerialFormat);
					}
				}

				//// Custom sql
				 if (!string.IsNullOrEmpty(parCustomSQLProc))
				{					
					string valCntvalReturnProc = string.Empty;
					// Runs before ProcGetNextSN in the same transaction. A non-empty value it
					// returns replaces the counter value sent as @CNTVAL, and its errors abort
					// serial generation.
					string tmpValCntval = RunCustomSQLProc(parCustomSQLProc, parPlant, parOrdtyp, parOrdid, parOrdlinid, cSerialFormat, globSerialPrefixComplete, parSNTyp, cSerialRandom, ref valCntvalReturnProc, transaction);
					if (!string.IsNullOrEmpty(valCntvalReturnProc)) globCntvalPack = valCntvalReturnProc;					
				}
			
				// Ejecución de SP
				SqlParameter parSnnext = null;
				SqlParameter parData = null;
                SqlParameter parSnOrigin = null;
                // Null inputs become DBNull. The three output parameters are captured by the
                // assignments inside the initializer so their values can be read after execution.
                SqlParameter[] sqlParams = new SqlParameter[] {
					new SqlParameter("@PNTID", (parPlant ?? (object)DBNull.Value)),
					new SqlParameter("@ORDTYP", (parOrdtyp ?? (object)DBNull.Value)),
					new SqlParameter("@ORDID", (parOrdid ?? (object)DBNull.Value)),
					new SqlParameter("@ORDLINID", (parOrdlinid ?? (object)DBNull.Value)),
					new SqlParameter("@ORDSPLIT", (parOrdsplit ?? (object)DBNull.Value)),
					new SqlParameter("@CNTTYP", (globKeyValTemp ?? (object)DBNull.Value)),
					new SqlParameter("@CNTVAL", (globCntvalPack ?? (object)DBNull.Value)),
					new SqlParameter("@MATTYP", (globCntTypeTemp ?? (object)DBNull.Value)),
					new SqlParameter("@FILTERVAL", (globFilterVal ?? (object)DBNull.Value)),
					new SqlParameter("@RANDOM", cSerialRandom),
					parData = new SqlParameter("@data", SqlDbType.VarChar, 150, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null),
					parSnnext = new SqlParameter("@SNNEXT", SqlDbType.VarChar, 20, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null),
					parSnOrigin = new SqlParameter("@SNORIGIN", SqlDbType.VarChar, 1, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null)
				};
				// Runs ProcGetNextSN as a stored procedure on the caller's transaction. A failed
				// call becomes a prefixed message.
				dbReader = ExecuteQuery("ProcGetNextSN", sqlParams, true, 120, transaction, CommandType.StoredProcedure);

				if (dbReader.IsSuccess == false)
				{
					throw new Exception("SQL error in ProcGetNextSN: " + dbReader.ErrorMessageMini);
				}
				dbReader = null;
				// @data is the procedure's status. Anything other than "OK" is returned to the
				// caller unchanged as the method's result.
				auxRetVal = parData == null ? null : parData.Value.ToString();
                if (auxRetVal != "OK") throw new ArcException(auxRetVal);

                // @SNNEXT is the raw next number. The one-character @SNORIGIN is kept in
                // globSerialPrefix, and only "R" triggers padding and prefixing below; other
                // values use @SNNEXT as it is.
                globSerialNumber = parSnnext == null ? null : parSnnext.Value.ToString();
                globSerialPrefix = parSnOrigin == null ? null : parSnOrigin.Value.ToString();

                //SSCC
                if (globCntTypeTemp == "SSCC")
                {
                    packGTIN = "";
                    packSerialNumber = globSerialNumber;
                    if (globSerialPrefix == "R")
                    {
                        cSerialComplementLenght = globCntvalPack.Length;
                        // Pads the number so the counter value plus the number fills 17
                        // characters. For example "41234567" (8 characters) with "42" gives
                        // "41234567000000042" before AddGS1CheckDigit. A counter value longer than
                        // 17 makes PadLeft throw, returned as a prefixed message.
                        packSerialNumber = globCntvalPack + globSerialNumber.PadLeft(cSerialFormat - cSerialComplementLenght, '0');
                        packSerialNumber = BaseRoutine.AddGS1CheckDigit(packSerialNumber);
                    }

                    // 18 is the maximum accepted length once the check digit is in place.
                    if (packSerialNumber.Length > 18)
                    {
                        throw new ArcException("Serial number is to great: " + packSerialNumber);
                    }

                }

                //EDMC
                if (globCntTypeTemp == "EDMC")
                {
                    packGTIN = "";
                    packSerialNumber = globSerialNumber;
                }

                //GTIN
                if (globCntTypeTemp == "GTIN")
				{
					// packGTIN is the counter value, which for GTIN is the product or the GTIN
					// built from the "01" code.
					packGTIN = globCntvalPack;
					packSerialNumber = globSerialNumber;
	        // With origin "R", the prefix is followed by the number padded to the remaining width.
	        // For example prefix "AB", format 7 and "12" give "AB00012". Without "R", @SNNEXT is
	        // used unpadded, so only the 20-character limit applies.
	        if (globSerialPrefix == "R") packSerialNumber = parPrefix + globSerialNumber.PadLeft(cSerialFormat - cSerialPrefixLength, '0');
                if (packSerialNumber.Length > 20)
					{
						throw new ArcException("Serial number is to great: " + packSerialNumber);
					}
				}
			}
			catch (ArcException ex)
			{
				// Business errors come back with their message unchanged so callers can show them
				// directly.
				auxRetVal = ex.Message;
			}
		    catch (Exception ex)
		    {
		        // Unexpected failures, including SQL errors raised as plain Exception above, are
		        // prefixed with the method name to mark where they came from.
		        auxRetVal = "GetNextSerialNo_v3: " + ex.Message;
		    }
		    return auxRetVal;
		}


		/// <summary>
		/// Runs the caller-named stored procedure with the order keys, format, prefix, type and
		/// random flag. It returns "OK" or throws. A database error whose text contains
		/// "&lt;ArcError&gt;" becomes an ArcException, so the caller returns it unprefixed; other
		/// database errors get the prefix.
		/// </summary>
		private string RunCustomSQLProc(string customSQLProc, string parPLANTID, string parORDTYP, string parORDID, string parLINID, int parFORMAT, string parPREFIX, string parSNTYPE, int parRANDOMMES, ref string valCntvalReturnProc, SqlTransaction transaction)
		{
			string retMessage = "OK";
			SqlParameter parCntvalReturnProc = null;
			SqlParameter parMessage = null;
            SqlParameter[] sqlParams = new SqlParameter[] {
                                new SqlParameter("@PNTID", (parPLANTID ?? (object)DBNull.Value)),
								new SqlParameter("@ORDTYP", (parORDTYP ?? (object)DBNull.Value)),
								new SqlParameter("@ORDID", (parORDID ?? (object)DBNull.Value)),
								new SqlParameter("@LINID", (parLINID ?? (object)DBNull.Value)),
								new SqlParameter("@FORMAT", parFORMAT),
								new SqlParameter("@PREFIX", (parPREFIX ?? (object)DBNull.Value)),
								new SqlParameter("@SNTYPE", (parSNTYPE ?? (object)DBNull.Value)),
								new SqlParameter("@RANDOMMES", parRANDOMMES),
								parMessage = new SqlParameter("@Message", SqlDbType.VarChar, 200, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null),
								parCntvalReturnProc = new SqlParameter("@CntvalReturnProc", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null)
							};
			// Runs on the same transaction as the serial lookup, so both see the same uncommitted
			// state.
			SqlNonQueryResult res = ExecuteNonQuery(customSQLProc, sqlParams, transaction, CommandType.StoredProcedure);
			if (res.IsSuccess == false)
			{
				if (res.ErrorMessageMini.LastIndexOf("<ArcError>") > -1) throw new ArcException("SQL error in Procedure: " + customSQLProc + " Warning: " + res.ErrorMessageMini);
				else throw new Exception("SQL error in Procedure: " + customSQLProc + " Error: " + res.ErrorMessageMini);
			}
			res = null;

			// A status other than "OK" aborts with that text as the business message.
			retMessage = parMessage == null ? null : parMessage.Value.ToString();
			if (retMessage != "OK") throw new ArcException(retMessage);

			valCntvalReturnProc = valCntvalReturnProc == null ? null : parCntvalReturnProc.Value.ToString();
			return "OK";
		}

        // ************************************************************************************
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal, for example
            // O'Neil becomes O''Neil. Null stays null, which concatenation then treats as an empty
            // string.
            return value == null ? null : value.Replace("'", "''");
        }

        // ************************************************************************************
        public static string GetxxITEMSERNO(string parFile, string parOrder, string parLine, string parPackType1, string parPackType2, string parPrinted)
        {
            // An order starting with "%" switches to a LIKE match with "%" appended; for example
            // "%123" gives LIKE '%123%'. A null or empty order is matched exactly against ''.
            // parFile is inserted into the SQL as it is.
            string sALk = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") sALk = "Y";
            }
            // Equal pack types collapse to one exact PACKTYP filter. Different ones filter PACKTYP
            // <= parPackType2 as a string comparison and ignore parPackType1; for example "1" and
            // "3" give PACKTYP <= '3'.
            if (parPackType1 == parPackType2) parPackType2 = "";
            string sqlStr = " SELECT LINEID,ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT,PACKTYP FROM " + parFile;
            if (sALk == "Y") sqlStr += " where (ORDID LIKE '" + EscapeSqlValue(parOrder) + "%')";
            else sqlStr += " where (ORDID = '" + EscapeSqlValue(parOrder) + "')";
            if (!string.IsNullOrEmpty(parLine)) sqlStr += " and (LINEID = '" + EscapeSqlValue(parLine) + "')";
            if (!string.IsNullOrEmpty(parPackType2)) sqlStr += " and (PACKTYP <= '" + EscapeSqlValue(parPackType2) + "')";
            else if (!string.IsNullOrEmpty(parPackType1)) sqlStr += " and (PACKTYP = '" + EscapeSqlValue(parPackType1) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED = '" + EscapeSqlValue(parPrinted) + "')";
            // Rows come back grouped by pack type and, within each type, in serial order.
            sqlStr += " ORDER BY PACKTYP,SERNO";
            return sqlStr;
        }

        // ************************************************************************************
        public static string GetxxITEMSERNO_Staid_Count(string parFile, string parOrder, string parLine, string parPackType, string parPrinted, string parVerified, string parValid)
        {
            string sALk = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") sALk = "Y";
            }
            string sqlStr = " SELECT count(SERNO) FROM " + parFile;
            if (sALk == "Y") sqlStr += " where (ORDID LIKE '" + EscapeSqlValue(parOrder) + "%')";
            else sqlStr += " where (ORDID='" + EscapeSqlValue(parOrder) + "')";
            if (!string.IsNullOrEmpty(parLine)) sqlStr += " and (LINEID='" + EscapeSqlValue(parLine) + "')";
            if (!string.IsNullOrEmpty(parPackType)) sqlStr += " and (PACKTYP='" + EscapeSqlValue(parPackType) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED='" + EscapeSqlValue(parPrinted) + "')";
            if (!string.IsNullOrEmpty(parVerified)) sqlStr += " and (VERIFIED='" + EscapeSqlValue(parVerified) + "')";
            if (!string.IsNullOrEmpty(parValid)) sqlStr += " and (VALID='" + EscapeSqlValue(parValid) + "')";
            return sqlStr;

        }

        // ************************************************************************************
        public static string GetMESITEMSERNO_1ITEM(string parOrder, string parLine, string parPackType, string parPrinted)

        {
            // The order, line and pack type are always filtered, so null values match ''. With no
            // ORDER BY, which of several matching rows is returned is not fixed.
            string sqlStr = " SELECT TOP 1 ITEM FROM MESITEMSERNO ";
            sqlStr += " where (ORDID = '" + EscapeSqlValue(parOrder) + "')";
            sqlStr += " and (LINEID = '" + EscapeSqlValue(parLine) + "')";
            sqlStr += " and (PACKTYP = '" + EscapeSqlValue(parPackType) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED = '" + EscapeSqlValue(parPrinted) + "')";
            return sqlStr;
        }
        // ************************************************************************************
        public static string GetPCEMESITEMSERNO_1ITEM(string parOrder, string parLine, string parPackType, string parPrinted)

        {
            // Same single-item lookup as the MESITEMSERNO version, against PCEMESITEMSERNO.
            string sqlStr = " SELECT TOP 1 ITEM FROM PCEMESITEMSERNO ";
            sqlStr += " where (ORDID = '" + EscapeSqlValue(parOrder) + "')";
            sqlStr += " and (LINEID = '" + EscapeSqlValue(parLine) + "')";
            sqlStr += " and (PACKTYP = '" + EscapeSqlValue(parPackType) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED = '" + EscapeSqlValue(parPrinted) + "')";
            return sqlStr;
        }

        // ************************************************************************************
        public static string GetMESITEMSERNO(string parOrder, string parLine, string parPackType1, string parPackType2, string parPrinted)
        {
            // Unlike the parFile variant, the line is always filtered. When no range applies,
            // PACKTYP = parPackType1 is added even if it is empty.
            string sALk = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") sALk = "Y";
            }
            // Equal pack types leave only the exact PACKTYP filter; different ones make
            // parPackType2 an upper bound.
            if (parPackType1 == parPackType2) parPackType2 = "";
            string sqlStr = " SELECT ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT,PACKTYP FROM MESITEMSERNO ";
            if (sALk == "Y") sqlStr += " where (ORDID LIKE '" + EscapeSqlValue(parOrder) + "%')";
            else sqlStr += " where (ORDID = '" + EscapeSqlValue(parOrder) + "')";
            sqlStr += " and (LINEID = '" + EscapeSqlValue(parLine) + "')";
            if (!string.IsNullOrEmpty(parPackType2)) sqlStr += " and (PACKTYP <= '" + EscapeSqlValue(parPackType2) + "')";
            else sqlStr += " and (PACKTYP = '" + EscapeSqlValue(parPackType1) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED = '" + EscapeSqlValue(parPrinted) + "')";
            sqlStr += " ORDER BY PACKTYP,SERNO";
            return sqlStr;
        }
        // ************************************************************************************
        public static string GetPCEMESITEMSERNO(string parOrder, string parLine, string parPackType1, string parPackType2, string parPrinted)
        {
            string sALk = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") sALk = "Y";
            }
            if (parPackType1 == parPackType2) parPackType2 = "";
            string sqlStr = " SELECT ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT,PACKTYP FROM PCEMESITEMSERNO ";
            if (sALk == "Y") sqlStr += " where (ORDID LIKE '" + EscapeSqlValue(parOrder) + "%')";
            else sqlStr += " where (ORDID = '" + EscapeSqlValue(parOrder) + "')";
            sqlStr += " and (LINEID = '" + EscapeSqlValue(parLine) + "')";
            if (!string.IsNullOrEmpty(parPackType2)) sqlStr += " and (PACKTYP <= '" + EscapeSqlValue(parPackType2) + "')";
            else sqlStr += " and (PACKTYP = '" + EscapeSqlValue(parPackType1) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED = '" + EscapeSqlValue(parPrinted) + "')";
            sqlStr += " ORDER BY PACKTYP,SERNO";
            return sqlStr;
        }
        // ************************************************************************************
        public static string GetPCEMESITEMSERNOx(string parViewNumber, string parOrder, string parLine, string parPackType1, string parPackType2, string parPrinted)
        {
            string sALk = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") sALk = "Y";
            }
            if (parPackType1 == parPackType2) parPackType2 = "";
            // parViewNumber is appended straight to the table name, so "2" reads PCEMESITEMSERNO2
            // and an empty value reads the base table.
            string sqlStr = " SELECT ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT,PACKTYP FROM PCEMESITEMSERNO" + parViewNumber;
            if (sALk == "Y") sqlStr += " where (ORDID LIKE '" + EscapeSqlValue(parOrder) + "%')";
            else sqlStr += " where (ORDID = '" + EscapeSqlValue(parOrder) + "')";
            sqlStr += " and (LINEID = '" + EscapeSqlValue(parLine) + "')";
            if (!string.IsNullOrEmpty(parPackType2)) sqlStr += " and (PACKTYP <= '" + EscapeSqlValue(parPackType2) + "')";
            else sqlStr += " and (PACKTYP = '" + EscapeSqlValue(parPackType1) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED = '" + EscapeSqlValue(parPrinted) + "')";
            sqlStr += " ORDER BY PACKTYP,SERNO";
            return sqlStr;
        }

        // ************************************************************************************
        public static SqlParam DELMESMESSAGE(string parMacgrp, string parOrder, string parActionType)
        {
            // Returns the delete as parameterized SQL for the caller to execute. Sender, receiver
            // and action type must all match.
            SqlParam reSqlParam = new SqlParam();
            string sqlStr = "DELETE MESMESSAGE where SENDER = @parMacgrp " +
                " AND RECEIVER =  @parOrder " +
                " AND ACTIONTYPE = @parActionType " +
                " ";

            // All three values are sent as VarChar with size 50, in the same order as the
            // placeholders.
            System.Data.SqlClient.SqlParameter[] myParam = new System.Data.SqlClient.SqlParameter[3];
            myParam[0] = new System.Data.SqlClient.SqlParameter();
            myParam[0].ParameterName = "@parMacgrp";
            myParam[0].SqlDbType = System.Data.SqlDbType.VarChar;
            myParam[0].Size = 50;
            myParam[0].Value = parMacgrp;
            myParam[1] = new System.Data.SqlClient.SqlParameter();
            myParam[1].ParameterName = "@parOrder";
            myParam[1].SqlDbType = System.Data.SqlDbType.VarChar;
            myParam[1].Size = 50;
            myParam[1].Value = parOrder;
            myParam[2] = new System.Data.SqlClient.SqlParameter();
            myParam[2].ParameterName = "@parActionType";
            myParam[2].SqlDbType = System.Data.SqlDbType.VarChar;
            myParam[2].Size = 50;
            myParam[2].Value = parActionType;
            reSqlParam.SqlString = sqlStr;
            reSqlParam.SetSqlCustParameter(myParam);
            return reSqlParam;
        }

        // ************************************************************************************
        public static string GetMESMESSAGE(string parMacgrp, string parOrder, string parActionType)
        {
            // Reads the same message keys as the delete builder, in ID order. The values are
            // concatenated into the text with quotes doubled, not passed as parameters.
            string sqlStr = "SELECT MESSAGE, LOGIN FROM MESMESSAGE where SENDER = '" + EscapeSqlValue(parMacgrp) + "' " +
                " AND RECEIVER = '" + EscapeSqlValue(parOrder) + "' " +
                " AND ACTIONTYPE = '" + EscapeSqlValue(parActionType) + "' " +
                " ORDER BY ID";
            return sqlStr;
        }

        // ************************************************************************************
        public static string GetMESITEMSERNOx(string parViewNumber, string parOrder, string parLine, string parPackType1, string parPackType2, string parPrinted)
        {
            string sALk = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") sALk = "Y";
            }
            if (parPackType1 == parPackType2) parPackType2 = "";
            // Same as GetMESITEMSERNO, except that parViewNumber is appended straight to the table
            // name.
            string sqlStr = " SELECT ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT,PACKTYP FROM MESITEMSERNO" + parViewNumber;
            if (sALk == "Y") sqlStr += " where (ORDID LIKE '" + EscapeSqlValue(parOrder) + "%')";
            else sqlStr += " where (ORDID = '" + EscapeSqlValue(parOrder) + "')";
            sqlStr += " and (LINEID = '" + EscapeSqlValue(parLine) + "')";
            if (!string.IsNullOrEmpty(parPackType2)) sqlStr += " and (PACKTYP <= '" + EscapeSqlValue(parPackType2) + "')";
            else sqlStr += " and (PACKTYP = '" + EscapeSqlValue(parPackType1) + "')";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and (PRINTED = '" + EscapeSqlValue(parPrinted) + "')";
            sqlStr += " ORDER BY PACKTYP,SERNO";
            return sqlStr;
        }

        // ************************************************************************************
        public static string GetMESITEMSERNO_Staid_Count(string parOrder, string parLine, string parPackType, string parPrinted, string parVerified, string parValid)
        {
            // Counts serials for an order and line. An order starting with "%" becomes a LIKE
            // match, and each non-empty status filter adds an exact match.
            string sALk = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") sALk = "Y";
            }
            string sqlStr = " SELECT count(SERNO) FROM MESITEMSERNO ";
            if (sALk == "Y") sqlStr += " where (ORDID LIKE '" + EscapeSqlValue(parOrder) + "%')";
            else sqlStr += " where (ORDID='" + EscapeSqlValue(parOrder) + "')";
            // The line is always filtered here, so a null line matches ''.
            sqlStr += " and LINEID='" + EscapeSqlValue(parLine) + "'";
            if (!string.IsNullOrEmpty(parPackType)) sqlStr += " and PACKTYP='" + EscapeSqlValue(parPackType) + "'";
            if (!string.IsNullOrEmpty(parPrinted)) sqlStr += " and PRINTED='" + EscapeSqlValue(parPrinted) + "'";
            if (!string.IsNullOrEmpty(parVerified)) sqlStr += " and VERIFIED='" + EscapeSqlValue(parVerified) + "'";
            if (!string.IsNullOrEmpty(parValid)) sqlStr += " and VALID='" + EscapeSqlValue(parValid) + "'";
            return sqlStr;

        }

    // Fin FUNCIONES SQLMANAGER
}
}
