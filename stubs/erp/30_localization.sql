-- Stand-in for the ERP database: the languages each company has set up (read by LocalizationManager.GetLocalMasterData).
DROP TABLE IF EXISTS ErpLanguage;

CREATE TABLE ErpLanguage (
    Company INT NOT NULL,
    LanguageCode VARCHAR(20) NOT NULL,
    LanguageName VARCHAR(100) NOT NULL,
    PRIMARY KEY (Company, LanguageCode)
);

INSERT INTO ErpLanguage (Company, LanguageCode, LanguageName) VALUES
(100, 'EN', 'English'),
(100, 'SV', 'Swedish'),
(100, 'DE', 'German'),
(200, 'EN', 'English'),
(200, 'LV', 'Latvian'),
(200, 'ET', 'Estonian');

DELIMITER $$

-- The company's languages (LanguageName, LanguageCode), by name.
DROP PROCEDURE IF EXISTS GetERPCultureCodes $$
CREATE PROCEDURE GetERPCultureCodes(IN Company VARCHAR(20))
BEGIN
    SELECT e.LanguageName, e.LanguageCode
    FROM ErpLanguage e
    WHERE e.Company = Company
    ORDER BY e.LanguageName;
END $$

DELIMITER ;
