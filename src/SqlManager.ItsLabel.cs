/*
 * Builds and prints one ITS label for a unit identified by plant, GTIN and serial number, or for
 * an SSCC container when the GTIN is empty or "0". Database lookups through ExecuteQuery and
 * stored-procedure helpers fill a flat set of local strings. Those strings are joined into a tag
 * template of the form <#NAME#>value</#NAME#>, wrapped in <XML>. A mixed pack (QTYUOM "4") gets a
 * customer and shipping layout. Every other level gets a product layout, and level "0" gets an
 * item layout. The text goes to SendtoPrint2, and on success the XML and label type are handed
 * back through the ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Resources;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;

#pragma warning disable 108

namespace EVTAVAN.ARC.Engine
{
	/// <summary>
	/// ARC SQL driver
	/// </summary>
	public partial class SqlManager : IDisposable
	{

		#region "Aggregation level interface modification"

		/// <summary>
		/// Returns "OK" on success, "KO" when the unit is not found, and otherwise an error or
		/// resource message. printer may be replaced by a machine-specific printer, and
		/// XMLToPrintref and labelTypePackRef are written only after a successful print. When
		/// labelCount is zero or negative, nothing is queried or printed and "OK" comes back.
		/// </summary>
		public string PrintLabelITS(ResourceManager resourceManager, string plantId, string gtin, string serialNumber, string labelType, int labelCount,
					ref string printer, string msgBoX, string msgShrink, string msgCase, string msgPallet, string msqReprint, ref string XMLToPrintref, ref string labelTypePackRef, string formSource, string macgrp, string macid, bool isManageNonAggregationLevelUsMarquet)
		{
			// PRINTER : printer in Printer View
			string rc = "OK";
			string ordTyp = string.Empty;
			string ordId = string.Empty;
			string monitorOrder = string.Empty;
			string linId = string.Empty;
			// Holds counts per aggregation level and is indexed by the QTYUOM value read from the
			// pack procedure, so only levels 0 to 4 fit. Any level with no row keeps "0".
			string[] LabelInfoPack = new string[5] {
				"0",
				"0",
				"0",
				"0",
				"0"
			};

			string QTYUOM = string.Empty;
			string QTYBOX = string.Empty;
			string QTYTRA = string.Empty;
			string BD_CONSERV = string.Empty;
			string BD_QTY1 = string.Empty;
			string BD_PACK1 = string.Empty;
			string BD_QTY2 = string.Empty;
			string BD_PACK2 = string.Empty;
			string BD_PACKTYPNAME = string.Empty;
			string BD_PRODUCTTYPENAM = string.Empty;
			string BD_GTIN = string.Empty;
			string BD_COMPANY1 = string.Empty;
			string BD_COMPANY2 = string.Empty;
			string BD_NBRCASE = string.Empty;
			string BD_PACKDATE = string.Empty;
			string BD_PACKTIME = string.Empty;
			string BD_BTGTIN = string.Empty;
			string BD_BTSERNO = string.Empty;
			string BD_BTSSCC = string.Empty;

			// Captured once at entry and used only as INVDATE in the mixed-pack layout, while the
			// product layout takes its own timestamp later.
			string strDateTmp = DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
			string INMACORD = "";
			string INADDR1 = "";
			string INADDR2 = "";
			string INADDR3 = "";
			string INADDR4 = "";
			string INADDR5 = "";
			string INADDR6 = "";
			string INCUSTID = "";
			string INCUSTNAM = "";
			string INGLN = "";
			string INGLN410 = "";
			string INDELNO = "";
			string INMIXED = "";
			string INCOMPANY2 = "";
			string INSORCGLN = string.Empty;
			string GTINSNBC = string.Empty;
			string GTINSNBC_Slack_Or_Hyphen_To_Gt = string.Empty;
			string GTINSN2D = string.Empty;
			string strTmp = string.Empty;
			string printLabelType = string.Empty;

			string MatNam = string.Empty;
			string MatId = string.Empty;
			string LotNo = string.Empty;
			DateTime dtExpDate = DateTime.Now;
			string expDate = string.Empty;
			string MatTyp = string.Empty;
			string prodSch = string.Empty;
			string MatNamPre = string.Empty;
			string MatNamBis = string.Empty;
			string YMarLab = string.Empty;
			string YMarEtm = string.Empty;
			string YMarDep = string.Empty;
			string YMarGrp = string.Empty;
			string INVENDORGLN = string.Empty;
			SqlQueryResult qResult = null;
			SqlParam sqlParam = null;
			string BTGLN410 = "";
			string BARESSCC = "";

			string CONAME1 = "";
			string CONAME2 = "";
			string CONADDR1 = "";
			string CONADDR2 = "";
			string CONADDR3 = "";
			string CONADDR4 = "";

			try
			{
				// Every lookup and the print call sit inside this guard, so a count of zero or
				// less falls through to the "OK" return.
				if (labelCount > 0)
				{
					// "GR" selects the expected-item variants of the unit and pack queries, and
					// any other source reads the regular tables. The later DELNOT lookup in the
					// mixed branch always uses the regular variant.
					if (formSource == "GR")
						sqlParam = GetAWMSTUTR_InfoExpectedItem(plantId, gtin, serialNumber);
					else
						sqlParam = GetAWMSTUTR_Info(plantId, gtin, serialNumber);
					qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
					if (qResult.IsSuccess)
					{
						// An unknown unit ends the call with "KO" before any label text is built.
						// A failed query instead returns the SQL error text just below.
						if (qResult.Table.Rows.Count == 0)
						{
							rc = "KO";
							return rc;
						}
						// for labels part
						QTYUOM = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("QTYUOM")].ToString().Trim(); // kind of label
						// QTYBOX and QTYTRA feed Convert.ToInt32 further down. A non-numeric value
						// therefore throws, and the outer catch turns it into the returned error.
						QTYBOX = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("QTYBOX")].ToString().Trim();
						QTYTRA = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("QTYTRA")].ToString().Trim();
						ordTyp = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("ORDTYP")].ToString().Trim();
						ordId = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("ORDID")].ToString().Trim();
						// The full order id is kept here because ordId can lose its "_" suffix
						// later, while the ORDER tag must show the original.
						monitorOrder = ordId;
						linId = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("LINID")].ToString().Trim();
						MatTyp = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("MATTYP")].ToString().Trim();
					}
					else
					{
						rc = " PrintLabelITS SQL error: " + qResult.ErrorMessage;
						return rc;
					}
					qResult = null;

					// When the unit carries no box quantity, level "0" counts as one item per box
					// and every other level as zero. A zero then marks a mixed pack or a
					// non-aggregated unit in the checks below.
					if (string.IsNullOrEmpty(QTYBOX))
					{
						if (QTYUOM == "0")
							QTYBOX = "1";
						else
							QTYBOX = "0";
					}
					// The reader is closed after the try block whether or not the read threw. A
					// failure only records an error message in rc and does not stop the method.
					// That message remains the return value even if printing later succeeds,
					// unless printing itself fails.
					SqlDataReader rs = null;
					try
					{
						if (formSource == "GR")
							rs = ProcGetInfoPackExpectedItem(plantId, gtin, serialNumber, "P");
						else
							rs = ProcGetInfoPack(plantId, gtin, serialNumber, "P");

						if (rs.HasRows)
						{
							// Each row carries a level and its total, so a row with QTYUOM 1 and
							// TOTAL 12 sets LabelInfoPack[1] to "12". A level above 4 throws and
							// lands in the catch below.
							while (rs.Read())
							{
								LabelInfoPack[Convert.ToInt16(rs["QTYUOM"], CultureInfo.InvariantCulture)] = rs["TOTAL"].ToString(); // kind of label
							}
						}
					}
					catch (Exception ex)
					{
						rc = "ERROR IN ProcGetInfoPack: " + ex.Message;
					}
					if (rs != null)
						if (!rs.IsClosed)
							rs.Close();

					// regular labels
					if (QTYUOM == "0")
					{
						// Levels 0 and 1 show the level-0 count against the box text and differ
						// only in the pack type name. Level 2 shows items per box plus the level-1
						// count. Level 3 shows the level-1 and level-2 counts.
						BD_QTY1 = LabelInfoPack[0];
						BD_QTY2 = "";
						BD_PACK1 = msgBoX; // N boxes
						BD_PACK2 = "";
						BD_PACKTYPNAME = msgBoX;
					}
					if (QTYUOM == "1")
					{
						BD_QTY1 = LabelInfoPack[0];
						BD_QTY2 = "";
						BD_PACK1 = msgBoX; // N boxes
						BD_PACK2 = "";
						BD_PACKTYPNAME = msgShrink;
					}
					if (QTYUOM == "2")
					{
						BD_QTY1 = QTYBOX; //Nbr items by box
						BD_QTY2 = LabelInfoPack[1]; //Nbre cartons
						BD_PACK1 = msgBoX; // N boxes
						BD_PACK2 = msgShrink; // N Shrink
						BD_PACKTYPNAME = msgCase;
					}
					if (QTYUOM == "3")
					{
						BD_QTY1 = LabelInfoPack[1]; // Nbre Case
						BD_QTY2 = LabelInfoPack[2]; // Nbre Pallet
						BD_PACK1 = msgShrink; // N Shrink
						BD_PACK2 = msgCase; // N cartons
						BD_PACKTYPNAME = msgPallet;
					}

					// MIXED PACK
					MatNam = "";
					LotNo = "";
					expDate = "";
					// The mixed-pack branch builds a customer and shipping label from the order
					// header rather than product data. It never reads lot, expiry or material
					// name.
					if (QTYUOM == "4")
					{
						INMIXED = "";
						// QTYBOX has already been defaulted when empty, so a zero here means the
						// box quantity was missing or zero. In that case the fixed mixed-case text
						// is printed in the MIXED tag.
						if (System.Convert.ToInt32(QTYBOX, CultureInfo.InvariantCulture) == 0)
							INMIXED = "KARISIK KOLI";

						// Without an order type and id, the header cannot be looked up, so the
						// method returns a message and prints nothing. The message comes from
						// resources when a ResourceManager is given and from fixed English text
						// otherwise.
						if (string.IsNullOrEmpty(ordTyp) || string.IsNullOrEmpty(ordId))
						{
							if (resourceManager != null)
								return BaseRoutine.GetStringCheck(resourceManager, "msg_2_OrderOrTypeIsUnknown");
							else
								return "Order Or Type Is Unknown";
						}
						INDELNO = ordId;

						// If the header query fails or finds nothing, every customer, address and
						// GLN field stays empty, and the label is still printed with blanks.
						sqlParam = GetFDCWORHD(plantId, "", ordId, "", DateTime.MinValue, DateTime.MinValue, 1, ordTyp);
						SqlQueryResult worhdResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
						if (worhdResult.IsSuccess)
						{
							if (worhdResult.Table.Rows.Count > 0)
							{
								INCUSTNAM = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("NICNAM")].ToString();
								INCUSTID = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("SLORID")].ToString();
								INCOMPANY2 = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("MATNAM")].ToString();
								INMACORD = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("MACORD")].ToString();
								INGLN = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("ORDLEAD")].ToString();
								INADDR1 = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("ADDR1")].ToString();
								INADDR2 = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("ADDR2")].ToString();
								INADDR3 = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("ADDR3")].ToString();
								INADDR4 = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("ADDR4")].ToString();
								INADDR5 = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("ADDR5")].ToString();
								INADDR6 = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("ADDR6")].ToString();
								INSORCGLN = worhdResult.Table.Rows[0].ItemArray[worhdResult.Table.Columns.IndexOf("USERFLD1")].ToString();
							}
						}
						worhdResult = null;

						// USERFLD1 of the order header is used as a company key, and the matching
						// company row fills the sender name and address block.
						if (!string.IsNullOrEmpty(INSORCGLN))
						{
							sqlParam = GetADCCOMPANY(plantId, INSORCGLN, "COMPANY");
							qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
							if (qResult.IsSuccess)
							{
								if (qResult.Table.Rows.Count > 0)
								{
									#region ---> THE SENDER IN THE XML
									CONAME1 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM2")].ToString().Trim();
									CONAME2 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM3")].ToString().Trim();
									CONADDR1 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM4")].ToString().Trim();
									CONADDR2 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM5")].ToString().Trim();
									CONADDR3 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM6")].ToString().Trim();
									CONADDR4 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM7")].ToString().Trim();
									#endregion
								}
							}
							qResult = null;
						}

						CarrierBO ct = new CarrierBO();
						List<CarrierBO> cts = new List<CarrierBO>();

						// The child boxes of this container are grouped by product. The loop below
						// then reads per-product BOM parameters from those groups.
						ct.ChildCarriers = ReturnAllBoxes(plantId, gtin, serialNumber);


						List<ProductPO> productPos = new List<ProductPO>();

						ct.GroupByProductPo(ref productPos);
						string productId = string.Empty;
						string matid = string.Empty;
						string ship_To_Connection = string.Empty;
						if (productPos != null && productPos.Count > 0)
						{
							#region "LABEL TYPE DEF BY BOX ITEM"
							// Each product overwrites labelType and ship_To_Connection whenever
							// its BOM has a non-blank value. With several products, the last one
							// in productPos that has a value decides both.
							foreach (ProductPO p in productPos)
							{
								productId = p.ProductId;

								sqlParam = GetWDCBOMHD(plantId, productId, "");
								qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
								if (qResult.IsSuccess)
								{
									if (qResult.Table.Rows.Count != 0)
									{
										matid = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("MATID")].ToString();
										qResult = null;

										sqlParam = GetWDCBOMDTPAR(plantId, matid, "0", "ShipStoCon");
										qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());

										if (qResult.IsSuccess && qResult.Table.Rows.Count > 0 && !string.IsNullOrEmpty(qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("FIELDVALUE")].ToString().Trim()))
										{
											ship_To_Connection = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("FIELDVALUE")].ToString().Trim();
										}

										qResult = null;



										sqlParam = GetWDCBOMDTPAR(plantId, matid, "0", "ShipLabel");
										qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());

										if (qResult.IsSuccess && qResult.Table.Rows.Count > 0 && !string.IsNullOrEmpty(qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("FIELDVALUE")].ToString().Trim()))
										{
											labelType = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("FIELDVALUE")].ToString().Trim();
										}
										qResult = null;
									}

								}
								qResult = null;
							}

							#endregion

						}

						// The unit is queried again only to read DELNOT, which becomes the case
						// count. A trailing "." is appended to it further down.
						sqlParam = GetAWMSTUTR_Info(plantId, gtin, serialNumber);
						qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
						if (qResult.IsSuccess)
						{
							if (qResult.Table.Rows.Count > 0)
							{
								BD_NBRCASE = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("DELNOT")].ToString().Trim();
							}
						}
						qResult = null;

						// The GLN becomes a text form with "(410)" and a barcode form with a plain
						// "410" prefix. For an INGLN of 13 digits, BTGLN410 below keeps the first
						// 12.
						INGLN410 = "(410)" + INGLN;
						BARESSCC = "410" + INGLN;
						// Drops the last digit, which is the check digit. An empty INGLN, for
						// instance when the order header returned no rows, gives an empty value.
						BTGLN410 = INGLN.Length > 0 ? INGLN.Substring(0, INGLN.Length - 1) : "";

						printLabelType = "";
						// A real GTIN gives an SGTIN label, and an empty or "0" GTIN treats
						// serialNumber as an SSCC. The chosen suffix is appended to labelType to
						// form the printed label type, which is also used for the printer lookup.
						if (!string.IsNullOrEmpty(gtin) && gtin != "0")
						{
							strTmp = serialNumber;

							// For an odd-length serial, the text ">6" is inserted before its last
							// character in the barcode string only. For example, "12345" becomes
							// "1234>65", while the human-readable forms keep "12345".
							if ((serialNumber.Length % 2) != 0)
							{
								strTmp = serialNumber.Substring(0, serialNumber.Length - 1);
								strTmp = strTmp + ">6" + serialNumber.Substring(serialNumber.Length - 1, 1);
							}

							GTINSNBC = "(01)" + gtin + "(21)" + serialNumber;
							GTINSN2D = "01" + gtin + "21" + serialNumber;
							GTINSNBC_Slack_Or_Hyphen_To_Gt = "01" + gtin + "21" + strTmp;
							// The last character of the GTIN is dropped for BTGTIN, so a 14-digit
							// GTIN yields 13 characters. An empty GTIN cannot reach this line
							// because of the check above.
							BD_BTGTIN = gtin.Substring(0, gtin.Length - 1);
							BD_BTSERNO = serialNumber;
							printLabelType = labelType + "SGTIN";

						}
						else
						{

							// In the SSCC case, the barcode text gets "(00)" plus the serial
							// without its last character, the 2D text gets "00" plus the full
							// serial, and the plain text shows the serial unchanged.
							GTINSNBC_Slack_Or_Hyphen_To_Gt = "(00)" + serialNumber.Substring(0, serialNumber.Length - 1);
							GTINSN2D = "00" + serialNumber;
							GTINSNBC = serialNumber;
							BD_BTSSCC = serialNumber.Substring(0, serialNumber.Length - 1);
							printLabelType = labelType + "SSCC";

						}

						BD_NBRCASE += ".";

						// This is the finished mixed-pack layout. Unlike the product layout, it
						// gets no printer parameters merged from the order, and the level-0 item
						// layout never replaces it.
						strTmp = "<XML>" +
										"<#CUSTCODE#>" + INCUSTID + "</#CUSTCODE#><#CUSTNAME#>" + INCUSTNAM + "</#CUSTNAME#>" +
										"<#CUSTADDR1#>" + INADDR1 + "</#CUSTADDR1#><#CUSTADDR2#>" + INADDR2 + "</#CUSTADDR2#>" +
										"<#CUSTADDR3#>" + INADDR3 + "</#CUSTADDR3#><#CUSTADDR4#>" + INADDR4 + "</#CUSTADDR4#>" +
										"<#CUSTADDR5#>" + INADDR5 + "</#CUSTADDR5#><#CUSTADDR6#>" + INADDR6 + "</#CUSTADDR6#>" +
										"<#CUSTGLN#>" + INGLN + "</#CUSTGLN#>" +
										"<#INVOICE#>" + INMACORD + "</#INVOICE#><#DISPATCH#>" + INDELNO + "</#DISPATCH#>" +
										"<#LOGCOMPANY#>" + INCOMPANY2 + "</#LOGCOMPANY#><#INVDATE#>" + strDateTmp + "</#INVDATE#>" +
										"<#MIXED#>" + INMIXED + "</#MIXED#><#NBRCASE#>" + BD_NBRCASE + "</#NBRCASE#>" +
										"<#CONAME1#>" + CONAME1 + "</#CONAME1#><#CONAME2#>" + CONAME2 + "</#CONAME2#>" +
										"<#CONADDR1#>" + CONADDR1 + "</#CONADDR1#><#CONADDR2#>" + CONADDR2 + "</#CONADDR2#>" +
										"<#CONADDR3#>" + CONADDR3 + "</#CONADDR3#><#CONADDR4#>" + CONADDR4 + "</#CONADDR4#>" +
										"<#REPRINT#>" + msqReprint + "</#REPRINT#>" +
										"<#GTINSERNO#>" + GTINSNBC + "</#GTINSERNO#><#GTINSERNOBC#>" + GTINSNBC_Slack_Or_Hyphen_To_Gt + "</#GTINSERNOBC#><#GTINSERNO2D#>" + GTINSN2D + "</#GTINSERNO2D#>" +
										"<#GLN410TXT#>" + INGLN410 + "</#GLN410TXT#><#GLN410BC#>" + BARESSCC + "</#GLN410BC#>" +
										"<#BTGTIN#>" + BD_BTGTIN + "</#BTGTIN#><#BTSERNO#>" + BD_BTSERNO + "</#BTSERNO#><#BTSSCC#>" + BD_BTSSCC + "</#BTSSCC#>" +
										"<#BTGLN410#>" + BTGLN410 + "</#BTGLN410#>" +
										"<#SHIPSTOCON#>" + ship_To_Connection + "</#SHIPSTOCON#>" +
											"</XML>";
					}
					else
					{
						// Order detail, BOM and vendor data are read when the unit has a positive
						// box quantity. They are also read when both box and transport quantities
						// are zero and the non-aggregation flag is set. Otherwise lot, material
						// and expiry stay empty, and expiry falls back to "000101".
						if (System.Convert.ToInt32(QTYBOX, CultureInfo.InvariantCulture) > 0
							||
							(
								System.Convert.ToInt32(QTYBOX, CultureInfo.InvariantCulture) == 0 && System.Convert.ToInt32(QTYTRA, CultureInfo.InvariantCulture) == 0 &
								isManageNonAggregationLevelUsMarquet
							)
						)
						{
							#region "FDCWORDT CALL"
							// Only the text before the last "_" is used as the order id for the
							// detail query, so "A12_3" is looked up as "A12". Line ids or other
							// suffixes are therefore not part of that query.
							if (ordId.LastIndexOf('_') > -1)
							{
								ordId = ordId.Substring(0, ordId.LastIndexOf('_'));
							}

							sqlParam = GetFDCWORDT(plantId, "", ordId, "", DateTime.MinValue, DateTime.MinValue, "", "", 1, linId, ordTyp, "", "");
							qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
							if (qResult.IsSuccess)
							{
								if (qResult.Table.Rows.Count > 0)
								{
									LotNo = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("LOTNO")].ToString().Trim();
									MatNam = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("MATNAM")].ToString().Trim();
									MatId = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("MATID")].ToString().Trim();
									// The material type from the unit row takes priority. The
									// detail row's MATTYP is used only when the unit had none.
									dtExpDate = Convert.ToDateTime(qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("EXPDAT")], CultureInfo.InvariantCulture);
									if (string.IsNullOrEmpty(MatTyp))
										MatTyp = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("MATTYP")].ToString().Trim();
									prodSch = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PRODSCH")].ToString().Trim();
									BD_PRODUCTTYPENAM = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("TERPID")].ToString();
									BD_GTIN = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("USERFLD4")].ToString();
								}
							}

							qResult = null;

							sqlParam = GetWDCBOMHD(plantId, "", MatId);
							qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
							// A failed BOM header query throws, and the outer catch reports it as
							// "ERROR IN PrintLabelITS". A failed order detail query above is
							// ignored instead.
							if (!qResult.IsSuccess)
								throw new Exception(qResult.ErrorMessageMini);

							if (qResult.Table.Rows.Count != 0)
							{
								INVENDORGLN = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("VENDORGLN")].ToString().Trim();
								// The external id from the BOM header stands in for the production
								// schedule only when the order detail gave none. Either value is
								// printed in the EXTID tag.
								if (string.IsNullOrEmpty(prodSch))
								{
									prodSch = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("EXTERID")].ToString().Trim();
								}
							}

							// The vendor GLN from the BOM header selects the company shown as
							// sender. Without it, the sender fields stay empty.
							if (!string.IsNullOrEmpty(INVENDORGLN))
							{
								sqlParam = GetADCCOMPANY(plantId, INVENDORGLN, "COMPANY");
								qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
								if (qResult.IsSuccess)
								{
									if (qResult.Table.Rows.Count > 0)
									{
										CONAME1 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM2")].ToString().Trim();
										CONAME2 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM3")].ToString().Trim();
										CONADDR1 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM4")].ToString().Trim();
										CONADDR2 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM5")].ToString().Trim();
										CONADDR3 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM6")].ToString().Trim();
										CONADDR4 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM7")].ToString().Trim();
									}
								}
								qResult = null;
							}

							// The BOM detail row for this material at the unit's level can replace
							// labelType when its LABELTYPE is not blank.
							sqlParam = GetWDCBOMDT(plantId, "", MatId, QTYUOM);
							qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
							if (!qResult.IsSuccess)
								throw new Exception("FDCBOMDT Error : MATID:" + MatId + " Level:" + QTYUOM + " " + qResult.ErrorMessageMini);
							if (qResult.Table.Rows.Count != 0)
							{
								string tmp = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("LABELTYPE")].ToString().Trim();
								if (!string.IsNullOrEmpty(tmp))
									labelType = tmp;

								// THIS IS FOR MANAGING LEVEL
								if (System.Convert.ToInt32(QTYBOX, CultureInfo.InvariantCulture) == 0
								&& System.Convert.ToInt32(QTYTRA, CultureInfo.InvariantCulture) == 0 &
								isManageNonAggregationLevelUsMarquet)
								{
									if (MatTyp.IndexOf("GTIN") > -1)
										QTYBOX = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("DTPACKQTY")].ToString().Trim();
									else
										QTYBOX = "";
								}
							}
							qResult = null;

							// Expiry is printed as yyMMdd. When TERPID is set but has no "D" in
							// any case, the day part becomes "00", keeping only year and month. A
							// non-empty USERFLD4 replaces the expiry text entirely.
							expDate = dtExpDate.ToString("yyMMdd", CultureInfo.InvariantCulture);
							if (!string.IsNullOrEmpty(BD_PRODUCTTYPENAM)) //TERPID
							{
								if (!BD_PRODUCTTYPENAM.ToUpper().Contains("D"))
									expDate = expDate.Substring(0, 4) + "00";
							}
							if (!string.IsNullOrEmpty(BD_GTIN))    // USERFLD4
							{
								expDate = BD_GTIN;
							}

							// Names longer than 30 characters are split at the last space within
							// the first 30. For example, a 40-character name with its last early
							// space at index 22 gives a 22-character first line. The second line
							// is the remaining 18 characters, starting with that space and capped
							// at 25. Without a space, the cut falls at 30.
							if (MatNam.Length > 30)
							{
								MatNamBis = MatNam.Substring(0, 30);
								int pos = MatNamBis.LastIndexOf(" ", StringComparison.OrdinalIgnoreCase);
								if (pos < 0)
									pos = 30;
								MatNamPre = MatNam.Substring(0, pos);
								MatNamBis = MatNam.Substring(pos);
								if (MatNamBis.Length > 25)
									MatNamBis = MatNamBis.Substring(0, 25);
							}
							else
							{
								MatNamPre = MatNam;
								MatNamBis = "";
							}
							#endregion
						}

						// This is reached with an empty expiry when the detail block was skipped.
						// It is also reached when that block found no detail row and USERFLD4 was
						// empty, since DateTime.Now then supplies the date.
						if (string.IsNullOrEmpty(expDate))
							expDate = "000101";


						// normal labels
						sqlParam = GetSUBCOMPANY(plantId, "ME");
						// The company pair for the "ME" subcompany fills COMPANY1 and COMPANY2. A
						// failed or empty result leaves both blank.
						qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
						if (qResult.IsSuccess)
						{
							if (qResult.Table.Rows.Count > 0)
							{
								BD_COMPANY1 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM1")].ToString().Trim();
								BD_COMPANY2 = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PARAM2")].ToString().Trim();
							}
						}


						qResult = null;

						// Pack date and time come from a single clock read, so the two values are
						// always consistent with each other.
						DateTime now = DateTime.Now;
						BD_PACKDATE = now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
						BD_PACKTIME = now.ToString("HH:mm", CultureInfo.InvariantCulture);

						// SGTIN encoding matches the mixed branch. Without a GTIN, the material
						// type chooses between SSCC and EDMC, and any other type is treated as
						// SSCC.
						if (!string.IsNullOrEmpty(gtin) && gtin != "0")
						{
							strTmp = serialNumber;
							if ((serialNumber.Length % 2) != 0)
							{
								strTmp = serialNumber.Substring(0, serialNumber.Length - 1);
								strTmp = strTmp + ">6" + serialNumber.Substring(serialNumber.Length - 1, 1);
							}
							GTINSNBC = "(01)" + gtin + "(21)" + serialNumber;
							GTINSN2D = "01" + gtin + "21" + serialNumber;
							GTINSNBC_Slack_Or_Hyphen_To_Gt = "01" + gtin + "21" + strTmp;
							BD_BTGTIN = gtin.Substring(0, gtin.Length - 1);
							BD_BTSERNO = serialNumber;
							printLabelType = labelType + "SGTIN";

						}
						else if (MatTyp == "SSCC")
						{
							GTINSNBC = "";
							GTINSNBC_Slack_Or_Hyphen_To_Gt = "(00)" + serialNumber.Substring(0, serialNumber.Length - 1);
							GTINSN2D = "00" + serialNumber;
							BD_BTSSCC = serialNumber.Substring(0, serialNumber.Length - 1);
							printLabelType = labelType + "SSCC";

						}
						else if (MatTyp == "EDMC")
						{
							GTINSNBC = "";
							GTINSNBC_Slack_Or_Hyphen_To_Gt = serialNumber;
							GTINSN2D = serialNumber;
							BD_BTSSCC = serialNumber;
							printLabelType = labelType + "EDMC";

							// A 20-character EDMC serial is cut into four 5-character parts for
							// the EDMC1 to EDMC4 tags. Any other length leaves them empty.
							if (serialNumber.Length == 20)
							{
								YMarLab = serialNumber.Substring(0, 5);
								YMarEtm = serialNumber.Substring(5, 5);     // L4_5
								YMarDep = serialNumber.Substring(10, 5);    // L4_4
								YMarGrp = serialNumber.Substring(15, 5);    // L4_3
							}
						}
						else
						{
							GTINSNBC = "";
							GTINSNBC_Slack_Or_Hyphen_To_Gt = "(00)" + serialNumber.Substring(0, serialNumber.Length - 1);
							GTINSN2D = "00" + serialNumber;
							BD_BTSSCC = serialNumber.Substring(0, serialNumber.Length - 1);
							printLabelType = labelType + "SSCC";
						}
						// When no material id was found but a GTIN exists, material id and name
						// come from GetSunCodeDescription, with the name capped at 30 characters.
						// strTmp only holds its status here and is rebuilt just below.
						if (string.IsNullOrEmpty(MatId) && !string.IsNullOrEmpty(gtin))
						{
							string tmpName = "";

							string PMATID = "";
							strTmp = GetSunCodeDescription(plantId, gtin, ref tmpName, ref PMATID);
							if (strTmp == "OK")
							{
								MatId = PMATID;
								MatNamPre = tmpName;
								if (MatNamPre.Length > 30)
									MatNamPre = MatNamPre.Substring(0, 30);
							}
						}

						strTmp = "<XML>" +
						"<#ORDER#>" + monitorOrder + "</#ORDER#><#PACKTYP#>" + BD_PACKTYPNAME + "</#PACKTYP#>" +
						"<#COMPANY1#>" + BD_COMPANY1 + "</#COMPANY1#><#COMPANY2#>" + BD_COMPANY2 + "</#COMPANY2#>" +
						"<#MATNAM1#>" + MatNamPre + "</#MATNAM1#><#MATNAM2#>" + MatNamBis + "</#MATNAM2#>" +
						"<#MATID#>" + MatId + "</#MATID#>" +
						"<#LOTNO#>" + LotNo + "</#LOTNO#>" +
						"<#EXPDAT#>" + expDate + "</#EXPDAT#>" +
						"<#QTY1#>" + BD_QTY1 + "</#QTY1#><#PACK1#>" + BD_PACK1 + "</#PACK1#><#QTY2#>" + BD_QTY2 + "</#QTY2#><#PACK2#>" + BD_PACK2 + "</#PACK2#>" +
						"<#PACKDATE#>" + BD_PACKDATE + "</#PACKDATE#><#PACKTIME#>" + BD_PACKTIME + "</#PACKTIME#>" +
						"<#CONSERV#>" + BD_CONSERV + "</#CONSERV#>" +
						"<#CONAME1#>" + CONAME1 + "</#CONAME1#><#CONAME2#>" + CONAME2 + "</#CONAME2#>" +
						"<#CONADDR1#>" + CONADDR1 + "</#CONADDR1#><#CONADDR2#>" + CONADDR2 + "</#CONADDR2#>" +
						"<#CONADDR3#>" + CONADDR3 + "</#CONADDR3#><#CONADDR4#>" + CONADDR4 + "</#CONADDR4#>" +
						"<#REPRINT#>" + msqReprint + "</#REPRINT#>" +
						"<#GTINSERNO#>" + GTINSNBC + "</#GTINSERNO#><#GTINSERNOBC#>" + GTINSNBC_Slack_Or_Hyphen_To_Gt + "</#GTINSERNOBC#><#GTINSERNO2D#>" + GTINSN2D + "</#GTINSERNO2D#>" +
						"<#BTGTIN#>" + BD_BTGTIN + "</#BTGTIN#><#BTSERNO#>" + BD_BTSERNO + "</#BTSERNO#><#BTSSCC#>" + BD_BTSSCC + "</#BTSSCC#>" +
						"<#EDMC1#>" + YMarLab + "</#EDMC1#><#EDMC2#>" + YMarEtm + "</#EDMC2#><#EDMC3#>" + YMarDep + "</#EDMC3#><#EDMC4#>" + YMarGrp + "</#EDMC4#>" +
						"<#QTYB#>" + QTYBOX.ToString() + "</#QTYB#>" +
						"<#EXTID#>" + prodSch + "</#EXTID#>";
						// Printer parameters for the order are merged into the template. Rows for
						// all levels ("*") come first and rows for this QTYUOM second. Because an
						// existing tag is replaced, a level-specific value overrides both the
						// generic value and the built-in fields.
						if (!string.IsNullOrEmpty(ordTyp) && !string.IsNullOrEmpty(ordId))
						{
							qResult = ProcGetFdcParamHdPLOrder(plantId, ordTyp, "PRINTER", ordId, "*", null);
							foreach (DataRow i4 in qResult.Table.Rows)
							{
								if (strTmp.IndexOf("<#" + i4.ItemArray[0] + "#>") == -1)
									strTmp = strTmp + "<#" + i4.ItemArray[0] + "#>" + i4.ItemArray[1] + "</#" + i4.ItemArray[0] + "#>";
								else
								{
									// The old element runs from the opening tag through the
									// closing tag. The closing tag is name length plus 5
									// characters long. For tag "AB" in "<#AB#>x</#AB#>", p is 0
									// and q is 7, so 7 + 2 + 5 gives 14 characters, the whole
									// element.
									int p = strTmp.IndexOf("<#" + i4.ItemArray[0] + "#>");
									int q = strTmp.IndexOf("</#" + i4.ItemArray[0] + "#>", p);
									string oldValue = strTmp.Substring(p, (q - p) + (i4.ItemArray[0].ToString().Length) + 5);
									string newValue = "<#" + i4.ItemArray[0] + "#>" + i4.ItemArray[1] + "</#" + i4.ItemArray[0] + "#>";
									strTmp = strTmp.Replace(oldValue, newValue);
								}

							}
							qResult = null;

							qResult = ProcGetFdcParamHdPLOrder(plantId, ordTyp, "PRINTER", ordId, QTYUOM, null);
							foreach (DataRow i4 in qResult.Table.Rows)
							{
								if (strTmp.IndexOf("<#" + i4.ItemArray[0] + "#>") == -1)
									strTmp = strTmp + "<#" + i4.ItemArray[0] + "#>" + i4.ItemArray[1] + "</#" + i4.ItemArray[0] + "#>";
								else
								{
									int p = strTmp.IndexOf("<#" + i4.ItemArray[0] + "#>");
									int q = strTmp.IndexOf("</#" + i4.ItemArray[0] + "#>", p);
									string oldValue = strTmp.Substring(p, (q - p) + (i4.ItemArray[0].ToString().Length) + 5);
									string newValue = "<#" + i4.ItemArray[0] + "#>" + i4.ItemArray[1] + "</#" + i4.ItemArray[0] + "#>";
									strTmp = strTmp.Replace(oldValue, newValue);
								}

							}
							qResult = null;
						}
						strTmp = strTmp + "</XML>";

						// At level "0", the whole template is replaced by an item layout. The
						// template built above, including merged printer parameters, is discarded,
						// and labelType is printed without a suffix.
						if (QTYUOM == "0")
						{
							printLabelType = labelType;
							// The GS1 element string uses (01) GTIN, (21) serial, (17) expiry and
							// (10) lot. ASCII 29, the group separator, ends the variable-length
							// serial before the expiry field.
							string tmpBarCode = "01" + gtin +
												"21" + serialNumber +
												Convert.ToChar(29, CultureInfo.InvariantCulture).ToString() +
												"17" + expDate +
												"10" + LotNo;

							strTmp = "<XML>" + "<#EPC#>" + tmpBarCode + "</#EPC#>" + "<#GTIN#>(01)" + gtin + "</#GTIN#><#SERNO#>(21)" + serialNumber + "</#SERNO#>" +
							"<#EXPDAT#>(17)" + expDate + "</#EXPDAT#><#LOT#>(10)" + LotNo + "</#LOT#><#GTINSERNO#>" + tmpBarCode + "</#GTINSERNO#>" +
							"<#GTINVAL#>" + gtin + "</#GTINVAL#><#SERNOVAL#>" + serialNumber + "</#SERNOVAL#><#EXPDATVAL#>" + expDate + "</#EXPDATVAL#><#LOTVAL#>" + LotNo + "</#LOTVAL#>" + "</XML>";
						}
					}
					// A machine group and id can redirect the label to the printer configured for
					// this label type. With no matching row, the printer passed in is kept.
					if (!string.IsNullOrEmpty(macgrp) && !string.IsNullOrEmpty(macid) && !string.IsNullOrEmpty(printLabelType))
					{
						#region "FDCMACPRN - GMC"
						sqlParam = GetFDCMACPRN_Printer(plantId, macgrp, macid, printLabelType);
						qResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
						if (qResult.IsSuccess)
						{
							if (qResult.Table.Rows.Count > 0)
							{
								printer = qResult.Table.Rows[0].ItemArray[qResult.Table.Columns.IndexOf("PRNNAM")].ToString().Trim();
							}
						}
						qResult = null;
						#endregion
					}

					// Send to printer
					if (SendtoPrint2(strTmp, printLabelType, labelCount, printer, "1", plantId) != "OK")
					{
						// Only a result other than "OK" from SendtoPrint2 is treated as a print
						// failure. The ref outputs then keep their incoming values.
						rc = "Error when printing";
					}
					else
					{
						XMLToPrintref = strTmp;
						labelTypePackRef = printLabelType;
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions from conversions, substrings, the BOM checks or the helpers end here.
				// The message is returned and no further printing happens.
				rc = "ERROR IN PrintLabelITS: " + ex.Message;
			}

			return rc;
		}
		#endregion

	}
}
