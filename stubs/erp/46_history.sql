-- Stand-in for the ERP database, transaction outcome and dashboard: what the ERP integrator stand-in recorded for posted
-- transactions (IntegratorTransaction / IntegratorFailedLine, stubs/erp/40_receiving.sql), and the open work per transaction
-- type over the order tables of 40_receiving.sql and 45_shipping.sql.
DELIMITER $$

-- The processed ones among the company's transactions of one type (TransactionNos: comma-separated order numbers), then their
-- failed lines.
DROP PROCEDURE IF EXISTS CheckGetInProgressTransactions $$
CREATE PROCEDURE CheckGetInProgressTransactions(IN Company VARCHAR(20), IN TransactionNos TEXT, IN TransactionTypeId INT)
BEGIN
    SELECT i.TransactionOrderNo, i.SuccessCount, i.FailureCount, i.ProcessedOn
    FROM IntegratorTransaction i
    WHERE i.Company = Company AND i.TransactionTypeId = TransactionTypeId AND FIND_IN_SET(i.TransactionOrderNo, TransactionNos) > 0
    ORDER BY i.TransactionOrderNo;
    SELECT f.TransactionOrderNo, f.Part, f.ErrrorMessage
    FROM IntegratorFailedLine f
    JOIN IntegratorTransaction i ON i.TransactionOrderNo = f.TransactionOrderNo
    WHERE i.Company = Company AND i.TransactionTypeId = TransactionTypeId AND FIND_IN_SET(i.TransactionOrderNo, TransactionNos) > 0
    ORDER BY f.FailedLineId;
END $$

-- Open work in the warehouse, one single-row result set per transaction type: 1 purchase orders with lines to receive,
-- 2 open cycle-count orders with lines to count, 3 picked shipment order sets, 4 picked branch-transfer order sets,
-- 5 inbound branch transfers with lines to receive.
DROP PROCEDURE IF EXISTS GetDashbaordCounts $$
CREATE PROCEDURE GetDashbaordCounts(IN Company VARCHAR(20), IN Warehouse VARCHAR(20))
BEGIN
    DECLARE vPurchaseReceipt, vCycleCount, vShipment, vBranchTransferIssue, vBranchTransferReceipt INT;
    SET vPurchaseReceipt = (SELECT COUNT(DISTINCT po.OrderNo) FROM ErpPurchaseOrder po
        JOIN ErpPurchaseOrderLine l ON l.Company = po.Company AND l.OrderNo = po.OrderNo
        WHERE po.Company = Company AND po.Warehouse = Warehouse AND l.OrderedQty > l.ReceivedQty);
    SET vCycleCount = (SELECT COUNT(DISTINCT o.OrderNo) FROM ErpCycleCountOrder o
        JOIN ErpCycleCountLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo
        WHERE o.Company = Company AND o.Warehouse = Warehouse AND o.Status = 'Open' AND l.CountedQty IS NULL);
    SET vShipment = (SELECT COUNT(DISTINCT o.OrderNo, o.OrderSet) FROM ErpShipmentOrder o
        JOIN ErpShipmentLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet
        WHERE o.Company = Company AND o.Warehouse = Warehouse AND l.PickedQty > 0 AND l.Shipped = 0);
    SET vBranchTransferIssue = (SELECT COUNT(DISTINCT o.OrderNo, o.OrderSet) FROM ErpTransferIssueOrder o
        JOIN ErpTransferIssueLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.OrderSet = o.OrderSet
        WHERE o.Company = Company AND o.Warehouse = Warehouse AND l.PickedQty > 0 AND l.Shipped = 0);
    SET vBranchTransferReceipt = (SELECT COUNT(DISTINCT t.OrderNo) FROM ErpInboundTransfer t
        JOIN ErpInboundTransferLine l ON l.Company = t.Company AND l.OrderNo = t.OrderNo
        WHERE t.Company = Company AND t.ToWarehouse = Warehouse AND l.ShippedQty > l.ReceivedQty);
    SELECT vPurchaseReceipt AS PurchaseReceipt;
    SELECT vCycleCount AS CycleCount;
    SELECT vShipment AS Shipment;
    SELECT vBranchTransferIssue AS BranchTransferIssue;
    SELECT vBranchTransferReceipt AS BranchTransferReceipt;
END $$

DELIMITER ;
