/*
 * Plain data holder for an employee's image under a company and service centre. It carries both a
 * path string and the raw bytes, an active flag and audit fields.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstEmployeeImage
    {
        public int EmpImageId { get; set; }
        public string EmployeeCode { get; set; }
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        public string ImagePath { get; set; }
        public byte[] ImageData { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
