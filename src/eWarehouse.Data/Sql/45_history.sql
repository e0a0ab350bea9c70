-- Transaction history: a user's transactions page by page, the ERP outcome written onto them (refresh), and a failed
-- transaction with its failed lines. Status: InProgress until refreshed, then Success or Failed (some line failed).
DELIMITER $$

-- One page (PageIndex from 1, newest first) of the user's transactions of one type in the company and warehouse, created
-- from FromDate through the day ToDate (NULL: no bound), of status FilterValue (NULL or empty: any). A failed transaction
-- without a resubmission may be retried; an InProgress one may be refreshed.
DROP PROCEDURE IF EXISTS GetTransactionHistory $$
CREATE PROCEDURE GetTransactionHistory(IN Company VARCHAR(20), IN Warehouse VARCHAR(50), IN UserId VARCHAR(20), IN TransactionTypeId INT,
    IN PageIndex INT, IN PageSize INT, IN FromDate DATETIME, IN ToDate DATETIME, IN FilterValue VARCHAR(30))
BEGIN
    DECLARE vOffset INT DEFAULT (GREATEST(IFNULL(PageIndex, 1), 1) - 1) * PageSize;
    DROP TEMPORARY TABLE IF EXISTS tmpTransactionHistory;
    CREATE TEMPORARY TABLE tmpTransactionHistory (RowNum BIGINT, TransactionId INT, ParentTransactionId INT, TransactionTypeId INT,
        Company INT, Warehouse VARCHAR(50), UserId INT, PartsCount INT, SuccessCount INT, FailureCount INT, TransactionOrderNo VARCHAR(50),
        TransactionDate DATETIME, ParentTrnOrderNo VARCHAR(50), ChildTrnOrderNo VARCHAR(50), AllowRetryFlag TINYINT(1),
        TransactionStatus VARCHAR(30), AllowRefreshTransactions TINYINT(1));
    INSERT INTO tmpTransactionHistory
    SELECT h.* FROM (
        SELECT ROW_NUMBER() OVER (ORDER BY t.CreatedOn DESC, t.TransactionId DESC) AS RowNum, t.TransactionId,
            IFNULL(t.ParentTransactionId, 0), t.TransactionTypeId, t.Company, t.Warehouse, t.UserId, t.PartsCount,
            IFNULL(t.SuccessCount, 0), IFNULL(t.FailureCount, 0), t.TransactionOrderNo, t.CreatedOn, p.TransactionOrderNo AS ParentTrnOrderNo,
            c.TransactionOrderNo AS ChildTrnOrderNo, IFNULL(t.FailureCount, 0) > 0 AND c.TransactionId IS NULL, t.TransactionStatus,
            t.TransactionStatus = 'InProgress'
        FROM TrnTransaction t
        LEFT JOIN TrnTransaction p ON p.TransactionId = t.ParentTransactionId
        LEFT JOIN TrnTransaction c ON c.ParentTransactionId = t.TransactionId
        WHERE t.Company = Company AND t.Warehouse = Warehouse AND t.UserId = UserId AND t.TransactionTypeId = TransactionTypeId
          AND (FromDate IS NULL OR t.CreatedOn >= FromDate)
          AND (ToDate IS NULL OR t.CreatedOn < DATE(ToDate) + INTERVAL 1 DAY)
          AND (IFNULL(FilterValue, '') = '' OR t.TransactionStatus = FilterValue)
    ) h
    WHERE h.RowNum > vOffset AND h.RowNum <= vOffset + PageSize;
    SELECT * FROM tmpTransactionHistory ORDER BY RowNum;
    DROP TEMPORARY TABLE tmpTransactionHistory;
END $$

