-- Stand-in for the ERP database, shipping and transfers: picked shipment orders and their lines, picked branch-transfer
-- issue orders and their lines, the stock per bin (location transfer), and cycle-count orders with their count lines.
-- Parts and bins are the item master and bins of stubs/erp/40_receiving.sql (ErpPart, ErpBin, ErpItemWarehouse).
-- The ERP integrator stand-in (stubs/StandIns/IntegratorStandIn.Transfers.cs) books confirmations into these tables.
DROP TABLE IF EXISTS ErpShipmentOrder;
DROP TABLE IF EXISTS ErpShipmentLine;
DROP TABLE IF EXISTS ErpTransferIssueOrder;
DROP TABLE IF EXISTS ErpTransferIssueLine;
DROP TABLE IF EXISTS ErpStock;
DROP TABLE IF EXISTS ErpCycleCountOrder;
DROP TABLE IF EXISTS ErpCycleCountLine;

-- A customer order (one set of it) whose lines are picked in Warehouse and wait to be shipped.
CREATE TABLE ErpShipmentOrder (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    OrderSet INT NOT NULL,
    Warehouse VARCHAR(20) NOT NULL,
    Origin VARCHAR(20) NOT NULL,
    Customer VARCHAR(100) NOT NULL,
    OrderDate DATE NOT NULL,
    Weight DOUBLE NOT NULL,
    WeightUnit VARCHAR(10) NOT NULL,
    PRIMARY KEY (Company, OrderNo, OrderSet)
);

CREATE TABLE ErpShipmentLine (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    OrderSet INT NOT NULL,
    SequenceNo INT NOT NULL,
    Position INT NOT NULL,
    OrderType INT NOT NULL,
    Part VARCHAR(50) NOT NULL,
    BinLocation VARCHAR(30) NOT NULL,
    Lot VARCHAR(30) NOT NULL DEFAULT '',
    PickedQty DOUBLE NOT NULL,
    Shipped TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Company, OrderNo, OrderSet, SequenceNo)
);

-- A branch transfer from Warehouse to ToWarehouse whose lines are picked and wait to be issued. Origin is the ERP's
-- origin code of the transfer (1 replenishment, 2 manual).
CREATE TABLE ErpTransferIssueOrder (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    OrderSet INT NOT NULL,
    Warehouse VARCHAR(20) NOT NULL,
    ToWarehouse VARCHAR(20) NOT NULL,
    Origin INT NOT NULL,
    OrderDate DATE NOT NULL,
    Weight DOUBLE NOT NULL,
    WeightUnit VARCHAR(10) NOT NULL,
    PRIMARY KEY (Company, OrderNo, OrderSet)
);

CREATE TABLE ErpTransferIssueLine (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    OrderSet INT NOT NULL,
    SequenceNo INT NOT NULL,
    Position INT NOT NULL,
    OrderType INT NOT NULL,
    Part VARCHAR(50) NOT NULL,
    BinLocation VARCHAR(30) NOT NULL,
    Lot VARCHAR(30) NOT NULL DEFAULT '',
    PickedQty DOUBLE NOT NULL,
    Shipped TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Company, OrderNo, OrderSet, SequenceNo)
);

-- Quantity on hand per bin and lot.
CREATE TABLE ErpStock (
    Company INT NOT NULL,
    Warehouse VARCHAR(20) NOT NULL,
    Location VARCHAR(30) NOT NULL,
    Part VARCHAR(50) NOT NULL,
    LotNo VARCHAR(30) NOT NULL DEFAULT '',
    Qty DOUBLE NOT NULL,
    PRIMARY KEY (Company, Warehouse, Location, Part, LotNo)
);

-- A cycle-count order: the lines to count (StorageQty: the quantity the ERP holds; CountedQty: NULL until counted).
CREATE TABLE ErpCycleCountOrder (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    Warehouse VARCHAR(20) NOT NULL,
    OrderType INT NOT NULL,
    Status VARCHAR(10) NOT NULL,
    OrderDate DATE NOT NULL,
    PRIMARY KEY (Company, OrderNo)
);

CREATE TABLE ErpCycleCountLine (
    Company INT NOT NULL,
    OrderNo VARCHAR(30) NOT NULL,
    LineNo INT NOT NULL,
    Part VARCHAR(50) NOT NULL,
    BinLocation VARCHAR(30) NOT NULL,
    LotNo VARCHAR(30) NOT NULL DEFAULT '',
    StorageQty DOUBLE NOT NULL,
    CountedQty DOUBLE NULL,
    PRIMARY KEY (Company, OrderNo, LineNo)
);

