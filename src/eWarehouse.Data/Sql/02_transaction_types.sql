-- The transaction types (ids as the managers use them).
DELETE FROM MstTransactionType;
INSERT INTO MstTransactionType (TransactionTypeId, TransactionTypeName) VALUES
(1, 'PurchaseReceipt'),
(2, 'CycleCount'),
(3, 'Shipment'),
(4, 'BranchTransferIssue'),
(5, 'BranchTransferReceipt'),
(6, 'LocationTransfer');
