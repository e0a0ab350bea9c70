/*
 * An edition with code and description. GetAllUsers shows EditionDesc as the user's edition.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstEdition
    {
        public int EditionID { get; set; }
        public string EditionCode { get; set; }
        public string EditionDesc { get; set; }
    }
}
