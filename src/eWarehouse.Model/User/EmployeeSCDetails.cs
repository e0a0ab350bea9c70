using System.Collections.Generic;
using eWarehouse.Model.Common;

namespace eWarehouse.Model.User
{
    public class EmployeeSCDetails
    {
        public string ServiceCenter { get; set; }
        public List<WareHouseModel> MappedDetails { get; set; }
    }
}
