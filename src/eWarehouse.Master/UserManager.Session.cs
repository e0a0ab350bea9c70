/*
 * Records and queries per-tenant login sessions, triggers an employee-name sync, stores a user's
 * intro-screen preference and probes a tenant connection. Most methods build a LocalRepository on
 * the context that `cs.SetContext(tenantCode)` returns, so every read and write goes to the
 * caller's tenant. Each method runs inside an NLogger scope. Failures are logged and rethrown,
 * except in TestConnection, which logs and returns false.
 */
using System;
using System.Collections.Generic;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;
using System.Linq.Expressions;
using System.Reflection;

namespace eWarehouse.Master
{
    public partial class UserManager
    {
		/// <summary>
		/// Reason decides which fields are filled, and more than one block can apply. For example,
		/// "sessionkilled" passes both of the first two checks, so the row gets login and logout
		/// details plus an end time. A null or unrecognised Reason skips every block and stores
		/// only the user name.
		/// </summary>
		public int InsertSessionData(UserSessionDetails SessionData)
		{
			using (NLogger logger = new NLogger(SessionData.UserName, SessionData.TenantCode, MethodBase.GetCurrentMethod(), SessionData))
			{
				try
				{
					string tenantCode = SessionData.TenantCode;
					LocalRepository repo = new LocalRepository(cs.SetContext(tenantCode));
					TrnSessionLog userSession = new TrnSessionLog();

					// An empty Reason marks a fresh login. Its start time is the current UTC time,
					// not a value from the caller.
					if (SessionData.Reason == "" || SessionData.Reason == "sessionkilled")
					{
						userSession.LoginIpaddress = SessionData.LoginIPAddr;
						userSession.LoginStartTime = DateTime.UtcNow;
						userSession.LoginHostName = SessionData.LoginHostName;
						userSession.CookieHash = SessionData.CookieHash;
						userSession.UserName = SessionData.UserName;
						userSession.Reason = SessionData.Reason;
						userSession.BrowserDetails = SessionData.BrowserDetails;
						userSession.Reason = SessionData.Reason;
					}
					// For "logout" the row carries only the logout side of the session, with
					// LoginStartTime left unset.
					if (SessionData.Reason == "logout" || SessionData.Reason == "sessionkilled")
					{
						userSession.CookieHash = SessionData.CookieHash;
						userSession.Reason = SessionData.Reason;
						userSession.LogoutIpaddress = SessionData.LogoutIPAddr;
						userSession.LogoutHostName = SessionData.LogoutHostName;
						userSession.LoginEndTime = DateTime.UtcNow;
					}
					if (SessionData.Reason == "sessionclosed")
					{
						userSession.Reason = SessionData.Reason;
						userSession.LoginEndTime = DateTime.UtcNow;
					}
					userSession.UserName = SessionData.UserName;
					repo.InsertSessionData(userSession, tenantCode);
					// Returns 1 on every successful insert. Errors come back as exceptions, not as
					// other return codes.
					return 1;
				}
				catch (Exception ex)
				{
					logger.logError(ex);
					throw;
				}
			}
		}
		/// <summary>
		/// The dictionary must contain "UserName", "TenantCode" and "CookieHash". The first two are
		/// read while the logger is being built, outside the try block, so a missing key there
		/// throws without being logged.
		/// </summary>
		public int CheckLoginExist(Dictionary<string, string> dictionary)
		{
			using (NLogger logger = new NLogger(dictionary["UserName"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
			{
				try
				{
					var tenantCode = dictionary["TenantCode"].ToString();
					var username = dictionary["UserName"].ToString();
					var cookieHash = dictionary["CookieHash"].ToString();
					LocalRepository repo = new LocalRepository(cs.SetContext(tenantCode));
					return repo.CheckLoginExist(username, tenantCode, cookieHash);
				}
				catch (Exception ex)
				{
					logger.logError(ex);
					throw;
				}
			}
		}

		public bool SyncEmpName(Dictionary<string, string> req)
        {
			using (NLogger logger = new NLogger(string.Empty, req["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), req))
			{
				try
				{
					LocalRepository repo = new LocalRepository(cs.SetContext(req["TenantCode"].ToString()));
					// The sync argument comes from the tenant's "eToolsUtilEmpNameArg"
					// configuration entry, and the method returns the sync utility's result.
					MstApplicationConfiguration config = repo.GetAppConfigDetails("eToolsUtilEmpNameArg", req["TenantCode"].ToString());
					return new SyncUtilityManager().eToolsSyncUtility(req["TenantCode"].ToString(), config.Value);
				}
				catch (Exception ex)
				{
					logger.logError(ex);
					throw;
				}
			}
		}


		/// <summary>
		/// Only 0 turns the intro off; any other value, such as 1 or -1, turns it on. Every
		/// non-deleted user with this name is updated. A null result returns false, while an empty
		/// list returns true with nothing changed.
		/// </summary>
		public bool SkipIntro(int showIntro, string username, string tenantCode)
        {
			using (NLogger logger = new NLogger(username, tenantCode, MethodBase.GetCurrentMethod(), showIntro, username, tenantCode))
			{
				try
				{
					bool returnFlag = true;
					Expression<Func<MstUser, bool>> filterUser = PredicateBuilder.And(PredicateBuilder.True<MstUser>(), i => i.IsDelete == false && i.UserName == username);
					IEnumerable<MstUser> users = _repoUser.GetWithFilter(tenantCode, filterUser);
					if (users != null)
					{
						foreach (MstUser user in users)
						{
							user.ShowIntro = showIntro == 0 ? false : true;
							_repoUser.Update(user, user.UserId, tenantCode);
						}
					}
					else
					{
						returnFlag = false;
					}
					return returnFlag;
				}
				catch (Exception ex)
				{
					logger.logError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// A connection counts as good when SetContext completes without throwing. Nothing is
		/// queried.
		/// </summary>
		public bool TestConnection(string tenantCode)
		{
			using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode))
			{
				try
				{
					cs.SetContext(tenantCode);
					return true;
				}
				catch (Exception ex)
				{
					logger.logError(ex);
					return false;
				}
			}
		}
	}

}
