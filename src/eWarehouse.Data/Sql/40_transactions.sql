-- The transaction store: the transactions the receiving, shipping, transfer and cycle-count jobs post to the ERP integrator.
-- A new transaction is 'InProgress' and gets the order number WY + its id (8 digits).
DELIMITER $$

-- TransactionId 0 or NULL: a new transaction. Otherwise the resubmission of transaction TransactionId, which must have
-- failed lines and no resubmission yet: a child row is added and the parent marked RetryAttempted.
-- Returns the new row's TransactionOrderNo (no row when nothing was stored).
DROP PROCEDURE IF EXISTS InsertUpdateTransaction $$
CREATE PROCEDURE InsertUpdateTransaction(
    IN ParentTransactionId INT, IN UserId INT, IN Company INT, IN Warehouse VARCHAR(50), IN TransactionTypeId INT,
    IN TransactionId INT, IN TransactionData LONGTEXT, IN PartsCount INT, IN Username VARCHAR(256),
    IN ERPNotificationReceived TINYINT(1), IN ERPNotificationReceivedOn DATETIME, IN TransactionVerifiedStatus TINYINT(1),
    IN SuccessCount INT, IN FailureCount INT, IN TransactionVerifiedStatusOn DATETIME, IN RetryAttempted TINYINT(1),
    IN RetryAttemptedOn DATETIME, IN RetrySuccessStatus TINYINT(1), IN TransactionOrderNo VARCHAR(50))
BEGIN
    DECLARE vParentId INT DEFAULT NULL;
    DECLARE vNewId INT;

    IF IFNULL(TransactionId, 0) <> 0 THEN
        SET vParentId = (SELECT t.TransactionId FROM TrnTransaction t
            WHERE t.TransactionId = TransactionId AND IFNULL(t.FailureCount, 0) > 0
              AND NOT EXISTS (SELECT 1 FROM TrnTransaction c WHERE c.ParentTransactionId = t.TransactionId));
    END IF;

    IF IFNULL(TransactionId, 0) = 0 OR vParentId IS NOT NULL THEN
        INSERT INTO TrnTransaction (ParentTransactionId, UserId, TransactionTypeId, Company, Warehouse, TransactionData, PartsCount,
            TransactionStatus, ERPNotificationReceived, ERPNotificationReceivedOn, TransactionVerifiedStatus, TransactionVerifiedStatusOn,
            SuccessCount, FailureCount, RetryAttempted, RetryAttemptedOn, RetrySuccessStatus, CreatedBy, CreatedOn)
        VALUES (vParentId, UserId, TransactionTypeId, Company, Warehouse, TransactionData, PartsCount,
            'InProgress', ERPNotificationReceived, ERPNotificationReceivedOn, TransactionVerifiedStatus, TransactionVerifiedStatusOn,
            SuccessCount, FailureCount, RetryAttempted, RetryAttemptedOn, RetrySuccessStatus, Username, NOW());
        SET vNewId = LAST_INSERT_ID();
        UPDATE TrnTransaction t SET t.TransactionOrderNo = CONCAT('WY', LPAD(vNewId, 8, '0')) WHERE t.TransactionId = vNewId;
        IF vParentId IS NOT NULL THEN
            UPDATE TrnTransaction t SET t.RetryAttempted = 1, t.RetryAttemptedOn = NOW(), t.ModifiedBy = Username, t.ModifiedOn = NOW()
            WHERE t.TransactionId = vParentId;
        END IF;
        SELECT t.TransactionOrderNo FROM TrnTransaction t WHERE t.TransactionId = vNewId;
    END IF;
END $$

-- Stores one transaction as given (a direct insert) and returns its TransactionOrderNo.
DROP PROCEDURE IF EXISTS trnTransaction $$
CREATE PROCEDURE trnTransaction(
    IN ParentTransactionId INT, IN UserId INT, IN TransactionTypeId INT, IN Company INT, IN Warehouse VARCHAR(50),
    IN TransactionData LONGTEXT, IN PartsCount INT, IN CreatedBy VARCHAR(256),
    IN ERPNotificationReceived TINYINT(1), IN ERPNotificationReceivedOn DATETIME, IN TransactionVerifiedStatus TINYINT(1),
    IN SuccessCount INT, IN FailureCount INT, IN TransactionVerifiedStatusOn DATETIME, IN RetryAttempted TINYINT(1),
    IN RetryAttemptedOn DATETIME, IN RetrySuccessStatus TINYINT(1))
