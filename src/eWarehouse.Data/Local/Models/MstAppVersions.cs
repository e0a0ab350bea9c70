/*
 * Plain data holder for an app version: platform, version and build numbers, active flag,
 * update-warning and update-mandatory flags, update date and download link.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstAppVersions
    {
        public int AppVersionId { get; set; }
        public string AppPlatform { get; set; }
        public string VersionId { get; set; }
        public string BuildNo { get; set; }
        public bool IsActive { get; set; }
        public bool UpdateWarning { get; set; }
        public bool UpdateMandatory { get; set; }
        public DateTime UpdateDate { get; set; }
        public string AppDownloadURL { get; set; }
    }
}
