/*
 * Sends one user a notification e-mail built from the stored template that best fits the event,
 * module, company, service centre and culture, then returns the same user object.
 * SendUserNotification opens a tenant context, resolves the culture and picks the template. It
 * then fills the template's placeholders and reads the SMTP settings from application
 * configuration before handing the mail to EmailManager. When no template matches, it returns
 * without sending anything. Any exception is logged through NLogger and rethrown, so callers still
 * see the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;
using Microsoft.EntityFrameworkCore;

namespace eWarehouse.Notification
{
    // Mails the user the e-mail template set up for the event, with the SMTP settings of the configuration.
    public class NotificationManager
    {
        /// <summary>
        /// Fallback culture used when neither the request nor the stored user has one; template
        /// matching always accepts it as well.
        /// </summary>
        private const string DefaultCulture = "en-US";
        /// <summary>
        /// Wildcard value in a template's Company or ServiceCenter that matches any company or
        /// service centre.
        /// </summary>
        private const string All = "All";
        /// <summary>
        /// The six configuration keys read for mail. Each must be present, because they are later
        /// read by indexer, and a missing key throws KeyNotFoundException.
        /// </summary>
        private static readonly List<string> SmtpKeys = new List<string> { "SMTPHost", "SMTPPort", "IsSSL", "FromEmail", "SMTPUserName", "SMTPPassword" };

        /// <summary>
        /// user must not be null, since user.UserName is read before the try block. The same user
        /// object is returned whether or not a mail went out, and the method does not change it.
        /// </summary>
        public UserDetails SendUserNotification(int eventType, int moduleId, string company, string serviceCenter, string tenantCode, UserDetails user, string url, string comments = "", string expiryHours = "")
        {
            using (NLogger logger = new NLogger(user.UserName, tenantCode, MethodBase.GetCurrentMethod(), eventType, moduleId, company, serviceCenter, tenantCode, user.UserName, url, comments, expiryHours))
            {
                try
                {
                    using (eWarehouseContext context = new ConnectionSetting().SetContext(tenantCode))
                    {
                        // A user given without a culture: the stored user's.
                        string culture = string.IsNullOrEmpty(user.Culture) ? context.MstUser.AsNoTracking().Where(u => u.UserName == user.UserName && u.IsDelete == false).Select(u => u.Culture).FirstOrDefault() : user.Culture;
                        culture = string.IsNullOrEmpty(culture) ? DefaultCulture : culture;
                        // The most specific template: own company, own service centre, user's culture; else "All" and en-US.
                        TrnNotifTemplateSetup template = context.TrnNotifTemplateSetup.AsNoTracking()
                            .Where(t => t.ModuleId == moduleId && t.FunctionalPointNo == eventType && t.Type == "email" && t.IsDelete == false && t.IsActive
                                && (t.Culture == culture || t.Culture == DefaultCulture)
                                && (t.Company == company || t.Company == All)
                                && (t.ServiceCenter == serviceCenter || t.ServiceCenter == All))
                            .ToList()
                            .OrderByDescending(t => t.Company == company)
                            .ThenByDescending(t => t.ServiceCenter == serviceCenter)
                            .ThenByDescending(t => t.Culture == culture)
                            .FirstOrDefault();
                        // Example: for company C1, centre S1 and culture fr-FR, candidates (C1,
                        // All, en-US) and (All, S1, fr-FR) are ranked by company match first. The
                        // first one wins even though the second matches the culture. This ordering
                        // runs in memory after ToList.
                        if (template == null)
                        {
                            return user;
                        }

                        // Placeholders are literal, case-sensitive tokens in braces; a null value
                        // is replaced with an empty string rather than leaving the token in the
                        // text.
                        Dictionary<string, string> values = new Dictionary<string, string>
                        {
                            { "{UserName}", user.UserName },
                            { "{EmployeeName}", user.EmployeeName },
                            { "{URL}", url },
                            { "{Comments}", comments },
                            { "{ExpiryHours}", expiryHours }
                        };
                        // A null subject or body becomes empty so that Replace can run on it.
                        string subject = template.Subject ?? string.Empty;
                        string body = template.Body ?? string.Empty;
                        // Each token is replaced in both subject and body. An inserted value that
                        // itself contains a token may be expanded again when that token is handled
                        // later.
                        foreach (KeyValuePair<string, string> value in values)
                        {
                            subject = subject.Replace(value.Key, value.Value ?? string.Empty);
                            body = body.Replace(value.Key, value.Value ?? string.Empty);
                        }

                        // Settings come from configuration rows whose Company is "all" and whose
                        // Key is one of SmtpKeys. ToDictionary throws ArgumentException if two
                        // such rows share a key.
                        Dictionary<string, string> smtp = context.MstApplicationConfiguration.AsNoTracking()
                            .Where(c => c.Company == "all" && SmtpKeys.Contains(c.Key))
                            .ToDictionary(c => c.Key, c => c.Value);
                        // An empty stored password stays empty; any other value is decrypted with
                        // GeneratePassword before use.
                        string password = string.IsNullOrEmpty(smtp["SMTPPassword"]) ? string.Empty : new GeneratePassword().Decrypt(smtp["SMTPPassword"]);
                        // The mail goes only to user.Email, with null for the next list argument
                        // and the filled subject and body.
                        new EmailManager().SendEmail(smtp["SMTPHost"], smtp["IsSSL"], smtp["SMTPPort"], smtp["SMTPUserName"], password,
                            new List<string> { user.Email }, null, subject, body, smtp["FromEmail"]);
                    }
                    return user;
                }
                catch (Exception ex)
                {
                    // A bare throw rethrows the exception after logging, keeping its original
                    // stack trace for the caller.
                    logger.logError(ex);
                    throw;
                }
            }
        }
    }
}
