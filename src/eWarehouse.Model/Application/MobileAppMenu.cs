/*
 * Menu entry for the mobile app, with a title, type, two images, menu code, history flag, sort
 * order and IsERPParamEnabled.
 */
namespace eWarehouse.Model.Application
{
    public class MobileAppMenu
    {
        public string Title { get; set; }
        public string Type { get; set; }
        public string ActiveImage { get; set; }
        public string InactiveImage { get; set; }
        public string MenuCode { get; set; }
        public bool ShowTrnHistory { get; set; }
        public int SortOrder { get; set; }
        public bool IsERPParamEnabled { get; set; }
    }
}