INSERT INTO ErpShipmentOrder (Company, OrderNo, OrderSet, Warehouse, Origin, Customer, OrderDate, Weight, WeightUnit) VALUES
(100, 'SO-3001', 1, 'W01', 'SalesOrder', 'Fjord Machinery AS', '2024-03-10', 12.5, 'kg'),
(100, 'SO-3001', 2, 'W01', 'SalesOrder', 'Fjord Machinery AS', '2024-03-10', 4, 'kg'),
(100, 'SO-3002', 1, 'W01', 'ServiceOrder', 'Lake Tractors Oy', '2024-03-11', 3.2, 'kg'),
(100, 'SO-3003', 1, 'W02', 'SalesOrder', 'Nordic Rail', '2024-03-12', 6, 'kg'),
(200, 'SO-4001', 1, 'W10', 'SalesOrder', 'Riga Bus Depot', '2024-03-12', 7.5, 'kg');
INSERT INTO ErpShipmentLine (Company, OrderNo, OrderSet, SequenceNo, Position, OrderType, Part, BinLocation, Lot, PickedQty) VALUES
(100, 'SO-3001', 1, 10, 1, 1, 'BRK-100', 'A-01-01', '', 4),
(100, 'SO-3001', 1, 20, 2, 1, 'FLT-200', 'A-01-02', 'L2401', 10),
(100, 'SO-3001', 2, 10, 3, 1, 'LMP-400', 'B-01-01', '', 20),
(100, 'SO-3002', 1, 10, 1, 2, 'HSE-500', 'B-01-01', '', 6),
(100, 'SO-3003', 1, 10, 1, 1, 'LMP-400', 'N-01-01', '', 30),
(200, 'SO-4001', 1, 10, 1, 1, 'PMP-600', 'R-01-02', '', 1);

INSERT INTO ErpTransferIssueOrder (Company, OrderNo, OrderSet, Warehouse, ToWarehouse, Origin, OrderDate, Weight, WeightUnit) VALUES
(100, 'TI-7001', 1, 'W01', 'W02', 1, '2024-03-13', 8, 'kg'),
(100, 'TI-7002', 1, 'W02', 'W03', 2, '2024-03-13', 2.5, 'kg'),
(200, 'TI-8001', 1, 'W10', 'W11', 1, '2024-03-14', 3, 'kg');
INSERT INTO ErpTransferIssueLine (Company, OrderNo, OrderSet, SequenceNo, Position, OrderType, Part, BinLocation, Lot, PickedQty) VALUES
(100, 'TI-7001', 1, 10, 1, 3, 'BRK-100', 'A-01-01', '', 5),
(100, 'TI-7001', 1, 20, 2, 3, 'BLT-300', 'A-02-01', '', 2),
(100, 'TI-7002', 1, 10, 1, 3, 'LMP-400', 'N-01-01', '', 10),
(200, 'TI-8001', 1, 10, 1, 3, 'BRK-100', 'R-01-01', '', 3);

INSERT INTO ErpStock (Company, Warehouse, Location, Part, LotNo, Qty) VALUES
(100, 'W01', 'A-01-01', 'BRK-100', '', 40),
(100, 'W01', 'A-01-02', 'FLT-200', 'L2401', 120),
(100, 'W01', 'A-02-01', 'BLT-300', '', 15),
(100, 'W01', 'B-01-01', 'HSE-500', '', 30),
(100, 'W01', 'B-01-01', 'LMP-400', '', 200),
(100, 'W02', 'N-01-01', 'LMP-400', '', 80),
(100, 'W02', 'N-01-02', 'HSE-500', '', 25),
(100, 'W03', 'S-01-01', 'BRK-100', '', 12),
(200, 'W10', 'R-01-01', 'BRK-100', '', 18),
(200, 'W10', 'R-01-02', 'PMP-600', '', 6),
(200, 'W11', 'T-01-01', 'PMP-600', '', 4);

