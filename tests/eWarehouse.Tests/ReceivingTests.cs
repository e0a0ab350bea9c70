/*
 * Exercises the purchase-receiving and branch-transfer-receipt managers against the ERP tables and
 * the transaction table. Seed writes a full set of ERP rows under a per-test tag: parts, bins,
 * item warehouses, a purchase order, a vendor mapping and an inbound transfer. Because each test
 * uses its own tag, tests cannot see each other's rows. Lookup tests query that seed directly.
 * Confirm tests store a transaction, and with TestHost.Integrator started, WaitForOutcome reads
 * the booked result and failed lines before the ERP quantities are checked. The transaction tests
 * build rows with NewTransaction and read them back with TransactionRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using eWarehouse.Master;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    public class ReceivingTests
    {
        /// <summary>
        /// Every transaction and application-data block in these tests is stored under this one
        /// user.
        /// </summary>
        private const int UserId = 6006;

        // ERP rows named after the tag (company 100): parts P1, P2 (warehouse W01), P3 (W02); bins B1, B10 (W01), B2 (W02);
        // purchase order PO to W01 from vendor V (line 10: 8 of P1 open, line 20: P2 fully received), vendor part VP1 = P1;
        // inbound branch transfer BT from W02 to W01 (3 of P2).
        private static void Seed(string tag)
        {
            Query(Db.ErpDbConnection, $@"DELETE FROM ErpPart WHERE Part LIKE '{tag}-%'; DELETE FROM ErpBin WHERE Location LIKE '{tag}-%';
                DELETE FROM ErpItemWarehouse WHERE Part LIKE '{tag}-%'; DELETE FROM ErpVendorPartMapping WHERE Vendor LIKE '{tag}-%';
                DELETE FROM ErpPurchaseOrder WHERE OrderNo LIKE '{tag}-%'; DELETE FROM ErpPurchaseOrderLine WHERE OrderNo LIKE '{tag}-%';
                DELETE FROM ErpInboundTransfer WHERE OrderNo LIKE '{tag}-%'; DELETE FROM ErpInboundTransferLine WHERE OrderNo LIKE '{tag}-%';
                DELETE FROM ErpStock WHERE Part LIKE '{tag}-%';
                INSERT INTO ErpPart VALUES (100, '{tag}-P1', 'A', '{tag}-P1-A', 'Test part one', 'PCS', 'Pieces', 1),
                    (100, '{tag}-P2', '', '{tag}-P2', 'Test part two', 'PCS', 'Pieces', 1), (100, '{tag}-P3', '', '{tag}-P3', 'Test part three', 'M', 'Metre', 0.5);
                INSERT INTO ErpBin VALUES (100, 'W01', '{tag}-B1'), (100, 'W01', '{tag}-B10'), (100, 'W02', '{tag}-B2');
                INSERT INTO ErpItemWarehouse VALUES (100, 'W01', '{tag}-P1', '{tag}-B1'), (100, 'W01', '{tag}-P2', '{tag}-B10'), (100, 'W02', '{tag}-P3', '{tag}-B2');
                INSERT INTO ErpPurchaseOrder VALUES (100, '{tag}-PO', 'W01', '{tag}-V', '{tag}-SO', '2024-05-01');
                INSERT INTO ErpPurchaseOrderLine VALUES (100, '{tag}-PO', 10, '{tag}-P1', 8, 0), (100, '{tag}-PO', 20, '{tag}-P2', 5, 5);
                INSERT INTO ErpVendorPartMapping VALUES (100, '{tag}-V', '{tag}-VP1', '{tag}-P1');
                INSERT INTO ErpInboundTransfer VALUES (100, '{tag}-BT', 'W02', 'W01', '2024-05-02');
                INSERT INTO ErpInboundTransferLine VALUES (100, '{tag}-BT', 10, '{tag}-P2', 3, 0);");
        }

        private static Transaction NewTransaction(string data)
        {
            // Type 1 matches what a confirmed purchase receipt is stored with in the confirm test
            // below.
            return new Transaction { UserId = UserId, TransactionTypeId = 1, Company = 100, Warehouse = "W01", TransactionData = data, PartsCount = 1, CreatedBy = "rcvtest" };
        }

        private static List<ReceiptLinesReq> Lines(string orderNo, string fromWarehouse, params (string Part, string Bin)[] lines)
        {
            // Each line receives 1 and is not final. FromWarehouse is null for purchase orders and
            // the sending warehouse for transfers.
            return lines.Select(l => new ReceiptLinesReq { OrderNo = orderNo, Part = l.Part, BinLocation = l.Bin, ReceiptQty = 1, FinalReceipt = "false", FromWarehouse = fromWarehouse }).ToList();
        }

        #region Purchase receiving

        [Fact]
        public void GetPartCodes_FindsPartsOnOpenPurchaseOrderLines_AndByVendorPartNumberWhenLinked()
        {
            Seed("RCPC");
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            // P1 is the only open match: P2's line is fully received and P3 is not on the order.
            Assert.Equal(new[] { "RCPC-P1" }, manager.getPartCodes("RCPC-P", "W01", "100", "", TestHost.Tenant).Select(p => p.Part));
            // Item carries the ERP item code of the part, which differs from the part code for P1.
            Assert.Equal("RCPC-P1-A", manager.getPartCodes("RCPC-P1", "W01", "100", "RCPC-PO", TestHost.Tenant).Single().Item);
            // The order goes to W01, so searching W02 finds nothing.
            Assert.Empty(manager.getPartCodes("RCPC-P1", "W02", "100", "", TestHost.Tenant));
            Assert.Empty(manager.getPartCodes("RCPC-VP1", "W01", "100", "", TestHost.Tenant));
            // A vendor part number is resolved to its part only when the trailing "true" argument
            // is passed.
            Assert.Equal("RCPC-P1", manager.getPartCodes("RCPC-VP1", "W01", "100", "", TestHost.Tenant, "true").Single().Part);
        }

        [Fact]
        public void GetBinLocations_PagesTheContainingBinsOfTheCompany_AndExactMatchGivesOnlyThatBin()
        {
            Seed("RCBL");
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            List<BinLocation> page1 = manager.GetBinLocations("100", "RCBL-B", 1, 2, TestHost.Tenant);
            List<BinLocation> page2 = manager.GetBinLocations("100", "RCBL-B", 2, 2, TestHost.Tenant);
            // Bins are ordered as strings, so B10 sorts before B2.
            Assert.Equal(new[] { "RCBL-B1", "RCBL-B10" }, page1.Select(b => b.Location));
            Assert.Equal(new[] { 1L, 2L }, page1.Select(b => b.RowNum));
            Assert.Equal("RCBL-B2", page2.Single().Location);
            // RowNum continues across pages. The single row on page 2 is number 3 overall, and it
            // comes from W02, so bins of every warehouse in the company are searched.
            Assert.Equal(3L, page2.Single().RowNum);
            // A containment search for B1 also matches B10.
            Assert.Equal(2, manager.GetBinLocations("100", "RCBL-B1", 1, 10, TestHost.Tenant).Count);
            // With the exact flag, only B1 itself matches.
            Assert.Equal("RCBL-B1", manager.GetBinLocations("100", "RCBL-B1", 1, 10, TestHost.Tenant, "true").Single().Location);
            Assert.Empty(manager.GetBinLocations("200", "RCBL-B", 1, 10, TestHost.Tenant));
        }

        [Fact]
        public void GetMasterPartsForVendorMapping_PagesTheWarehouseItems_AndExactMatchGivesOnlyThatPart()
        {
            Seed("RCMP");
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            Assert.Equal(new[] { "RCMP-P1", "RCMP-P2" }, manager.GetMasterPartsForVendorMapping("100", "RCMP-P", "W01", 1, 10, TestHost.Tenant).Select(p => p.Part));
            // Page 2 with size 1 gives the second W01 item.
            Assert.Equal("RCMP-P2", manager.GetMasterPartsForVendorMapping("100", "RCMP-P", "W01", 2, 1, TestHost.Tenant).Single().Part);
            Assert.Equal("Test part one", manager.GetMasterPartsForVendorMapping("100", "RCMP-P1", "W01", 1, 10, TestHost.Tenant, "true").Single().Description);
            // With the exact flag, the prefix "RCMP-P" matches no part.
            Assert.Empty(manager.GetMasterPartsForVendorMapping("100", "RCMP-P", "W01", 1, 10, TestHost.Tenant, "true"));
        }

        [Fact]
        public void GetReceiptLines_GivesTheOpenLinesOfThePurchaseOrder()
        {
            Seed("RCRL");
            // The integrator is started before lines are retrieved. The wrong-warehouse test
            // expects its error message.
            TestHost.Integrator();
            RetrieveReceiptLinesResponse response = TestHost.PurchaseReceivingManager().GetReceiptLines(new RetrieveReceiptLinesRequest
            {
                ApplicationData = AppData(UserId, 1), CompanyNo = 100, BCIReceipt = new RetrieveReceiptLinesRoot { Warehouse = "W01", OrderNo = "RCRL-PO" }
            });
            ReceiptLinesResult receipt = response.SubmitRetrieveReceiptLinesResponse.BCIReceipt;
            Assert.Empty(response.Message);
            // TotalPurchaseLines counts both order lines, while only the open one is listed.
            Assert.Equal(2, receipt.TotalPurchaseLines);
            ReceiptLinesReq line = receipt.ReceiptLines.Single();
            // Balance 8 = 8 ordered - 0 received. The bin is the item-warehouse default, and the
            // supplier order comes from the order header.
            Assert.Equal(("RCRL-P1", 8.0, "RCRL-B1", "RCRL-SO"), (line.Part, line.BalanceQty, line.BinLocation, line.SupplierOrderNo));
        }

        [Fact]
        public void GetReceiptLines_UnknownOrderGivesNoData_AndTheIntegratorsErrorForAnOrderOfAnotherWarehouse()
        {
            Seed("RCRE");
            TestHost.Integrator();
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            RetrieveReceiptLinesRequest request = new RetrieveReceiptLinesRequest { ApplicationData = AppData(UserId, 1), CompanyNo = 100, BCIReceipt = new RetrieveReceiptLinesRoot { Warehouse = "W01", OrderNo = "RCRE-NONE" } };
            // An unknown order gives the single message "NoData".
            Assert.Equal(new[] { "NoData" }, manager.GetReceiptLines(request).Message);
            request.BCIReceipt = new RetrieveReceiptLinesRoot { Warehouse = "W02", OrderNo = "RCRE-PO" };
            RetrieveReceiptLinesResponse response = manager.GetReceiptLines(request);
            Assert.Equal("Order RCRE-PO is not received in warehouse W02 but in W01", response.Message.Single());
            // When the integrator refuses, the response body is null and only the message is set.
            Assert.Null(response.SubmitRetrieveReceiptLinesResponse);
        }

        [Fact]
        public void ConfirmReceiptLines_StoresTheTransaction_TheIntegratorBooksTheReceipt_AndRecordsTheLinesWithAnUnknownBinOrAPartNotOnTheOrderAsFailed()
        {
            Seed("RCCF");
            TestHost.Integrator();
            // Counts open purchase receipts on the W01 dashboard. Closing the last open line of
            // RCCF-PO should lower the count by one.
            Func<int> openOrders = () => TestHost.TransactionsManager().GetDashboardData(Request(("Company", "100"), ("Warehouse", "W01"))).Single(c => c.TransactionType == "PurchaseReceipt").Count;
            int openBefore = openOrders();
            // The three lines are one valid line, one with an unknown bin, and one with a part not
            // on the order.
            List<ReceiptLinesReq> lines = Lines("RCCF-PO", null, ("RCCF-P1", "RCCF-B1"), ("RCCF-P1", "RCCF-NOBIN"), ("RCCF-P3", "RCCF-B1"));
            lines[0].ReceiptQty = 8;
            ConfirmReceiptLinesRespons response = TestHost.PurchaseReceivingManager().ConfirmReceiptLines(new ConfirmReceiptLinesRequest
            {
                ApplicationData = AppData(UserId, 1), TransactionData = TxData(2), CompanyNo = 100, ApplicationUser = "rcvtest",
                BCIReceipt = new ReceiptLinesRoot { ReceiptLines = lines }
            });
            // Order numbers start with WY, matching the pattern checked in the insert test.
            Assert.StartsWith("WY", response.TransactionOrderNo);
            DataRow row = TransactionRow(response.TransactionOrderNo);
            // The row is stored InProgress before the integrator's outcome is known.
            Assert.Equal(("InProgress", 1, "rcvtest"), (row.Field<string>("TransactionStatus"), row.Field<int>("TransactionTypeId"), row.Field<string>("CreatedBy")));
            (DataRow outcome, DataTable failed) = WaitForOutcome(response.TransactionOrderNo);
            // One line is booked and two fail, counted on the outcome row.
            Assert.Equal((1, 100, "W01", 1, 2), (outcome.Field<int>("TransactionTypeId"), outcome.Field<int>("Company"), outcome.Field<string>("Warehouse"), outcome.Field<int>("SuccessCount"), outcome.Field<int>("FailureCount")));
            Assert.Equal(new[] { "Bin location RCCF-NOBIN does not exist in warehouse W01", "Part RCCF-P3 is not on order RCCF-PO" }, failed.Rows.Cast<DataRow>().Select(r => r.Field<string>("ErrrorMessage")));
            // The ERP order line and stock both show the 8 received at bin B1.
            Assert.Equal(8.0, Query(Db.ErpDbConnection, "SELECT ReceivedQty FROM ErpPurchaseOrderLine WHERE OrderNo = 'RCCF-PO' AND LineNo = 10").Rows[0].Field<double>(0));
            Assert.Equal(8.0, Query(Db.ErpDbConnection, "SELECT Qty FROM ErpStock WHERE Warehouse = 'W01' AND Location = 'RCCF-B1' AND Part = 'RCCF-P1'").Rows[0].Field<double>(0));
            // After the booking no open lines remain on the order.
            Assert.Empty(TestHost.PurchaseReceivingManager().GetReceiptLines(new RetrieveReceiptLinesRequest
            {
                ApplicationData = AppData(UserId, 1), CompanyNo = 100, BCIReceipt = new RetrieveReceiptLinesRoot { Warehouse = "W01", OrderNo = "RCCF-PO" }
            }).SubmitRetrieveReceiptLinesResponse.BCIReceipt.ReceiptLines);
            Assert.Equal(openBefore - 1, openOrders());
        }

        [Fact]
        public void InsertUpdateTransaction_StoresANewTransactionInProgressUnderANewOrderNo()
        {
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            string first = manager.InsertUpdateTransaction(TestHost.Tenant, NewTransaction("{\"n\":1}"));
            string second = manager.InsertUpdateTransaction(TestHost.Tenant, NewTransaction("{\"n\":2}"));
            // The number is WY followed by exactly eight digits.
            Assert.Matches("^WY[0-9]{8}$", first);
            // Each insert gets a new order number, even with the same user and warehouse.
            Assert.NotEqual(first, second);
            DataRow row = TransactionRow(second);
            Assert.Equal(("InProgress", "{\"n\":2}", 100, "W01"), (row.Field<string>("TransactionStatus"), row.Field<string>("TransactionData"), row.Field<int>("Company"), row.Field<string>("Warehouse")));
        }

        [Fact]
        public void InsertUpdateTransaction_ResubmitsAFailedTransactionOnceAsItsChild_AndNothingElse()
        {
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            string parentNo = manager.InsertUpdateTransaction(TestHost.Tenant, NewTransaction("{}"));
            Transaction resubmit = NewTransaction("{\"retry\":1}");
            // A TransactionId marks the insert as a resubmission of the stored parent.
            resubmit.TransactionId = manager.GetTransactionDetail(TestHost.Tenant, parentNo).TransactionId;
            // While the parent is still InProgress, a resubmission stores nothing and returns an
            // empty string.
            Assert.Equal("", manager.InsertUpdateTransaction(TestHost.Tenant, resubmit));
            // The parent is set to Failed by SQL, the state a resubmission needs.
            AppDbScalar($"UPDATE TrnTransaction SET TransactionStatus = 'Failed', SuccessCount = 0, FailureCount = 1 WHERE TransactionId = {resubmit.TransactionId}");
            string childNo = manager.InsertUpdateTransaction(TestHost.Tenant, resubmit);
            Assert.StartsWith("WY", childNo);
            DataRow child = TransactionRow(childNo);
            // The child links to the failed parent and starts InProgress with the resubmitted
            // data.
            Assert.Equal((resubmit.TransactionId, "InProgress", "{\"retry\":1}"), (child.Field<int>("ParentTransactionId"), child.Field<string>("TransactionStatus"), child.Field<string>("TransactionData")));
            Assert.True(TransactionRow(parentNo).Field<bool>("RetryAttempted"));
            // The parent is now marked RetryAttempted, so a second resubmission returns an empty
            // string again.
            Assert.Equal("", manager.InsertUpdateTransaction(TestHost.Tenant, resubmit));
        }

        [Fact]
        public void DirectTransaction_StoresTheTransactionAsGiven()
        {
            Transaction transaction = NewTransaction("{\"direct\":1}");
            transaction.SuccessCount = 2;
            transaction.ERPNotificationReceived = true;
            // CreatedBy comes from the first argument, not from the transaction's own CreatedBy.
            string orderNo = TestHost.PurchaseReceivingManager().DirectTransaction("directuser", TestHost.Tenant, transaction);
            DataRow row = TransactionRow(orderNo);
            Assert.Equal(("directuser", 2, true, "InProgress"), (row.Field<string>("CreatedBy"), row.Field<int>("SuccessCount"), row.Field<bool>("ERPNotificationReceived"), row.Field<string>("TransactionStatus")));
            // A direct transaction has no parent.
            Assert.Equal(DBNull.Value, row["ParentTransactionId"]);
        }

        [Fact]
        public void UpdateTransaction_UpdatesTheTransactionById()
        {
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            string orderNo = manager.DirectTransaction("rcvtest", TestHost.Tenant, NewTransaction("{}"));
            int id = TransactionRow(orderNo).Field<int>("TransactionId");
            Transaction update = NewTransaction("{\"updated\":1}");
            update.PartsCount = 4;
            // UpdateTransaction returns the number of rows changed: 1 here, and 0 for an unknown
            // id.
            Assert.Equal(1, manager.UpdateTransaction(id, "updater", TestHost.Tenant, update));
            DataRow row = TransactionRow(orderNo);
            Assert.Equal(("{\"updated\":1}", 4, "updater"), (row.Field<string>("TransactionData"), row.Field<int>("PartsCount"), row.Field<string>("ModifiedBy")));
            Assert.Equal(0, manager.UpdateTransaction(-1, "updater", TestHost.Tenant, update));
        }

        [Fact]
        public void GetTransactionType_GivesTheIdOfTheName_AndZeroForAnUnknownName()
        {
            // The type is looked up by name. An unknown name gives 0.
            Assert.Equal(5, TestHost.PurchaseReceivingManager().GetTransactionType(TestHost.Tenant, "BranchTransferReceipt"));
            Assert.Equal(0, TestHost.PurchaseReceivingManager().GetTransactionType(TestHost.Tenant, "NoSuchType"));
        }

        [Fact]
        public void GetTransactionDetail_ReadsTheTransactionByOrderNo_AndAnEmptyOneForAnUnknownNo()
        {
            PurchaseReceivingManager manager = TestHost.PurchaseReceivingManager();
            string orderNo = manager.InsertUpdateTransaction(TestHost.Tenant, NewTransaction("{\"detail\":1}"));
            Transaction transaction = manager.GetTransactionDetail(TestHost.Tenant, orderNo);
            Assert.Equal((TransactionRow(orderNo).Field<int>("TransactionId"), "{\"detail\":1}"), (transaction.TransactionId, transaction.TransactionData));
            // An unknown order number gives a Transaction whose id is 0, not a null.
            Assert.Equal(0, manager.GetTransactionDetail(TestHost.Tenant, "NO-SUCH-ORDER").TransactionId);
        }

        #endregion

        #region Branch-transfer receipt

        [Fact]
        public void BranchTransfer_GetPartCodes_FindsPartsOnOpenInboundTransfers()
        {
            Seed("RCBP");
            BranchTransferReceiptManager manager = TestHost.BranchTransferReceiptManager();
            // Only P2 is on the inbound transfer to W01.
            Assert.Equal("RCBP-P2", manager.getPartCodes("RCBP-P", "W01", "100", "", TestHost.Tenant).Single().Part);
            // RCBP-PO is a purchase order, not a transfer, so filtering by it finds nothing.
            Assert.Empty(manager.getPartCodes("RCBP-P", "W01", "100", "RCBP-PO", TestHost.Tenant));
        }

        [Fact]
        public void BranchTransfer_GetBinLocations_PagesTheContainingBins()
        {
            Seed("RCBB");
            // Page 2 with size 2 gives the third bin, with RowNum 3, as in purchase receiving.
            BinLocation bin = TestHost.BranchTransferReceiptManager().GetBinLocations("100", "RCBB-B", 2, 2, TestHost.Tenant).Single();
            Assert.Equal(("RCBB-B2", 3L), (bin.Location, bin.RowNum));
        }

        [Fact]
        public void BranchTransfer_GetMasterPartsForVendorMapping_GivesTheWarehouseItems()
        {
            Seed("RCBM");
            // Only P3 is stocked at W02.
            Assert.Equal("RCBM-P3", TestHost.BranchTransferReceiptManager().GetMasterPartsForVendorMapping("100", "RCBM-P", "W02", 1, 10, TestHost.Tenant).Single().Part);
        }

        [Fact]
        public void BranchTransfer_GetReceiptLines_GivesTheOpenLinesOfTheInboundTransfer()
        {
            Seed("RCBR");
            TestHost.Integrator();
            RetrieveBranchTransferReceiptLinesResponse response = TestHost.BranchTransferReceiptManager().GetBranchTransferReceiptLines(new RetrieveBranchTransferReceiptLinesRequest
            {
                ApplicationData = AppData(UserId, 5), CompanyNo = 100, BCIReceipt = new RetrieveReceiptLinesRoot { Warehouse = "W01", OrderNo = "RCBR-BT" }
            });
            Assert.Empty(response.Message);
            Assert.Equal(1, response.SubmitRetrieveReceiptLinesResponse.BCIReceipt.TotalOrderLines);
            ReceiptLinesReq line = response.SubmitRetrieveReceiptLinesResponse.BCIReceipt.ReceiptLines.Single();
            // FromWarehouse is the sending warehouse W02. The bin is P2's default bin at W01.
            Assert.Equal(("RCBR-P2", 3.0, "W02", "RCBR-B10"), (line.Part, line.BalanceQty, line.FromWarehouse, line.BinLocation));
        }

        [Fact]
        public void BranchTransfer_ConfirmReceiptLines_StoresTheTransaction_AndTheIntegratorRecordsTheUnknownPartAsFailed()
        {
            Seed("RCBC");
            TestHost.Integrator();
            // AppData and the stored transaction use type 5, the id of BranchTransferReceipt.
            ConfirmBranchTransferReceiptLinesRespons response = TestHost.BranchTransferReceiptManager().ConfirmBranchTransferReceiptLines(new ConfirmBranchTransferReceiptLinesRequest
            {
                ApplicationData = AppData(UserId, 5), TransactionData = TxData(2), CompanyNo = 100, ApplicationUser = "rcvtest",
                BCIReceipt = new ReceiptLinesRoot { ReceiptLines = Lines("RCBC-BT", "W02", ("RCBC-P2", "RCBC-B1"), ("RCBC-NOPART", "RCBC-B1")) }
            });
            Assert.Equal(5, TransactionRow(response.TransactionOrderNo).Field<int>("TransactionTypeId"));
            (DataRow outcome, DataTable failed) = WaitForOutcome(response.TransactionOrderNo);
            // Summary gives type, warehouse, success count and failure count: one line booked and
            // one failed.
            Assert.Equal((5, "W01", 1, 1), Summary(outcome));
            Assert.Equal("RCBC-NOPART", failed.Rows.Cast<DataRow>().Single().Field<string>("Part"));
            // Lines sets ReceiptQty to 1, so the transfer line and the stock at B1 both show 1.
            Assert.Equal((1.0, 1.0), (Query(Db.ErpDbConnection, "SELECT ReceivedQty FROM ErpInboundTransferLine WHERE OrderNo = 'RCBC-BT'").Rows[0].Field<double>(0),
                Query(Db.ErpDbConnection, "SELECT Qty FROM ErpStock WHERE Warehouse = 'W01' AND Location = 'RCBC-B1' AND Part = 'RCBC-P2'").Rows[0].Field<double>(0)));
        }

        [Fact]
        public void BranchTransfer_InsertUpdateTransaction_StoresANewTransactionInProgress()
        {
            Transaction transaction = NewTransaction("{\"bt\":1}");
            // Overrides the purchase-receipt type 1 from NewTransaction with 5, the
            // branch-transfer-receipt type.
            transaction.TransactionTypeId = 5;
            string orderNo = TestHost.BranchTransferReceiptManager().InsertUpdateTransaction(TestHost.Tenant, transaction);
            DataRow row = TransactionRow(orderNo);
            Assert.Equal((5, "InProgress"), (row.Field<int>("TransactionTypeId"), row.Field<string>("TransactionStatus")));
        }

        #endregion
    }
}
