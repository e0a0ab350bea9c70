/*
 * Plain data holder for a user's name and service centre with a list of WareHouseModel entries,
 * which stays null until set.
 */
using System.Collections.Generic;
using eWarehouse.Model.Common;

namespace eWarehouse.Model.User
{
    public class EmployeeSCDetails
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string EmployeeName { get; set; }
        public string ServiceCenter { get; set; }
        public List<WareHouseModel> MappedDetails { get; set; }
    }
}
