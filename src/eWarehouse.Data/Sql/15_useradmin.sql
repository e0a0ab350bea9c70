-- Base rows for user administration: editions, the mail (SMTP) settings, password reset, URL shortening, licence
-- check and eTools sync keys, and the user mails (module 4 = UserApprovalMail; functional points 1 account created,
-- 2 directory account created, 6 forgot password). Their placeholders ({UserName}, {EmployeeName}, {URL}, {ExpiryHours})
-- are the template attributes of 50_notification.sql; NotificationManager fills them. Re-runnable.

INSERT IGNORE INTO `MstEdition` (`EditionID`, `EditionCode`, `EditionDesc`) VALUES
    (1, 'STD', 'Standard'),
    (2, 'PRO', 'Professional'),
    (3, 'ENT', 'Enterprise');

DELETE FROM `MstApplicationConfiguration` WHERE `Company` = 'all' AND `Key` IN
    ('SMTPHost', 'SMTPPort', 'IsSSL', 'FromEmail', 'SMTPUserName', 'SMTPPassword', 'ForgetPasswordUrl', 'ForgotLinkExpHrs',
     'UseTinyURL', 'TinyURLApi', 'ProductCode', 'LMSApi', 'eToolsUtilEmpNameArg', 'eToolsUtilPath');

INSERT INTO `MstApplicationConfiguration`
    (`Key`, `Value`, `Description`, `GroupName`, `Company`, `ValueType`, `DefaultValue`, `IsEETSettings`, `OrderSequence`, `IsVisible`, `IsDefault`, `CreatedBy`)
VALUES
    ('SMTPHost', 'localhost', 'SMTP server of the outgoing mail', 'EmailSettings', 'all', 'string', 'localhost', 0, 1, 1, 1, 'system'),
    ('SMTPPort', '25', 'SMTP port', 'EmailSettings', 'all', 'int', '25', 0, 2, 1, 1, 'system'),
    ('IsSSL', 'false', 'Use SSL towards the SMTP server', 'EmailSettings', 'all', 'bool', 'false', 0, 3, 1, 1, 'system'),
    ('FromEmail', 'noreply@ewarehouse.local', 'Sender address of the mails', 'EmailSettings', 'all', 'string', 'noreply@ewarehouse.local', 0, 4, 1, 1, 'system'),
    ('SMTPUserName', '', 'SMTP login (empty: none)', 'EmailSettings', 'all', 'string', '', 0, 5, 1, 1, 'system'),
    ('SMTPPassword', '', 'SMTP password (encrypted)', 'EmailSettings', 'all', 'password', '', 0, 6, 1, 1, 'system'),
    ('ForgetPasswordUrl', 'http://localhost/Account/ResetPassword', 'Page that sets a new password', 'Password', 'all', 'string', 'http://localhost/Account/ResetPassword', 0, 1, 1, 1, 'system'),
    ('ForgotLinkExpHrs', '24', 'Hours a password reset link stays valid', 'Password', 'all', 'int', '24', 0, 2, 1, 1, 'system'),
    ('UseTinyURL', 'false', 'Shorten the links in mails through TinyURL', 'Password', 'all', 'bool', 'false', 0, 3, 1, 1, 'system'),
    ('TinyURLApi', 'https://api.tinyurl.com/create', 'TinyURL API that shortens a link', 'Password', 'all', 'string', 'https://api.tinyurl.com/create', 0, 4, 1, 1, 'system'),
    ('ProductCode', 'EWH', 'Product code of eWarehouse at the licence service', 'Licence', 'all', 'string', 'EWH', 0, 1, 0, 1, 'system'),
    ('LMSApi', 'http://localhost/LMS/api/License/Validate', 'Licence service (LMS) that validates a user licence', 'Licence', 'all', 'string', 'http://localhost/LMS/api/License/Validate', 0, 2, 0, 1, 'system'),
    ('eToolsUtilEmpNameArg', 'SyncEmployeeName', 'Argument of the eTools utility that syncs employee names', 'eTools', 'all', 'string', 'SyncEmployeeName', 0, 1, 0, 1, 'system'),
    ('eToolsUtilPath', 'stubs/etools/etools-sync.sh', 'Path of the eTools sync utility', 'eTools', 'all', 'string', 'stubs/etools/etools-sync.sh', 0, 2, 0, 1, 'system');

DELETE FROM `TrnNotifTemplateSetup` WHERE `ModuleId` = 4 AND `FunctionalPointNo` IN (1, 2, 6) AND `BuiltIn` = 1;

INSERT INTO `TrnNotifTemplateSetup`
    (`ModuleId`, `FunctionalPointNo`, `IsDefault`, `Culture`, `Company`, `ServiceCenter`, `Type`, `SendToId`, `DeviceId`, `IsSummarized`,
     `Subject`, `Body`, `IsActive`, `BuiltIn`, `IsDelete`, `CreatedBy`, `CreatedOn`)
VALUES
    (4, 1, 1, 'en-US', 'All', 'All', 'email', 1, 0, 0, 'Your eWarehouse account {UserName}',
     '<p>Dear {EmployeeName},</p><p>An eWarehouse account with the user name <b>{UserName}</b> has been created for you.</p><p>Set your password here: <a href="{URL}">{URL}</a></p>',
     1, 1, 0, 'system', NOW()),
    (4, 2, 1, 'en-US', 'All', 'All', 'email', 1, 0, 0, 'Your eWarehouse account {UserName}',
     '<p>Dear {EmployeeName},</p><p>An eWarehouse account has been created for your network user <b>{UserName}</b>. Sign in with your network password.</p>',
     1, 1, 0, 'system', NOW()),
    (4, 6, 1, 'en-US', 'All', 'All', 'email', 1, 0, 0, 'Reset your eWarehouse password',
     '<p>Dear {EmployeeName},</p><p>A new password was asked for the user <b>{UserName}</b>. Set it here: <a href="{URL}">{URL}</a></p><p>The link is valid for {ExpiryHours} hours.</p>',
     1, 1, 0, 'system', NOW());