INSERT INTO ErpCycleCountOrder (Company, OrderNo, Warehouse, OrderType, Status, OrderDate) VALUES
(100, 'CC-9000', 'W01', 1, 'Closed', '2024-03-01'),
(100, 'CC-9001', 'W01', 1, 'Open', '2024-03-14'),
(100, 'CC-9002', 'W02', 1, 'Open', '2024-03-14'),
(200, 'CC-9501', 'W10', 1, 'Open', '2024-03-15');
INSERT INTO ErpCycleCountLine (Company, OrderNo, LineNo, Part, BinLocation, LotNo, StorageQty, CountedQty) VALUES
(100, 'CC-9000', 10, 'HSE-500', 'B-01-01', '', 30, 30),
(100, 'CC-9001', 10, 'BRK-100', 'A-01-01', '', 40, NULL),
(100, 'CC-9001', 20, 'FLT-200', 'A-01-02', 'L2401', 120, NULL),
(100, 'CC-9002', 10, 'LMP-400', 'N-01-01', '', 80, NULL),
(200, 'CC-9501', 10, 'PMP-600', 'R-01-02', '', 6, NULL);

DELIMITER $$

-- Parts on the warehouse's picked lines that are not shipped yet.
DROP PROCEDURE IF EXISTS GetPartsForShipping $$
CREATE PROCEDURE GetPartsForShipping(IN Part VARCHAR(50), IN Warehouse VARCHAR(20), IN Company VARCHAR(20))
BEGIN
    SELECT DISTINCT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpShipmentOrder o
    JOIN ErpShipmentLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet
    JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part
    WHERE o.Company = Company AND o.Warehouse = Warehouse AND l.PickedQty > 0 AND l.Shipped = 0
      AND p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')
    ORDER BY p.Part;
END $$

-- Order sets of the warehouse with picked lines not shipped yet, TotalPartsPicked = the number of such lines. SearchField is
-- the text searched for (empty: all); SearchType the field it is looked for in: Customer, Part (a picked part of the order)
-- or, for any other value, OrderNo.
DROP PROCEDURE IF EXISTS SearchShipmentOrders $$
CREATE PROCEDURE SearchShipmentOrders(IN Company VARCHAR(20), IN Warehouse VARCHAR(20), IN SearchField VARCHAR(100), IN SearchType VARCHAR(20))
BEGIN
    DECLARE vText VARCHAR(102) DEFAULT CONCAT('%', IFNULL(SearchField, ''), '%');
    DECLARE vType VARCHAR(20) DEFAULT UPPER(IFNULL(SearchType, ''));
    DROP TEMPORARY TABLE IF EXISTS tmpShipmentOrders;
    CREATE TEMPORARY TABLE tmpShipmentOrders (OrderNo VARCHAR(30), `Set` INT, Origin VARCHAR(20), Customer VARCHAR(100), OrderDate DATE,
        TotalPartsPicked INT, Weight DOUBLE, WeightUnit VARCHAR(10));
    INSERT INTO tmpShipmentOrders
    SELECT o.OrderNo, o.OrderSet, o.Origin, o.Customer, o.OrderDate, COUNT(*), o.Weight, o.WeightUnit
    FROM ErpShipmentOrder o
    JOIN ErpShipmentLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet AND l.PickedQty > 0 AND l.Shipped = 0
    WHERE o.Company = Company AND o.Warehouse = Warehouse
      AND CASE vType
            WHEN 'CUSTOMER' THEN o.Customer LIKE vText
            WHEN 'PART' THEN EXISTS (SELECT 1 FROM ErpShipmentLine x WHERE x.Company = o.Company AND x.OrderNo = o.OrderNo
                                     AND x.OrderSet = o.OrderSet AND x.PickedQty > 0 AND x.Shipped = 0 AND x.Part LIKE vText)
            ELSE o.OrderNo LIKE vText END
    GROUP BY o.Company, o.OrderNo, o.OrderSet, o.Origin, o.Customer, o.OrderDate, o.Weight, o.WeightUnit;
    SELECT t.OrderNo, t.`Set`, t.Origin, t.Customer, t.OrderDate, t.TotalPartsPicked, t.Weight, t.WeightUnit
    FROM tmpShipmentOrders t ORDER BY t.OrderDate, t.OrderNo, t.`Set`;
    DROP TEMPORARY TABLE tmpShipmentOrders;
END $$

