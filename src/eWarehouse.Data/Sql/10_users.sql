-- Base rows for sign-in: the global configuration keys the web and mobile logins and the login page read (the
-- authentication switches, ValidationType, Version and WebAPIBase are in 60_config.sql), the login-page logo, the
-- super-admin role (RoleId 0) and a sample role, the role menus (IsWareHouse = the mobile warehouse screens), the
-- mobile menus and the transaction-history filters of the mobile app. Re-runnable.
-- IsDefault: 1 = one global value for every company; 0 = a per-company setting whose "all" row is the template a
-- company's own copy is made from (the ERP parameters and mobile feature flags).

SET SESSION sql_mode = CONCAT(@@SESSION.sql_mode, ',NO_AUTO_VALUE_ON_ZERO');

DELETE FROM `MstApplicationConfiguration` WHERE `Company` = 'all' AND `Key` IN
    ('ADLDAPPath', 'ADRoot', 'ADUserName', 'ADPassword', 'ADUserlimit', 'RootPath', 'ThumbLocalUrl', 'eInspectionLogoPath',
     'VersionCode', 'LMSCustomerCode', 'EnvironmentCode', 'IsOfflineFeatureEnabled', 'IsRFIDAvailable', 'EnableCycleCount',
     'EnableAddEquipment', 'eWarehousePutAwayParam', 'eWarehouseCycleCountParam', 'eWarehouseShippingPutAwayParam',
     'eWarehouseBranchTransferIssueParam', 'eWarehouseBranchTransferReceiptParam', 'eWarehouseLocationTransferParam');

INSERT INTO `MstApplicationConfiguration`
    (`Key`, `Value`, `Description`, `GroupName`, `Company`, `ValueType`, `DefaultValue`, `IsEETSettings`, `OrderSequence`, `IsVisible`, `IsDefault`, `CreatedBy`, `ModifiedOn`)
VALUES
    ('ADLDAPPath', 'LDAP://ad.ewarehouse.local/', 'LDAP path of the Active Directory', 'Authentication', 'all', 'string', 'LDAP://ad.ewarehouse.local/', 0, 10, 1, 1, 'system', NULL),
    ('ADRoot', 'DC=ewarehouse,DC=local', 'Directory root the user search starts from', 'Authentication', 'all', 'string', 'DC=ewarehouse,DC=local', 0, 11, 1, 1, 'system', NULL),
    ('ADUserName', '', 'Directory account that lists the users', 'Authentication', 'all', 'string', '', 0, 12, 1, 1, 'system', NULL),
    ('ADPassword', '', 'Password of the directory account (encrypted)', 'Authentication', 'all', 'password', '', 0, 13, 1, 1, 'system', NULL),
    ('ADUserlimit', '100', 'Most directory users one search lists', 'Authentication', 'all', 'int', '100', 0, 14, 1, 1, 'system', NULL),
    ('RootPath', '/var/lib/ewarehouse', 'Folder of the stored files (employee images under employeeImages)', 'General', 'all', 'string', '/var/lib/ewarehouse', 0, 10, 0, 1, 'system', NULL),
    ('ThumbLocalUrl', '/var/lib/ewarehouse', 'Folder the thumbnail service reads the application images from', 'General', 'all', 'string', '/var/lib/ewarehouse', 0, 11, 0, 1, 'system', NULL),
    ('eInspectionLogoPath', 'eWarehouseLogo', 'Application image shown on the login page (MstApplicationImages.ImageName)', 'General', 'all', 'string', 'eWarehouseLogo', 0, 12, 1, 1, 'system', '2026-01-15 00:00:00'),
    ('VersionCode', '100', 'Build number of the web application', 'General', 'all', 'string', '100', 0, 13, 0, 1, 'system', NULL),
    ('LMSCustomerCode', 'DEMO', 'Customer code at the licence service', 'Licence', 'all', 'string', 'DEMO', 0, 3, 0, 1, 'system', NULL),
    ('EnvironmentCode', 'DEV', 'Environment code at the licence service', 'Licence', 'all', 'string', 'DEV', 0, 4, 0, 1, 'system', NULL),
    ('IsOfflineFeatureEnabled', 'true', 'Mobile: work offline and sync later', 'Mobile', 'all', 'bool', 'true', 0, 1, 1, 0, 'system', NULL),
    ('IsRFIDAvailable', 'false', 'Mobile: scan with an RFID reader', 'Mobile', 'all', 'bool', 'false', 0, 2, 1, 0, 'system', NULL),
    ('EnableCycleCount', 'true', 'Mobile: cycle count screen', 'Mobile', 'all', 'bool', 'true', 0, 3, 1, 0, 'system', NULL),
    ('EnableAddEquipment', 'false', 'Mobile: add equipment screen', 'Mobile', 'all', 'bool', 'false', 0, 4, 1, 0, 'system', NULL),
    ('eWarehousePutAwayParam', '2', 'ERP put-away parameter (1 = put-away by the ERP)', 'PutAway', 'all', 'int', '2', 0, 1, 1, 0, 'system', NULL),
    ('eWarehouseCycleCountParam', '2', 'ERP cycle count parameter (1 = counted in the ERP)', 'CycleCount', 'all', 'int', '2', 0, 1, 1, 0, 'system', NULL),
    ('eWarehouseShippingPutAwayParam', '1', 'ERP shipping parameter (10 = shipped in the ERP)', 'Shipping', 'all', 'int', '1', 0, 1, 1, 0, 'system', NULL),
    ('eWarehouseBranchTransferIssueParam', '1', 'ERP branch transfer issue parameter (10 = issued in the ERP)', 'BranchTransferIssue', 'all', 'int', '1', 0, 1, 1, 0, 'system', NULL),
    ('eWarehouseBranchTransferReceiptParam', '2', 'ERP branch transfer receipt parameter (1 = received in the ERP)', 'BranchTransferReceipt', 'all', 'int', '2', 0, 1, 1, 0, 'system', NULL),
    ('eWarehouseLocationTransferParam', 'true', 'ERP location transfer enabled', 'LocationTransfer', 'all', 'string', 'true', 0, 1, 1, 0, 'system', NULL);

