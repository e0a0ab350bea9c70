/*
 * Plain data holder: a functional point number, a type string, a summarized flag and a value/text
 * pair.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstTemplateAttribute
    {
        public int TemplateAttributeId { get; set; }
        public int FunctionalPointNo { get; set; }
        public string Type { get; set; }
        public bool IsSummarized { get; set; }
        public string AttributeValue { get; set; }
        public string AttributeText { get; set; }
    }
}
