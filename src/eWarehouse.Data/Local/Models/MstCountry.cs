/*
 * A country with its name and telephone dialing code.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstCountry
    {
        public int CountryId { get; set; }
        public string CountryName { get; set; }
        public string DialingCode { get; set; }
    }
}
