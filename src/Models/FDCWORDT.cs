/*
 * Holds one work order line as public auto-properties, one per FDCWORDT column, and no logic.
 * FDCWORHD.Details groups these lines under their header. Numbers and dates use nullable decimal
 * and DateTime types, so a missing value stays null rather than turning into 0 or the minimum
 * date.
 */
using System;

namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// Work order line row of FDCWORDT. The members must stay auto-properties: CreateOrderByDynamicTable
	/// finds them by the names of their backing fields ("<QTYORD>k__BackingField").
	/// </summary>
	public class FDCWORDT
	{
		/// <summary>
		/// Renaming a property also renames its backing field, so a lookup by the old backing-field
		/// name stops finding that column.
		/// </summary>
		public string PNTID { get; set; }
		public string ORDTYP { get; set; }
		public string ORDID { get; set; }
		public string LINID { get; set; }
		public string MATID { get; set; }
		public string MATTYP { get; set; }
		public string MATNAM { get; set; }
		public string OPNAM { get; set; }
		public string CONFNO { get; set; }
		/// <summary>
		/// QTYORD to QTYSAM are nullable decimals, so an absent quantity is null and stays distinct
		/// from 0; code that sums or compares them must handle null first.
		/// </summary>
		public decimal? QTYORD { get; set; }
		public decimal? QTYSTR { get; set; }
		public decimal? QTYCMP { get; set; }
		public decimal? QTYSCR { get; set; }
		public decimal? QTYSAM { get; set; }
		public string QTYUOM { get; set; }
		public string MACID { get; set; }
		public string MACGRP { get; set; }
		public string PRODID { get; set; }
		public string LOTNO { get; set; }
		/// <summary>
		/// EXPDAT, PRODDAT, CREDAT and UPDDAT are nullable, so an unset date reads as null and not
		/// DateTime.MinValue.
		/// </summary>
		public DateTime? EXPDAT { get; set; }
		public string COMPANY { get; set; }
		public string PRODSCH { get; set; }
		public string TERPID { get; set; }
		public DateTime? PRODDAT { get; set; }
		public string KEYVAL { get; set; }
		public string LSTFLG { get; set; }
		public string NXTWORID { get; set; }
		public string NXTOPID { get; set; }
		public decimal? DURDAY { get; set; }
		public string DURTIM { get; set; }
		public string STAID { get; set; }
		public DateTime? CREDAT { get; set; }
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
		/// <summary>
		/// NBREMP, CNTSPLIT, PACKQTY and PARTQTY are nullable decimals like the quantities, so they
		/// can hold both fractional and absent values.
		/// </summary>
		public decimal? NBREMP { get; set; }
		public decimal? CNTSPLIT { get; set; }
		public string PACKUOM { get; set; }
		public decimal? PACKQTY { get; set; }
		public string UPDUSER { get; set; }
		public string PARTKEYVAL { get; set; }
		public string PARTITEM { get; set; }
		public decimal? PARTQTY { get; set; }
		public string SITELOCATIONPO { get; set; }
		public string ORIGIN { get; set; }
	}
}
