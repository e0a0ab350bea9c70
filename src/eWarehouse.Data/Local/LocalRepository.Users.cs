using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        public List<MstApplicationConfiguration> GetAllAppConfigDetails(string tenantCode, string company)
        {
            throw new NotImplementedException();
        }

        public MstApplicationConfiguration GetAppConfigDetails(string key, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstUser> GetUserByUserName(string userName, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstCompanyAndServiceCenterDetail> GetComServByUser(int userId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public void UpdateForgotPwdLinkDate(string userName, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public bool ValidateResetPasswordLink(string userName, string expiryHours, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public void UpdateNewPassword(Dictionary<string, string> dictionary)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<UserDetails> GetAllUsers(string tenantCode, SortExpression<UserDetails> sortBy, out int totalCount, Expression<Func<UserDetails, bool>> filter, int pageNumber, int pageSize, bool isSuperAdmin)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstEdition> GetEdition()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstCulture> GetCulture()
        {
            throw new NotImplementedException();
        }

        public MstUser UpdateUserDetails(MstUser user, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public void DeleteCompServiceCenterDetailsOfUser(int userId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public void UpdateCompServiceCenterDetails(MstCompanyAndServiceCenterDetail detail, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public bool checkAppConfExistForComp(string company, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public void insertAppConfigForComp(string company, string tenantCode, string userId)
        {
            throw new NotImplementedException();
        }

        public void DeleteUser(int userId, string tenantCode, string deleteDate)
        {
            throw new NotImplementedException();
        }

        public MstApplicationImages GetAppImageDetails(string imageName, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public MstUser UpdateDeviceToken(int userId, string token, string deviceType, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstUser> GetUserNameByPrefix(string prefix, bool adEnabled)
        {
            throw new NotImplementedException();
        }

        public AzureConfiguration GetAzureServiceSetup(string tenantCode, string userName, string serviceName)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstApiClient> GetAuthrizedUser(string clientId, string clientSecretKey, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public MstRole GetRoleOnlyById(int roleId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public MstCompanyAndServiceCenterDetail GetbyParameters(int userId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public void InsertSessionData(TrnSessionLog sessionLog, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public int CheckLoginExist(string userName, string tenantCode, string cookieHash)
        {
            throw new NotImplementedException();
        }

        public List<User> GetEmpImg(string tenantCode, string employeeCode)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstMobileMenu> getMenusForMobile(int roleId, string tenantCode, string offlineFeature, string rfid, string cycleCount, string addEquipment)
        {
            throw new NotImplementedException();
        }

        public List<TransactionType> GetTransactionTypes(string tenantCode)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<RoleAuthorization> GetRoleAuthorizationByUser(string userName, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<Company> GetCompanyByUser(int userId, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<MstNotifFunctionalPoint> GetActions(short moduleId)
        {
            throw new NotImplementedException();
        }

        public TrnUserToken InsertJwtToken(TrnUserToken userToken, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, string> GetAppCode(string tenantCode, string currentUser, int moduleId)
        {
            throw new NotImplementedException();
        }
    }
}
