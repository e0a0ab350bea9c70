/*
 * Carries one bin location string with a RowNum stored as a long.
 */
namespace eWarehouse.Model.Master
{
    public class BinLocation
    {
        public long RowNum { get; set; }
        public string Location { get; set; }
    }
}
