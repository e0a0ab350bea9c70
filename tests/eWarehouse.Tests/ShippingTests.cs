/*
 * Integration tests drive the shipment, location-transfer, branch-transfer-issue and cycle-count
 * managers against seeded ERP tables and the transaction store. Each test seeds rows under its own
 * tag prefix, so tests don't touch each other's data. It then either checks lookup results or
 * sends a confirm request. Confirm tests check the stored transaction row, wait for the outcome,
 * match its summary and failure messages, and re-read ERP state to show which lines were booked.
 * Every stock re-read goes through RetrieveStock, so the location-transfer retrieve is the measure
 * for all four flows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using eWarehouse.Master;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Shipping;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    public class ShippingTests
    {
        /// <summary>
        /// The same user goes on every request. AppData pairs it with a number that matches the
        /// transaction type the confirm tests assert: 3 for shipment, 6 for location transfer, 4
        /// for branch transfer issue and 2 for cycle count.
        /// </summary>
        private const int UserId = 7007;

        // ERP rows named after the tag (company 100): parts P1, P2 carried by W01; bins B1, B2 (W01), B3 (W02); stock of P1 in
        // W01: 10 in B1, 4 of lot L1 in B2. Shipment order SO set 1 from W01: picked lines 10 (3 of P1 from B1) and 20 (5 of P1 lot
        // L1 from B2), line 30 (P2) already shipped. Branch transfer TI set 1 from W01 to W02: line 10 (2 of P1 picked), line 20
        // (P2, not picked). Cycle-count orders in W01: CC open (line 10: P1 in B1, 10 held; line 20: P2 in B2), CCX closed.
        private static void Seed(string tag)
        {
            // Deletes by tag prefix first, so a rerun starts from the same rows. The tag goes
            // straight into the SQL text, and every caller passes a four-letter literal.
            Query(Db.ErpDbConnection, $@"DELETE FROM ErpPart WHERE Part LIKE '{tag}-%'; DELETE FROM ErpBin WHERE Location LIKE '{tag}-%';
                DELETE FROM ErpItemWarehouse WHERE Part LIKE '{tag}-%'; DELETE FROM ErpStock WHERE Part LIKE '{tag}-%';
                DELETE FROM ErpShipmentOrder WHERE OrderNo LIKE '{tag}-%'; DELETE FROM ErpShipmentLine WHERE OrderNo LIKE '{tag}-%';
                DELETE FROM ErpTransferIssueOrder WHERE OrderNo LIKE '{tag}-%'; DELETE FROM ErpTransferIssueLine WHERE OrderNo LIKE '{tag}-%';
                DELETE FROM ErpCycleCountOrder WHERE OrderNo LIKE '{tag}-%'; DELETE FROM ErpCycleCountLine WHERE OrderNo LIKE '{tag}-%';
                INSERT INTO ErpPart VALUES (100, '{tag}-P1', 'A', '{tag}-P1-A', 'Test part one', 'PCS', 'Pieces', 1), (100, '{tag}-P2', '', '{tag}-P2', 'Test part two', 'PCS', 'Pieces', 1);
                INSERT INTO ErpBin VALUES (100, 'W01', '{tag}-B1'), (100, 'W01', '{tag}-B2'), (100, 'W02', '{tag}-B3');
                INSERT INTO ErpItemWarehouse VALUES (100, 'W01', '{tag}-P1', '{tag}-B1'), (100, 'W01', '{tag}-P2', '{tag}-B2');
                INSERT INTO ErpStock VALUES (100, 'W01', '{tag}-B1', '{tag}-P1', '', 10), (100, 'W01', '{tag}-B2', '{tag}-P1', 'L1', 4);
                INSERT INTO ErpShipmentOrder VALUES (100, '{tag}-SO', 1, 'W01', 'SalesOrder', '{tag} Customer', '2024-06-01', 2.5, 'kg');
                INSERT INTO ErpShipmentLine VALUES (100, '{tag}-SO', 1, 10, 1, 1, '{tag}-P1', '{tag}-B1', '', 3, 0), (100, '{tag}-SO', 1, 20, 2, 1, '{tag}-P1', '{tag}-B2', 'L1', 5, 0),
                    (100, '{tag}-SO', 1, 30, 3, 1, '{tag}-P2', '{tag}-B2', '', 1, 1);
                INSERT INTO ErpTransferIssueOrder VALUES (100, '{tag}-TI', 1, 'W01', 'W02', 2, '2024-06-02', 1.5, 'kg');
                INSERT INTO ErpTransferIssueLine VALUES (100, '{tag}-TI', 1, 10, 1, 3, '{tag}-P1', '{tag}-B1', '', 2, 0), (100, '{tag}-TI', 1, 20, 2, 3, '{tag}-P2', '{tag}-B2', '', 0, 0);
                INSERT INTO ErpCycleCountOrder VALUES (100, '{tag}-CC', 'W01', 1, 'Open', '2024-06-03'), (100, '{tag}-CCX', 'W01', 1, 'Closed', '2024-06-03');
                INSERT INTO ErpCycleCountLine VALUES (100, '{tag}-CC', 10, '{tag}-P1', '{tag}-B1', '', 10, NULL), (100, '{tag}-CC', 20, '{tag}-P2', '{tag}-B2', '', 0, NULL),
                    (100, '{tag}-CCX', 10, '{tag}-P1', '{tag}-B1', '', 10, 10);");
        }

        /// <summary>
        /// Builds a confirm line in W01, set 1, order type 1, with LineNo equal to SequenceNo and
        /// AdviceQty 1. ModifiedLocation stays null unless a test redirects the line to another
        /// bin. The branch-transfer test reuses it, so its lines also go out with order type 1,
        /// though the seeded transfer lines carry 3.
        /// </summary>
        private static ShipmentLines PickedLine(string orderNo, int sequenceNo, string part, string bin, string modifiedLocation = null)
        {
            return new ShipmentLines { Warehouse = "W01", OrderNo = orderNo, OrderSet = 1, OrderType = 1, LineNo = sequenceNo, SequenceNo = sequenceNo, Part = part, BinLocation = bin, AdviceQty = 1, ModifiedLocation = modifiedLocation };
        }

        /// <summary>
        /// Reads a part's stock in W01 per bin and lot. Confirm tests read index 0 as bin B1,
        /// because results come back with B1 before B2, as the retrieve test shows.
        /// </summary>
        private static RetrieveLocationTransferLinesResponse RetrieveStock(string part)
        {
            return TestHost.LocationTransferManager().RetrieveLocationTransferDetails(new RetrieveLocationTransferLinesRequest
            {
                ApplicationData = AppData(UserId, 6), CompanyNo = 100, SELRODEXLocationTransfer = new RetrieveLocationTransferLinesRoot { Warehouse = "W01", Part = part }
            });
        }

        /// <summary>
        /// Reads the uncounted lines of a W01 cycle-count order. Also used to show which lines a
        /// processed count removed.
        /// </summary>
        private static RetrieveCycleCountOrderDetailsResponse RetrieveCount(string orderNo)
        {
            return TestHost.CycleCountManager().RetrieveCycleCountOrderDetails(new RetrieveCycleCountOrderDetailsRequest
            {
                ApplicationData = AppData(UserId, 2), CompanyNo = 100, BCICycleCount = new RetrieveCycleCountOrderDetailsRoot { Warehouse = "W01", OrderNo = orderNo }
            });
        }

        #region Shipment

        [Fact]
        public void Shipment_GetPartCodes_FindsPartsOnPickedLinesNotShipped()
        {
            Seed("SHPC");
            ShipmentManager manager = TestHost.ShipmentManager();
            // Only P1 comes back. P2's only shipment line is flagged shipped, so the prefix search
            // over picked, unshipped lines skips it, and W02 has no such lines.
            PartCode part = manager.getPartCodes("SHPC-P", "W01", "100", TestHost.Tenant).Single();
            Assert.Equal(("SHPC-P1", "A", "SHPC-P1-A", "Test part one"), (part.Part, part.Suffix, part.Item, part.Description));
            Assert.Empty(manager.getPartCodes("SHPC-P", "W02", "100", TestHost.Tenant));
        }

        [Fact]
        public void Shipment_GetShipmentOrders_FindsPickedOrderSetsByOrderNoCustomerOrPart()
        {
            Seed("SHSO");
            ShipmentManager manager = TestHost.ShipmentManager();
            ShipmentOrders order = manager.getShipmentOrders("100", "W01", "SHSO-S", "OrderNo", TestHost.Tenant).Single();
            Assert.Equal(("SHSO-SO", 1, "SalesOrder", "SHSO Customer", new DateTime(2024, 6, 1)), (order.OrderNo, order.Set, order.Origin, order.Customer, order.OrderDate));
            Assert.Equal(("2", "2.5", "kg"), (order.TotalPartsPicked, order.Weight, order.WeightUnit));
            // Lower-case "shso cust" still finds the order, so the customer search ignores case
            // and matches a fragment of the name.
            Assert.Equal("SHSO-SO", manager.getShipmentOrders("100", "W01", "shso cust", "Customer", TestHost.Tenant).Single().OrderNo);
            Assert.Equal("SHSO-SO", manager.getShipmentOrders("100", "W01", "SHSO-P1", "Part", TestHost.Tenant).Single().OrderNo);
            // P2 sits only on the shipped line, so searching by that part finds no order.
            Assert.Empty(manager.getShipmentOrders("100", "W01", "SHSO-P2", "Part", TestHost.Tenant));
        }

        [Fact]
        public void OrderSearches_FindNothing_ForAnUnknownOrderOrAnotherWarehouse()
        {
            Seed("SHNF");
            Assert.Empty(TestHost.ShipmentManager().getShipmentOrders("100", "W01", "SHNF-NONE", "OrderNo", TestHost.Tenant));
            // The order exists only in W01, so the W02 search is empty.
            Assert.Empty(TestHost.ShipmentManager().getShipmentOrders("100", "W02", "SHNF-SO", "OrderNo", TestHost.Tenant));
            Assert.Empty(TestHost.BranchTransferIssueManager().getBranchTransferIssueOrders("100", "W01", "SHNF-NONE", "OrderNo", TestHost.Tenant));
        }

        [Fact]
        public void Shipment_GetShipmentOrderDetails_GivesThePickedLinesOfTheSet()
        {
            Seed("SHSD");
            ShipmentManager manager = TestHost.ShipmentManager();
            List<ShipmentOrderDetails> lines = manager.getShipmentOrderDetails("100", "W01", "SHSD-SO", "1", TestHost.Tenant);
            Assert.Equal(new[] { 10, 20 }, lines.Select(l => l.SequenceNo));
            ShipmentOrderDetails line = lines[1];
            Assert.Equal(("SHSD-P1", "A", "SHSD-P1-A", "SHSD-B2", "L1", 5.0, 2), (line.Part, line.Suffix, line.Item, line.BinLocation, line.Lot, line.PickedQty, line.Position));
            // Unit and description come from the part row. ShipmentFlag false marks the line as
            // not yet shipped.
            Assert.Equal(("PCS", "Pieces", 1, 1.0, 1, false), (line.Unit, line.UnitDesc, line.OrderType, line.RoundingFactor, line.Set, line.ShipmentFlag));
            // Set is passed as a string, and this order has no set 2.
            Assert.Empty(manager.getShipmentOrderDetails("100", "W01", "SHSD-SO", "2", TestHost.Tenant));
        }

        [Fact]
        public void Shipment_ConfirmShipmentLines_StoresTheTransaction_AndTheIntegratorShipsTheLinesItCanBook_AndFailsALineAlreadyShipped()
        {
            Seed("SHCF");
            // Obtained before the request, as in every test here that waits for an outcome or
            // calls a retrieve.
            TestHost.Integrator();
            ShipmentLines modified = PickedLine("SHCF-SO", 10, "SHCF-P1", "SHCF-B1");
            modified.ModifiedQty = 3;
            ConfirmShipmentLinesResponse response = TestHost.ShipmentManager().ConfirmShipmentLines(new ConfirmShipmentLinesRequest
            {
                ApplicationData = AppData(UserId, 3), TransactionData = TxData(2), CompanyNo = 100, ApplicationUser = "shiptest",
                SELRODEXShipment = new ShipmentLinesRoot { ShipmentLines = new List<ShipmentLines> { modified, PickedLine("SHCF-SO", 20, "SHCF-P1", "SHCF-B2", "SHCF-NOBIN"), PickedLine("SHCF-SO", 30, "SHCF-P2", "SHCF-B2") } }
            });
            // The confirm returns a transaction number at once: WY followed by eight digits.
            Assert.Matches("^WY[0-9]{8}$", response.TransactionOrderNo);
            DataRow row = TransactionRow(response.TransactionOrderNo);
            // Checked before waiting for the outcome. The row is InProgress with type 3, the
            // ApplicationUser as CreatedBy and a PartsCount of 2.
            Assert.Equal((3, "InProgress", "shiptest", 2), (row.Field<int>("TransactionTypeId"), row.Field<string>("TransactionStatus"), row.Field<string>("CreatedBy"), row.Field<int>("PartsCount")));
            (DataRow outcome, DataTable failed) = WaitForOutcome(response.TransactionOrderNo);
            // Type 3 in W01. The last two numbers line up with the one line that books and the two
            // failure rows asserted next.
            Assert.Equal((3, "W01", 1, 2), Summary(outcome));
            Assert.Equal(new[] { "Bin location SHCF-NOBIN does not exist in warehouse W01", "Line 30 of order SHCF-SO set 1 is not a picked line waiting to be shipped" },
                failed.Rows.Cast<DataRow>().Select(r => r.Field<string>("ErrrorMessage")));
            Assert.Equal(20, TestHost.ShipmentManager().getShipmentOrderDetails("100", "W01", "SHCF-SO", "1", TestHost.Tenant).Single().SequenceNo);
            Assert.Equal(7.0, RetrieveStock("SHCF-P1").submitRetrieveLocationTransferLinesResponse.SELRODEXLocationTransfer.LocationTransferLines[0].AvailableTrfQty);
        }

        #endregion

        #region Location transfer

        [Fact]
        public void LocationTransfer_GetPartCodes_FindsPartsWithStockInTheWarehouse()
        {
            Seed("SHLP");
            LocationTransferManager manager = TestHost.LocationTransferManager();
            // Only P1 has stock rows in W01. P2 is carried by W01 but holds no stock, and W02
            // holds none at all.
            Assert.Equal("SHLP-P1", manager.getPartCodes("SHLP-P", "W01", "100", TestHost.Tenant).Single().Part);
            Assert.Empty(manager.getPartCodes("SHLP-P", "W02", "100", TestHost.Tenant));
        }

        [Fact]
        public void LocationTransfer_GetBinLocations_PagesTheContainingBinsOfTheWarehouse_AndExactMatchGivesOnlyThatBin()
        {
            Seed("SHLB");
            LocationTransferManager manager = TestHost.LocationTransferManager();
            // Page 2 with a page size of 1 gives the second W01 bin matching "SHLB-B", with RowNum
            // 2 as a long.
            BinLocation second = manager.GetBinLocations("100", "W01", "SHLB-B", 2, 1, TestHost.Tenant).Single();
            Assert.Equal(("SHLB-B2", 2L), (second.Location, second.RowNum));
            Assert.Equal(new[] { "SHLB-B1", "SHLB-B2" }, manager.GetBinLocations("100", "W01", "SHLB-B", 1, 10, TestHost.Tenant).Select(b => b.Location));
            // B3 belongs to W02, so the W01 pages above never include it.
            Assert.Equal("SHLB-B3", manager.GetBinLocations("100", "W02", "SHLB-B", 1, 10, TestHost.Tenant).Single().Location);
            // The trailing "true" turns on exact match. "SHLB-B1" gives just that bin, while the
            // bare prefix "SHLB-B" names no bin and gives nothing.
            Assert.Equal("SHLB-B1", manager.GetBinLocations("100", "W01", "SHLB-B1", 1, 10, TestHost.Tenant, "true").Single().Location);
            Assert.Empty(manager.GetBinLocations("100", "W01", "SHLB-B", 1, 10, TestHost.Tenant, "true"));
        }

        [Fact]
        public void LocationTransfer_RetrieveLocationTransferDetails_GivesThePartsStockPerBinAndLot()
        {
            Seed("SHLR");
            TestHost.Integrator();
            RetrieveLocationTransferLinesResponse response = RetrieveStock("SHLR-P1");
            // An empty Message list means success. The retrieve tests below show the "NoData" and
            // "SomethingWentWrong" values.
            Assert.Empty(response.Message);
            LocationTransferLinesResult transfer = response.submitRetrieveLocationTransferLinesResponse.SELRODEXLocationTransfer;
            Assert.Equal(2, transfer.TotalOrderLines);
            // One line per stock row: 10 in B1 with no lot, then 4 of lot L1 in B2. The seeded
            // empty lot comes back as an empty string.
            Assert.Equal(new[] { ("SHLR-B1", "", 10.0), ("SHLR-B2", "L1", 4.0) }, transfer.LocationTransferLines.Select(l => (l.ShipFromLocation, l.LotID, l.AvailableTrfQty)));
            Assert.Equal(("W01", "Test part one", "PCS"), (transfer.LocationTransferLines[0].Warehouse, transfer.LocationTransferLines[0].ItemDesciption, transfer.LocationTransferLines[0].InventoryUnit));
        }

        [Fact]
        public void LocationTransfer_ConfirmProcessLocationTransfer_MovesTheStock_AndTheIntegratorFailsTheLineToAnUnknownBin()
        {
            Seed("SHLC");
            TestHost.Integrator();
            // Moves 4 of the no-lot stock from B1 to B2. The second line sends 1 more to a bin
            // that isn't seeded.
            LocationTransferLinesReq move = new LocationTransferLinesReq { Warehouse = "W01", Part = "SHLC-P1", ShipFromLocation = "SHLC-B1", ShipToLocation = "SHLC-B2", LotID = "", TransferQty = 4 };
            LocationTransferLinesReq lost = new LocationTransferLinesReq { Warehouse = "W01", Part = "SHLC-P1", ShipFromLocation = "SHLC-B1", ShipToLocation = "SHLC-NOBIN", LotID = "", TransferQty = 1 };
            ConfirmLocationTransferLinesResponse response = TestHost.LocationTransferManager().ConfirmProcessLocationTransfer(new ConfirmLocationTransferLinesRequest
            {
                ApplicationData = AppData(UserId, 6), TransactionData = TxData(2), CompanyNo = 100, ApplicationUser = "shiptest",
                SELRODEXLocationTransfer = new LocationTransferLinesRoot { LocationTransferLines = new List<LocationTransferLinesReq> { move, lost } }
            });
            Assert.Equal(6, TransactionRow(response.TransactionOrderNo).Field<int>("TransactionTypeId"));
            // Type 6 in W01. The two 1s match the one move that lands and the one that fails.
            Assert.Equal((6, "W01", 1, 1), Summary(WaitForOutcome(response.TransactionOrderNo).Outcome));
            // B1 drops from 10 to 6, not 5, because the failed line moved nothing. B2 gains a new
            // no-lot row of 4, listed before its existing lot L1 row.
            Assert.Equal(new[] { ("SHLC-B1", "", 6.0), ("SHLC-B2", "", 4.0), ("SHLC-B2", "L1", 4.0) },
                RetrieveStock("SHLC-P1").submitRetrieveLocationTransferLinesResponse.SELRODEXLocationTransfer.LocationTransferLines.Select(l => (l.ShipFromLocation, l.LotID, l.AvailableTrfQty)));
        }

        [Fact]
        public void LocationTransfer_InsertUpdateTransaction_StoresANewTransactionInProgress()
        {
            // No Seed call here, because the transaction goes straight to the store and needs no
            // ERP rows.
            Model.Transaction.Transaction transaction = new Model.Transaction.Transaction { UserId = UserId, TransactionTypeId = 6, Company = 100, Warehouse = "W01", TransactionData = "{\"lt\":1}", PartsCount = 1, CreatedBy = "shiptest" };
            // Returns the generated order number, which TransactionRow then reads back.
            string orderNo = TestHost.LocationTransferManager().InsertUpdateTransaction(TestHost.Tenant, transaction);
            DataRow row = TransactionRow(orderNo);
            // TransactionData is kept as given, and a new transaction starts InProgress.
            Assert.Equal((6, "InProgress", "{\"lt\":1}", "shiptest"), (row.Field<int>("TransactionTypeId"), row.Field<string>("TransactionStatus"), row.Field<string>("TransactionData"), row.Field<string>("CreatedBy")));
        }

        [Fact]
        public void Retrieves_AnAnswerWithZeroLinesGivesNoData()
        {
            Seed("SHND");
            TestHost.Integrator();
            // P2 has no stock rows and SHND-NONE is not a seeded count order. Each answer
            // therefore holds zero lines, which both managers report as "NoData".
            Assert.Equal(new[] { "NoData" }, RetrieveStock("SHND-P2").Message);
            Assert.Equal(new[] { "NoData" }, RetrieveCount("SHND-NONE").Message);
        }

        [Fact]
        public void Retrieves_AnAnswerWithAnErrorGivesSomethingWentWrong()
        {
            Seed("SHER");
            TestHost.Integrator();
            // An unknown part and the closed count order CCX both give "SomethingWentWrong" rather
            // than "NoData".
            Assert.Equal(new[] { "SomethingWentWrong" }, RetrieveStock("SHER-NOPART").Message);
            Assert.Equal(new[] { "SomethingWentWrong" }, RetrieveCount("SHER-CCX").Message);
        }

        #endregion

        #region Branch-transfer issue

        [Fact]
        public void BranchTransferIssue_GetPartCodes_FindsPartsOnPickedLines()
        {
            Seed("SHBP");
            Assert.Equal("SHBP-P1", TestHost.BranchTransferIssueManager().getPartCodes("SHBP-P", "W01", "100", TestHost.Tenant).Single().Part);
        }

        [Fact]
        public void BranchTransferIssue_GetOrders_FindsPickedTransfersByOrderNoOrReceivingWarehouse()
        {
            Seed("SHBO");
            BranchTransferIssueManager manager = TestHost.BranchTransferIssueManager();
            BranchTransferIssueOrders order = manager.getBranchTransferIssueOrders("100", "W01", "SHBO-TI", "OrderNo", TestHost.Tenant).Single();
            Assert.Equal((1, "2", "North Depot", new DateTime(2024, 6, 2), "1", "1.5"), (order.Set, order.Origin, order.Customer, order.OrderDate, order.TotalPartsPicked, order.Weight));
            // Uses Contains rather than Single because a fragment like "North" can also match
            // transfer orders seeded by other tests.
            Assert.Contains(manager.getBranchTransferIssueOrders("100", "W01", "North", "Customer", TestHost.Tenant), o => o.OrderNo == "SHBO-TI");
        }

        [Fact]
        public void BranchTransferIssue_GetOrderDetails_GivesThePickedLinesWithTheReceivingWarehouse()
        {
            Seed("SHBD");
            BranchTransferIssueOrderDetails line = TestHost.BranchTransferIssueManager().getBranchTransferIssueOrderDetails("100", "W01", "SHBD-TI", "1", TestHost.Tenant).Single();
            Assert.Equal(("SHBD-P1", "SHBD-B1", 2.0, 3, "W02"), (line.Part, line.BinLocation, line.PickedQty, line.OrderType, line.ToWarehouse));
        }

        [Fact]
        public void BranchTransferIssue_ConfirmLines_StoresTheTransaction_AndTheIntegratorFailsTheUnknownPart()
        {
            Seed("SHBC");
            TestHost.Integrator();
            ConfirmBranchTransferIssueLinesResponse response = TestHost.BranchTransferIssueManager().ConfirmBranchTransferIssueLines(new ConfirmBranchTransferIssueLinesRequest
            {
                ApplicationData = AppData(UserId, 4), TransactionData = TxData(2), CompanyNo = 100, ApplicationUser = "shiptest",
                BCIShipment = new ShipmentLinesRoot { ShipmentLines = new List<ShipmentLines> { PickedLine("SHBC-TI", 10, "SHBC-P1", "SHBC-B1"), PickedLine("SHBC-TI", 30, "SHBC-NOPART", "SHBC-B1") } }
            });
            // Stored with type 4 for this flow.
            Assert.Equal(4, TransactionRow(response.TransactionOrderNo).Field<int>("TransactionTypeId"));
            (DataRow outcome, DataTable failed) = WaitForOutcome(response.TransactionOrderNo);
            // Type 4 in W01, with one line booked and one failed.
            Assert.Equal((4, "W01", 1, 1), Summary(outcome));
            Assert.Equal("Part SHBC-NOPART does not exist in company 100", failed.Rows[0].Field<string>("ErrrorMessage"));
            Assert.Empty(TestHost.BranchTransferIssueManager().getBranchTransferIssueOrderDetails("100", "W01", "SHBC-TI", "1", TestHost.Tenant));
            Assert.Equal(9.0, RetrieveStock("SHBC-P1").submitRetrieveLocationTransferLinesResponse.SELRODEXLocationTransfer.LocationTransferLines[0].AvailableTrfQty);
        }

        #endregion

        #region Cycle count

        [Fact]
        public void CycleCount_GetPartsForCycleCount_GivesPartsOnOpenCountLines_AndWithOrderCreationEveryPartTheWarehouseCarries()
        {
            Seed("SHCP");
            CycleCountManager manager = TestHost.CycleCountManager();
            // With order creation "false" and no bin, the search covers parts on open count lines,
            // so the closed CCX adds nothing. Both P1 and P2 appear.
            Assert.Equal(new[] { "SHCP-P1", "SHCP-P2" }, manager.GetPartsForCycleCount("SHCP-P", "W01", "100", "false", "", TestHost.Tenant).Select(p => p.Part));
            // A bin filter of B1 keeps only P1, the part on the open line for that bin.
            Assert.Equal(new[] { "SHCP-P1" }, manager.GetPartsForCycleCount("SHCP-P", "W01", "100", "false", "SHCP-B1", TestHost.Tenant).Select(p => p.Part));
            // With "true" the bin filter no longer narrows the result. Every part W01 carries
            // comes back, including P2, whose default bin is B2.
            Assert.Equal(new[] { "SHCP-P1", "SHCP-P2" }, manager.GetPartsForCycleCount("SHCP-P", "W01", "100", "true", "SHCP-B1", TestHost.Tenant).Select(p => p.Part));
            // W02 has neither count lines nor carried parts.
            Assert.Empty(manager.GetPartsForCycleCount("SHCP-P", "W02", "100", "false", "", TestHost.Tenant));
        }

        [Fact]
        public void CycleCount_RetrieveCycleCountOrderDetails_GivesTheUncountedLines()
        {
            Seed("SHCR");
            TestHost.Integrator();
            // Both lines of the open order still have a NULL counted quantity, so both are
            // returned.
            RetrieveCycleCountOrderDetailsResponse response = RetrieveCount("SHCR-CC");
            Assert.Empty(response.Message);
            CycleCountOrderLinesResult count = response.SubmitRetrieveCCOrderDetailsResponse.BCICycleCount;
            Assert.Equal(2, count.TotalCycleCountOrderLines);
            CycleCountOrderLinesRequest line = count.CycleCountOrderLines[0];
            Assert.Equal(("SHCR-CC", 10, "SHCR-P1", "SHCR-B1", 10.0, "PCS"), (line.OrderNo, line.LineNo, line.Part, line.BinLocation, line.StorageQuantity, line.InventoryUnit));
        }

        [Fact]
        public void CycleCount_ProcessCycleCountOrderLines_StoresTheTransaction_AndTheIntegratorBooksTheCountsOfKnownBins()
        {
            Seed("SHCC");
            TestHost.Integrator();
            ProcessCycleCountOrderLinesResponse response = TestHost.CycleCountManager().ProcessCycleCountOrderLines(new ProcessCycleCountOrderLinesRequest
            {
                ApplicationData = AppData(UserId, 2), TransactionData = TxData(2), CompanyNo = 100, ApplicationUser = "shiptest",
                BCICycleCount = new CycleCountOrderLinesRoot { CycleCountOrderLines = new List<CycleCountOrderLinesRequest>
                {
                    new CycleCountOrderLinesRequest { OrderNo = "SHCC-CC", LineNo = 10, Part = "SHCC-P1", BinLocation = "SHCC-B1", LotNo = "", StorageQuantity = 10, QuantityConfirmed = 9, Variance = -1 },
                    new CycleCountOrderLinesRequest { OrderNo = "SHCC-CC", LineNo = 20, Part = "SHCC-P2", BinLocation = "SHCC-NOBIN", LotNo = "", QuantityConfirmed = 2, Variance = 2 }
                } }
            });
            Assert.Equal(2, TransactionRow(response.TransactionOrderNo).Field<int>("TransactionTypeId"));
            // Type 2 in W01, with one line booked and one failed.
            Assert.Equal((2, "W01", 1, 1), Summary(WaitForOutcome(response.TransactionOrderNo).Outcome));
            Assert.Equal(20, RetrieveCount("SHCC-CC").SubmitRetrieveCCOrderDetailsResponse.BCICycleCount.CycleCountOrderLines.Single().LineNo);
            // B1 now shows the 9 counted, down 1 from 10.
            Assert.Equal(9.0, RetrieveStock("SHCC-P1").submitRetrieveLocationTransferLinesResponse.SELRODEXLocationTransfer.LocationTransferLines[0].AvailableTrfQty);
        }

        #endregion
    }
}
