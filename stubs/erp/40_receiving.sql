-- Stand-in for the ERP database, receiving: the item master (ErpPart), bins per company and warehouse (ErpBin), items per
-- warehouse with their default bin (ErpItemWarehouse), purchase orders, inbound branch-transfer orders, vendor part numbers,
-- and the outcome tables that the ERP integrator stand-in (stubs/StandIns/IntegratorStandIn.cs) writes for each posted transaction.
CREATE TABLE IF NOT EXISTS ErpPart (
    Company INT NOT NULL,
    Part VARCHAR(50) NOT NULL,
    Suffix VARCHAR(10) NOT NULL DEFAULT '',
    Item VARCHAR(60) NOT NULL,
    Description VARCHAR(200) NOT NULL,
    InventoryUnit VARCHAR(10) NOT NULL,
    InventoryUnitDesc VARCHAR(50) NOT NULL,
    RoundingFactor DOUBLE NOT NULL DEFAULT 1,
    PRIMARY KEY (Company, Part)
);

CREATE TABLE IF NOT EXISTS ErpBin (
    Company INT NOT NULL,
    Warehouse VARCHAR(20) NOT NULL,
    Location VARCHAR(30) NOT NULL,
    PRIMARY KEY (Company, Warehouse, Location)
);

CREATE TABLE IF NOT EXISTS ErpItemWarehouse (
    Company INT NOT NULL,
    Warehouse VARCHAR(20) NOT NULL,
    Part VARCHAR(50) NOT NULL,
    DefaultBin VARCHAR(30) NULL,
    PRIMARY KEY (Company, Warehouse, Part)
);

CREATE TABLE IF NOT EXISTS ErpPurchaseOrder (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    Warehouse VARCHAR(20) NOT NULL,
    Vendor VARCHAR(30) NOT NULL,
    SupplierOrderNo VARCHAR(30) NULL,
    OrderDate DATE NOT NULL,
    PRIMARY KEY (Company, OrderNo)
);

CREATE TABLE IF NOT EXISTS ErpPurchaseOrderLine (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    LineNo INT NOT NULL,
    Part VARCHAR(50) NOT NULL,
    OrderedQty DOUBLE NOT NULL,
    ReceivedQty DOUBLE NOT NULL DEFAULT 0,
    PRIMARY KEY (Company, OrderNo, LineNo)
);

-- Branch transfers shipped from another warehouse and awaiting receipt in ToWarehouse.
CREATE TABLE IF NOT EXISTS ErpInboundTransfer (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    FromWarehouse VARCHAR(20) NOT NULL,
    ToWarehouse VARCHAR(20) NOT NULL,
    ShippedOn DATE NOT NULL,
    PRIMARY KEY (Company, OrderNo)
);

CREATE TABLE IF NOT EXISTS ErpInboundTransferLine (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    LineNo INT NOT NULL,
    Part VARCHAR(50) NOT NULL,
    ShippedQty DOUBLE NOT NULL,
    ReceivedQty DOUBLE NOT NULL DEFAULT 0,
    PRIMARY KEY (Company, OrderNo, LineNo)
);

-- A vendor's own part number for one of our parts.
CREATE TABLE IF NOT EXISTS ErpVendorPartMapping (
    Company INT NOT NULL,
    Vendor VARCHAR(30) NOT NULL,
    VendorPart VARCHAR(50) NOT NULL,
    Part VARCHAR(50) NOT NULL,
    PRIMARY KEY (Company, Vendor, VendorPart)
);

-- What the integrator made of each posted transaction, and the lines it could not book.
CREATE TABLE IF NOT EXISTS IntegratorTransaction (
    TransactionOrderNo VARCHAR(30) PRIMARY KEY,
    TransactionTypeId INT,
    Company INT,
    Warehouse VARCHAR(20),
    SuccessCount INT,
    FailureCount INT,
    ProcessedOn DATETIME
);

