/*
 * An image stored by path, which GetAppImageDetails looks up by ImageName.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstApplicationImages
    {
        public int ApplicationImageId { get; set; }
        public string ImageName { get; set; }
        public string ImagePath { get; set; }
    }
}
