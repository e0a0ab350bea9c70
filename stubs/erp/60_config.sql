-- Stand-in for the ERP database: its job codes (GetJobCode, read by AppConfigManager.GetJobCode).
DROP TABLE IF EXISTS ErpJobCode;

CREATE TABLE ErpJobCode (
    JobID INT NOT NULL PRIMARY KEY,
    Company INT NOT NULL,
    JobCode VARCHAR(20) NOT NULL,
    JobCodeDescription VARCHAR(100) NOT NULL
);

INSERT INTO ErpJobCode (JobID, Company, JobCode, JobCodeDescription) VALUES
(1, 100, 'INST', 'Installation'),
(2, 100, 'INSP', 'Inspection'),
(3, 100, 'REP', 'Repair'),
(4, 100, 'RENT', 'Rental preparation'),
(5, 200, 'INST', 'Installation'),
(6, 200, 'SERV', 'Service visit');

DELIMITER $$

-- The company's job codes that start with the given prefix (all of them for an empty prefix).
DROP PROCEDURE IF EXISTS GetJobCode $$
CREATE PROCEDURE GetJobCode(IN Company VARCHAR(20), IN JobCode VARCHAR(20))
BEGIN
    SELECT j.JobID, j.JobCode, j.JobCodeDescription
    FROM ErpJobCode j
    WHERE CAST(j.Company AS CHAR) = Company
      AND j.JobCode LIKE CONCAT(IFNULL(JobCode, ''), '%')
    ORDER BY j.JobCode;
END $$

DELIMITER ;
