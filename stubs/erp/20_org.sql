-- Stand-in for the ERP database, organisation part: each company's warehouse (put-away, cycle-count, shipping,
-- transfer) parameters, its employees and shifts, and the procedures ComServCentrManager and EmployeeManager call.
-- Companies 100 and 200 and their warehouses are in 01_base.sql; this file adds company 300 (W20-W22).
DROP TABLE IF EXISTS ErpWarehouseParam;
DROP TABLE IF EXISTS ErpEmployeeShift;
DROP TABLE IF EXISTS ErpShift;
DROP TABLE IF EXISTS ErpEmployee;

CREATE TABLE ErpWarehouseParam (
    Company INT NOT NULL PRIMARY KEY,
    PutAwayId INT NOT NULL,
    PutAwayParameter VARCHAR(100) NOT NULL,
    DefualtPCSCode VARCHAR(20) NOT NULL,
    CycleCountParameterID INT NOT NULL,
    CycleCountParameter VARCHAR(100) NOT NULL,
    PutAwayShippingParameterID INT NOT NULL,
    PutAwayShippingParameter VARCHAR(100) NOT NULL,
    branchTransferIssueID INT NOT NULL,
    branchTransferIssueParameter VARCHAR(100) NOT NULL,
    branchTransferReceiptID INT NOT NULL,
    branchTransferReceiptParameter VARCHAR(100) NOT NULL,
    LocationTransferEnabled VARCHAR(10) NOT NULL
);

CREATE TABLE ErpEmployee (
    Company INT NOT NULL,
    EmployeeCode VARCHAR(20) NOT NULL,
    EmployeeName VARCHAR(100) NOT NULL,
    EmployeeEmail VARCHAR(200) NULL,
    ServiceCenter VARCHAR(20) NOT NULL,
    NonServiceEmployee INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Company, EmployeeCode)
);

CREATE TABLE ErpShift (
    ShiftID INT NOT NULL PRIMARY KEY,
    Company INT NOT NULL,
    ServiceCenter VARCHAR(20) NOT NULL,
    ShiftName VARCHAR(100) NOT NULL
);

CREATE TABLE ErpEmployeeShift (
    Company INT NOT NULL,
    EmployeeCode VARCHAR(20) NOT NULL,
    ShiftID INT NOT NULL,
    PRIMARY KEY (Company, EmployeeCode, ShiftID)
);

-- A third company (01_base.sql has 100 and 200).
DELETE FROM ErpWarehouse WHERE Company = 300;
DELETE FROM ErpCompany WHERE Company = 300;
INSERT INTO ErpCompany (Company, CompanyName) VALUES (300, 'Suomen Varaosa Oy');
INSERT INTO ErpWarehouse (Company, WareHouse, WareHouseDesc) VALUES
(300, 'W20', 'Helsinki Warehouse'),
(300, 'W21', 'Tampere Depot'),
(300, 'W22', 'Oulu Depot');

-- Put-away 4 = straight to stock (no order receiving); the other IDs are receiving modes.
INSERT INTO ErpWarehouseParam VALUES
(100, 1, 'Receive and put away by order', 'PCS', 2, 'Cycle count by bin', 1, 'Put away on shipping', 3, 'Issue by picking list', 1, 'Receive by order', 'true'),
(200, 4, 'Direct to stock', 'EA', 1, 'Cycle count by part', 2, 'Ship from stock', 1, 'Issue by order', 4, 'Receive direct to stock', 'false'),
(300, 2, 'Put away by suggested bin', 'PCS', 3, 'Cycle count by zone', 3, 'Put away on packing', 2, 'Issue by wave', 2, 'Receive by transfer order', 'true');

