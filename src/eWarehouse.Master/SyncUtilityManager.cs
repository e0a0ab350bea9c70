/*
 * Starts an external program for a tenant with the given argument string. It returns true only
 * when the program exits with code 0; any exception is logged and rethrown.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;

namespace eWarehouse.Master
{
    // Runs the eTools sync utility (its path is the configuration value eToolsUtilPath) and reports whether it succeeded.
    public class SyncUtilityManager
    {
        public bool eToolsSyncUtility(string tenantCode, string arguments)
        {
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, arguments))
            {
                try
                {
                    string utilityPath = new LocalRepository(new ConnectionSetting().SetContext(tenantCode)).GetAppConfigDetails("eToolsUtilPath", tenantCode).Value;
                    // With UseShellExecute set to false, the configured path is started directly
                    // as an executable rather than through the shell.
                    using (Process process = Process.Start(new ProcessStartInfo(utilityPath, arguments) { UseShellExecute = false }))
                    {
                        // Blocks the calling thread, with no timeout, until the program exits.
                        process.WaitForExit();
                        return process.ExitCode == 0;
                    }
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }
    }
}
