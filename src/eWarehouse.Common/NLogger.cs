/*
 * Brackets a method with log lines. The constructor logs the start with the arguments as JSON and
 * Dispose logs the end, so a using block around the method body frames it, and logError records
 * failures in between.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using NLog;

namespace eWarehouse.Common
{
    // Logs a method's entry, exit and errors through NLog, with the user, the tenant and the method's arguments.
    public class NLogger : IDisposable
    {
        private readonly Logger logger;
        private readonly string prefix;

        public NLogger(string user, string tenantCode, MethodBase method, params object[] args)
        {
            logger = LogManager.GetLogger(method?.DeclaringType?.FullName ?? "eWarehouse");
            // For example, tenant DEMO, user example.user and method Add give "[DEMO]
            // [example.user] Add".
            prefix = "[" + tenantCode + "] [" + user + "] " + method?.Name;
            // The arguments are serialised only when Debug is on, and a self-referencing loop in
            // them is skipped rather than followed.
            if (logger.IsDebugEnabled)
                logger.Debug(prefix + " start " + JsonConvert.SerializeObject(args, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
        }

        public void logError(Exception ex)
        {
            logger.Error(ex, prefix + " " + ex.Message);
        }

        public void Dispose()
        {
            logger.Debug(prefix + " end");
        }
    }
}
