using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// Target market of a BOM header, with its MAH and wholesaler companies resolved.
	/// </summary>
	public class WDCBOMHDTM
	{
		public string Market { get; set; }
		public string SerializationFlag { get; set; }
		public string NationalCode { get; set; }
		public CompanyMahSaler MAH { get; set; }
		public string Article57Code { get; set; }
		public List<CompanyMahSaler> WholeSaler { get; set; }
	}
}
