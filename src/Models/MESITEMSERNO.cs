using System;

namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// One serial-number row of MESITEMSERNO (or one of its numbered views), as SqlManager reads and inserts it.
	/// </summary>
	public class MESITEMSERNO
	{
		public string ORDID { get; set; }
		public string LINEID { get; set; }
		public string ITEM { get; set; }
		public string SERNO { get; set; }
		public string ITEMTYP { get; set; }
		public string PACKTYP { get; set; }
		public string ITEMMST { get; set; }
		public string SERNOMST { get; set; }
		public int? QUANTITY { get; set; }
		public string PRINTED { get; set; }
		public string VERIFIED { get; set; }
		public string VALID { get; set; }
		public DateTime? CREDAT { get; set; }
		public char? aPSEFLAG { get; set; }
		public int? ROWNUMBER { get; set; }
		public long? IDMST_AWMSTUTR { get; set; }
		public string LINID { get; set; }
		public string LINID_PROD { get; set; }
		public long? ID_AWMSTUTR { get; set; }
	}
}
