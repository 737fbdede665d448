/*
 * Holds one BOM detail row, one packaging level of a material, as auto-properties. PackQty and
 * NBRSKU are non-nullable decimals, so a new instance has 0 in both rather than null.
 */
namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// BOM detail row of WDCBOMDT (one packaging level of a material).
	/// </summary>
	public class WDCBOMDT
	{
		public string PntID { get; set; }
		public string MatID { get; set; }
		public string ProdID { get; set; }
		public string QtyUOM { get; set; }
		public string Serialized { get; set; }
		/// <summary>
		/// Unlike the nullable quantities of the work order models, a missing PackQty reads as 0
		/// and cannot be told apart from a stored zero.
		/// </summary>
		public decimal PackQty { get; set; }
		public string CNRescode { get; set; }
		public string CNCodeLevel { get; set; }
		public string CNCascade { get; set; }
		public string CNCodeVersion { get; set; }
		public string KeyVal { get; set; }
		public string LabelType { get; set; }
		public string Company { get; set; }
		public string FilterVal { get; set; }
		public string PartKeyVal { get; set; }
		public string PartItem { get; set; }
		public string ReusedSN { get; set; }
		public string AllFreeSN { get; set; }
		public string PPCM { get; set; }
		public decimal NBRSKU { get; set; }
	}
}
