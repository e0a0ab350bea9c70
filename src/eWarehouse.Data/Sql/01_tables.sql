-- eWarehouse app database: tables for the EF entities (eWarehouse.Data.Local.Models).
-- MariaDB 10.11. Column names equal the entity property names. Re-runnable: drops the tables first.

DROP TABLE IF EXISTS `MstUser`;
DROP TABLE IF EXISTS `MstRole`;
DROP TABLE IF EXISTS `MstRoleMenu`;
DROP TABLE IF EXISTS `MstRoleAuthorization`;
DROP TABLE IF EXISTS `MstEmployeeImage`;
DROP TABLE IF EXISTS `MstApplicationConfiguration`;
DROP TABLE IF EXISTS `MstIntroduction`;
DROP TABLE IF EXISTS `MstEnumData`;
DROP TABLE IF EXISTS `MstCompanyAndServiceCenterDetail`;
DROP TABLE IF EXISTS `MstAppVersions`;
DROP TABLE IF EXISTS `MstApplicationImages`;
DROP TABLE IF EXISTS `MstModule`;
DROP TABLE IF EXISTS `MstNotifFunctionalPoint`;
DROP TABLE IF EXISTS `MstNotifAction`;
DROP TABLE IF EXISTS `MstNotifSendTo`;
DROP TABLE IF EXISTS `MstFunctionalPointSendToMapping`;
DROP TABLE IF EXISTS `MstDeviceType`;
DROP TABLE IF EXISTS `MstCulture`;
DROP TABLE IF EXISTS `MstVendorMapping`;
DROP TABLE IF EXISTS `MstEdition`;
DROP TABLE IF EXISTS `MstCountry`;
DROP TABLE IF EXISTS `MstMobileMenu`;
DROP TABLE IF EXISTS `MstTransactionType`;
DROP TABLE IF EXISTS `MstIntegratorUrl`;
DROP TABLE IF EXISTS `MstApiClient`;
DROP TABLE IF EXISTS `MstAzureServiceSetup`;
DROP TABLE IF EXISTS `MstKeyVaultConfiguration`;
DROP TABLE IF EXISTS `MstTemplateAttribute`;
DROP TABLE IF EXISTS `TrnNotifSetup`;
DROP TABLE IF EXISTS `TrnNotifSetupAdvanced`;
DROP TABLE IF EXISTS `TrnNotifTemplateSetup`;
DROP TABLE IF EXISTS `TrnSessionLog`;
DROP TABLE IF EXISTS `TrnUserToken`;
DROP TABLE IF EXISTS `TrnTransaction`;
DROP TABLE IF EXISTS `TrnFailedTransaction`;