BEGIN
    DECLARE vNewId INT;
    INSERT INTO TrnTransaction (ParentTransactionId, UserId, TransactionTypeId, Company, Warehouse, TransactionData, PartsCount,
        TransactionStatus, ERPNotificationReceived, ERPNotificationReceivedOn, TransactionVerifiedStatus, TransactionVerifiedStatusOn,
        SuccessCount, FailureCount, RetryAttempted, RetryAttemptedOn, RetrySuccessStatus, CreatedBy, CreatedOn)
    VALUES (NULLIF(ParentTransactionId, 0), UserId, TransactionTypeId, Company, Warehouse, TransactionData, PartsCount,
        'InProgress', ERPNotificationReceived, ERPNotificationReceivedOn, TransactionVerifiedStatus, TransactionVerifiedStatusOn,
        SuccessCount, FailureCount, RetryAttempted, RetryAttemptedOn, RetrySuccessStatus, CreatedBy, NOW());
    SET vNewId = LAST_INSERT_ID();
    UPDATE TrnTransaction t SET t.TransactionOrderNo = CONCAT('WY', LPAD(vNewId, 8, '0')) WHERE t.TransactionId = vNewId;
    SELECT t.TransactionOrderNo FROM TrnTransaction t WHERE t.TransactionId = vNewId;
END $$

-- Updates transaction TransactionId with the values given; the caller reads the number of rows updated.
DROP PROCEDURE IF EXISTS SettrnTransaction $$
CREATE PROCEDURE SettrnTransaction(
    IN TransactionId INT, IN UserId INT, IN TransactionTypeId INT, IN Company INT, IN Warehouse VARCHAR(50),
    IN TransactionData LONGTEXT, IN PartsCount INT, IN ModifiedBy VARCHAR(256),
    IN ERPNotificationReceived TINYINT(1), IN ERPNotificationReceivedOn DATETIME, IN TransactionVerifiedStatus TINYINT(1),
    IN SuccessCount INT, IN FailureCount INT, IN TransactionVerifiedStatusOn DATETIME, IN RetryAttempted TINYINT(1),
    IN RetryAttemptedOn DATETIME, IN RetrySuccessStatus TINYINT(1))
BEGIN
    UPDATE TrnTransaction t SET t.UserId = UserId, t.TransactionTypeId = TransactionTypeId, t.Company = Company, t.Warehouse = Warehouse,
        t.TransactionData = TransactionData, t.PartsCount = PartsCount, t.ERPNotificationReceived = ERPNotificationReceived,
        t.ERPNotificationReceivedOn = ERPNotificationReceivedOn, t.TransactionVerifiedStatus = TransactionVerifiedStatus,
        t.SuccessCount = SuccessCount, t.FailureCount = FailureCount, t.TransactionVerifiedStatusOn = TransactionVerifiedStatusOn,
        t.RetryAttempted = RetryAttempted, t.RetryAttemptedOn = RetryAttemptedOn, t.RetrySuccessStatus = RetrySuccessStatus,
        t.ModifiedBy = ModifiedBy, t.ModifiedOn = NOW()
    WHERE t.TransactionId = TransactionId;
END $$

-- Transaction type name -> id (no row for an unknown name).
DROP PROCEDURE IF EXISTS TransactionType $$
CREATE PROCEDURE TransactionType(IN TransactionType VARCHAR(100))
BEGIN
    SELECT tt.TransactionTypeId FROM MstTransactionType tt WHERE tt.TransactionTypeName = TransactionType;
END $$

DROP PROCEDURE IF EXISTS GetTransactionByOrderNo $$
CREATE PROCEDURE GetTransactionByOrderNo(IN TransactionOrderNo VARCHAR(50))
BEGIN
    SELECT t.TransactionId, t.TransactionOrderNo, t.TransactionTypeId, t.Company, t.Warehouse, t.TransactionData, t.TransactionStatus
    FROM TrnTransaction t WHERE t.TransactionOrderNo = TransactionOrderNo;
END $$

DELIMITER ;
