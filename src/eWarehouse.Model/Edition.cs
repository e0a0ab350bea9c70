/*
 * Describes one edition with a numeric ID, a code and a description.
 */
namespace eWarehouse.Model
{
    public class Edition
    {
        public int EditionID { get; set; }
        public string EditionCode { get; set; }
        public string EditionDesc { get; set; }
    }
}
