using System;
using System.Collections;
using System.Collections.Generic;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.User;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        public IList Add(string tenantCode)
        {
            throw new NotImplementedException();
        }

        public IList GetRoleById(int roleId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public int InsertRole(Dictionary<string, object> dictionary)
        {
            throw new NotImplementedException();
        }

        public int UpdateRole(Dictionary<string, object> dictionary)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstUser> RoleMapped(int roleId)
        {
            throw new NotImplementedException();
        }

        public void DeleteRole(int roleId, DateTime modifiedOn, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<RoleDependentValues> GetDependantValues(string action, string roleMenuId, string tenantCode, string chk)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstRole> CheckDuplicateRole(string roleName)
        {
            throw new NotImplementedException();
        }

        public string GetRoleName(int roleId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<MstCompanyAndServiceCenterDetail> GetServiceCenterList(int userId)
        {
            throw new NotImplementedException();
        }

        public List<WareHouseModel> GetServiceCentersByUser(int userId, string company, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<ComServCentr> GetDefaultCompSerCenterUser(int userId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<MstVendorMapping> GetAllVendors()
        {
            throw new NotImplementedException();
        }

        public void updateAppConfigKey(MstApplicationConfiguration item, string value, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<EmployeeSCDetails> GetAllUsersForCompSC(string company, string serviceCenter, string tenantCode)
        {
            throw new NotImplementedException();
        }
    }
}
