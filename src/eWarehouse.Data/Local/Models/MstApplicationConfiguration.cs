/*
 * A configuration key-value row that is either global (Company "all") or owned by one company.
 * GetAllAppConfigDetails keeps one row per trimmed Key, the company's row winning, and orders the
 * result by OrderSequence.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstApplicationConfiguration
    {
        public int ConfigurationId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string GroupName { get; set; }
        public string Company { get; set; }
        public string ValueType { get; set; }
        public string DefaultValue { get; set; }
        public bool IsEETSettings { get; set; }
        public int OrderSequence { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// Rows with IsDefault true are never copied to a company by insertAppConfigForComp, so
        /// their value stays global.
        /// </summary>
        public bool IsDefault { get; set; }
        public bool IsKeyVault { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
