/*
 * Plain key/value row with a display text, a display order and an active flag.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstEnumData
    {
        public int EnumDataId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsActive { get; set; }
    }
}