CREATE TABLE `MstUser` (
    `UserId` INT NOT NULL AUTO_INCREMENT,
    `UserName` VARCHAR(256) NOT NULL,
    `PrincipalName` VARCHAR(256) NULL,
    `Password` VARCHAR(512) NULL,
    `EmployeeCode` VARCHAR(50) NULL,
    `EmployeeName` VARCHAR(200) NULL,
    `EmpCompany` VARCHAR(50) NULL,
    `RoleId` INT NOT NULL,
    `EditionID` INT NOT NULL,
    `Culture` VARCHAR(20) NOT NULL,
    `TimeZone` VARCHAR(100) NOT NULL,
    `Email` VARCHAR(256) NULL,
    `Shift` VARCHAR(50) NULL,
    `TechnicianType` VARCHAR(50) NULL,
    `DefaultMenu` VARCHAR(100) NULL,
    `IxberiaUserId` VARCHAR(100) NULL,
    `IxberiaDistributerId` VARCHAR(100) NULL,
    `MobileDeviceToken` TEXT NULL,
    `MobileDeviceType` VARCHAR(50) NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    `IsDelete` TINYINT(1) NOT NULL DEFAULT 0,
    `IsSuperAdmin` TINYINT(1) NOT NULL DEFAULT 0,
    `IsADUser` TINYINT(1) NULL,
    `IsAzureADuser` TINYINT(1) NULL,
    `ShowIntro` TINYINT(1) NOT NULL DEFAULT 0,
    `MobileView` TINYINT(1) NOT NULL DEFAULT 0,
    `LastActivityDate` DATETIME NULL,
    `InActiveDate` DATETIME NULL,
    `ForgotPwdLinkDate` DATETIME NULL,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`UserId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstRole` (
    `RoleId` INT NOT NULL AUTO_INCREMENT,
    `RoleName` VARCHAR(100) NOT NULL,
    `RoleDescription` VARCHAR(500) NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    `IsDelete` TINYINT(1) NOT NULL DEFAULT 0,
    `IsSysRole` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`RoleId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstRoleMenu` (
    `RoleMenuId` INT NOT NULL,
    `RoleMenuCode` VARCHAR(100) NOT NULL,
    `RoleMenuDescription` VARCHAR(200) NULL,
    `ParentId` INT NULL,
    `IsWareHouse` TINYINT(1) NULL,
    PRIMARY KEY (`RoleMenuId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstRoleAuthorization` (
    `RoleAuthorizationId` INT NOT NULL AUTO_INCREMENT,
    `RoleId` INT NOT NULL,
    `RoleMenuId` INT NOT NULL,
    `View` TINYINT(1) NOT NULL DEFAULT 0,
    `New` TINYINT(1) NOT NULL DEFAULT 0,
    `Edit` TINYINT(1) NOT NULL DEFAULT 0,
    `Delete` TINYINT(1) NOT NULL DEFAULT 0,
    `Authorize` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`RoleAuthorizationId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstEmployeeImage` (
    `EmpImageId` INT NOT NULL AUTO_INCREMENT,
    `EmployeeCode` VARCHAR(50) NOT NULL,
    `Company` VARCHAR(50) NULL,
    `ServiceCenter` VARCHAR(50) NULL,
    `ImagePath` VARCHAR(500) NULL,
    `ImageData` LONGBLOB NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`EmpImageId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstApplicationConfiguration` (
    `ConfigurationId` INT NOT NULL AUTO_INCREMENT,
    `Key` VARCHAR(100) NOT NULL,
    `Value` TEXT NULL,
    `Description` VARCHAR(500) NULL,
    `GroupName` VARCHAR(100) NULL,
    `Company` VARCHAR(50) NOT NULL,
    `ValueType` VARCHAR(50) NULL,
    `DefaultValue` TEXT NULL,
    `IsEETSettings` TINYINT(1) NOT NULL DEFAULT 0,
    `OrderSequence` INT NOT NULL,
    `IsVisible` TINYINT(1) NOT NULL DEFAULT 1,
    `IsDefault` TINYINT(1) NOT NULL DEFAULT 0,
    `IsKeyVault` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`ConfigurationId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstIntroduction` (
    `IntroductionId` INT NOT NULL AUTO_INCREMENT,
    `Key` VARCHAR(100) NOT NULL,
    `ImageUrl` VARCHAR(500) NULL,
    `SortOrder` INT NOT NULL,
    `IsDelete` TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (`IntroductionId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstEnumData` (
    `EnumDataId` INT NOT NULL AUTO_INCREMENT,
    `Key` VARCHAR(100) NOT NULL,
    `Value` VARCHAR(200) NULL,
    `DisplayValue` VARCHAR(200) NULL,
    `DisplayOrder` INT NOT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (`EnumDataId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstCompanyAndServiceCenterDetail` (
    `CompanyAndServiceCenterDetailId` INT NOT NULL AUTO_INCREMENT,
    `UserId` INT NOT NULL,
    `Company` VARCHAR(50) NOT NULL,
    `ServiceCenter` VARCHAR(50) NOT NULL,
    `DefaultCompany` VARCHAR(50) NULL,
    `DefaultServiceCenter` VARCHAR(50) NOT NULL,
    `IsDelete` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NULL,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`CompanyAndServiceCenterDetailId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstAppVersions` (
    `AppVersionId` INT NOT NULL AUTO_INCREMENT,
    `AppPlatform` VARCHAR(50) NOT NULL,
    `VersionId` VARCHAR(50) NULL,
    `BuildNo` VARCHAR(50) NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    `UpdateWarning` TINYINT(1) NOT NULL DEFAULT 0,
    `UpdateMandatory` TINYINT(1) NOT NULL DEFAULT 0,
    `UpdateDate` DATETIME NOT NULL,
    `AppDownloadURL` VARCHAR(500) NULL,
    PRIMARY KEY (`AppVersionId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstApplicationImages` (
    `ApplicationImageId` INT NOT NULL AUTO_INCREMENT,
    `ImageName` VARCHAR(200) NOT NULL,
    `ImagePath` VARCHAR(500) NULL,
    PRIMARY KEY (`ApplicationImageId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstModule` (
    `ModuleId` SMALLINT NOT NULL,
    `ModuleName` VARCHAR(100) NOT NULL,
    `AppCode` VARCHAR(50) NULL,
    PRIMARY KEY (`ModuleId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstNotifFunctionalPoint` (
    `FunctionalPointNo` INT NOT NULL,
    `ModuleId` SMALLINT NOT NULL,
    `FunctionalPointCode` VARCHAR(100) NOT NULL,
    `FunctionalPointDescription` VARCHAR(500) NULL,
    `IsAllowForAbsentEqp` TINYINT(1) NOT NULL DEFAULT 0,
    `IsVisible` TINYINT(1) NOT NULL DEFAULT 1,
    `ErpActivityId` INT NOT NULL,
    PRIMARY KEY (`FunctionalPointNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstNotifAction` (
    `ActionId` INT NOT NULL,
    `ActionName` VARCHAR(100) NULL,
    PRIMARY KEY (`ActionId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstNotifSendTo` (
    `SendToId` INT NOT NULL,
    `SendToName` VARCHAR(100) NOT NULL,
    PRIMARY KEY (`SendToId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstFunctionalPointSendToMapping` (
    `FunctionalPointNo` INT NOT NULL,
    `SendToId` INT NOT NULL,
    `IsEnable` TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (`FunctionalPointNo`, `SendToId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstDeviceType` (
    `DeviceId` INT NOT NULL,
    `DeviceType` VARCHAR(100) NOT NULL,
    PRIMARY KEY (`DeviceId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstCulture` (
    `CultureCode` VARCHAR(20) NOT NULL,
    `CultureDesc` VARCHAR(100) NULL,
    `ERPLanguageCode` VARCHAR(20) NULL,
    `GMAPLanguageCode` VARCHAR(20) NULL,
    PRIMARY KEY (`CultureCode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstVendorMapping` (
    `VendorMappingID` INT NOT NULL AUTO_INCREMENT,
    `DeviceType` VARCHAR(100) NOT NULL,
    `Vendor` VARCHAR(100) NULL,
    PRIMARY KEY (`VendorMappingID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstEdition` (
    `EditionID` INT NOT NULL,
    `EditionCode` VARCHAR(50) NOT NULL,
    `EditionDesc` VARCHAR(200) NULL,
    PRIMARY KEY (`EditionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstCountry` (
    `CountryId` INT NOT NULL AUTO_INCREMENT,
    `CountryName` VARCHAR(100) NOT NULL,
    `DialingCode` VARCHAR(20) NULL,
    PRIMARY KEY (`CountryId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstMobileMenu` (
    `MobileMenuId` INT NOT NULL AUTO_INCREMENT,
    `MenuCode` VARCHAR(100) NOT NULL,
    `MenuDescription` VARCHAR(200) NULL,
    `MenuType` VARCHAR(50) NULL,
    `ActiveImage` VARCHAR(500) NULL,
    `InactiveImage` VARCHAR(500) NULL,
    `ShowTrnHistory` TINYINT(1) NOT NULL DEFAULT 0,
    `SortOrder` INT NOT NULL,
    `RoleMenuId` INT NULL,
    PRIMARY KEY (`MobileMenuId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstTransactionType` (
    `TransactionTypeId` INT NOT NULL,
    `TransactionTypeName` VARCHAR(100) NOT NULL,
    PRIMARY KEY (`TransactionTypeId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstIntegratorUrl` (
    `IntegratorUrlId` INT NOT NULL AUTO_INCREMENT,
    `Company` VARCHAR(50) NOT NULL,
    `ServiceName` VARCHAR(50) NOT NULL,
    `IntegratorType` VARCHAR(20) NOT NULL,
    `URL` VARCHAR(500) NOT NULL,
    PRIMARY KEY (`IntegratorUrlId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstApiClient` (
    `ApiClientId` INT NOT NULL AUTO_INCREMENT,
    `ClientId` VARCHAR(200) NOT NULL,
    `ClientSecretKey` VARCHAR(500) COLLATE utf8mb4_bin NOT NULL,
    `UserName` VARCHAR(256) NOT NULL,
    `Password` VARCHAR(512) NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (`ApiClientId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstAzureServiceSetup` (
    `AzureServiceSetupId` INT NOT NULL AUTO_INCREMENT,
    `ServiceName` VARCHAR(50) NOT NULL,
    `TenantID` VARCHAR(100) NULL,
    `ClientID` VARCHAR(100) NULL,
    `ClientSecretValue` VARCHAR(500) NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (`AzureServiceSetupId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstKeyVaultConfiguration` (
    `KeyVaultConfigurationId` INT NOT NULL AUTO_INCREMENT,
    `IsEnabled` TINYINT(1) NOT NULL DEFAULT 0,
    `KeyVaultUrl` VARCHAR(500) NULL,
    `TenantID` VARCHAR(100) NULL,
    `ClientID` VARCHAR(100) NULL,
    `ClientSecret` VARCHAR(500) NULL,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`KeyVaultConfigurationId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MstTemplateAttribute` (
    `TemplateAttributeId` INT NOT NULL AUTO_INCREMENT,
    `FunctionalPointNo` INT NOT NULL,
    `Type` VARCHAR(20) NOT NULL,
    `IsSummarized` TINYINT(1) NOT NULL DEFAULT 0,
    `AttributeValue` VARCHAR(200) NOT NULL,
    `AttributeText` VARCHAR(200) NULL,
    PRIMARY KEY (`TemplateAttributeId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TrnNotifSetup` (
    `NotifSetupId` INT NOT NULL AUTO_INCREMENT,
    `ModuleId` SMALLINT NOT NULL,
    `FunctionalPointId` INT NOT NULL,
    `IsDefault` TINYINT(1) NOT NULL DEFAULT 0,
    `Company` VARCHAR(50) NULL,
    `ServiceCenter` VARCHAR(50) NULL,
    `CountryCode` VARCHAR(20) NULL,
    `EmailGenTo` TEXT NULL,
    `EmailGenCc` TEXT NULL,
    `SmsgenTo` TEXT NULL,
    `SmsgenCc` TEXT NULL,
    `BuiltIn` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDelete` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NULL,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`NotifSetupId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TrnNotifSetupAdvanced` (
    `NotifSetupAdvId` INT NOT NULL AUTO_INCREMENT,
    `NotifSetupId` INT NOT NULL,
    `SendToId` INT NOT NULL,
    `Email` TINYINT(1) NOT NULL DEFAULT 0,
    `EmailTime` VARCHAR(20) NULL,
    `EmailIsSum` TINYINT(1) NOT NULL DEFAULT 0,
    `Sms` TINYINT(1) NOT NULL DEFAULT 0,
    `Smstime` VARCHAR(20) NULL,
    `SmsisSum` TINYINT(1) NOT NULL DEFAULT 0,
    `Push` TINYINT(1) NOT NULL DEFAULT 0,
    `PushTime` VARCHAR(20) NULL,
    `PushIsSum` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDelete` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NULL,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`NotifSetupAdvId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TrnNotifTemplateSetup` (
    `TemplateSetupId` INT NOT NULL AUTO_INCREMENT,
    `ModuleId` SMALLINT NOT NULL,
    `FunctionalPointNo` INT NOT NULL,
    `IsDefault` TINYINT(1) NOT NULL DEFAULT 0,
    `Culture` VARCHAR(20) NULL,
    `Company` VARCHAR(50) NULL,
    `ServiceCenter` VARCHAR(50) NULL,
    `Type` VARCHAR(20) NULL,
    `SendToId` INT NOT NULL,
    `DeviceId` INT NOT NULL,
    `IsSummarized` TINYINT(1) NOT NULL DEFAULT 0,
    `Subject` VARCHAR(500) NULL,
    `Body` LONGTEXT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
    `BuiltIn` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDelete` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NULL,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`TemplateSetupId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TrnSessionLog` (
    `SessionLogId` INT NOT NULL AUTO_INCREMENT,
    `UserName` VARCHAR(256) NULL,
    `CookieHash` VARCHAR(500) NULL,
    `Reason` VARCHAR(50) NULL,
    `BrowserDetails` VARCHAR(1000) NULL,
    `LoginIpaddress` VARCHAR(100) NULL,
    `LoginHostName` VARCHAR(256) NULL,
    `LoginStartTime` DATETIME NULL,
    `LogoutIpaddress` VARCHAR(100) NULL,
    `LogoutHostName` VARCHAR(256) NULL,
    `LoginEndTime` DATETIME NULL,
    PRIMARY KEY (`SessionLogId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TrnUserToken` (
    `UserTokenId` INT NOT NULL AUTO_INCREMENT,
    `UserId` INT NOT NULL,
    `JwtToken` TEXT NOT NULL,
    `CreatedDate` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (`UserTokenId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TrnTransaction` (
    `TransactionId` INT NOT NULL AUTO_INCREMENT,
    `TransactionOrderNo` VARCHAR(50) NULL,
    `ParentTransactionId` INT NULL,
    `UserId` INT NOT NULL,
    `TransactionTypeId` INT NOT NULL,
    `Company` INT NOT NULL,
    `Warehouse` VARCHAR(50) NULL,
    `TransactionData` LONGTEXT NULL,
    `PartsCount` INT NOT NULL,
    `TransactionStatus` VARCHAR(30) NULL,
    `ERPNotificationReceived` TINYINT(1) NULL,
    `ERPNotificationReceivedOn` DATETIME NULL,
    `TransactionVerifiedStatus` TINYINT(1) NULL,
    `TransactionVerifiedStatusOn` DATETIME NULL,
    `SuccessCount` INT NULL,
    `FailureCount` INT NULL,
    `RetryAttempted` TINYINT(1) NULL,
    `RetryAttemptedOn` DATETIME NULL,
    `RetrySuccessStatus` TINYINT(1) NULL,
    `CreatedBy` VARCHAR(256) NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    `ModifiedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    PRIMARY KEY (`TransactionId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TrnFailedTransaction` (
    `FailedTransactionId` INT NOT NULL AUTO_INCREMENT,
    `TransactionId` INT NOT NULL,
    `TransactionOrderNo` VARCHAR(50) NULL,
    `Part` VARCHAR(100) NULL,
    `ErrorMessage` TEXT NULL,
    `CreatedOn` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (`FailedTransactionId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
