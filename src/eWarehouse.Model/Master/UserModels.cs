/*
 * Defines user, login and directory shapes. User and AppUser describe a signed-in user with
 * culture, time zone, default company and service center, and a JwtToken. AppUser also carries the
 * menus, transaction types, history filters, role permissions and configuration settings a client
 * needs, drawing those types from the Application, Transaction and Master namespaces. UserDetails
 * is the administration view, with edition, mobile device fields and nullable directory flags.
 * Login holds credentials and sync dates, and the remaining classes describe session audit data,
 * JWT settings, Azure and LDAP connection values, directory users and groups, company and
 * service-center pairs, cultures and employee images.
 */
using System;
using System.Collections.Generic;

namespace eWarehouse.Model.Master
{
    public class User
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string PrincipalName { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public string Culture { get; set; }
        public string TimeZone { get; set; }
        public string ShortTimeZone { get; set; }
        public string TenantCode { get; set; }
        public string Email { get; set; }
        public DateTime? LastActivityDate { get; set; }
        public bool IsActive { get; set; }
        public bool IsSuperAdmin { get; set; }
        public string DefaultMenu { get; set; }
        public string UserImgPath { get; set; }
        /// <summary>
        /// UserImgData holds raw bytes while UserImgPath and ProfileImage are strings, so an image
        /// can be present in more than one form at once.
        /// </summary>
        public byte[] UserImgData { get; set; }
        public bool ShowIntroScreen { get; set; }
        /// <summary>
        /// CheckLoginExist, SyncConfigSettings and SyncRoleAuthorization are plain flags that
        /// default to false.
        /// </summary>
        public bool CheckLoginExist { get; set; }
        public bool SyncConfigSettings { get; set; }
        public bool SyncRoleAuthorization { get; set; }
        public string DefaultCompany { get; set; }
        public string DefaultServCenter { get; set; }
        public string DefaultServCenterDesc { get; set; }
        public string JwtToken { get; set; }
        public string ProfileImage { get; set; }
    }

    public class UserDetails
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string PrincipalName { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string Email { get; set; }
        public string TimeZone { get; set; }
        public string Culture { get; set; }
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public int EditionId { get; set; }
        public string Edition { get; set; }
        public string TenantCode { get; set; }
        public string EmpCompany { get; set; }
        public string TechnicianType { get; set; }
        public string DefaultMenu { get; set; }
        public string Shift { get; set; }
        public string IxberiaUserId { get; set; }
        public string IxberiaDistributerId { get; set; }
        public string MobileDeviceToken { get; set; }
        public string MobileDeviceType { get; set; }
        public string DefaultCompany { get; set; }
        public string DefaultServCenter { get; set; }
        public bool IsActive { get; set; }
        public bool MobileView { get; set; }
        /// <summary>
        /// IsSuperAdmin, IsADUser and IsAzureADUser are nullable here, unlike User.IsSuperAdmin, so
        /// null must be resolved to true or false when mapping to User.
        /// </summary>
        public bool? IsSuperAdmin { get; set; }
        public bool? IsADUser { get; set; }
        public bool? IsAzureADUser { get; set; }
        /// <summary>
        /// UserExists, ValidateLnk and ErrorMsg sit on the same object as the user data, so one
        /// instance can carry both the user's values and an error message.
        /// </summary>
        public bool UserExists { get; set; }
        public bool ValidateLnk { get; set; }
        public string ErrorMsg { get; set; }
        public DateTime? LastActivityDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// TotalCount is a field of each user row.
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>
        /// listComServCentr and ListCulture stay null until assigned.
        /// </summary>
        public List<ComServCentr> listComServCentr { get; set; }
        public List<Culture> ListCulture { get; set; }
    }

    public class AppUser
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string PrincipalName { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int RoleId { get; set; }
        public string Culture { get; set; }
        public string TimeZone { get; set; }
        public string ShortTimeZone { get; set; }
        public string TenantCode { get; set; }
        public string Email { get; set; }
        public bool IsActive { get; set; }
        public DateTime? LastActivityDate { get; set; }
        public string DefaultCompany { get; set; }
        public string DefaultServCenter { get; set; }
        public string DefaultServCenterDesc { get; set; }
        public string JwtToken { get; set; }
        public string ProfileImage { get; set; }
        /// <summary>
        /// AppMenus and TransactionTypes use fully qualified type names because those types live in
        /// the Application and Transaction namespaces; all six lists start null.
        /// </summary>
        public List<eWarehouse.Model.Application.MobileAppMenu> AppMenus { get; set; }
        public List<eWarehouse.Model.Transaction.TransactionType> TransactionTypes { get; set; }
        /// <summary>
        /// TrnHistoryFilter reuses the EnumData rows declared in this namespace.
        /// </summary>
        public List<EnumData> TrnHistoryFilter { get; set; }
        public List<RoleAuthorization> RoleAuthorizations { get; set; }
        public List<ApplicationConfiguration> ApplicationConfigurations { get; set; }
        public List<ServiceOrder> SOAuthorization { get; set; }
    }

