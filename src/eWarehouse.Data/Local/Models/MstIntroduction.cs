/*
 * Plain data holder: a key, an image URL, a sort order and a soft-delete flag.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstIntroduction
    {
        public int IntroductionId { get; set; }
        public string Key { get; set; }
        public string ImageUrl { get; set; }
        public int SortOrder { get; set; }
        public bool IsDelete { get; set; }
    }
}
