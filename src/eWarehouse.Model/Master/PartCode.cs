/*
 * Holds a part with its Suffix, Description and an Item string, none of which is derived from the
 * others here.
 */
namespace eWarehouse.Model.Master
{
    public class PartCode
    {
        public string Part { get; set; }
        public string Suffix { get; set; }
        public string Description { get; set; }
        public string Item { get; set; }
    }
}