CREATE TABLE IF NOT EXISTS IntegratorFailedLine (
    FailedLineId INT AUTO_INCREMENT PRIMARY KEY,
    TransactionOrderNo VARCHAR(30),
    Part VARCHAR(50),
    ErrrorMessage VARCHAR(500)
);

DELETE FROM ErpPart WHERE (Company, Part) IN ((100, 'BRK-100'), (100, 'FLT-200'), (100, 'BLT-300'), (100, 'LMP-400'), (100, 'HSE-500'), (200, 'BRK-100'), (200, 'PMP-600'));
INSERT INTO ErpPart (Company, Part, Suffix, Item, Description, InventoryUnit, InventoryUnitDesc, RoundingFactor) VALUES
(100, 'BRK-100', 'A', 'BRK-100-A', 'Brake pad set', 'SET', 'Set', 1),
(100, 'FLT-200', '', 'FLT-200', 'Oil filter', 'PCS', 'Pieces', 1),
(100, 'BLT-300', 'B', 'BLT-300-B', 'V-belt 13x1000', 'PCS', 'Pieces', 1),
(100, 'LMP-400', '', 'LMP-400', 'Headlamp bulb H7', 'PCS', 'Pieces', 1),
(100, 'HSE-500', '', 'HSE-500', 'Hydraulic hose', 'M', 'Metre', 0.5),
(200, 'BRK-100', 'A', 'BRK-100-A', 'Brake pad set', 'SET', 'Set', 1),
(200, 'PMP-600', '', 'PMP-600', 'Water pump', 'PCS', 'Pieces', 1);

DELETE FROM ErpBin WHERE Company IN (100, 200) AND Location IN ('A-01-01', 'A-01-02', 'A-02-01', 'B-01-01', 'RCV-01', 'N-01-01', 'N-01-02', 'RCV-02', 'S-01-01', 'R-01-01', 'R-01-02', 'T-01-01');
INSERT INTO ErpBin (Company, Warehouse, Location) VALUES
(100, 'W01', 'A-01-01'), (100, 'W01', 'A-01-02'), (100, 'W01', 'A-02-01'), (100, 'W01', 'B-01-01'), (100, 'W01', 'RCV-01'),
(100, 'W02', 'N-01-01'), (100, 'W02', 'N-01-02'), (100, 'W02', 'RCV-02'),
(100, 'W03', 'S-01-01'),
(200, 'W10', 'R-01-01'), (200, 'W10', 'R-01-02'),
(200, 'W11', 'T-01-01');

DELETE FROM ErpItemWarehouse WHERE Company IN (100, 200) AND Part IN ('BRK-100', 'FLT-200', 'BLT-300', 'LMP-400', 'HSE-500', 'PMP-600');
INSERT INTO ErpItemWarehouse (Company, Warehouse, Part, DefaultBin) VALUES
(100, 'W01', 'BRK-100', 'A-01-01'), (100, 'W01', 'FLT-200', 'A-01-02'), (100, 'W01', 'BLT-300', 'A-02-01'),
(100, 'W01', 'HSE-500', 'B-01-01'), (100, 'W01', 'LMP-400', 'B-01-01'),
(100, 'W02', 'LMP-400', 'N-01-01'), (100, 'W02', 'HSE-500', 'N-01-02'),
(100, 'W03', 'BRK-100', 'S-01-01'),
(200, 'W10', 'BRK-100', 'R-01-01'), (200, 'W10', 'PMP-600', 'R-01-02'),
(200, 'W11', 'PMP-600', 'T-01-01');