-- Writes the ERP's outcome onto the InProgress transactions it names: usrTrnTransaction is a JSON array of
-- {TransactionOrderNo, SuccessCount, FailureCount, ProcessedOn}, usrTrnFailedTransactions (NULL: none) of
-- {TransactionOrderNo, Part, ErrrorMessage}; their failed lines are stored. A refreshed resubmission records on its parent
-- whether the retry succeeded. Returns the page of GetTransactionHistory.
DROP PROCEDURE IF EXISTS UpdateRefreshedTransactions $$
CREATE PROCEDURE UpdateRefreshedTransactions(IN usrTrnTransaction LONGTEXT, IN Company VARCHAR(20), IN Warehouse VARCHAR(50), IN UserId VARCHAR(20),
    IN TransactionTypeId INT, IN PageIndex INT, IN PageSize INT, IN FromDate DATETIME, IN ToDate DATETIME, IN FilterValue VARCHAR(30),
    IN usrTrnFailedTransactions LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpRefreshed;
    CREATE TEMPORARY TABLE tmpRefreshed AS
    SELECT t.TransactionId, t.TransactionOrderNo, t.ParentTransactionId, IFNULL(j.SuccessCount, 0) AS SuccessCount,
        IFNULL(j.FailureCount, 0) AS FailureCount, j.ProcessedOn
    FROM JSON_TABLE(IFNULL(usrTrnTransaction, '[]'), '$[*]' COLUMNS (TransactionOrderNo VARCHAR(50) PATH '$.TransactionOrderNo',
        SuccessCount INT PATH '$.SuccessCount', FailureCount INT PATH '$.FailureCount', ProcessedOn DATETIME PATH '$.ProcessedOn')) j
    JOIN TrnTransaction t ON t.TransactionOrderNo = j.TransactionOrderNo
    WHERE t.Company = Company AND t.TransactionStatus = 'InProgress';

    DELETE f FROM TrnFailedTransaction f JOIN tmpRefreshed r ON r.TransactionId = f.TransactionId;
    INSERT INTO TrnFailedTransaction (TransactionId, TransactionOrderNo, Part, ErrorMessage, CreatedOn)
    SELECT r.TransactionId, r.TransactionOrderNo, j.Part, j.ErrrorMessage, NOW()
    FROM JSON_TABLE(IFNULL(usrTrnFailedTransactions, '[]'), '$[*]' COLUMNS (Seq FOR ORDINALITY, TransactionOrderNo VARCHAR(50) PATH '$.TransactionOrderNo',
        Part VARCHAR(100) PATH '$.Part', ErrrorMessage TEXT PATH '$.ErrrorMessage')) j
    JOIN tmpRefreshed r ON r.TransactionOrderNo = j.TransactionOrderNo
    ORDER BY j.Seq;

    UPDATE TrnTransaction t JOIN tmpRefreshed r ON r.TransactionId = t.TransactionId
    SET t.SuccessCount = r.SuccessCount, t.FailureCount = r.FailureCount, t.TransactionStatus = IF(r.FailureCount > 0, 'Failed', 'Success'),
        t.ERPNotificationReceived = 1, t.ERPNotificationReceivedOn = IFNULL(r.ProcessedOn, NOW()), t.TransactionVerifiedStatus = r.FailureCount = 0,
        t.TransactionVerifiedStatusOn = NOW(), t.ModifiedOn = NOW();
    UPDATE TrnTransaction p JOIN tmpRefreshed r ON r.ParentTransactionId = p.TransactionId
    SET p.RetrySuccessStatus = r.FailureCount = 0, p.ModifiedOn = NOW();
    DROP TEMPORARY TABLE tmpRefreshed;

    CALL GetTransactionHistory(Company, Warehouse, UserId, TransactionTypeId, PageIndex, PageSize, FromDate, ToDate, FilterValue);
END $$

-- The transaction (its type, number and the confirm request it posted) and its failed lines.
DROP PROCEDURE IF EXISTS GetFailedTransactionDetails $$
CREATE PROCEDURE GetFailedTransactionDetails(IN TransactionId INT)
BEGIN
    SELECT t.TransactionId, t.TransactionTypeId, t.TransactionOrderNo, t.TransactionData FROM TrnTransaction t WHERE t.TransactionId = TransactionId;
    SELECT f.Part, f.ErrorMessage AS ErrrorMessage FROM TrnFailedTransaction f WHERE f.TransactionId = TransactionId ORDER BY f.FailedTransactionId;
END $$

DELIMITER ;
