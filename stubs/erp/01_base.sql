-- Stand-in for the ERP database: its companies and warehouses (service centres), shared by every area.
DROP TABLE IF EXISTS ErpWarehouse;
DROP TABLE IF EXISTS ErpCompany;

CREATE TABLE ErpCompany (
    Company INT NOT NULL PRIMARY KEY,
    CompanyName VARCHAR(100) NOT NULL
);

CREATE TABLE ErpWarehouse (
    Company INT NOT NULL,
    WareHouse VARCHAR(20) NOT NULL,
    WareHouseDesc VARCHAR(100) NOT NULL,
    PRIMARY KEY (Company, WareHouse)
);

INSERT INTO ErpCompany (Company, CompanyName) VALUES
(100, 'Nordic Parts AB'),
(200, 'Baltic Supply Ltd');

INSERT INTO ErpWarehouse (Company, WareHouse, WareHouseDesc) VALUES
(100, 'W01', 'Central Warehouse'),
(100, 'W02', 'North Depot'),
(100, 'W03', 'South Depot'),
(200, 'W10', 'Riga Warehouse'),
(200, 'W11', 'Tallinn Depot');

DELIMITER $$

-- The company's warehouses among a quoted, comma-separated list: 'W01','W02'.
DROP PROCEDURE IF EXISTS GetServiceCenterList $$
CREATE PROCEDURE GetServiceCenterList(IN Company VARCHAR(20), IN ServCntrList TEXT)
BEGIN
    SELECT CAST(w.Company AS CHAR) AS Company, w.WareHouse, w.WareHouseDesc
    FROM ErpWarehouse w
    WHERE w.Company = Company
      AND FIND_IN_SET(CONCAT('''', REPLACE(w.WareHouse, '''', ''''''), ''''), REPLACE(ServCntrList, ' ', '')) > 0
    ORDER BY w.WareHouseDesc;
END $$

DELIMITER ;