DELETE FROM `MstApplicationImages` WHERE `ImageName` = 'eWarehouseLogo';

INSERT INTO `MstApplicationImages` (`ImageName`, `ImagePath`) VALUES
    ('eWarehouseLogo', '\\ApplicationImages\\eWarehouseLogo.png');

-- Roles: 0 = super admin (system role); the sample role of warehouse operators.
DELETE FROM `MstRoleAuthorization` WHERE `RoleId` = 0
    OR `RoleId` IN (SELECT r.`RoleId` FROM `MstRole` r WHERE r.`RoleName` = 'Warehouse Operator');
DELETE FROM `MstRole` WHERE `RoleId` = 0 OR `RoleName` = 'Warehouse Operator';

INSERT INTO `MstRole` (`RoleId`, `RoleName`, `RoleDescription`, `IsActive`, `IsDelete`, `IsSysRole`, `CreatedBy`) VALUES
    (0, 'Super Admin', 'Every screen and every right', 1, 0, 1, 'system');
INSERT INTO `MstRole` (`RoleName`, `RoleDescription`, `IsActive`, `IsDelete`, `IsSysRole`, `CreatedBy`) VALUES
    ('Warehouse Operator', 'Works the warehouse screens of the mobile app', 1, 0, 0, 'system');
SET @operatorRole = LAST_INSERT_ID();

-- Role menus: the web screens, and the warehouse screens of the mobile app (IsWareHouse = 1) under "Warehouse".
DELETE FROM `MstRoleMenu` WHERE `RoleMenuId` BETWEEN 1 AND 26;

INSERT INTO `MstRoleMenu` (`RoleMenuId`, `RoleMenuCode`, `RoleMenuDescription`, `ParentId`, `IsWareHouse`) VALUES
    (1, 'Dashboard', 'Dashboard', NULL, 0),
    (2, 'Administration', 'Administration', NULL, 0),
    (3, 'Users', 'Users', 2, 0),
    (4, 'Roles', 'Roles', 2, 0),
    (5, 'CompanyServiceCenter', 'Companies and service centres', 2, 0),
    (6, 'Configuration', 'Configuration', 2, 0),
    (7, 'Localization', 'Localization', 2, 0),
    (8, 'NotificationSetup', 'Notification setup', 2, 0),
    (9, 'TemplateSetup', 'Template setup', 2, 0),
    (10, 'EmployeeImages', 'Employee images', 2, 0),
    (11, 'Transactions', 'Transactions', NULL, 0),
    (20, 'Warehouse', 'Warehouse', NULL, 1),
    (21, 'PurchaseReceiving', 'Purchase receiving', 20, 1),
    (22, 'CycleCount', 'Cycle count', 20, 1),
    (23, 'Shipment', 'Shipment', 20, 1),
    (24, 'BranchTransferIssue', 'Branch transfer issue', 20, 1),
    (25, 'BranchTransferReceipt', 'Branch transfer receipt', 20, 1),
    (26, 'LocationTransfer', 'Location transfer', 20, 1);

