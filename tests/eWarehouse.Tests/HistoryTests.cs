/*
 * Tests of TransactionsManager's transaction history, refresh, failed-line details, dashboard
 * counts and resubmission, run against the application and ERP test databases through TestHost.
 * Most tests use their own fixed user id and clear it with ClearUser first. They then seed rows
 * through Store or raw SQL and set status, dates and counts directly in TrnTransaction. Finally
 * they check what the manager reads back. Query and Today build the string dictionary the manager
 * takes its filters from. ConfirmRequest and FailedLines are paired per transaction type so one
 * theory covers all six types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using eWarehouse.Master;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Transaction;
using Newtonsoft.Json;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    public class HistoryTests
    {
        // Removes the user's transactions and their failed lines.
        private static void ClearUser(int userId)
        {
            // The failed lines are deleted first, through a join on the user's transactions,
            // because once the TrnTransaction rows are gone nothing would link those failed lines
            // to this user any more.
            AppDbScalar($@"DELETE f FROM TrnFailedTransaction f JOIN TrnTransaction t ON t.TransactionId = f.TransactionId WHERE t.UserId = {userId};
                DELETE FROM TrnTransaction WHERE UserId = {userId};");
        }

        /// <summary>
        /// Company and warehouse are fixed to 100 and W01, the same values Store writes. Dates are
        /// yyyy-MM-dd strings. An empty filterValue returns every status, while "Failed" returns
        /// only failed rows (see the first test).
        /// </summary>
        private static Dictionary<string, string> Query(int userId, int transactionTypeId, string fromDate, string toDate, string filterValue, int pageIndex = 1, int pageSize = 10)
        {
            return new Dictionary<string, string>
            {
                ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "100", ["Warehouse"] = "W01", ["TransactionTypeId"] = transactionTypeId.ToString(),
                ["PageIndex"] = pageIndex.ToString(), ["PageSize"] = pageSize.ToString(), ["FromDate"] = fromDate, ["ToDate"] = toDate, ["FilterValue"] = filterValue
            };
        }

        private static Dictionary<string, string> Today(int userId, int transactionTypeId)
        {
            // Covers yesterday through today, the window the tests use for transactions they have
            // just stored.
            return Query(userId, transactionTypeId, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), DateTime.Today.ToString("yyyy-MM-dd"), "");
        }

        // Stores a transaction through TransactionsManager and gives its order number and id.
        private static (string OrderNo, int Id) Store(int userId, int transactionTypeId, string data, int partsCount = 1)
        {
            // With no TransactionId set, this inserts a new row and returns its generated order
            // number, which has the form WY plus eight digits (checked in the last test).
            string orderNo = TestHost.TransactionsManager().InsertUpdateTransaction(TestHost.Tenant, new Transaction
            {
                UserId = userId, TransactionTypeId = transactionTypeId, Company = 100, Warehouse = "W01", TransactionData = data, PartsCount = partsCount, CreatedBy = "histtest"
            });
            // The manager returns only the order number, so the id is looked up by it; Rows[0]
            // throws if no row matches.
            return (orderNo, TestHost.Query(Db.AppDbConnection, $"SELECT TransactionId FROM TrnTransaction WHERE TransactionOrderNo = '{orderNo}'").Rows[0].Field<int>("TransactionId"));
        }

        // The confirm request of a transaction type with one line per part, as its manager stores it.
        private static object ConfirmRequest(int transactionTypeId, string[] parts)
        {
            // Builds the body that the theory serializes into TransactionData. The mapping is 1
            // receipt, 2 cycle count, 3 shipment, 4 branch transfer issue, 5 branch transfer
            // receipt, and any other id a location transfer. Every line gets one of the given
            // parts.
            switch (transactionTypeId)
            {
                case 1: return new ConfirmReceiptLinesRequest { BCIReceipt = new ReceiptLinesRoot { ReceiptLines = parts.Select(p => new ReceiptLinesReq { Part = p, ReceiptQty = 1, FinalReceipt = "true" }).ToList() } };
                case 2: return new ProcessCycleCountOrderLinesRequest { BCICycleCount = new CycleCountOrderLinesRoot { CycleCountOrderLines = parts.Select(p => new CycleCountOrderLinesRequest { Part = p, QuantityConfirmed = 1 }).ToList() } };
                case 3: return new ConfirmShipmentLinesRequest { SELRODEXShipment = new ShipmentLinesRoot { ShipmentLines = parts.Select(p => new Model.Application.ShipmentLines { Part = p, AdviceQty = 1 }).ToList() } };
                case 4: return new ConfirmBranchTransferIssueLinesRequest { BCIShipment = new ShipmentLinesRoot { ShipmentLines = parts.Select(p => new Model.Application.ShipmentLines { Part = p, ToWarehouse = "W02" }).ToList() } };
                case 5: return new ConfirmBranchTransferReceiptLinesRequest { BCIReceipt = new ReceiptLinesRoot { ReceiptLines = parts.Select(p => new ReceiptLinesReq { Part = p, FromWarehouse = "W02", FinalReceipt = "false" }).ToList() } };
                default: return new ConfirmLocationTransferLinesRequest { SELRODEXLocationTransfer = new LocationTransferLinesRoot { LocationTransferLines = parts.Select(p => new LocationTransferLinesReq { Part = p, TransferQty = 1 }).ToList() } };
            }
        }

        /// <summary>
        /// Picks the failed-line list of the details that matches the same type mapping as
        /// ConfirmRequest and returns (part, error) pairs, so the theory can compare one shape for
        /// every type.
        /// </summary>
        private static IEnumerable<(string, string)> FailedLines(FailedTransactionDetails details, int transactionTypeId)
        {
            switch (transactionTypeId)
            {
                case 1: return details.ReceiptLines.Select(l => (l.Part, l.ErrorMessage));
                case 2: return details.CycleCountLines.Select(l => (l.Part, l.ErrorMessage));
                case 3: return details.ShipmentLines.Select(l => (l.Part, l.ErrorMessage));
                case 4: return details.BranchTransferIssueLines.Select(l => (l.Part, l.ErrorMessage));
                case 5: return details.BranchTransferReceiptLines.Select(l => (l.Part, l.ErrorMessage));
                default: return details.LocationTransferLines.Select(l => (l.Part, l.ErrorMessage));
            }
        }

        /// <summary>
        /// The details are looked up by tenant and transaction id alone.
        /// </summary>
        private static FailedTransactionDetails FailedDetails(int transactionId)
        {
            return TestHost.TransactionsManager().GetFailedTransactionDetails(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["TransactionId"] = transactionId.ToString() });
        }

        [Fact]
        public void GetTransactionsHistory_PagesTheUsersTransactionsOfTheType_ByDateRangeAndStatus()
        {
            const int user = 8801;
            ClearUser(user);
            (string first, int firstId) = Store(user, 3, "{}", 2);
            (string second, _) = Store(user, 3, "{}");
            (string third, _) = Store(user, 3, "{}", 5);
            // A type-2 transaction of the same user, which every type-3 query below must leave
            // out.
            Store(user, 2, "{}");
            // Fixed CreatedOn days let the date filters be checked. Second is set to 23:30, so the
            // single-day query for 2024-05-02 finds it only if the whole end day counts. Marking
            // first Failed, with one success and one failure, gives the status filter a row to
            // match.
            AppDbScalar($@"UPDATE TrnTransaction SET CreatedOn = '2024-05-01 10:00' WHERE TransactionOrderNo = '{first}';
                UPDATE TrnTransaction SET CreatedOn = '2024-05-02 23:30' WHERE TransactionOrderNo = '{second}';
                UPDATE TrnTransaction SET CreatedOn = '2024-05-03 08:00' WHERE TransactionOrderNo = '{third}';
                UPDATE TrnTransaction SET TransactionStatus = 'Failed', SuccessCount = 1, FailureCount = 1 WHERE TransactionId = {firstId};");
            TransactionsManager manager = TestHost.TransactionsManager();

            // With page size 2 over three matching rows, newest first: page 1 is third (05-03)
            // with RowNum 1, then second (05-02) with RowNum 2. Page 2 holds first alone.
            List<TransactionHistory> page1 = manager.GetTransactionsHistory(Query(user, 3, "2024-05-01", "2024-05-03", "", 1, 2));
            Assert.Equal(new[] { (1, third), (2, second) }, page1.Select(h => (h.RowNum, h.TransactionOrderNo)));
            // TotalRecords is 5, the parts count third was stored with, not the number of history
            // rows. An in-progress row allows refresh but not retry.
            Assert.Equal((5, "W01", 100, 3, "InProgress", true, false), (page1[0].TotalRecords, page1[0].Warehouse, page1[0].Company, page1[0].TransactionTypeId, page1[0].TransactionStatus, page1[0].AllowRefreshTransactions, page1[0].AllowRetryFlag));
            Assert.Equal(first, manager.GetTransactionsHistory(Query(user, 3, "2024-05-01", "2024-05-03", "", 2, 2)).Single().TransactionOrderNo);
            Assert.Equal(second, manager.GetTransactionsHistory(Query(user, 3, "2024-05-02", "2024-05-02", "")).Single().TransactionOrderNo);
            // A failed row has the opposite flags: it allows retry and not refresh.
            TransactionHistory failed = manager.GetTransactionsHistory(Query(user, 3, "2024-05-01", "2024-05-03", "Failed")).Single();
            Assert.Equal((first, 1, 1, true, false, user), (failed.TransactionOrderNo, failed.SuccessCount, failed.FailureCount, failed.AllowRetryFlag, failed.AllowRefreshTransactions, failed.UserId));
        }

        [Fact]
        public void ConfirmThenRefresh_WritesThePartlyFailedOutcomeOfTheIntegrator_AndGetFailedTransactionDetailsGivesTheFailedLines()
        {
            const int user = 8802;
            ClearUser(user);
            // Removes earlier HSRF rows, then seeds parts P1 and P2 in company 100, bin B1 in
            // warehouse W01, and a shipment line of order HSRF-SO for P1 at B1.
            TestHost.Query(Db.ErpDbConnection, @"DELETE FROM ErpPart WHERE Part LIKE 'HSRF-%'; DELETE FROM ErpBin WHERE Location LIKE 'HSRF-%';
                INSERT INTO ErpPart VALUES (100, 'HSRF-P1', '', 'HSRF-P1', 'Test part one', 'PCS', 'Pieces', 1), (100, 'HSRF-P2', '', 'HSRF-P2', 'Test part two', 'PCS', 'Pieces', 1);
                INSERT INTO ErpBin VALUES (100, 'W01', 'HSRF-B1'); DELETE FROM ErpShipmentLine WHERE OrderNo = 'HSRF-SO';
                INSERT INTO ErpShipmentLine VALUES (100, 'HSRF-SO', 1, 10, 1, 1, 'HSRF-P1', 'HSRF-B1', '', 1, 0);");
            TestHost.Integrator();
            // Three lines with sequence numbers 10, 20 and 30 from their index: P1 at B1 can post,
            // P2 names a bin that does not exist, and NOPART names a part that does not exist.
            List<Model.Application.ShipmentLines> lines = new[] { ("HSRF-P1", "HSRF-B1"), ("HSRF-P2", "HSRF-NOBIN"), ("HSRF-NOPART", "HSRF-B1") }
                .Select((l, i) => new Model.Application.ShipmentLines { Warehouse = "W01", OrderNo = "HSRF-SO", OrderSet = 1, SequenceNo = 10 * (i + 1), Part = l.Item1, BinLocation = l.Item2, AdviceQty = 1 }).ToList();
            string orderNo = TestHost.ShipmentManager().ConfirmShipmentLines(new ConfirmShipmentLinesRequest
            {
                ApplicationData = AppData(user, 3), TransactionData = TxData(3), CompanyNo = 100, ApplicationUser = "histtest",
                SELRODEXShipment = new ShipmentLinesRoot { ShipmentLines = lines }
            }).TransactionOrderNo;
            // Refresh reports nothing for a transaction without an outcome (see the next test), so
            // the outcome must be in place before refreshing.
            WaitForOutcome(orderNo);

            // Refresh returns the in-progress transactions whose outcome is now known; here that
            // is only this order.
            TransactionHistory refreshed = TestHost.TransactionsManager().RefreshInProgressTransactions(Today(user, 3)).Single();
            // One of three lines succeeded and two failed, so the status is Failed and
            // TotalRecords is the three parts. The transaction now allows retry and no longer
            // allows refresh.
            Assert.Equal((orderNo, "Failed", 1, 2, 3, true, false), (refreshed.TransactionOrderNo, refreshed.TransactionStatus, refreshed.SuccessCount, refreshed.FailureCount, refreshed.TotalRecords, refreshed.AllowRetryFlag, refreshed.AllowRefreshTransactions));
            FailedTransactionDetails details = FailedDetails(refreshed.TransactionId);
            Assert.Equal((orderNo, 2), (details.TransactionOrderNo, details.FailedCount));
            Assert.Equal(new[] { ("HSRF-P2", "Bin location HSRF-NOBIN does not exist in warehouse W01"), ("HSRF-NOPART", "Part HSRF-NOPART does not exist in company 100") },
                details.ShipmentLines.Select(l => (l.Part, l.ErrorMessage)));
            // Index 1 is the NOPART line, the third one sent, so 30 shows that a failed line keeps
            // its original sequence number.
            Assert.Equal(30, details.ShipmentLines[1].SequenceNo);
        }

        [Fact]
        public void RefreshInProgressTransactions_GivesNothing_WhenNothingIsInProgressOrTheErpHasNotProcessedIt()
        {
            const int user = 8803;
            ClearUser(user);
            (_, int doneId) = Store(user, 4, "{}");
            // A finished transaction is not in progress, so refresh returns nothing for it.
            AppDbScalar($"UPDATE TrnTransaction SET TransactionStatus = 'Success', SuccessCount = 1, FailureCount = 0 WHERE TransactionId = {doneId}");
            TransactionsManager manager = TestHost.TransactionsManager();
            Assert.Empty(manager.RefreshInProgressTransactions(Today(user, 4)));
            (string pending, _) = Store(user, 4, "{}");
            // A pending transaction the ERP has not processed also gives nothing, and the history
            // below shows refresh left it InProgress.
            Assert.Empty(manager.RefreshInProgressTransactions(Today(user, 4)));
            Assert.Equal("InProgress", manager.GetTransactionsHistory(Today(user, 4)).Single(h => h.TransactionOrderNo == pending).TransactionStatus);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        public void GetFailedTransactionDetails_GivesOnlyTheFailedOfSeveralLines_WithTheErpErrors(int transactionTypeId)
        {
            // No ClearUser here, because each case finds its transaction by its own id rather than
            // by user.
            const int user = 8804;
            // A tag per type keeps part names distinct across the six cases.
            string tag = "HSFD" + transactionTypeId;
            (string orderNo, int id) = Store(user, transactionTypeId, JsonConvert.SerializeObject(ConfirmRequest(transactionTypeId, new[] { tag + "-A", tag + "-B", tag + "-C" })), 3);
            AppDbScalar($@"UPDATE TrnTransaction SET TransactionStatus = 'Failed', SuccessCount = 1, FailureCount = 2 WHERE TransactionId = {id};
                INSERT INTO TrnFailedTransaction (TransactionId, TransactionOrderNo, Part, ErrorMessage) VALUES ({id}, '{orderNo}', '{tag}-A', 'Error A'), ({id}, '{orderNo}', '{tag}-C', 'Error C');");
            FailedTransactionDetails details = FailedDetails(id);
            Assert.Equal((id, orderNo, 2), (details.TransactionId, details.TransactionOrderNo, details.FailedCount));
            Assert.Equal(new[] { (tag + "-A", "Error A"), (tag + "-C", "Error C") }, FailedLines(details, transactionTypeId));
        }

        [Fact]
        public void GetDashboardData_CountsTheOpenWorkOfTheWarehousePerTransactionType()
        {
            // Removes earlier HSDB rows and seeds open and closed work for warehouse HSDB in
            // company 100.
            TestHost.Query(Db.ErpDbConnection, @"DELETE FROM ErpPurchaseOrder WHERE OrderNo LIKE 'HSDB-%'; DELETE FROM ErpPurchaseOrderLine WHERE OrderNo LIKE 'HSDB-%';
                DELETE FROM ErpInboundTransfer WHERE OrderNo LIKE 'HSDB-%'; DELETE FROM ErpInboundTransferLine WHERE OrderNo LIKE 'HSDB-%';
                DELETE FROM ErpShipmentOrder WHERE OrderNo LIKE 'HSDB-%'; DELETE FROM ErpShipmentLine WHERE OrderNo LIKE 'HSDB-%';
                DELETE FROM ErpTransferIssueOrder WHERE OrderNo LIKE 'HSDB-%'; DELETE FROM ErpTransferIssueLine WHERE OrderNo LIKE 'HSDB-%';
                DELETE FROM ErpCycleCountOrder WHERE OrderNo LIKE 'HSDB-%'; DELETE FROM ErpCycleCountLine WHERE OrderNo LIKE 'HSDB-%';
                INSERT INTO ErpPurchaseOrder VALUES (100, 'HSDB-PO1', 'HSDB', 'V', NULL, '2024-06-01'), (100, 'HSDB-PO2', 'HSDB', 'V', NULL, '2024-06-01');
                INSERT INTO ErpPurchaseOrderLine VALUES (100, 'HSDB-PO1', 10, 'P', 5, 0), (100, 'HSDB-PO1', 20, 'P', 5, 1), (100, 'HSDB-PO2', 10, 'P', 5, 5);
                INSERT INTO ErpCycleCountOrder VALUES (100, 'HSDB-CC1', 'HSDB', 1, 'Open', '2024-06-01'), (100, 'HSDB-CC2', 'HSDB', 1, 'Open', '2024-06-01'), (100, 'HSDB-CC3', 'HSDB', 1, 'Closed', '2024-06-01');
                INSERT INTO ErpCycleCountLine VALUES (100, 'HSDB-CC1', 10, 'P', 'B', '', 1, NULL), (100, 'HSDB-CC2', 10, 'P', 'B', '', 1, NULL), (100, 'HSDB-CC3', 10, 'P', 'B', '', 1, NULL);
                INSERT INTO ErpShipmentOrder VALUES (100, 'HSDB-SO', 1, 'HSDB', 'SalesOrder', 'C', '2024-06-01', 1, 'kg'), (100, 'HSDB-SO', 2, 'HSDB', 'SalesOrder', 'C', '2024-06-01', 1, 'kg'),
                    (100, 'HSDB-SO', 3, 'HSDB', 'SalesOrder', 'C', '2024-06-01', 1, 'kg');
                INSERT INTO ErpShipmentLine VALUES (100, 'HSDB-SO', 1, 10, 1, 1, 'P', 'B', '', 1, 0), (100, 'HSDB-SO', 2, 10, 1, 1, 'P', 'B', '', 1, 0), (100, 'HSDB-SO', 3, 10, 1, 1, 'P', 'B', '', 1, 1);
                INSERT INTO ErpTransferIssueOrder VALUES (100, 'HSDB-TI', 1, 'HSDB', 'W02', 1, '2024-06-01', 1, 'kg');
                INSERT INTO ErpTransferIssueLine VALUES (100, 'HSDB-TI', 1, 10, 1, 3, 'P', 'B', '', 0, 0);
                INSERT INTO ErpInboundTransfer VALUES (100, 'HSDB-BT', 'W02', 'HSDB', '2024-06-01');
                INSERT INTO ErpInboundTransferLine VALUES (100, 'HSDB-BT', 10, 'P', 2, 0);");
            List<DashboardData> counts = TestHost.TransactionsManager().GetDashboardData(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["Company"] = "100", ["Warehouse"] = "HSDB" });
            // One count per type, in this order. Only one of the two purchase orders counts. The
            // closed CC3 is left out of the three cycle counts, giving 2. Two of the three
            // shipment sets count, the transfer issue counts 0, and the inbound transfer counts 1.
            Assert.Equal(new[] { ("PurchaseReceipt", 1), ("CycleCount", 2), ("Shipment", 2), ("BranchTransferIssue", 0), ("BranchTransferReceipt", 1) }, counts.Select(c => (c.TransactionType, c.Count)));
        }

        [Fact]
        public void InsertUpdateTransaction_StoresANewTransaction_AndResubmitsAFailedOneAsItsChild()
        {
            const int user = 8805;
            ClearUser(user);
            (string parentNo, int parentId) = Store(user, 2, "{\"count\":1}");
            Assert.Matches("^WY[0-9]{8}$", parentNo);
            // The parent is marked Failed before it is resubmitted.
            AppDbScalar($"UPDATE TrnTransaction SET TransactionStatus = 'Failed', SuccessCount = 0, FailureCount = 1 WHERE TransactionId = {parentId}");
            TransactionsManager manager = TestHost.TransactionsManager();
            // Carrying the parent's TransactionId makes InsertUpdateTransaction store a new child
            // transaction linked to the parent instead of a fresh unrelated one.
            Transaction resubmit = new Transaction { TransactionId = parentId, UserId = user, TransactionTypeId = 2, Company = 100, Warehouse = "W01", TransactionData = "{\"count\":2}", PartsCount = 1, CreatedBy = "histtest" };
            string childNo = manager.InsertUpdateTransaction(TestHost.Tenant, resubmit);
            Assert.StartsWith("WY", childNo);
            List<TransactionHistory> history = manager.GetTransactionsHistory(Today(user, 2));
            TransactionHistory parent = history.Single(h => h.TransactionOrderNo == parentNo), child = history.Single(h => h.TransactionOrderNo == childNo);
            // The parent now points to its child and no longer allows retry.
            Assert.Equal((childNo, false), (parent.ChildTrnOrderNo, parent.AllowRetryFlag));
            // The child links back to the parent by id and order number and starts InProgress.
            Assert.Equal((parentId, parentNo, "InProgress"), (child.ParentTransactionId, child.ParentTrnOrderNo, child.TransactionStatus));
            // Resubmitting the same parent again returns an empty string and gives no new order
            // number.
            Assert.Equal("", manager.InsertUpdateTransaction(TestHost.Tenant, resubmit));
        }
    }
}