    public class Login
    {
        public string UserName { get; set; }
        /// <summary>
        /// Password is a plain string property, and this class does no hashing.
        /// </summary>
        public string Password { get; set; }
        public string TenantCode { get; set; }
        public string azureAdToken { get; set; }
        public bool IsAzureAD { get; set; }
        /// <summary>
        /// LastRoleSyncDate and LastConfigSyncDate can be null, but AppImageModifiedDate cannot and
        /// reads DateTime.MinValue when unset.
        /// </summary>
        public DateTime? LastRoleSyncDate { get; set; }
        public DateTime? LastConfigSyncDate { get; set; }
        public bool ADEnabled { get; set; }
        public string Environment { get; set; }
        public string ValidationType { get; set; }
        public string AppImage { get; set; }
        public DateTime AppImageModifiedDate { get; set; }
        public string Version { get; set; }
        public string VersionCode { get; set; }
        public string CustomerCode { get; set; }
        /// <summary>
        /// azureConfiguration is null unless assigned.
        /// </summary>
        public AzureConfiguration azureConfiguration { get; set; }
    }

    public class UserSessionDetails
    {
        public string UserName { get; set; }
        public string TenantCode { get; set; }
        public string Reason { get; set; }
        public string LoginIPAddr { get; set; }
        public string LoginHostName { get; set; }
        public string LogoutIPAddr { get; set; }
        public string LogoutHostName { get; set; }
        /// <summary>
        /// CookieHash and BrowserDetails are stored as the strings given.
        /// </summary>
        public string CookieHash { get; set; }
        public string BrowserDetails { get; set; }
    }

    public class DefaultSetting
    {
        public string JwtKey { get; set; }
        public string JwtIssuer { get; set; }
        /// <summary>
        /// JwtExpireHours is a string, so it must be parsed before any arithmetic with hours.
        /// </summary>
        public string JwtExpireHours { get; set; }
    }

    public class AzureConfiguration
    {
        public string TenantID { get; set; }
        public string ClientID { get; set; }
        public string ClientSecretValue { get; set; }
    }

    public class ADUsers
    {
        /// <summary>
        /// ADUsers keeps UPNUsername and SAMUsername as separate strings alongside userName.
        /// </summary>
        public string userName { get; set; }
        public string fullName { get; set; }
        public string emailId { get; set; }
        public string UPNUsername { get; set; }
        public string SAMUsername { get; set; }
    }

    public class AzureADGroups
    {
        public string groupName { get; set; }
        public string groupId { get; set; }
    }

    public class AzureADUsers
    {
        /// <summary>
        /// Azure AD users carry their ObjectId as a string.
        /// </summary>
        public string ObjectId { get; set; }
        public string userName { get; set; }
        public string fullName { get; set; }
        public string emailId { get; set; }
    }

    public class LDAPParam
    {
        public string ldapPath { get; set; }
        public string adUserName { get; set; }
        public string adPassword { get; set; }
    }

    /// <summary>
    /// CompanyServiceCentre holds only the company and service-center pair, while ComServCentr
    /// below adds the default company and default service center.
    /// </summary>
    public class CompanyServiceCentre
    {
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
    }

    public class ComServCentr
    {
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        public string DefaultCompany { get; set; }
        public string DefaultServiceCenter { get; set; }
    }

    public class Culture
    {
        public string CultureCode { get; set; }
        public string CultureDesc { get; set; }
    }

    public class EmployeeImageView
    {
        public int ImageId { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        /// <summary>
        /// Image holds raw bytes and ImagePath a string, and either can be null.
        /// </summary>
        public byte[] Image { get; set; }
        public string ImagePath { get; set; }
        public int TotalCount { get; set; }
    }

    public static class GeneralResult
    {
    }
}