INSERT INTO ErpEmployee (Company, EmployeeCode, EmployeeName, EmployeeEmail, ServiceCenter, NonServiceEmployee) VALUES
(100, 'E1001', 'Anna Berg', 'anna.berg@nordicparts.example', 'W01', 0),
(100, 'E1002', 'Erik Lund', 'erik.lund@nordicparts.example', 'W01', 0),
(100, 'E1003', 'Karin Holm', 'karin.holm@nordicparts.example', 'W02', 0),
(100, 'E1004', 'Lars Nyberg', 'lars.nyberg@nordicparts.example', 'W02', 1),
(100, 'E1005', 'Maja Ek', 'maja.ek@nordicparts.example', 'W03', 0),
(100, 'E1010', 'Olof Strand', NULL, 'W03', 1),
(200, 'E2001', 'Ilze Ozola', 'ilze.ozola@balticsupply.example', 'W10', 0),
(200, 'E2002', 'Janis Berzins', 'janis.berzins@balticsupply.example', 'W10', 0),
(200, 'E2003', 'Kadri Tamm', 'kadri.tamm@balticsupply.example', 'W11', 1);

INSERT INTO ErpShift (ShiftID, Company, ServiceCenter, ShiftName) VALUES
(1, 100, 'W01', 'W01 day'),
(2, 100, 'W01', 'W01 night'),
(3, 100, 'W02', 'W02 day'),
(4, 100, 'W03', 'W03 day'),
(5, 200, 'W10', 'W10 day'),
(6, 200, 'W11', 'W11 day');

INSERT INTO ErpEmployeeShift (Company, EmployeeCode, ShiftID) VALUES
(100, 'E1001', 1), (100, 'E1002', 1), (100, 'E1002', 2), (100, 'E1003', 3), (100, 'E1004', 3),
(100, 'E1005', 4), (200, 'E2001', 5), (200, 'E2002', 5), (200, 'E2003', 6);

DELIMITER $$

-- Every ERP company.
DROP PROCEDURE IF EXISTS GetCompanyList $$
CREATE PROCEDURE GetCompanyList()
BEGIN
    SELECT c.Company FROM ErpCompany c ORDER BY c.Company;
END $$

-- The warehouse parameters of one company.
DROP PROCEDURE IF EXISTS GetWarehousePutAwayParam $$
CREATE PROCEDURE GetWarehousePutAwayParam(IN Company VARCHAR(20))
BEGIN
    SELECT p.PutAwayId, p.PutAwayParameter, p.DefualtPCSCode, p.CycleCountParameterID, p.CycleCountParameter,
           p.PutAwayShippingParameterID, p.PutAwayShippingParameter, p.branchTransferIssueID, p.branchTransferIssueParameter,
           p.branchTransferReceiptID, p.branchTransferReceiptParameter, p.LocationTransferEnabled
    FROM ErpWarehouseParam p
    WHERE CAST(p.Company AS CHAR) = Company;
END $$

-- One page of a company's employees in the listed service centres ('W01','W02' or W01,W02; NULL or empty = all),
-- searched on code, name and service centre, sorted by "<EmployeeCode|EmployeeName|ServiceCenter> [asc|desc]".
-- PageIndex is 1-based; a NULL PageIndex or PageSize returns every row. TotalCount = rows before paging.
DROP PROCEDURE IF EXISTS GetAllEmployees $$
CREATE PROCEDURE GetAllEmployees(IN Company VARCHAR(20), IN ServCntrList TEXT, IN SearchCriteria VARCHAR(200),
                                 IN PageIndex INT, IN PageSize INT, IN Sorting VARCHAR(100))
