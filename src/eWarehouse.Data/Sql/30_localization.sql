-- Localization: one row per resource key, one column per language (named by culture code, as in MstCulture).
-- SetNewLangauge adds language columns, so the table is created here rather than in 01_tables.sql.
-- Every column other than ResourceKey, IsForMobileWeb, CreatedOn, CreatedBy, ModifiedOn and ModifiedBy is a language column.
DROP TABLE IF EXISTS `MstLocalization`;
CREATE TABLE `MstLocalization` (
    `ResourceKey` VARCHAR(200) NOT NULL,
    `en-US` TEXT NULL,
    `sv-SE` TEXT NULL,
    `IsForMobileWeb` INT NOT NULL DEFAULT 0,
    `CreatedOn` DATETIME NOT NULL,
    `CreatedBy` VARCHAR(256) NULL,
    `ModifiedOn` DATETIME NULL,
    `ModifiedBy` VARCHAR(256) NULL,
    PRIMARY KEY (`ResourceKey`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT IGNORE INTO `MstCulture` (`CultureCode`, `CultureDesc`, `ERPLanguageCode`, `GMAPLanguageCode`) VALUES
('en-US', 'English (United States)', 'EN', 'en'),
('sv-SE', 'Svenska (Sverige)', 'SV', 'sv');

INSERT INTO `MstLocalization` (`ResourceKey`, `en-US`, `sv-SE`, `IsForMobileWeb`, `CreatedOn`, `CreatedBy`) VALUES
('lbl_BDE_response_is_null', 'No response from the ERP integrator.', 'Inget svar från ERP-integratorn.', 1, NOW(), 'system'),
('GenericBDEerror', 'The ERP integrator could not handle the request. Please try again later.', 'ERP-integratorn kunde inte hantera begäran. Försök igen senare.', 1, NOW(), 'system'),
('SomethingWentWrong', 'Something went wrong.', 'Något gick fel.', 1, NOW(), 'system'),
('NoData', 'No data found.', 'Inga data hittades.', 1, NOW(), 'system'),
('IntroScreen1', 'Receive goods by scanning the order number.', 'Ta emot gods genom att skanna ordernumret.', 1, NOW(), 'system'),
('IntroScreen2', 'Move stock between bins and warehouses.', 'Flytta lager mellan lagerplatser och lager.', 1, NOW(), 'system'),
('IntroScreen3', 'Count stock and ship orders from your device.', 'Inventera och skicka order från din enhet.', 1, NOW(), 'system');

DELIMITER $$

-- Keys and values of one language (ResourceKey, ResourceValue). An unknown culture gives en-US; an empty value gives the en-US value.
DROP PROCEDURE IF EXISTS GetLocalizationList $$
CREATE PROCEDURE GetLocalizationList(IN Culture VARCHAR(20))
BEGIN
    DECLARE col VARCHAR(64);
    SET col = (SELECT c.COLUMN_NAME FROM information_schema.COLUMNS c
               WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'MstLocalization' AND c.COLUMN_NAME = TRIM(Culture)
                 AND c.COLUMN_NAME NOT IN ('ResourceKey', 'IsForMobileWeb', 'CreatedOn', 'CreatedBy', 'ModifiedOn', 'ModifiedBy')
               LIMIT 1);
    IF col IS NULL THEN
        SET col = 'en-US';
    END IF;
    SET @locSql = CONCAT('SELECT l.ResourceKey, COALESCE(NULLIF(l.`', REPLACE(col, '`', '``'), '`, ''''), l.`en-US`) AS ResourceValue',
                         ' FROM MstLocalization l ORDER BY l.ResourceKey');
    PREPARE locStmt FROM @locSql;
    EXECUTE locStmt;
    DEALLOCATE PREPARE locStmt;
END $$

-- The language columns of MstLocalization (COLUMN_NAME), in column order.
DROP PROCEDURE IF EXISTS GetLocalizationColumns $$
CREATE PROCEDURE GetLocalizationColumns()
BEGIN
    SELECT c.COLUMN_NAME
    FROM information_schema.COLUMNS c
    WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'MstLocalization'
      AND c.COLUMN_NAME NOT IN ('ResourceKey', 'IsForMobileWeb', 'CreatedOn', 'CreatedBy', 'ModifiedOn', 'ModifiedBy')
    ORDER BY c.ORDINAL_POSITION;
END $$

-- Keys of one language created or modified after LastSyncDate (every key when it is empty): ResourceKey, LanguageCode (the value),
-- CreatedOn, ModifiedOn. An unknown language gives en-US; an empty value gives the en-US value.
DROP PROCEDURE IF EXISTS GetLocalizationData $$
CREATE PROCEDURE GetLocalizationData(IN LanguageCode VARCHAR(20), IN LastSyncDate VARCHAR(50))
BEGIN
    DECLARE col VARCHAR(64);
    SET col = (SELECT c.COLUMN_NAME FROM information_schema.COLUMNS c
               WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'MstLocalization' AND c.COLUMN_NAME = TRIM(LanguageCode)
                 AND c.COLUMN_NAME NOT IN ('ResourceKey', 'IsForMobileWeb', 'CreatedOn', 'CreatedBy', 'ModifiedOn', 'ModifiedBy')
               LIMIT 1);
    IF col IS NULL THEN
        SET col = 'en-US';
    END IF;
    SET @locSince = CAST(NULLIF(TRIM(LastSyncDate), '') AS DATETIME);
    SET @locSql = CONCAT('SELECT l.ResourceKey, COALESCE(NULLIF(l.`', REPLACE(col, '`', '``'), '`, ''''), l.`en-US`) AS LanguageCode,',
                         ' l.CreatedOn, l.ModifiedOn FROM MstLocalization l',
                         ' WHERE ? IS NULL OR l.CreatedOn > ? OR l.ModifiedOn > ? ORDER BY l.ResourceKey');
    PREPARE locStmt FROM @locSql;
    EXECUTE locStmt USING @locSince, @locSince, @locSince;
    DEALLOCATE PREPARE locStmt;
END $$

-- Every key with its values joined by '|' in language-column order (ResourceKey, ResourceValues, IsForMobileWeb).
DROP PROCEDURE IF EXISTS GetLocalizationAllData $$
CREATE PROCEDURE GetLocalizationAllData()
BEGIN
    SET @locSql = (SELECT CONCAT('SELECT l.ResourceKey, CONCAT_WS(''|'', ',
                                 GROUP_CONCAT(CONCAT('IFNULL(l.`', REPLACE(c.COLUMN_NAME, '`', '``'), '`, '''')') ORDER BY c.ORDINAL_POSITION SEPARATOR ', '),
                                 ') AS ResourceValues, l.IsForMobileWeb FROM MstLocalization l ORDER BY l.ResourceKey')
                   FROM information_schema.COLUMNS c
                   WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'MstLocalization'
                     AND c.COLUMN_NAME NOT IN ('ResourceKey', 'IsForMobileWeb', 'CreatedOn', 'CreatedBy', 'ModifiedOn', 'ModifiedBy'));
    PREPARE locStmt FROM @locSql;
    EXECUTE locStmt;
    DEALLOCATE PREPARE locStmt;
END $$

-- Inserts or updates keys, and deletes keys; one row (inserted, updated, deleted) comes back.
-- ResourceKeyList: keys joined by '|' (a quote may come doubled). ResourceValueList: per key its values joined by ',' in
-- language-column order, the keys' lists joined by '|'; an empty value clears that language. IsForMobileWebList: per key,
-- joined by '|', stored for new keys. DeleteKeyList: keys to delete, joined by '|'.
DROP PROCEDURE IF EXISTS SetLocalizationList $$
CREATE PROCEDURE SetLocalizationList(IN ResourceKeyList LONGTEXT, IN ResourceValueList LONGTEXT, IN InsertedBy VARCHAR(256),
                                     IN IsForMobileWebList LONGTEXT, IN DeleteKeyList LONGTEXT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT;
    DECLARE nv INT;
    DECLARE j INT DEFAULT 1;
    DECLARE k INT DEFAULT 0;
    DECLARE col VARCHAR(64);
    DECLARE vKey VARCHAR(200);
    DECLARE vVals LONGTEXT;
    DECLARE vMobile VARCHAR(20);
    DECLARE vInserted INT DEFAULT 0;
    DECLARE vUpdated INT DEFAULT 0;
    DECLARE vDeleted INT DEFAULT 0;

    DROP TEMPORARY TABLE IF EXISTS tmpLocKeys;
    CREATE TEMPORARY TABLE tmpLocKeys (
        ResourceKey VARCHAR(200) NOT NULL PRIMARY KEY,
        Vals LONGTEXT NULL,
        NVals INT NOT NULL,
        IsForMobileWeb INT NOT NULL,
        IsNew INT NOT NULL
    );

    SET n = IF(IFNULL(ResourceKeyList, '') = '', 0, LENGTH(ResourceKeyList) - LENGTH(REPLACE(ResourceKeyList, '|', '')) + 1);
    SET nv = IF(ResourceValueList IS NULL, 0, LENGTH(ResourceValueList) - LENGTH(REPLACE(ResourceValueList, '|', '')) + 1);
    WHILE i <= n DO
        SET vKey = TRIM(REPLACE(SUBSTRING_INDEX(SUBSTRING_INDEX(ResourceKeyList, '|', i), '|', -1), '''''', ''''));
        SET vVals = IF(i <= nv, SUBSTRING_INDEX(SUBSTRING_INDEX(ResourceValueList, '|', i), '|', -1), NULL);
        SET vMobile = TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(IsForMobileWebList, ''), '|', i), '|', -1));
        IF vKey <> '' THEN
            REPLACE INTO tmpLocKeys (ResourceKey, Vals, NVals, IsForMobileWeb, IsNew)
            VALUES (vKey, vVals, IF(vVals IS NULL, 0, LENGTH(vVals) - LENGTH(REPLACE(vVals, ',', '')) + 1),
                    IF(vMobile REGEXP '^[0-9]+$', CAST(vMobile AS INT), 0),
                    IF(EXISTS (SELECT 1 FROM MstLocalization l WHERE l.ResourceKey = vKey), 0, 1));
        END IF;
        SET i = i + 1;
    END WHILE;

    SET vInserted = (SELECT COUNT(*) FROM tmpLocKeys t WHERE t.IsNew = 1);
    SET vUpdated = (SELECT COUNT(*) FROM tmpLocKeys t WHERE t.IsNew = 0);

    INSERT INTO MstLocalization (ResourceKey, IsForMobileWeb, CreatedOn, CreatedBy)
    SELECT t.ResourceKey, t.IsForMobileWeb, NOW(), InsertedBy FROM tmpLocKeys t WHERE t.IsNew = 1;
    UPDATE MstLocalization l JOIN tmpLocKeys t ON t.ResourceKey = l.ResourceKey
    SET l.ModifiedOn = NOW(), l.ModifiedBy = InsertedBy
    WHERE t.IsNew = 0;

    colLoop: LOOP
        SET col = (SELECT c.COLUMN_NAME FROM information_schema.COLUMNS c
                   WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'MstLocalization'
                     AND c.COLUMN_NAME NOT IN ('ResourceKey', 'IsForMobileWeb', 'CreatedOn', 'CreatedBy', 'ModifiedOn', 'ModifiedBy')
                   ORDER BY c.ORDINAL_POSITION LIMIT 1 OFFSET k);
        IF col IS NULL OR n = 0 THEN
            LEAVE colLoop;
        END IF;
        SET @locSql = CONCAT('UPDATE MstLocalization l JOIN tmpLocKeys t ON t.ResourceKey = l.ResourceKey SET l.`', REPLACE(col, '`', '``'),
                             '` = NULLIF(SUBSTRING_INDEX(SUBSTRING_INDEX(t.Vals, '','', ', j, '), '','', -1), '''') WHERE t.NVals >= ', j);
        PREPARE locStmt FROM @locSql;
        EXECUTE locStmt;
        DEALLOCATE PREPARE locStmt;
        SET j = j + 1;
        SET k = j - 1;
    END LOOP;
    DROP TEMPORARY TABLE IF EXISTS tmpLocKeys;

    SET n = IF(IFNULL(DeleteKeyList, '') = '', 0, LENGTH(DeleteKeyList) - LENGTH(REPLACE(DeleteKeyList, '|', '')) + 1);
    SET i = 1;
    WHILE i <= n DO
        DELETE FROM MstLocalization WHERE ResourceKey = TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(DeleteKeyList, '|', i), '|', -1));
        SET vDeleted = vDeleted + ROW_COUNT();
        SET i = i + 1;
    END WHILE;

    SELECT vInserted AS inserted, vUpdated AS updated, vDeleted AS deleted;
END $$

-- Adds a language: its MstCulture row and its column in MstLocalization (after the last language column).
-- Response 1 = added, 2 = the language column exists already.
DROP PROCEDURE IF EXISTS SetNewLangauge $$
CREATE PROCEDURE SetNewLangauge(IN ERPLanguageCode VARCHAR(20), IN GMAPLanguageCode VARCHAR(20), IN LanguageCode VARCHAR(20),
                                IN Description VARCHAR(100), IN InsertedBy VARCHAR(256))
BEGIN
    DECLARE lastCol VARCHAR(64);
    IF EXISTS (SELECT 1 FROM information_schema.COLUMNS c
               WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'MstLocalization' AND c.COLUMN_NAME = TRIM(LanguageCode)) THEN
        SELECT 2 AS Response;
    ELSE
        INSERT INTO MstCulture (CultureCode, CultureDesc, ERPLanguageCode, GMAPLanguageCode)
        VALUES (TRIM(LanguageCode), Description, ERPLanguageCode, GMAPLanguageCode)
        ON DUPLICATE KEY UPDATE CultureDesc = VALUES(CultureDesc), ERPLanguageCode = VALUES(ERPLanguageCode),
                                GMAPLanguageCode = VALUES(GMAPLanguageCode);
        SET lastCol = (SELECT c.COLUMN_NAME FROM information_schema.COLUMNS c
                       WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'MstLocalization'
                         AND c.COLUMN_NAME NOT IN ('IsForMobileWeb', 'CreatedOn', 'CreatedBy', 'ModifiedOn', 'ModifiedBy')
                       ORDER BY c.ORDINAL_POSITION DESC LIMIT 1);
        SET @locSql = CONCAT('ALTER TABLE MstLocalization ADD COLUMN `', REPLACE(TRIM(LanguageCode), '`', '``'), '` TEXT NULL AFTER `',
                             REPLACE(lastCol, '`', '``'), '`');
        PREPARE locStmt FROM @locSql;
        EXECUTE locStmt;
        DEALLOCATE PREPARE locStmt;
        SELECT 1 AS Response;
    END IF;
END $$

DELIMITER ;
