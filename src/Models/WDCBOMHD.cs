/*
 * Holds one BOM header row with its WDCBOMDT detail rows and WDCBOMHDTM target markets as lists.
 * The quantity members are nullable ints, except PackSize, which is a plain int.
 */
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// BOM header row of WDCBOMHD with its target markets and detail rows.
	/// </summary>
	public class WDCBOMHD
	{
		public string PntID { get; set; }
		public string ProdID { get; set; }
		public string ExterID { get; set; }
		public string MatID { get; set; }
		public string Matnam { get; set; }
		public string Company { get; set; }
		/// <summary>
		/// QtyInShrink, QtyInCase and QtyInPallet are null when not set, so an absent quantity
		/// stays distinct from 0.
		/// </summary>
		public int? QtyInShrink { get; set; }
		public int? QtyInCase { get; set; }
		public int? QtyInPallet { get; set; }
		public int? CS { get; set; }
		public int? CB { get; set; }
		public int? SB { get; set; }
		public string CnPackageSpec { get; set; }
		public string ExterIDType { get; set; }
		public string OwnerGLN { get; set; }
		public string ProducerGLN { get; set; }
		public string VendorGLN { get; set; }
		public string Recipe { get; set; }
		public string Exp2DForm { get; set; }
		public string TLItemCode { get; set; }
		public string NTIN { get; set; }
		public string NHRN { get; set; }
		public string AggrNoChild { get; set; }
		public string CommonName { get; set; }
		public string Form { get; set; }
		public string Strength { get; set; }
		/// <summary>
		/// PackSize is a plain int, so an unset pack size reads as 0 rather than null.
		/// </summary>
		public int PackSize { get; set; }
		public string PackType { get; set; }
		public string MDConfirmationSystem { get; set; }
		public string MDConfirmationStatus { get; set; }
		public string IsValid { get; set; }
		public string FEACC { get; set; }
		public string CustomerName { get; set; }
		public string CustomerReference { get; set; }
		public string SiteLocationMD { get; set; }
		/// <summary>
		/// TargetMarket and Details start as null on a new instance, so a list must be assigned
		/// before adding to either.
		/// </summary>
		public List<WDCBOMHDTM> TargetMarket { get; set; }
		public List<WDCBOMDT> Details { get; set; }
	}
}
