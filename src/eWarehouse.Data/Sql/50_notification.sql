-- Base rows for notification and template setup: modules (0 = general, never listed; 1 = service order; 4 = user mails,
-- AppEnums.Module), their functional points (actions), the send-to roles and which of them each action allows,
-- device types for push templates, country dialling codes, the placeholders a template may use, and the NotifyBy
-- channels (lower-case values: the managers compare them with Type.ToLower()).
-- The user-mail templates (module 4, points 1, 2 and 6) are seeded by 15_useradmin.sql. Re-runnable.

DELETE FROM `MstModule` WHERE `ModuleId` IN (0, 1, 4);

INSERT INTO `MstModule` (`ModuleId`, `ModuleName`, `AppCode`) VALUES
    (0, 'General', 'GEN'),
    (1, 'Service Order', 'SO'),
    (4, 'User Mails', 'USR');

DELETE FROM `MstNotifFunctionalPoint` WHERE `FunctionalPointNo` IN (1, 2, 6, 11, 12, 13, 14);

INSERT INTO `MstNotifFunctionalPoint`
    (`FunctionalPointNo`, `ModuleId`, `FunctionalPointCode`, `FunctionalPointDescription`, `IsAllowForAbsentEqp`, `IsVisible`, `ErpActivityId`)
VALUES
    (1, 4, 'Account Created', 'An eWarehouse user account was created', 0, 1, 0),
    (2, 4, 'AD Account Created', 'A non-eWarehouse (Active Directory) user account was given access', 0, 1, 0),
    (6, 4, 'Forgot Password', 'A user asked for a password reset link', 0, 1, 0),
    (11, 1, 'Order Created', 'A service order was created', 0, 1, 0),
    (12, 1, 'Order Assigned', 'A service order was assigned to a technician', 0, 1, 0),
    (13, 1, 'Work Started', 'Work started on a service order', 1, 1, 10),
    (14, 1, 'Work Completed', 'Work on a service order was completed', 1, 1, 20);

DELETE FROM `MstNotifSendTo` WHERE `SendToId` IN (1, 2, 3, 4, 5);

INSERT INTO `MstNotifSendTo` (`SendToId`, `SendToName`) VALUES
    (1, 'User'),
    (2, 'Supervisor'),
    (3, 'General To'),
    (4, 'General Cc'),
    (5, 'Customer');

DELETE FROM `MstFunctionalPointSendToMapping` WHERE `FunctionalPointNo` IN (1, 2, 6, 11, 12, 13, 14);

INSERT INTO `MstFunctionalPointSendToMapping` (`FunctionalPointNo`, `SendToId`, `IsEnable`) VALUES
    (1, 1, 1), (1, 2, 0), (1, 3, 1), (1, 4, 1), (1, 5, 0),
    (2, 1, 1), (2, 2, 0), (2, 3, 1), (2, 4, 1), (2, 5, 0),
    (6, 1, 1), (6, 2, 0), (6, 3, 0), (6, 4, 0), (6, 5, 0),
    (11, 1, 0), (11, 2, 1), (11, 3, 1), (11, 4, 1), (11, 5, 1),
    (12, 1, 1), (12, 2, 1), (12, 3, 1), (12, 4, 1), (12, 5, 0),
    (13, 1, 0), (13, 2, 1), (13, 3, 1), (13, 4, 1), (13, 5, 1),
    (14, 1, 0), (14, 2, 1), (14, 3, 1), (14, 4, 1), (14, 5, 1);

DELETE FROM `MstDeviceType` WHERE `DeviceId` IN (1, 2);

INSERT INTO `MstDeviceType` (`DeviceId`, `DeviceType`) VALUES
    (1, 'Android'),
    (2, 'iOS');

DELETE FROM `MstCountry` WHERE `CountryId` IN (1, 2, 3, 4, 5, 6);

INSERT INTO `MstCountry` (`CountryId`, `CountryName`, `DialingCode`) VALUES
    (1, 'Sweden', '+46'),
    (2, 'Latvia', '+371'),
    (3, 'Estonia', '+372'),
    (4, 'Finland', '+358'),
    (5, 'United Kingdom', '+44'),
    (6, 'United States', '+1');

DELETE FROM `MstTemplateAttribute` WHERE `FunctionalPointNo` IN (1, 2, 6, 11, 12, 13, 14);

INSERT INTO `MstTemplateAttribute` (`FunctionalPointNo`, `Type`, `IsSummarized`, `AttributeValue`, `AttributeText`) VALUES
    (1, 'email', 0, '{UserName}', 'User name'),
    (1, 'email', 0, '{EmployeeName}', 'Employee name'),
    (1, 'email', 0, '{URL}', 'Sign-in link'),
    (2, 'email', 0, '{UserName}', 'User name'),
    (2, 'email', 0, '{EmployeeName}', 'Employee name'),
    (2, 'email', 0, '{URL}', 'Sign-in link'),
    (6, 'email', 0, '{UserName}', 'User name'),
    (6, 'email', 0, '{EmployeeName}', 'Employee name'),
    (6, 'email', 0, '{URL}', 'Password reset link'),
    (6, 'email', 0, '{ExpiryHours}', 'Hours the link stays valid'),
    (11, 'email', 0, '{OrderNo}', 'Service order number'),
    (11, 'email', 0, '{Customer}', 'Customer'),
    (11, 'email', 1, '{OrderCount}', 'Number of orders'),
    (11, 'email', 1, '{OrderList}', 'Order list'),
    (11, 'sms', 0, '{OrderNo}', 'Service order number'),
    (12, 'email', 0, '{OrderNo}', 'Service order number'),
    (12, 'email', 0, '{Technician}', 'Technician'),
    (12, 'sms', 0, '{OrderNo}', 'Service order number'),
    (12, 'push', 0, '{OrderNo}', 'Service order number'),
    (13, 'email', 0, '{OrderNo}', 'Service order number'),
    (13, 'email', 0, '{Technician}', 'Technician'),
    (14, 'email', 0, '{OrderNo}', 'Service order number'),
    (14, 'email', 0, '{Technician}', 'Technician'),
    (14, 'email', 1, '{OrderCount}', 'Number of orders'),
    (14, 'email', 1, '{OrderList}', 'Order list');

DELETE FROM `MstEnumData` WHERE `Key` = 'NotifyBy';

INSERT INTO `MstEnumData` (`Key`, `Value`, `DisplayValue`, `DisplayOrder`, `IsActive`) VALUES
    ('NotifyBy', 'email', 'Email', 1, 1),
    ('NotifyBy', 'sms', 'SMS', 2, 1),
    ('NotifyBy', 'push', 'Push', 3, 1);
