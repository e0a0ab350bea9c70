/*
 * Reads and writes application configuration rows and a user's default company and service centre
 * through the shared context. Each write method ends with a single SaveChanges, so its changes are
 * committed together. A configuration row whose Company is "all" is global. Company-scoped reads
 * return it beside the company's own rows, and UpdateAppConfig falls back to it. Job-code inserts,
 * updates and deletes are restricted to rows in JobCodeGroup. Group rename and group delete act on
 * every row of the named group, whatever its company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Data.Local.Models;
using AppCfg = eWarehouse.Model.Master.ApplicationConfiguration;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        // The job codes ("SO keys") are configuration rows under this group.
        private const string JobCodeGroup = "SOKeys";

        public IEnumerable<MstApplicationConfiguration> FillAppconfigsDictionary(string tenantCode, string company)
        {
            IQueryable<MstApplicationConfiguration> query = context.MstApplicationConfiguration.AsQueryable();
            // With a null or empty company no filter is applied, so rows of every company come
            // back. With "C1", the C1 rows and the "all" rows come back, ordered by OrderSequence
            // and then ConfigurationId.
            if (!string.IsNullOrEmpty(company))
                query = query.Where(c => c.Company == company || c.Company == "all");
            return query.OrderBy(c => c.OrderSequence).ThenBy(c => c.ConfigurationId).ToList();
        }

        // Saves the user's default company and service centre on each of the user's rows; returns the chosen row
        // (null, and nothing saved, when the user has no such company and service centre).
        public MstCompanyAndServiceCenterDetail UpdateAppSettings(Dictionary<string, object> dictionary)
        {
            // The indexer throws KeyNotFoundException when UserId, DefaultCompany or
            // DefaultServiceCenter is absent. ModifiedBy is optional and becomes null when
            // missing.
            int userId = Convert.ToInt32(dictionary["UserId"]);
            string company = Convert.ToString(dictionary["DefaultCompany"]);
            string serviceCenter = Convert.ToString(dictionary["DefaultServiceCenter"]);
            List<MstCompanyAndServiceCenterDetail> rows = context.MstCompanyAndServiceCenterDetail.Where(d => d.UserId == userId && !d.IsDelete).ToList();
            // The chosen pair must be one of the user's own live mappings, and this check runs
            // before anything is changed.
            MstCompanyAndServiceCenterDetail chosen = rows.FirstOrDefault(d => d.Company == company && d.ServiceCenter == serviceCenter);
            if (chosen == null)
                return null;
            string modifiedBy = dictionary.ContainsKey("ModifiedBy") ? Convert.ToString(dictionary["ModifiedBy"]) : null;
            // Every live row of the user gets the same default pair, so any row read later shows
            // it. For a user with rows (C1,S1) and (C1,S2), choosing C1/S2 writes DefaultCompany
            // C1 and DefaultServiceCenter S2 on both rows.
            foreach (MstCompanyAndServiceCenterDetail row in rows)
            {
                row.DefaultCompany = company;
                row.DefaultServiceCenter = serviceCenter;
                row.ModifiedBy = modifiedBy;
                row.ModifiedOn = DateTime.UtcNow;
            }
            context.SaveChanges();
            return chosen;
        }

        // Sets the value of the key for the company, or of the global ("all") key when the company has none.
        public void UpdateAppConfig(AppCfg applicationConfig, string tenantCode, string defaultCompany)
        {
            // The company's own row is tried first and the global row second. When neither exists,
            // nothing is created or saved.
            MstApplicationConfiguration row = context.MstApplicationConfiguration.FirstOrDefault(c => c.Key == applicationConfig.Key && c.Company == defaultCompany)
                ?? context.MstApplicationConfiguration.FirstOrDefault(c => c.Key == applicationConfig.Key && c.Company == "all");
            if (row == null)
                return;
            row.Value = applicationConfig.Value;
            row.ModifiedBy = applicationConfig.ModifiedBy;
            // ModifiedOn falls back to the current UTC time when the caller supplies none.
            row.ModifiedOn = applicationConfig.ModifiedOn ?? DateTime.UtcNow;
            context.SaveChanges();
        }

        // Inserts the new job codes and updates the changed ones; returns how many rows were written.
        public string InsertJobCode(List<AppCfg> soList, List<AppCfg> newSoList, List<AppCfg> updateSoList, string userName, string tenantCode)
        {
            int count = 0;
            foreach (AppCfg item in newSoList)
            {
                // A new code with no company is stored as global ("all"). IsDefault is true for
                // global codes, whether the company was left empty or given as "all".
                context.MstApplicationConfiguration.Add(new MstApplicationConfiguration
                {
                    Key = item.Key,
                    Value = item.Value,
                    Description = item.Description,
                    GroupName = JobCodeGroup,
                    Company = string.IsNullOrEmpty(item.Company) ? "all" : item.Company,
                    ValueType = item.ValueType,
                    DefaultValue = item.DefaultValue,
                    OrderSequence = item.OrderSequence,
                    IsVisible = true,
                    IsDefault = string.IsNullOrEmpty(item.Company) || item.Company == "all",
                    CreatedBy = userName,
                    CreatedOn = DateTime.UtcNow
                });
                count++;
            }
            foreach (AppCfg item in updateSoList)
            {
                // Rows are matched by ConfigurationId only inside the job-code group. Ids that are
                // not found are skipped and not counted. With 2 new codes and 3 updates, one of
                // which is missing, the method returns "4".
                MstApplicationConfiguration row = context.MstApplicationConfiguration.FirstOrDefault(c => c.ConfigurationId == item.ConfigurationId && c.GroupName == JobCodeGroup);
                if (row == null)
                    continue;
                row.Key = item.Key;
                row.Value = item.Value;
                row.Description = item.Description;
                row.ModifiedBy = userName;
                row.ModifiedOn = DateTime.UtcNow;
                count++;
            }
            // Inserts and updates are committed in one SaveChanges.
            context.SaveChanges();
            return count.ToString();
        }

        public void DeleteJobCode(List<string> deleteSoList, string userName, string tenantCode)
        {
            // A non-numeric id makes Convert.ToInt32 throw before anything is removed. Ids of rows
            // outside the job-code group are ignored.
            List<int> ids = deleteSoList.Select(id => Convert.ToInt32(id)).ToList();
            context.MstApplicationConfiguration.RemoveRange(context.MstApplicationConfiguration.Where(c => ids.Contains(c.ConfigurationId) && c.GroupName == JobCodeGroup));
            context.SaveChanges();
        }

        public IEnumerable<MstModule> GetModules(string tenantCode, string currentUser)
        {
            return context.MstModule.OrderBy(m => m.ModuleId).ToList();
        }

        public void DeleteGroup(string groupName, string modifiedBy, string tenantCode, string userName)
        {
            // Physically removes every row of the group for every company.
            context.MstApplicationConfiguration.RemoveRange(context.MstApplicationConfiguration.Where(c => c.GroupName == groupName));
            context.SaveChanges();
        }

        public void UpdateGroupName(string groupName, string newName, string modifiedBy, string tenantCode, string userName)
        {
            // ToList loads the group's rows first, so the loop runs over a fixed list while
            // GroupName changes.
            foreach (MstApplicationConfiguration row in context.MstApplicationConfiguration.Where(c => c.GroupName == groupName).ToList())
            {
                row.GroupName = newName;
                row.ModifiedBy = modifiedBy;
                row.ModifiedOn = DateTime.UtcNow;
            }
            context.SaveChanges();
        }

        public void AddNewSettings(List<AppCfg> appConfigs, string tenantCode, string createdBy)
        {
            foreach (AppCfg item in appConfigs)
            {
                // An empty company is stored as global ("all"). Unlike job codes, IsDefault and
                // IsVisible are taken from the caller.
                string company = string.IsNullOrEmpty(item.Company) ? "all" : item.Company;
                context.MstApplicationConfiguration.Add(new MstApplicationConfiguration
                {
                    Key = item.Key,
                    Value = item.Value,
                    Description = item.Description,
                    GroupName = item.GroupName,
                    Company = company,
                    ValueType = item.ValueType,
                    DefaultValue = item.DefaultValue,
                    IsEETSettings = item.IsEETSettings,
                    OrderSequence = item.OrderSequence,
                    IsVisible = item.IsVisible,
                    IsDefault = item.IsDefault,
                    IsKeyVault = item.IsKeyVault,
                    CreatedBy = createdBy,
                    CreatedOn = DateTime.UtcNow
                });
            }
            // All new rows are committed in one SaveChanges.
            context.SaveChanges();
        }
    }
}
