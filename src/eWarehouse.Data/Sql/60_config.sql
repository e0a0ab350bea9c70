-- Base rows for the application configuration: the start-up and login settings that AppConfigManager hands to the
-- web and mobile apps, the dropdown options of the settings screen, the introduction screens (their Keys are
-- localization keys, see 30_localization.sql) and the app versions the mobile app checks. Re-runnable.

DELETE FROM `MstApplicationConfiguration` WHERE `Company` = 'all' AND `Key` IN
    ('EnableADAuthentication', 'EnableAzureADAuthentication', 'CheckUserSessionExists', 'ValidationType', 'ShowPassword', 'MessageDelay',
     'UsePrincipleName', 'IsAnalyticsEnabled', 'GoogleAnalyticServices', 'Version', 'CacheTimeOut', 'WebAPIBase');

INSERT INTO `MstApplicationConfiguration`
    (`Key`, `Value`, `Description`, `GroupName`, `Company`, `ValueType`, `DefaultValue`, `IsEETSettings`, `OrderSequence`, `IsVisible`, `IsDefault`, `CreatedBy`)
VALUES
    ('EnableADAuthentication', 'false', 'Sign in through Active Directory', 'Authentication', 'all', 'bool', 'false', 0, 1, 1, 1, 'system'),
    ('EnableAzureADAuthentication', 'false', 'Sign in through Azure AD', 'Authentication', 'all', 'bool', 'false', 0, 2, 1, 1, 'system'),
    ('ValidationType', 'SAMAccountName', 'Directory attribute the user name is matched against', 'Authentication', 'all', 'string', 'SAMAccountName', 0, 3, 1, 1, 'system'),
    ('UsePrincipleName', 'false', 'Sign in with the user principal name', 'Authentication', 'all', 'bool', 'false', 0, 4, 1, 1, 'system'),
    ('CheckUserSessionExists', 'false', 'Warn when the user is signed in elsewhere', 'Authentication', 'all', 'bool', 'false', 0, 5, 1, 1, 'system'),
    ('ShowPassword', 'true', 'Show the password-reveal button on the login page', 'Authentication', 'all', 'bool', 'true', 0, 6, 1, 1, 'system'),
    ('MessageDelay', '3000', 'Milliseconds a message stays on screen', 'General', 'all', 'int', '3000', 0, 1, 1, 1, 'system'),
    ('CacheTimeOut', '30', 'Minutes the apps keep cached data', 'General', 'all', 'int', '30', 0, 2, 1, 1, 'system'),
    ('Version', '1.0.0', 'Version of the web application', 'General', 'all', 'string', '1.0.0', 0, 3, 0, 1, 'system'),
    ('WebAPIBase', 'http://localhost:5000/', 'Base URL of the web API, ending in /', 'General', 'all', 'string', 'http://localhost:5000/', 0, 4, 1, 1, 'system'),
    ('IsAnalyticsEnabled', 'false', 'Send usage data to Google Analytics', 'Analytics', 'all', 'bool', 'false', 0, 1, 1, 1, 'system'),
    ('GoogleAnalyticServices', '', 'Google Analytics measurement id', 'Analytics', 'all', 'string', '', 0, 2, 1, 1, 'system');

DELETE FROM `MstEnumData` WHERE `Key` IN ('ValidationType');

INSERT INTO `MstEnumData` (`Key`, `Value`, `DisplayValue`, `DisplayOrder`, `IsActive`) VALUES
    ('ValidationType', 'SAMAccountName', 'SAM account name', 1, 1),
    ('ValidationType', 'UserPrincipalName', 'User principal name', 2, 1);

DELETE FROM `MstIntroduction` WHERE `Key` IN ('IntroScreen1', 'IntroScreen2', 'IntroScreen3');

INSERT INTO `MstIntroduction` (`Key`, `ImageUrl`, `SortOrder`, `IsDelete`) VALUES
    ('IntroScreen1', 'Images/Intro/intro1.png', 1, 0),
    ('IntroScreen2', 'Images/Intro/intro2.png', 2, 0),
    ('IntroScreen3', 'Images/Intro/intro3.png', 3, 0);

DELETE FROM `MstAppVersions` WHERE `AppPlatform` IN ('Android', 'iOS');

INSERT INTO `MstAppVersions` (`AppPlatform`, `VersionId`, `BuildNo`, `IsActive`, `UpdateWarning`, `UpdateMandatory`, `UpdateDate`, `AppDownloadURL`) VALUES
    ('Android', '1.0.0', '100', 1, 0, 0, '2026-01-15 00:00:00', 'https://play.google.com/store/apps/details?id=com.ewarehouse.app'),
    ('iOS', '1.0.0', '100', 1, 0, 0, '2026-01-15 00:00:00', 'https://apps.apple.com/app/ewarehouse/id0000000000');
