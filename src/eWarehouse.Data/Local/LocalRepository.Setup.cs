using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using AppCfg = eWarehouse.Model.Master.ApplicationConfiguration;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        public IEnumerable<MstApplicationConfiguration> FillAppconfigsDictionary(string tenantCode, string company)
        {
            throw new NotImplementedException();
        }

        public MstCompanyAndServiceCenterDetail UpdateAppSettings(Dictionary<string, object> dictionary)
        {
            throw new NotImplementedException();
        }

        public void UpdateAppConfig(AppCfg applicationConfig, string tenantCode, string defaultCompany)
        {
            throw new NotImplementedException();
        }

        public string InsertJobCode(List<AppCfg> soList, List<AppCfg> newSoList, List<AppCfg> updateSoList, string userName, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public void DeleteJobCode(List<string> deleteSoList, string userName, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstModule> GetModules(string tenantCode, string currentUser)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstModule> GetModules()
        {
            throw new NotImplementedException();
        }

        public void DeleteGroup(string groupName, string modifiedBy, string tenantCode, string userName)
        {
            throw new NotImplementedException();
        }

        public void UpdateGroupName(string groupName, string newName, string modifiedBy, string tenantCode, string userName)
        {
            throw new NotImplementedException();
        }

        public void AddNewSettings(List<AppCfg> appConfigs, string tenantCode, string createdBy)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<NotificationSetUp> GetNotifList(string tenantCode, SortExpression<NotificationSetUp> sortBy, out int totalCount, Expression<Func<NotificationSetUp, bool>> filter, int pageIndex, int pageSize)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstNotifSendTo> GetSendToList()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MstCountry> GetCountryList()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TrnNotifSetupAdvanced> GetNotifSetupAdv(int notifSetupId)
        {
            throw new NotImplementedException();
        }

        public TrnNotifSetup UpdateNotifSetUp(NotificationSetUp notificationSetUp)
        {
            throw new NotImplementedException();
        }

        public void UpdateNotifAdvSetUp(TrnNotifSetupAdvanced notifSetupAdvanced, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public List<MstCompanyAndServiceCenterDetail> GetServiceCentersByUser(int userId, string company)
        {
            throw new NotImplementedException();
        }

        public TrnNotifSetup CheckNotifTempExists(short moduleId, int actionId, string company, string serviceCenter, bool isDefault)
        {
            throw new NotImplementedException();
        }

        public TrnNotifTemplateSetup CheckNotifTempExists(short moduleId, int actionId, string company, string serviceCenter, bool isDefault, bool isSummarized, string culture, int sendToId, string type, int deviceId)
        {
            throw new NotImplementedException();
        }

        public void DeleteNotifSetUp(int notifSetupId, string tenantCode, string deleteDate)
        {
            throw new NotImplementedException();
        }

        public void DeleteNotifAdvSetUp(int notifSetupId, string tenantCode, string deleteDate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TemplateSetUp> GetTemplateList(string tenantCode, SortExpression<TemplateSetUp> sortBy, out int totalCount, Expression<Func<TemplateSetUp, bool>> filter, int pageIndex, int pageSize)
        {
            throw new NotImplementedException();
        }

        public List<MstDeviceType> GetDeviceType()
        {
            throw new NotImplementedException();
        }

        public List<TemplateAttribute> GetTemplateAttributes(short functionalPointNo, string type, bool isSummarized)
        {
            throw new NotImplementedException();
        }

        public TrnNotifTemplateSetup UpdateTemplateSetUp(TemplateSetUp templateSetUp)
        {
            throw new NotImplementedException();
        }

        public void DeleteTemplateSetUp(int templateSetUpId, string tenantCode, string deleteDate)
        {
            throw new NotImplementedException();
        }
    }
}