DELETE FROM ErpPurchaseOrder WHERE OrderNo IN ('PO-1001', 'PO-1002', 'PO-2001');
DELETE FROM ErpPurchaseOrderLine WHERE OrderNo IN ('PO-1001', 'PO-1002', 'PO-2001');
INSERT INTO ErpPurchaseOrder (Company, OrderNo, Warehouse, Vendor, SupplierOrderNo, OrderDate) VALUES
(100, 'PO-1001', 'W01', 'V-ACME', 'SO-77001', '2024-03-04'),
(100, 'PO-1002', 'W02', 'V-BOLT', 'SO-88120', '2024-03-06'),
(200, 'PO-2001', 'W10', 'V-ACME', 'SO-77045', '2024-03-07');
INSERT INTO ErpPurchaseOrderLine (Company, OrderNo, LineNo, Part, OrderedQty, ReceivedQty) VALUES
(100, 'PO-1001', 10, 'BRK-100', 20, 0),
(100, 'PO-1001', 20, 'FLT-200', 50, 10),
(100, 'PO-1001', 30, 'BLT-300', 5, 5),
(100, 'PO-1002', 10, 'LMP-400', 100, 0),
(200, 'PO-2001', 10, 'BRK-100', 10, 0),
(200, 'PO-2001', 20, 'PMP-600', 4, 0);

DELETE FROM ErpInboundTransfer WHERE OrderNo IN ('BT-5001', 'BT-6001');
DELETE FROM ErpInboundTransferLine WHERE OrderNo IN ('BT-5001', 'BT-6001');
INSERT INTO ErpInboundTransfer (Company, OrderNo, FromWarehouse, ToWarehouse, ShippedOn) VALUES
(100, 'BT-5001', 'W02', 'W01', '2024-03-08'),
(200, 'BT-6001', 'W11', 'W10', '2024-03-09');
INSERT INTO ErpInboundTransferLine (Company, OrderNo, LineNo, Part, ShippedQty, ReceivedQty) VALUES
(100, 'BT-5001', 10, 'HSE-500', 12, 0),
(100, 'BT-5001', 20, 'LMP-400', 6, 0),
(200, 'BT-6001', 10, 'PMP-600', 2, 0);

DELETE FROM ErpVendorPartMapping WHERE Vendor IN ('V-ACME', 'V-BOLT');
INSERT INTO ErpVendorPartMapping (Company, Vendor, VendorPart, Part) VALUES
(100, 'V-ACME', 'AC-BP-9', 'BRK-100'),
(100, 'V-ACME', 'AC-OF-22', 'FLT-200'),
(100, 'V-BOLT', 'BL-H7', 'LMP-400'),
(200, 'V-ACME', 'AC-BP-9', 'BRK-100');

DELIMITER $$

-- Parts on open lines (ordered > received) of the warehouse's purchase orders; OrderSelection, when given, is one order number.
DROP PROCEDURE IF EXISTS GetPartsForReceipting $$
CREATE PROCEDURE GetPartsForReceipting(IN Part VARCHAR(100), IN Warehouse VARCHAR(50), IN Company VARCHAR(20), IN OrderSelection VARCHAR(100))
BEGIN
    SELECT DISTINCT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpPurchaseOrder po
    JOIN ErpPurchaseOrderLine l ON l.Company = po.Company AND l.OrderNo = po.OrderNo
    JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part
    WHERE po.Company = Company AND po.Warehouse = Warehouse AND l.OrderedQty > l.ReceivedQty
      AND (IFNULL(OrderSelection, '') = '' OR po.OrderNo = OrderSelection)
      AND p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')
    ORDER BY p.Part;
END $$

-- As GetPartsForReceipting, and the search text also matches the order vendor's own part numbers for the parts.
DROP PROCEDURE IF EXISTS CheckGetVendorMappingPartsForReceipting $$
CREATE PROCEDURE CheckGetVendorMappingPartsForReceipting(IN Part VARCHAR(100), IN Warehouse VARCHAR(50), IN Company VARCHAR(20), IN OrderSelection VARCHAR(100))
BEGIN
    SELECT DISTINCT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpPurchaseOrder po
    JOIN ErpPurchaseOrderLine l ON l.Company = po.Company AND l.OrderNo = po.OrderNo
    JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part
    WHERE po.Company = Company AND po.Warehouse = Warehouse AND l.OrderedQty > l.ReceivedQty
      AND (IFNULL(OrderSelection, '') = '' OR po.OrderNo = OrderSelection)
      AND (p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')
           OR EXISTS (SELECT 1 FROM ErpVendorPartMapping m
                      WHERE m.Company = po.Company AND m.Vendor = po.Vendor AND m.Part = p.Part
                        AND m.VendorPart LIKE CONCAT('%', IFNULL(Part, ''), '%')))
    ORDER BY p.Part;
