/*
 * Holds a company's identifier, name, two street lines, city, postcode, country code and MWType as
 * plain settable strings.
 */
namespace EVTAVAN.ARC.Engine.Models
{
	public class CompanyMahSaler
	{
		public string ID { get; set; }
		public string Name { get; set; }
		public string Street { get; set; }
		public string Street2 { get; set; }
		public string City { get; set; }
		public string Postcode { get; set; }
		public string CountryCode { get; set; }
		public string MWType { get; set; }
	}
}
