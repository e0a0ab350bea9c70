-- Base rows for roles, companies and service centres: the service-centre paging keys, the receiving / vendor-part
-- switches that GetDefaultCompSerCenterUser keeps in line with the ERP's warehouse parameters, and the device vendor
-- mappings with the vendors to choose from (enum data keyed by device type). Re-runnable.
-- IsDefault as in 10_users.sql: 1 = one global value, 0 = a per-company setting (the "all" row is the company's template).

DELETE FROM `MstApplicationConfiguration` WHERE `Company` = 'all' AND `Key` IN
    ('ScRecordCount', 'ScSortBy', 'AllowOrderReceivingProcess', 'TransferAllowOrderReceivingProcess', 'LinkVendorPart');

INSERT INTO `MstApplicationConfiguration`
    (`Key`, `Value`, `Description`, `GroupName`, `Company`, `ValueType`, `DefaultValue`, `IsEETSettings`, `OrderSequence`, `IsVisible`, `IsDefault`, `CreatedBy`)
VALUES
    ('ScRecordCount', '10', 'Service centres per page in the service-centre picker', 'ServiceCenter', 'all', 'int', '10', 0, 1, 1, 1, 'system'),
    ('ScSortBy', 'asc', 'Order of the service-centre picker (asc / desc)', 'ServiceCenter', 'all', 'string', 'asc', 0, 2, 1, 1, 'system'),
    ('AllowOrderReceivingProcess', 'true', 'Receive against purchase orders (false when the ERP puts away straight to stock)', 'PutAway', 'all', 'bool', 'true', 0, 2, 1, 0, 'system'),
    ('LinkVendorPart', 'false', 'Link vendor part numbers while receiving (only with direct-to-stock put-away)', 'PutAway', 'all', 'bool', 'false', 0, 3, 1, 0, 'system'),
    ('TransferAllowOrderReceivingProcess', 'true', 'Receive branch transfers against their orders', 'BranchTransferReceipt', 'all', 'bool', 'true', 0, 2, 1, 0, 'system');

DELETE FROM `MstEnumData` WHERE `Key` IN ('BarcodeScanner', 'LabelPrinter', 'RFIDReader');

INSERT INTO `MstEnumData` (`Key`, `Value`, `DisplayValue`, `DisplayOrder`, `IsActive`) VALUES
    ('BarcodeScanner', 'Zebra', 'Zebra', 1, 1),
    ('BarcodeScanner', 'Honeywell', 'Honeywell', 2, 1),
    ('BarcodeScanner', 'Datalogic', 'Datalogic', 3, 1),
    ('LabelPrinter', 'Zebra', 'Zebra', 1, 1),
    ('LabelPrinter', 'Brother', 'Brother', 2, 1),
    ('RFIDReader', 'Zebra', 'Zebra', 1, 1),
    ('RFIDReader', 'Impinj', 'Impinj', 2, 1);

DELETE FROM `MstVendorMapping` WHERE `DeviceType` IN ('BarcodeScanner', 'LabelPrinter', 'RFIDReader');

INSERT INTO `MstVendorMapping` (`DeviceType`, `Vendor`) VALUES
    ('BarcodeScanner', 'Zebra'),
    ('LabelPrinter', 'Zebra'),
    ('RFIDReader', 'Impinj');
