/*
 * A culture keyed by CultureCode, with a description and two further language codes. GetCulture
 * lists them by code.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstCulture
    {
        public string CultureCode { get; set; }
        public string CultureDesc { get; set; }
        public string ERPLanguageCode { get; set; }
        public string GMAPLanguageCode { get; set; }
    }
}