END $$

-- Parts on open lines of the branch transfers coming into the warehouse; OrderSelection, when given, is one order number.
DROP PROCEDURE IF EXISTS GetPartsForBranchTransferReceipting $$
CREATE PROCEDURE GetPartsForBranchTransferReceipting(IN Part VARCHAR(100), IN Warehouse VARCHAR(50), IN Company VARCHAR(20), IN OrderSelection VARCHAR(100))
BEGIN
    SELECT DISTINCT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpInboundTransfer t
    JOIN ErpInboundTransferLine l ON l.Company = t.Company AND l.OrderNo = t.OrderNo
    JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part
    WHERE t.Company = Company AND t.ToWarehouse = Warehouse AND l.ShippedQty > l.ReceivedQty
      AND (IFNULL(OrderSelection, '') = '' OR t.OrderNo = OrderSelection)
      AND p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')
    ORDER BY p.Part;
END $$

-- The company's bin locations (all warehouses), one page (PageIndex from 1): containing SearchCriteria, or equal to it when
-- ExactMatch is true/1/Y.
DROP PROCEDURE IF EXISTS GetBinLocations $$
CREATE PROCEDURE GetBinLocations(IN Company VARCHAR(20), IN SearchCriteria VARCHAR(100), IN PageIndex INT, IN PageSize INT, IN ExactMatch VARCHAR(20))
BEGIN
    DECLARE vExact BOOLEAN DEFAULT UPPER(IFNULL(ExactMatch, '')) IN ('TRUE', '1', 'Y', 'YES');
    DECLARE vOffset INT DEFAULT (GREATEST(IFNULL(PageIndex, 1), 1) - 1) * PageSize;
    SELECT b.RowNum, b.Location FROM (
        SELECT CAST(ROW_NUMBER() OVER (ORDER BY d.Location) AS SIGNED) AS RowNum, d.Location
        FROM (SELECT DISTINCT e.Location FROM ErpBin e
              WHERE e.Company = Company
                AND (( vExact AND e.Location = SearchCriteria)
                  OR (NOT vExact AND e.Location LIKE CONCAT('%', IFNULL(SearchCriteria, ''), '%')))) d
    ) b
    WHERE b.RowNum > vOffset AND b.RowNum <= vOffset + PageSize
    ORDER BY b.RowNum;
END $$

-- The item master of the warehouse, one page (PageIndex from 1): parts containing Part, or equal to it when ExactMatch is true/1/Y.
DROP PROCEDURE IF EXISTS GetMasterPartsForVendorMapping $$
CREATE PROCEDURE GetMasterPartsForVendorMapping(IN Company VARCHAR(20), IN Part VARCHAR(100), IN Warehouse VARCHAR(50), IN PageIndex INT, IN PageSize INT, IN ExactMatch VARCHAR(20))
BEGIN
    DECLARE vExact BOOLEAN DEFAULT UPPER(IFNULL(ExactMatch, '')) IN ('TRUE', '1', 'Y', 'YES');
    DECLARE vOffset INT DEFAULT (GREATEST(IFNULL(PageIndex, 1), 1) - 1) * PageSize;
    SELECT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpItemWarehouse iw
    JOIN ErpPart p ON p.Company = iw.Company AND p.Part = iw.Part
    WHERE iw.Company = Company AND iw.Warehouse = Warehouse
      AND ((vExact AND p.Part = Part) OR (NOT vExact AND p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')))
    ORDER BY p.Part
    LIMIT vOffset, PageSize;
END $$

DELIMITER ;