-- The picked, not yet shipped lines of one order set.
DROP PROCEDURE IF EXISTS GetShipmentOrderDetails $$
CREATE PROCEDURE GetShipmentOrderDetails(IN Company VARCHAR(20), IN Warehouse VARCHAR(20), IN OrderNo VARCHAR(30), IN `Set` INT)
BEGIN
    SELECT o.OrderNo, o.OrderSet AS `Set`, p.Item, l.BinLocation, l.Lot, l.PickedQty, l.Position, p.Description AS ItemDescription,
        p.InventoryUnit AS Unit, p.InventoryUnitDesc AS UnitDesc, l.SequenceNo, l.Part, p.Suffix, l.OrderType, p.RoundingFactor
    FROM ErpShipmentOrder o
    JOIN ErpShipmentLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet
    JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part
    WHERE o.Company = Company AND o.Warehouse = Warehouse AND o.OrderNo = OrderNo AND o.OrderSet = `Set`
      AND l.PickedQty > 0 AND l.Shipped = 0
    ORDER BY l.SequenceNo;
END $$

-- Parts on the warehouse's picked branch-transfer lines that are not issued yet.
DROP PROCEDURE IF EXISTS GetPartsForBranchTransferIssue $$
CREATE PROCEDURE GetPartsForBranchTransferIssue(IN Part VARCHAR(50), IN Warehouse VARCHAR(20), IN Company VARCHAR(20))
BEGIN
    SELECT DISTINCT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpTransferIssueOrder o
    JOIN ErpTransferIssueLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet
    JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part
    WHERE o.Company = Company AND o.Warehouse = Warehouse AND l.PickedQty > 0 AND l.Shipped = 0
      AND p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')
    ORDER BY p.Part;
END $$

-- As SearchShipmentOrders, over the branch transfers issued from the warehouse; Customer is the receiving warehouse's name
-- (SearchType Customer also matches its code).
DROP PROCEDURE IF EXISTS SearchBranchTransferIssueOrders $$
CREATE PROCEDURE SearchBranchTransferIssueOrders(IN Company VARCHAR(20), IN Warehouse VARCHAR(20), IN SearchField VARCHAR(100), IN SearchType VARCHAR(20))
BEGIN
    DECLARE vText VARCHAR(102) DEFAULT CONCAT('%', IFNULL(SearchField, ''), '%');
    DECLARE vType VARCHAR(20) DEFAULT UPPER(IFNULL(SearchType, ''));
    DROP TEMPORARY TABLE IF EXISTS tmpTransferIssueOrders;
    CREATE TEMPORARY TABLE tmpTransferIssueOrders (OrderNo VARCHAR(30), `Set` INT, Origin INT, Customer VARCHAR(100), OrderDate DATE,
        TotalPartsPicked INT, Weight DOUBLE, WeightUnit VARCHAR(10));
    INSERT INTO tmpTransferIssueOrders
    SELECT o.OrderNo, o.OrderSet, o.Origin, IFNULL(w.WareHouseDesc, o.ToWarehouse), o.OrderDate, COUNT(*), o.Weight, o.WeightUnit
    FROM ErpTransferIssueOrder o
    JOIN ErpTransferIssueLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet AND l.PickedQty > 0 AND l.Shipped = 0
    LEFT JOIN ErpWarehouse w ON w.Company = o.Company AND w.WareHouse = o.ToWarehouse
    WHERE o.Company = Company AND o.Warehouse = Warehouse
      AND CASE vType
            WHEN 'CUSTOMER' THEN o.ToWarehouse LIKE vText OR IFNULL(w.WareHouseDesc, '') LIKE vText
            WHEN 'PART' THEN EXISTS (SELECT 1 FROM ErpTransferIssueLine x WHERE x.Company = o.Company AND x.OrderNo = o.OrderNo
                                     AND x.OrderSet = o.OrderSet AND x.PickedQty > 0 AND x.Shipped = 0 AND x.Part LIKE vText)
            ELSE o.OrderNo LIKE vText END
    GROUP BY o.Company, o.OrderNo, o.OrderSet, o.Origin, w.WareHouseDesc, o.ToWarehouse, o.OrderDate, o.Weight, o.WeightUnit;
    SELECT t.OrderNo, t.`Set`, t.Origin, t.Customer, t.OrderDate, t.TotalPartsPicked, t.Weight, t.WeightUnit
    FROM tmpTransferIssueOrders t ORDER BY t.OrderDate, t.OrderNo, t.`Set`;
    DROP TEMPORARY TABLE tmpTransferIssueOrders;
END $$

