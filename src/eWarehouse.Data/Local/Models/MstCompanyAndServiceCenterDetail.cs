/*
 * Plain data holder that ties a user id to company and service-centre strings and to default ones.
 * It also carries a soft-delete flag and created/modified audit fields whose dates may be null.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstCompanyAndServiceCenterDetail
    {
        public int CompanyAndServiceCenterDetailId { get; set; }
        public int UserId { get; set; }
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        public string DefaultCompany { get; set; }
        public string DefaultServiceCenter { get; set; }
        public bool IsDelete { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