INSERT INTO `MstRoleAuthorization` (`RoleId`, `RoleMenuId`, `View`, `New`, `Edit`, `Delete`, `Authorize`, `CreatedBy`)
SELECT 0, m.`RoleMenuId`, 1, 1, 1, 1, 1, 'system' FROM `MstRoleMenu` m WHERE m.`RoleMenuId` BETWEEN 1 AND 26;

INSERT INTO `MstRoleAuthorization` (`RoleId`, `RoleMenuId`, `View`, `New`, `Edit`, `Delete`, `Authorize`, `CreatedBy`)
SELECT @operatorRole, m.`RoleMenuId`, 1, m.`IsWareHouse`, m.`IsWareHouse`, 0, 0, 'system' FROM `MstRoleMenu` m
WHERE m.`RoleMenuId` IN (1, 11) OR m.`RoleMenuId` BETWEEN 20 AND 26;

-- Mobile menus: the six transaction screens (shown by the role's view right on their role menu) and the feature
-- screens (no role menu; shown while their configuration flag is on; CycleCount also needs EnableCycleCount).
DELETE FROM `MstMobileMenu` WHERE `MenuCode` IN
    ('PurchaseReceiving', 'CycleCount', 'Shipment', 'BranchTransferIssue', 'BranchTransferReceipt', 'LocationTransfer', 'Offline', 'RFID', 'AddEquipment');

INSERT INTO `MstMobileMenu` (`MenuCode`, `MenuDescription`, `MenuType`, `ActiveImage`, `InactiveImage`, `ShowTrnHistory`, `SortOrder`, `RoleMenuId`) VALUES
    ('PurchaseReceiving', 'Purchase Receiving', 'Transaction', 'images/menu/purchase_receiving_active.png', 'images/menu/purchase_receiving.png', 1, 1, 21),
    ('CycleCount', 'Cycle Count', 'Transaction', 'images/menu/cycle_count_active.png', 'images/menu/cycle_count.png', 1, 2, 22),
    ('Shipment', 'Shipment', 'Transaction', 'images/menu/shipment_active.png', 'images/menu/shipment.png', 1, 3, 23),
    ('BranchTransferIssue', 'Branch Transfer Issue', 'Transaction', 'images/menu/transfer_issue_active.png', 'images/menu/transfer_issue.png', 1, 4, 24),
    ('BranchTransferReceipt', 'Branch Transfer Receipt', 'Transaction', 'images/menu/transfer_receipt_active.png', 'images/menu/transfer_receipt.png', 1, 5, 25),
    ('LocationTransfer', 'Location Transfer', 'Transaction', 'images/menu/location_transfer_active.png', 'images/menu/location_transfer.png', 1, 6, 26),
    ('Offline', 'Offline Sync', 'Feature', 'images/menu/offline_active.png', 'images/menu/offline.png', 0, 7, NULL),
    ('RFID', 'RFID Scan', 'Feature', 'images/menu/rfid_active.png', 'images/menu/rfid.png', 0, 8, NULL),
    ('AddEquipment', 'Add Equipment', 'Feature', 'images/menu/add_equipment_active.png', 'images/menu/add_equipment.png', 0, 9, NULL);

-- Transaction-history filters of the mobile app (values of TrnTransaction.TransactionStatus).
DELETE FROM `MstEnumData` WHERE `Key` IN ('TrnHistoryFilter', 'TrnHistoryFilterShipment');

INSERT INTO `MstEnumData` (`Key`, `Value`, `DisplayValue`, `DisplayOrder`, `IsActive`) VALUES
    ('TrnHistoryFilter', 'InProgress', 'In progress', 1, 1),
    ('TrnHistoryFilter', 'Completed', 'Completed', 2, 1),
    ('TrnHistoryFilter', 'Failed', 'Failed', 3, 1),
    ('TrnHistoryFilterShipment', 'InProgress', 'In progress', 1, 1),
    ('TrnHistoryFilterShipment', 'Completed', 'Shipped', 2, 1),
    ('TrnHistoryFilterShipment', 'Failed', 'Failed', 3, 1);