-- The picked, not yet issued lines of one branch-transfer order set.
DROP PROCEDURE IF EXISTS GetBranchTransferIssueOrderDetails $$
CREATE PROCEDURE GetBranchTransferIssueOrderDetails(IN Company VARCHAR(20), IN Warehouse VARCHAR(20), IN OrderNo VARCHAR(30), IN `Set` INT)
BEGIN
    SELECT o.OrderNo, o.OrderSet AS `Set`, p.Item, l.BinLocation, l.Lot, l.PickedQty, l.Position, p.Description AS ItemDescription,
        p.InventoryUnit AS Unit, p.InventoryUnitDesc AS UnitDesc, l.SequenceNo, l.Part, p.Suffix, l.OrderType, p.RoundingFactor, o.ToWarehouse
    FROM ErpTransferIssueOrder o
    JOIN ErpTransferIssueLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet
    JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part
    WHERE o.Company = Company AND o.Warehouse = Warehouse AND o.OrderNo = OrderNo AND o.OrderSet = `Set`
      AND l.PickedQty > 0 AND l.Shipped = 0
    ORDER BY l.SequenceNo;
END $$

-- Parts with stock on hand in the warehouse (what can be moved to another bin).
DROP PROCEDURE IF EXISTS GetPartsForLocationTransfer $$
CREATE PROCEDURE GetPartsForLocationTransfer(IN Part VARCHAR(50), IN Warehouse VARCHAR(20), IN Company VARCHAR(20))
BEGIN
    SELECT DISTINCT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpStock s
    JOIN ErpPart p ON p.Company = s.Company AND p.Part = s.Part
    WHERE s.Company = Company AND s.Warehouse = Warehouse AND s.Qty > 0
      AND p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')
    ORDER BY p.Part;
END $$

-- The warehouse's bin locations, one page (PageIndex from 1): containing SearchCriteria, or equal to it when ExactMatch is
-- true/1/Y.
DROP PROCEDURE IF EXISTS GetBinLocationsForLocationTransfer $$
CREATE PROCEDURE GetBinLocationsForLocationTransfer(IN Company VARCHAR(20), IN Warehouse VARCHAR(20), IN SearchCriteria VARCHAR(30),
    IN PageIndex INT, IN PageSize INT, IN ExactMatch VARCHAR(10))
BEGIN
    DECLARE vExact BOOLEAN DEFAULT UPPER(IFNULL(ExactMatch, '')) IN ('TRUE', '1', 'Y', 'YES');
    DECLARE vOffset INT DEFAULT (GREATEST(IFNULL(PageIndex, 1), 1) - 1) * PageSize;
    SELECT b.RowNum, b.Location FROM (
        SELECT CAST(ROW_NUMBER() OVER (ORDER BY e.Location) AS SIGNED) AS RowNum, e.Location
        FROM ErpBin e
        WHERE e.Company = Company AND e.Warehouse = Warehouse
          AND ((vExact AND e.Location = SearchCriteria)
            OR (NOT vExact AND e.Location LIKE CONCAT('%', IFNULL(SearchCriteria, ''), '%')))
    ) b
    WHERE b.RowNum > vOffset AND b.RowNum <= vOffset + PageSize
    ORDER BY b.RowNum;
END $$

-- Parts to count in the warehouse (at Location, when given): those on uncounted lines of its open cycle-count orders; with
-- AllowCCOrderCreation true/1/Y also every part the warehouse carries (a count of it creates a cycle-count order).
DROP PROCEDURE IF EXISTS GetPartsForCycleCounting $$
CREATE PROCEDURE GetPartsForCycleCounting(IN Part VARCHAR(50), IN Warehouse VARCHAR(20), IN Company VARCHAR(20), IN Location VARCHAR(30),
    IN AllowCCOrderCreation VARCHAR(10))
BEGIN
    DECLARE vAllow BOOLEAN DEFAULT UPPER(IFNULL(AllowCCOrderCreation, '')) IN ('TRUE', '1', 'Y', 'YES');
    SELECT p.Part AS part, p.Suffix AS suffix, p.Description, p.Item
    FROM ErpPart p
    WHERE p.Company = Company AND p.Part LIKE CONCAT('%', IFNULL(Part, ''), '%')
      AND (EXISTS (SELECT 1 FROM ErpCycleCountOrder o
                   JOIN ErpCycleCountLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo
                   WHERE o.Company = p.Company AND o.Warehouse = Warehouse AND o.Status = 'Open' AND l.Part = p.Part
                     AND l.CountedQty IS NULL AND (IFNULL(Location, '') = '' OR l.BinLocation = Location))
        OR (vAllow AND EXISTS (SELECT 1 FROM ErpItemWarehouse iw WHERE iw.Company = p.Company AND iw.Warehouse = Warehouse AND iw.Part = p.Part)))
    ORDER BY p.Part;
END $$

DELIMITER ;
