/*
 * Maintains notification setups, their advanced per-recipient rows and the notification templates,
 * and supplies the lookup lists their screens use. The two list methods load whole tables, fill
 * module, action and send-to names from dictionaries, and pass the rows to PageSetupRows.
 * PageSetupRows applies the filter in memory and hands the rest to SortExpression<T>.Page. The
 * update methods copy chosen fields onto the stored row and save. The delete methods set IsDelete
 * and a ModifiedOn parsed from a string. The two CheckNotifTempExists overloads look up an
 * existing live setup or template for a given combination.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        public IEnumerable<MstModule> GetModules()
        {
            return context.MstModule.OrderBy(m => m.ModuleId).ToList();
        }

        // The setups as list rows (module and action names joined); the filter closes over dictionaries and Convert calls, so it runs in memory.
        public IEnumerable<NotificationSetUp> GetNotifList(string tenantCode, SortExpression<NotificationSetUp> sortBy, out int totalCount, Expression<Func<NotificationSetUp, bool>> filter, int pageIndex, int pageSize)
        {
            // ToDictionary throws if two modules or two functional points share a key.
            Dictionary<short, string> modules = context.MstModule.ToDictionary(m => m.ModuleId, m => m.ModuleName);
            Dictionary<int, string> actions = context.MstNotifFunctionalPoint.ToDictionary(a => a.FunctionalPointNo, a => a.FunctionalPointCode);
            // All setups are loaded, deleted ones included, and IsDelete is carried over so the
            // filter can exclude them. An id with no matching name gives a null name.
            IEnumerable<NotificationSetUp> rows = context.TrnNotifSetup.ToList().Select(s => new NotificationSetUp
            {
                NotifSetUpId = s.NotifSetupId,
                ModuleId = s.ModuleId,
                ModuleName = modules.GetValueOrDefault(s.ModuleId),
                ActionId = s.FunctionalPointId,
                ActionName = actions.GetValueOrDefault(s.FunctionalPointId),
                Company = s.Company,
                ServiceCenter = s.ServiceCenter,
                CountryCode = s.CountryCode,
                EmailGenTo = s.EmailGenTo,
                EmailGenCc = s.EmailGenCc,
                SMSGenTo = s.SmsgenTo,
                SMSGenCc = s.SmsgenCc,
                IsDefault = s.IsDefault,
                BuiltIn = s.BuiltIn,
                IsDelete = s.IsDelete,
                CreatedBy = s.CreatedBy,
                CreatedOn = s.CreatedOn,
                ModifiedBy = s.ModifiedBy,
                ModifiedOn = s.ModifiedOn
            });
            // SortExpression<T>.Page receives the already filtered rows, and sorting, paging and
            // totalCount come from it.
            return PageSetupRows(rows, sortBy, out totalCount, filter, pageIndex, pageSize);
        }

        public IEnumerable<MstNotifSendTo> GetSendToList()
        {
            return context.MstNotifSendTo.OrderBy(s => s.SendToId).ToList();
        }

        public IEnumerable<MstCountry> GetCountryList()
        {
            return context.MstCountry.OrderBy(c => c.CountryName).ToList();
        }

        public IEnumerable<TrnNotifSetupAdvanced> GetNotifSetupAdv(int notifSetupId)
        {
            // Returns the live advanced rows of one setup, ordered by SendToId.
            return context.TrnNotifSetupAdvanced.Where(a => a.NotifSetupId == notifSetupId && a.IsDelete == false).OrderBy(a => a.SendToId).ToList();
        }

        // Saves the editable header fields (recipients, country, modifier); the module/action/company/service-centre combination stays as saved.
        public TrnNotifSetup UpdateNotifSetUp(NotificationSetUp notificationSetUp)
        {
            // A missing or deleted setup returns null and nothing is saved. ModifiedOn is stored
            // exactly as the caller gives it.
            TrnNotifSetup setup = context.TrnNotifSetup.FirstOrDefault(s => s.NotifSetupId == notificationSetUp.NotifSetUpId && s.IsDelete == false);
            if (setup == null)
            {
                return null;
            }
            setup.CountryCode = notificationSetUp.CountryCode;
            setup.EmailGenTo = notificationSetUp.EmailGenTo;
            setup.EmailGenCc = notificationSetUp.EmailGenCc;
            setup.SmsgenTo = notificationSetUp.SMSGenTo;
            setup.SmsgenCc = notificationSetUp.SMSGenCc;
            setup.ModifiedBy = notificationSetUp.ModifiedBy;
            setup.ModifiedOn = notificationSetUp.ModifiedOn;
            context.SaveChanges();
            return setup;
        }

        // The caller reuses one instance for every row: copy its values onto the stored row, never attach it.
        public void UpdateNotifAdvSetUp(TrnNotifSetupAdvanced notifSetupAdvanced, string tenantCode)
        {
            // The lookup ignores IsDelete. Every copied field is overwritten, so the caller must
            // fill all of them, not only the changed ones.
            TrnNotifSetupAdvanced stored = context.TrnNotifSetupAdvanced.FirstOrDefault(a => a.NotifSetupAdvId == notifSetupAdvanced.NotifSetupAdvId);
            if (stored == null)
            {
                return;
            }
            stored.SendToId = notifSetupAdvanced.SendToId;
            stored.Email = notifSetupAdvanced.Email;
            stored.EmailTime = notifSetupAdvanced.EmailTime;
            stored.EmailIsSum = notifSetupAdvanced.EmailIsSum;
            stored.Sms = notifSetupAdvanced.Sms;
            stored.Smstime = notifSetupAdvanced.Smstime;
            stored.SmsisSum = notifSetupAdvanced.SmsisSum;
            stored.Push = notifSetupAdvanced.Push;
            stored.PushTime = notifSetupAdvanced.PushTime;
            stored.PushIsSum = notifSetupAdvanced.PushIsSum;
            stored.ModifiedBy = notifSetupAdvanced.ModifiedBy;
            stored.ModifiedOn = notifSetupAdvanced.ModifiedOn;
            context.SaveChanges();
        }

        public List<MstCompanyAndServiceCenterDetail> GetServiceCentersByUser(int userId, string company)
        {
            // Returns the user's live mappings for one company, ordered by service centre.
            return context.MstCompanyAndServiceCenterDetail.Where(d => d.UserId == userId && d.Company == company && d.IsDelete == false).OrderBy(d => d.ServiceCenter).ToList();
        }

        // A default setup is stored as All/All, so there is one per module and action; others are unique per company and service centre.
        public TrnNotifSetup CheckNotifTempExists(short moduleId, int actionId, string company, string serviceCenter, bool isDefault)
        {
            // For a default setup, company and service centre are not compared. A default for
            // module 2 and action 5 is found whatever company is passed.
            IQueryable<TrnNotifSetup> query = context.TrnNotifSetup.Where(s => s.IsDelete == false && s.ModuleId == moduleId && s.FunctionalPointId == actionId && s.IsDefault == isDefault);
            if (!isDefault)
            {
                query = query.Where(s => s.Company == company && s.ServiceCenter == serviceCenter);
            }
            return query.FirstOrDefault();
        }

        public TrnNotifTemplateSetup CheckNotifTempExists(short moduleId, int actionId, string company, string serviceCenter, bool isDefault, bool isSummarized, string culture, int sendToId, string type, int deviceId)
        {
            // All ten values must match. The stored Type is lower-cased before the comparison, so
            // a type of "email" matches "Email" or "EMAIL" while an argument of "Email" matches
            // nothing.
            return context.TrnNotifTemplateSetup.FirstOrDefault(t => t.IsDelete == false && t.ModuleId == moduleId && t.FunctionalPointNo == actionId
                && t.Company == company && t.ServiceCenter == serviceCenter && t.IsDefault == isDefault && t.IsSummarized == isSummarized
                && t.Culture == culture && t.SendToId == sendToId && t.Type.ToLower() == type && t.DeviceId == deviceId);
        }

        public void DeleteNotifSetUp(int notifSetupId, string tenantCode, string deleteDate)
        {
            foreach (TrnNotifSetup setup in context.TrnNotifSetup.Where(s => s.NotifSetupId == notifSetupId).ToList())
            {
                setup.IsDelete = true;
                // deleteDate is parsed with the invariant culture. An unparsable value throws
                // before SaveChanges, so nothing is saved.
                setup.ModifiedOn = Convert.ToDateTime(deleteDate, CultureInfo.InvariantCulture);
            }
            context.SaveChanges();
        }

        public void DeleteNotifAdvSetUp(int notifSetupId, string tenantCode, string deleteDate)
        {
            // Soft-deletes every advanced row of the setup. This commits in its own SaveChanges,
            // separate from DeleteNotifSetUp.
            foreach (TrnNotifSetupAdvanced advanced in context.TrnNotifSetupAdvanced.Where(a => a.NotifSetupId == notifSetupId).ToList())
            {
                advanced.IsDelete = true;
                advanced.ModifiedOn = Convert.ToDateTime(deleteDate, CultureInfo.InvariantCulture);
            }
            context.SaveChanges();
        }

        // The templates as list rows (module, action and send-to names joined); the filter runs in memory as in GetNotifList.
        // Type is lower-cased as the database compares it (case-insensitive): the list filter posts the lower-case NotifyBy value.
        public IEnumerable<TemplateSetUp> GetTemplateList(string tenantCode, SortExpression<TemplateSetUp> sortBy, out int totalCount, Expression<Func<TemplateSetUp, bool>> filter, int pageIndex, int pageSize)
        {
            Dictionary<short, string> modules = context.MstModule.ToDictionary(m => m.ModuleId, m => m.ModuleName);
            Dictionary<int, string> actions = context.MstNotifFunctionalPoint.ToDictionary(a => a.FunctionalPointNo, a => a.FunctionalPointCode);
            Dictionary<int, string> sendTos = context.MstNotifSendTo.ToDictionary(s => s.SendToId, s => s.SendToName);
            // All templates are loaded, deleted ones included, and names are filled as in
            // GetNotifList.
            IEnumerable<TemplateSetUp> rows = context.TrnNotifTemplateSetup.ToList().Select(t => new TemplateSetUp
            {
                TemplateSetUpId = t.TemplateSetupId,
                ModuleId = t.ModuleId,
                ModuleName = modules.GetValueOrDefault(t.ModuleId),
                ActionId = t.FunctionalPointNo,
                ActionName = actions.GetValueOrDefault(t.FunctionalPointNo),
                Company = t.Company,
                ServiceCenter = t.ServiceCenter,
                Type = t.Type == null ? null : t.Type.ToLower(),
                LanguageCode = t.Culture,
                SendToId = t.SendToId,
                SendToName = sendTos.GetValueOrDefault(t.SendToId),
                DeviceId = t.DeviceId,
                IsSummarized = t.IsSummarized,
                IsDefault = t.IsDefault,
                IsActive = t.IsActive,
                BuiltIn = t.BuiltIn,
                IsDelete = t.IsDelete,
                Subject = t.Subject,
                TemplateBody = t.Body,
                CreatedBy = t.CreatedBy,
                CreatedOn = t.CreatedOn,
                ModifiedBy = t.ModifiedBy,
                ModifiedOn = t.ModifiedOn
            });
            return PageSetupRows(rows, sortBy, out totalCount, filter, pageIndex, pageSize);
        }

        public List<MstDeviceType> GetDeviceType()
        {
            return context.MstDeviceType.OrderBy(d => d.DeviceId).ToList();
        }

        public List<TemplateAttribute> GetTemplateAttributes(short functionalPointNo, string type, bool isSummarized)
        {
            // Here Type is compared as given, without lower-casing.
            return context.MstTemplateAttribute.Where(a => a.FunctionalPointNo == functionalPointNo && a.Type == type && a.IsSummarized == isSummarized)
                .OrderBy(a => a.TemplateAttributeId).Select(a => new TemplateAttribute
                {
                    TemplateAttributeId = a.TemplateAttributeId,
                    AttributeValue = a.AttributeValue,
                    AttributeText = a.AttributeText
                }).ToList();
        }

        // Saves the template's content (subject, body, active flag, modifier); the combination that Save checks for duplicates stays as saved.
        public TrnNotifTemplateSetup UpdateTemplateSetUp(TemplateSetUp templateSetUp)
        {
            // A missing or deleted template returns null and nothing is saved.
            TrnNotifTemplateSetup template = context.TrnNotifTemplateSetup.FirstOrDefault(t => t.TemplateSetupId == templateSetUp.TemplateSetUpId && t.IsDelete == false);
            if (template == null)
            {
                return null;
            }
            template.Subject = templateSetUp.Subject;
            // A null body is stored as an empty string.
            template.Body = templateSetUp.TemplateBody == null ? string.Empty : templateSetUp.TemplateBody;
            template.IsActive = templateSetUp.IsActive;
            template.ModifiedBy = templateSetUp.ModifiedBy;
            template.ModifiedOn = templateSetUp.ModifiedOn;
            context.SaveChanges();
            return template;
        }

        public void DeleteTemplateSetUp(int templateSetUpId, string tenantCode, string deleteDate)
        {
            foreach (TrnNotifTemplateSetup template in context.TrnNotifTemplateSetup.Where(t => t.TemplateSetupId == templateSetUpId).ToList())
            {
                template.IsDelete = true;
                template.ModifiedOn = Convert.ToDateTime(deleteDate, CultureInfo.InvariantCulture);
            }
            context.SaveChanges();
        }

        // A filter that reads a NULL column (e.g. ServiceCenter.Trim()) is false for that row, as it is in SQL.
        private static List<T> PageSetupRows<T>(IEnumerable<T> rows, SortExpression<T> sortBy, out int totalCount, Expression<Func<T, bool>> filter, int pageIndex, int pageSize)
        {
            // A null filter keeps every row.
            Func<T, bool> predicate = filter == null ? (row => true) : filter.Compile();
            // Only NullReferenceException is caught, and any other exception from the filter
            // propagates. ToList runs the filter once per row, and AsQueryable wraps the in-memory
            // list, so Page sorts and pages it in memory.
            IQueryable<T> query = rows.Where(row =>
            {
                try
                {
                    return predicate(row);
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            }).ToList().AsQueryable();
            return SortExpression<T>.Page(query, sortBy, out totalCount, pageIndex, pageSize);
        }
    }
}
