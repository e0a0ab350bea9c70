// Stands in for the ERP integrator web service (see IntegratorStandIn.cs), shipping and transfers: shipment confirmations
// (SELRODEXShipment, posted to the CYRANIA URL), branch-transfer issues (BCIShipment), location transfers
// (SELRODEXLocationTransfer) and cycle counts (BCICycleCount). Retrieves are answered from the ERP stand-in database's stock
// and cycle-count orders (stubs/erp/45_shipping.sql); confirmations are booked there and their outcome recorded.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eWarehouse.StandIns
{
    public partial class IntegratorStandIn
    {
        partial void AddTransferHandlers(Dictionary<string, Func<JObject, string>> handlers)
        {
            handlers["SELRODEXShipment"] = body => ConfirmPicked(body, "SELRODEXShipment", "ErpShipmentLine", 3);
            handlers["BCIShipment"] = body => ConfirmPicked(body, "BCIShipment", "ErpTransferIssueLine", 4);
            handlers["SELRODEXLocationTransfer"] = ConfirmOrRetrieve("SELRODEXLocationTransfer", "LocationTransferLines", ConfirmLocationTransfer, "Part", RetrieveLocationTransfer);
            handlers["BCICycleCount"] = ConfirmOrRetrieve("BCICycleCount", "CycleCountOrderLines", ConfirmCycleCount, "OrderNo", RetrieveCycleCount);
        }

        #region Shipment (type 3) and branch-transfer issue (type 4)

        // Ships each picked line (from its modified bin and item, and its modified quantity, when the user changed them): marks
        // it shipped and takes the quantity out of the bin's stock. A line that is not a picked, unshipped line of the order set fails.
        private string ConfirmPicked(JObject body, string rootKey, string lineTable, int transactionTypeId)
        {
            int company = body.Value<int>("CompanyNo");
            JObject root = (JObject)body[rootKey];
            JArray lines = root["ShipmentLines"] as JArray ?? new JArray();
            List<KeyValuePair<string, string>> failed = new List<KeyValuePair<string, string>>();
            foreach (JToken line in lines)
            {
                string part = string.IsNullOrEmpty(line.Value<string>("ModifiedItem")) ? line.Value<string>("Part") : line.Value<string>("ModifiedItem");
                string bin = string.IsNullOrEmpty(line.Value<string>("ModifiedLocation")) ? line.Value<string>("BinLocation") : line.Value<string>("ModifiedLocation");
                string orderNo = line.Value<string>("OrderNo"), warehouse = line.Value<string>("Warehouse");
                int orderSet = line.Value<int>("OrderSet"), sequenceNo = line.Value<int>("SequenceNo");
                double qty = line.Value<double>("ModifiedQty") > 0 ? line.Value<double>("ModifiedQty") : line.Value<double>("AdviceQty");
                string error = CheckLine(company, warehouse, part, bin);
                if (error == null && Execute("UPDATE " + lineTable + " l SET l.Shipped = 1 WHERE l.Company = @c AND l.OrderNo = @o AND l.OrderSet = @s AND l.SequenceNo = @q AND l.PickedQty > 0 AND l.Shipped = 0",
                        "@c", company, "@o", orderNo, "@s", orderSet, "@q", sequenceNo) == 0)
                    error = "Line " + sequenceNo + " of order " + orderNo + " set " + orderSet + " is not a picked line waiting to be shipped";
                if (error != null)
                    failed.Add(new KeyValuePair<string, string>(line.Value<string>("Part"), error));
                else
                    Execute("UPDATE ErpStock s SET s.Qty = s.Qty - @q WHERE s.Company = @c AND s.Warehouse = @w AND s.Location = @l AND s.Part = @p AND s.LotNo = @n",
                        "@c", company, "@w", warehouse, "@l", bin, "@p", part, "@n", line.Value<string>("Lot") ?? "", "@q", qty);
            }
            return Record(root.Value<string>("TransactionOrderNo"), transactionTypeId, company, lines.Select(l => l.Value<string>("Warehouse")).FirstOrDefault(), lines.Count, failed);
        }

        #endregion

        #region Location transfer (type 6)

        // The part's stock per bin and lot in the warehouse. A part the company does not know: Error.
        private string RetrieveLocationTransfer(int company, string warehouse, string part)
        {
            DataTable item = Query("SELECT p.Description, p.InventoryUnit, p.InventoryUnitDesc, p.RoundingFactor FROM ErpPart p WHERE p.Company = @c AND p.Part = @p", "@c", company, "@p", part);
            if (item.Rows.Count == 0)
                return new JObject { ["Error"] = "Part " + part + " does not exist in company " + company }.ToString(Formatting.None);
            DataRow p = item.Rows[0];
            DataTable stock = Query("SELECT s.Location, s.LotNo, s.Qty FROM ErpStock s WHERE s.Company = @c AND s.Warehouse = @w AND s.Part = @p AND s.Qty > 0 ORDER BY s.Location, s.LotNo",
                "@c", company, "@w", warehouse, "@p", part);
            JArray lines = new JArray(stock.Rows.Cast<DataRow>().Select(s => JObject.FromObject(new
            {
                Warehouse = warehouse,
                Part = part,
                ItemDesciption = p["Description"],
                ShipFromLocation = s["Location"],
                ShipToLocation = (string)null,
                OrderOrigin = "LocationTransfer",
                LotID = s["LotNo"],
                AvailableTrfQty = s["Qty"],
                TransferQty = 0,
                InventoryUnit = p["InventoryUnit"],
                InventoryUnitDesc = p["InventoryUnitDesc"],
                RoundingFactor = p["RoundingFactor"]
            })));
            JObject transfer = new JObject { ["TotalOrderLines"] = lines.Count, ["LocationTransferLines"] = lines };
            return new JObject { ["Error"] = "", ["submitRetrieveLocationTransferLinesResponse"] = new JObject { ["SELRODEXLocationTransfer"] = transfer } }.ToString(Formatting.None);
        }

        // Moves TransferQty of each line from ShipFromLocation to ShipToLocation (both bins of the line's warehouse).
        private string ConfirmLocationTransfer(int company, string transactionOrderNo, JArray lines)
        {
            List<KeyValuePair<string, string>> failed = new List<KeyValuePair<string, string>>();
            foreach (JToken line in lines)
            {
                string warehouse = line.Value<string>("Warehouse"), part = line.Value<string>("Part"), from = line.Value<string>("ShipFromLocation"), lot = line.Value<string>("LotID") ?? "";
                double qty = line.Value<double>("TransferQty");
                string error = CheckLine(company, warehouse, part, from) ?? CheckLine(company, warehouse, part, line.Value<string>("ShipToLocation"));
                if (error == null && Query("SELECT 1 FROM ErpStock s WHERE s.Company = @c AND s.Warehouse = @w AND s.Location = @l AND s.Part = @p AND s.LotNo = @n AND s.Qty >= @q",
                        "@c", company, "@w", warehouse, "@l", from, "@p", part, "@n", lot, "@q", qty).Rows.Count == 0)
                    error = "Not enough stock of part " + part + " in bin location " + from;
                if (error != null)
                {
                    failed.Add(new KeyValuePair<string, string>(part, error));
                    continue;
                }
                Execute("UPDATE ErpStock s SET s.Qty = s.Qty - @q WHERE s.Company = @c AND s.Warehouse = @w AND s.Location = @l AND s.Part = @p AND s.LotNo = @n",
                    "@c", company, "@w", warehouse, "@l", from, "@p", part, "@n", lot, "@q", qty);
                Execute("INSERT INTO ErpStock (Company, Warehouse, Location, Part, LotNo, Qty) VALUES (@c, @w, @l, @p, @n, @q) ON DUPLICATE KEY UPDATE Qty = Qty + @q",
                    "@c", company, "@w", warehouse, "@l", line.Value<string>("ShipToLocation"), "@p", part, "@n", lot, "@q", qty);
            }
            return Record(transactionOrderNo, 6, company, lines.Select(l => l.Value<string>("Warehouse")).FirstOrDefault(), lines.Count, failed);
        }

        #endregion

        #region Cycle count (type 2)

        // The uncounted lines of a cycle-count order. Unknown order: zero lines; an order of another warehouse: <error>; a closed one: Error.
        private string RetrieveCycleCount(int company, string warehouse, string orderNo)
        {
            DataTable order = Query("SELECT o.Warehouse, o.Status FROM ErpCycleCountOrder o WHERE o.Company = @c AND o.OrderNo = @o", "@c", company, "@o", orderNo);
            if (order.Rows.Count > 0 && (string)order.Rows[0]["Warehouse"] != warehouse)
                return "<error>Cycle count order " + orderNo + " is not counted in warehouse " + warehouse + " but in " + order.Rows[0]["Warehouse"] + "</error>";
            if (order.Rows.Count > 0 && (string)order.Rows[0]["Status"] != "Open")
                return new JObject { ["Error"] = "Cycle count order " + orderNo + " is closed" }.ToString(Formatting.None);
            DataTable lines = Query("SELECT o.OrderNo, o.OrderType, l.LineNo, l.Part, p.Description, l.BinLocation, l.LotNo, l.StorageQty, p.InventoryUnit, p.InventoryUnitDesc"
                + " FROM ErpCycleCountOrder o JOIN ErpCycleCountLine l ON l.Company = o.Company AND l.OrderNo = o.OrderNo"
                + " JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part"
                + " WHERE o.Company = @c AND o.OrderNo = @o AND l.CountedQty IS NULL ORDER BY l.LineNo", "@c", company, "@o", orderNo);
            JArray countLines = new JArray(lines.Rows.Cast<DataRow>().Select(l => JObject.FromObject(new
            {
                OrderNo = l["OrderNo"],
                OrderType = l["OrderType"],
                LineNo = l["LineNo"],
                Part = l["Part"],
                Description = l["Description"],
                BinLocation = l["BinLocation"],
                LotNo = l["LotNo"],
                StorageQuantity = l["StorageQty"],
                QuantityConfirmed = 0,
                Variance = 0,
                InventoryUnit = l["InventoryUnit"],
                InventoryUnitDesc = l["InventoryUnitDesc"],
                Notes = ""
            })));
            JObject count = new JObject { ["TotalCycleCountOrderLines"] = countLines.Count, ["CycleCountOrderLines"] = countLines };
            return new JObject { ["Error"] = "", ["SubmitRetrieveCCOrderDetailsResponse"] = new JObject { ["BCICycleCount"] = count } }.ToString(Formatting.None);
        }

        // Books each count as the bin's stock and marks the order line counted; an order with every line counted is closed.
        // A line without an order (a count of a part the order did not list) is counted in the warehouse of its bin.
        private string ConfirmCycleCount(int company, string transactionOrderNo, JArray lines)
        {
            List<KeyValuePair<string, string>> failed = new List<KeyValuePair<string, string>>();
            string transactionWarehouse = null;
            foreach (JToken line in lines)
            {
                string orderNo = line.Value<string>("OrderNo"), part = line.Value<string>("Part"), bin = line.Value<string>("BinLocation");
                bool ordered = !string.IsNullOrEmpty(orderNo);
                DataTable place = ordered
                    ? Query("SELECT o.Warehouse FROM ErpCycleCountOrder o WHERE o.Company = @c AND o.OrderNo = @o", "@c", company, "@o", orderNo)
                    : Query("SELECT b.Warehouse FROM ErpBin b WHERE b.Company = @c AND b.Location = @l", "@c", company, "@l", bin);
                string warehouse = place.Rows.Count > 0 ? (string)place.Rows[0][0] : null;
                transactionWarehouse = transactionWarehouse ?? warehouse;
                string error = warehouse != null ? CheckLine(company, warehouse, part, bin)
                    : ordered ? "Cycle count order " + orderNo + " does not exist in company " + company : "Bin location " + bin + " does not exist in company " + company;
                if (error != null)
                {
                    failed.Add(new KeyValuePair<string, string>(part, error));
                    continue;
                }
                double counted = line.Value<double>("QuantityConfirmed");
                Execute("INSERT INTO ErpStock (Company, Warehouse, Location, Part, LotNo, Qty) VALUES (@c, @w, @l, @p, @n, @q) ON DUPLICATE KEY UPDATE Qty = @q",
                    "@c", company, "@w", warehouse, "@l", bin, "@p", part, "@n", line.Value<string>("LotNo") ?? "", "@q", counted);
                if (ordered)
                {
                    Execute("UPDATE ErpCycleCountLine l SET l.CountedQty = @q WHERE l.Company = @c AND l.OrderNo = @o AND l.LineNo = @n", "@c", company, "@o", orderNo, "@n", line.Value<int>("LineNo"), "@q", counted);
                    Execute("UPDATE ErpCycleCountOrder o SET o.Status = 'Closed' WHERE o.Company = @c AND o.OrderNo = @o"
                        + " AND NOT EXISTS (SELECT 1 FROM ErpCycleCountLine l WHERE l.Company = o.Company AND l.OrderNo = o.OrderNo AND l.CountedQty IS NULL)", "@c", company, "@o", orderNo);
                }
            }
            return Record(transactionOrderNo, 2, company, transactionWarehouse, lines.Count, failed);
        }

        #endregion
    }
}
