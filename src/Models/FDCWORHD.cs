/*
 * Holds one work order header as auto-properties named after the FDCWORHD columns, with a Details
 * list for its FDCWORDT lines. Code reading a header should test HasValue on its nullable decimal
 * and DateTime members before using them. The class has no logic of its own.
 */
using System;
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// Work order header row of FDCWORHD; Details holds its FDCWORDT lines.
	/// Numbers and dates are null when the stored text does not convert.
	/// </summary>
	public class FDCWORHD
	{
		public string PNTID { get; set; }
		public string ORDTYP { get; set; }
		public string ORDID { get; set; }
		public string MATID { get; set; }
		/// <summary>
		/// QTYORD and QTYCMP have the same names and type as the FDCWORDT line columns, so header
		/// and line quantities compare without conversion.
		/// </summary>
		public decimal? QTYORD { get; set; }
		public decimal? QTYCMP { get; set; }
		public string QTYUOM { get; set; }
		public string MACORD { get; set; }
		public string ORDCAT { get; set; }
		public string ORDLEAD { get; set; }
		public string ORDNAM { get; set; }
		public string MATNAM { get; set; }
		public string MATTYP { get; set; }
		public string SLORID { get; set; }
		public string SLORLN { get; set; }
		public string STKIND { get; set; }
		public string REVLVL { get; set; }
		public string PROID { get; set; }
		public string NICNAM { get; set; }
		public string BATID { get; set; }
		public string SLCID { get; set; }
		public string NXTWORID { get; set; }
		public string NXTOPID { get; set; }
		public decimal? DURDAY { get; set; }
		public string DURTIM { get; set; }
		public string STAID { get; set; }
		/// <summary>
		/// CREDAT, DUEDAT, STRDAT, ENDDAT and UPDDAT are nullable, so a header whose dates are not
		/// set keeps them null.
		/// </summary>
		public DateTime? CREDAT { get; set; }
		public DateTime? DUEDAT { get; set; }
		public DateTime? STRDAT { get; set; }
		public DateTime? ENDDAT { get; set; }
		public DateTime? UPDDAT { get; set; }
		public string UPDLOG { get; set; }
		public string USERFLG1 { get; set; }
		public string USERFLG2 { get; set; }
		public string USERFLG3 { get; set; }
		public string USERFLG4 { get; set; }
		public string USERFLD1 { get; set; }
		public string USERFLD2 { get; set; }
		public string USERFLD3 { get; set; }
		public string USERFLD4 { get; set; }
		public decimal? CNTSPLIT { get; set; }
		/// <summary>
		/// The six address columns are separate strings, and any of them may be null.
		/// </summary>
		public string ADDR1 { get; set; }
		public string ADDR2 { get; set; }
		public string ADDR3 { get; set; }
		public string ADDR4 { get; set; }
		public string ADDR5 { get; set; }
		public string ADDR6 { get; set; }
		public string ITSID { get; set; }
		public DateTime? ITSDAT { get; set; }
		public string PTSID { get; set; }
		public DateTime? PTSDAT { get; set; }
		public string SITELOCATIONPO { get; set; }
		/// <summary>
		/// A new header has Details set to null until a list is assigned, so code adding lines must
		/// create the list first.
		/// </summary>
		public List<FDCWORDT> Details { get; set; }
	}
}
