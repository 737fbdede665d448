namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// One EU hub report request row of EUHUB_REPORTS. An ID of 0 marks a row not yet stored (insert).
	/// </summary>
	public class EUHUB_REPORTS
	{
		public long ID { get; set; }
		public string PNTID { get; set; }
		public string REQUEST_TRANSACTIONID { get; set; }
		public string REPORT_TRANSACTIONID { get; set; }
		public string REPORT_TYPES { get; set; }
		public string REPORT_PARAMS { get; set; }
		public string REPORT_ID { get; set; }
		public string REPORT_VALUE { get; set; }
		public string REPORT_MIMETYPE { get; set; }
		public int REPORT_STATUS { get; set; }
		public string RESULTERR { get; set; }
	}
}