BEGIN
    DECLARE scList TEXT DEFAULT REPLACE(REPLACE(IFNULL(ServCntrList, ''), '''', ''), ' ', '');
    DECLARE sortColumn VARCHAR(100) DEFAULT LOWER(SUBSTRING_INDEX(TRIM(IFNULL(Sorting, '')), ' ', 1));
    DECLARE sortDesc INT DEFAULT IF(LOWER(TRIM(IFNULL(Sorting, ''))) LIKE '% desc', 1, 0);
    DECLARE skipRows INT DEFAULT 0;
    DECLARE takeRows INT DEFAULT 2147483647;
    DECLARE total INT DEFAULT 0;

    IF PageIndex IS NOT NULL AND PageSize IS NOT NULL AND PageIndex > 0 AND PageSize > 0 THEN
        SET skipRows = (PageIndex - 1) * PageSize;
        SET takeRows = PageSize;
    END IF;

    DROP TEMPORARY TABLE IF EXISTS tmpEmployees;
    CREATE TEMPORARY TABLE tmpEmployees (
        EmployeeCode VARCHAR(20), EmployeeName VARCHAR(100), ServiceCenter VARCHAR(20), TotalCount INT
    );
    INSERT INTO tmpEmployees (EmployeeCode, EmployeeName, ServiceCenter)
    SELECT e.EmployeeCode, e.EmployeeName, e.ServiceCenter
    FROM ErpEmployee e
    WHERE CAST(e.Company AS CHAR) = Company
      AND (scList = '' OR FIND_IN_SET(e.ServiceCenter, scList) > 0)
      AND (IFNULL(SearchCriteria, '') = ''
           OR e.EmployeeCode LIKE CONCAT('%', SearchCriteria, '%')
           OR e.EmployeeName LIKE CONCAT('%', SearchCriteria, '%')
           OR e.ServiceCenter LIKE CONCAT('%', SearchCriteria, '%'));
    SET total = (SELECT COUNT(*) FROM tmpEmployees);
    UPDATE tmpEmployees t SET t.TotalCount = total;

    SELECT t.EmployeeCode, t.EmployeeName, t.ServiceCenter, t.TotalCount
    FROM tmpEmployees t
    ORDER BY
        CASE WHEN sortDesc = 0 THEN CASE sortColumn WHEN 'employeename' THEN t.EmployeeName WHEN 'servicecenter' THEN t.ServiceCenter ELSE t.EmployeeCode END END ASC,
        CASE WHEN sortDesc = 1 THEN CASE sortColumn WHEN 'employeename' THEN t.EmployeeName WHEN 'servicecenter' THEN t.ServiceCenter ELSE t.EmployeeCode END END DESC,
        t.EmployeeCode
    LIMIT skipRows, takeRows;

    DROP TEMPORARY TABLE tmpEmployees;
END $$

-- The shifts of a company's service centres (W01 or W01,W02; NULL or empty = all), only the employee's own shifts
-- when EmpCode is given.
DROP PROCEDURE IF EXISTS GetShifts $$
CREATE PROCEDURE GetShifts(IN Company VARCHAR(20), IN ServCntrList TEXT, IN EmpCode VARCHAR(20))
BEGIN
    DECLARE scList TEXT DEFAULT REPLACE(REPLACE(IFNULL(ServCntrList, ''), '''', ''), ' ', '');
    SELECT s.ShiftID, s.ServiceCenter, s.ShiftName
    FROM ErpShift s
    WHERE CAST(s.Company AS CHAR) = Company
      AND (scList = '' OR FIND_IN_SET(s.ServiceCenter, scList) > 0)
      AND (IFNULL(EmpCode, '') = ''
           OR EXISTS (SELECT 1 FROM ErpEmployeeShift es
                      WHERE es.Company = s.Company AND es.ShiftID = s.ShiftID AND es.EmployeeCode = EmpCode))
    ORDER BY s.ShiftID;
END $$

-- A company's employees whose code starts with EmpCode.
DROP PROCEDURE IF EXISTS GetEmployeeCode $$
CREATE PROCEDURE GetEmployeeCode(IN Company VARCHAR(20), IN EmpCode VARCHAR(20))
BEGIN
    SELECT e.EmployeeCode AS EmpCode, e.EmployeeName AS EmpName, e.EmployeeEmail AS EmpMail, e.NonServiceEmployee AS NonSerEmp
    FROM ErpEmployee e
    WHERE CAST(e.Company AS CHAR) = Company
      AND e.EmployeeCode LIKE CONCAT(IFNULL(EmpCode, ''), '%')
    ORDER BY e.EmployeeCode;
END $$

DELIMITER ;
