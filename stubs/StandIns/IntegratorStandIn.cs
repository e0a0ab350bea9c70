// Stands in for the ERP integrator web service (the "BDE" and "CYRANIA" URLs of MstIntegratorUrl, called through
// eWarehouse.Common.RestClientAPI): an HttpStandIn (a listener on a free loopback port). Every call is a POST of JSON whose root key
// (BCIReceipt, ...) names the ERP object. Retrieve requests are answered from the ERP stand-in database's orders;
// confirmations are booked against its parts and bins, and the outcome is recorded per TransactionOrderNo in
// IntegratorTransaction / IntegratorFailedLine (stubs/erp/40_receiving.sql), which CheckGetInProgressTransactions reads.
//
// Use: var integrator = new IntegratorStandIn(erpConnectionString); integrator.Start(); point the app-DB MstIntegratorUrl
// rows (Company, ServiceName "Common", IntegratorType "BDE"/"CYRANIA") at integrator.Url; integrator.Stop() at the end.
// The tests' TestHost.Integrator() does this once per run for companies 100 and 200.
//
// To add a root key: write a handler `string Name(JObject body)` (it returns the reply body: JSON, or <error>text</error>)
// in a partial file of this class, and register it with one line in that file's
//   partial void AddTransferHandlers(Dictionary<string, Func<JObject, string>> handlers) { handlers["BCIShipment"] = Name; }
// Handlers can use Query/Execute (ERP stand-in DB), CheckLine (part and bin exist) and Record (the outcome of a confirmation);
// ConfirmOrRetrieve makes the handler of a root key that either confirms lines or retrieves an order or part.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eWarehouse.StandIns
{
    public partial class IntegratorStandIn : HttpStandIn
    {
        private readonly string erpConnectionString;
        private readonly Dictionary<string, Func<JObject, string>> handlers = new Dictionary<string, Func<JObject, string>>();

        public IntegratorStandIn(string erpConnectionString)
        {
            this.erpConnectionString = erpConnectionString;
            handlers["BCIReceipt"] = ConfirmOrRetrieve("BCIReceipt", "ReceiptLines", ConfirmReceipt, "OrderNo", RetrieveReceipt);
            AddTransferHandlers(handlers);
        }

        partial void AddTransferHandlers(Dictionary<string, Func<JObject, string>> handlers);

        public void Stop()
        {
            Dispose();
        }

        protected override void Handle(HttpListenerContext context, string body)
        {
            int status = 200;
            string reply;
            try
            {
                JObject request = JObject.Parse(body);
                JProperty root = request.Properties().FirstOrDefault(p => handlers.ContainsKey(p.Name));
                if (root == null)
                {
                    status = 400;
                    reply = "No handler for the root keys " + string.Join(", ", request.Properties().Select(p => p.Name));
                }
                else
                    reply = handlers[root.Name](request);
            }
            catch (Exception ex)
            {
                status = 500;
                reply = "Internal Server Error: " + ex.Message;
            }
            Reply(context, status, reply, reply.StartsWith("{") ? "application/json" : "text/plain");
        }

        // The handler of a root key whose confirmation carries the lines array (linesKey) and whose retrieve carries
        // Warehouse and retrieveKey (OrderNo, Part).
        private static Func<JObject, string> ConfirmOrRetrieve(string rootKey, string linesKey, Func<int, string, JArray, string> confirm, string retrieveKey, Func<int, string, string, string> retrieve)
        {
            return body =>
            {
                int company = body.Value<int>("CompanyNo");
                JObject root = (JObject)body[rootKey];
                return root[linesKey] is JArray lines ? confirm(company, root.Value<string>("TransactionOrderNo"), lines) : retrieve(company, root.Value<string>("Warehouse"), root.Value<string>(retrieveKey));
            };
        }

        #region ERP stand-in data

        private DataTable Query(string sql, params object[] nameValues)
        {
            using (MySqlConnection connection = new MySqlConnection(erpConnectionString))
            using (MySqlCommand command = Command(connection, sql, nameValues))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        // Gives the number of rows the statement matched.
        private int Execute(string sql, params object[] nameValues)
        {
            using (MySqlConnection connection = new MySqlConnection(erpConnectionString))
            using (MySqlCommand command = Command(connection, sql, nameValues))
                return command.ExecuteNonQuery();
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, object[] nameValues)
        {
            connection.Open();
            MySqlCommand command = new MySqlCommand(sql, connection);
            for (int i = 0; i < nameValues.Length; i += 2)
                command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            return command;
        }

        // Why the ERP cannot book a line: the part is not in the company's item master or the bin not in the warehouse (null: it can).
        private string CheckLine(int company, string warehouse, string part, string bin)
        {
            if (Query("SELECT 1 FROM ErpPart p WHERE p.Company = @c AND p.Part = @p", "@c", company, "@p", part).Rows.Count == 0)
                return "Part " + part + " does not exist in company " + company;
            if (Query("SELECT 1 FROM ErpBin b WHERE b.Company = @c AND b.Warehouse = @w AND b.Location = @l", "@c", company, "@w", warehouse, "@l", bin).Rows.Count == 0)
                return "Bin location " + bin + " does not exist in warehouse " + warehouse;
            return null;
        }

        // Records the outcome of one posted transaction (a repeated post replaces it) and gives the confirmation reply.
        private string Record(string transactionOrderNo, int transactionTypeId, int company, string warehouse, int lineCount, List<KeyValuePair<string, string>> failedLines)
        {
            // The failed lines first: a reader that sees the transaction row sees its lines too.
            Execute("DELETE FROM IntegratorFailedLine WHERE TransactionOrderNo = @o", "@o", transactionOrderNo);
            foreach (KeyValuePair<string, string> line in failedLines)
                Execute("INSERT INTO IntegratorFailedLine (TransactionOrderNo, Part, ErrrorMessage) VALUES (@o, @p, @e)", "@o", transactionOrderNo, "@p", line.Key, "@e", line.Value);
            Execute("REPLACE INTO IntegratorTransaction (TransactionOrderNo, TransactionTypeId, Company, Warehouse, SuccessCount, FailureCount, ProcessedOn) VALUES (@o, @t, @c, @w, @s, @f, NOW())",
                "@o", transactionOrderNo, "@t", transactionTypeId, "@c", company, "@w", warehouse, "@s", lineCount - failedLines.Count, "@f", failedLines.Count);
            return JsonConvert.SerializeObject(new { TransactionOrderNo = transactionOrderNo, SuccessCount = lineCount - failedLines.Count, FailureCount = failedLines.Count });
        }

        #endregion

        #region Receipts (purchase receipt, type 1; branch-transfer receipt, type 5)

        // The open lines of a purchase order or an inbound branch transfer (both requests look alike; the order number tells
        // them apart). Unknown order: zero lines. An order of another warehouse: <error>.
        private string RetrieveReceipt(int company, string warehouse, string orderNo)
        {
            DataTable order = Query("SELECT po.Warehouse, po.SupplierOrderNo, NULL AS FromWarehouse FROM ErpPurchaseOrder po WHERE po.Company = @c AND po.OrderNo = @o", "@c", company, "@o", orderNo);
            bool purchase = order.Rows.Count > 0;
            if (!purchase)
                order = Query("SELECT t.ToWarehouse AS Warehouse, NULL AS SupplierOrderNo, t.FromWarehouse FROM ErpInboundTransfer t WHERE t.Company = @c AND t.OrderNo = @o", "@c", company, "@o", orderNo);
            List<JObject> receiptLines = new List<JObject>();
            int orderLines = 0;
            if (order.Rows.Count > 0)
            {
                DataRow head = order.Rows[0];
                if ((string)head["Warehouse"] != warehouse)
                    return "<error>Order " + orderNo + " is not received in warehouse " + warehouse + " but in " + head["Warehouse"] + "</error>";
                string lineTable = purchase ? "ErpPurchaseOrderLine" : "ErpInboundTransferLine";
                string lineQty = purchase ? "OrderedQty" : "ShippedQty";
                DataTable lines = Query("SELECT l.LineNo, l.Part, l." + lineQty + " AS PlannedQty, l." + lineQty + " - l.ReceivedQty AS BalanceQty, p.Description, p.InventoryUnit, p.InventoryUnitDesc, p.RoundingFactor, iw.DefaultBin"
                    + " FROM " + lineTable + " l JOIN ErpPart p ON p.Company = l.Company AND p.Part = l.Part"
                    + " LEFT JOIN ErpItemWarehouse iw ON iw.Company = l.Company AND iw.Warehouse = @w AND iw.Part = l.Part"
                    + " WHERE l.Company = @c AND l.OrderNo = @o ORDER BY l.LineNo", "@c", company, "@o", orderNo, "@w", warehouse);
                orderLines = lines.Rows.Count;
                foreach (DataRow line in lines.Rows.Cast<DataRow>().Where(l => Convert.ToDouble(l["BalanceQty"]) > 0))
                {
                    receiptLines.Add(JObject.FromObject(new
                    {
                        ReceiptNo = orderNo + "-" + line["LineNo"],
                        OrderNo = orderNo,
                        Part = line["Part"],
                        Description = line["Description"],
                        ReceiptQty = line["BalanceQty"],
                        PlannedQty = line["PlannedQty"],
                        BalanceQty = line["BalanceQty"],
                        ReceiptUnit = line["InventoryUnit"],
                        ReceiptUnitDesc = line["InventoryUnitDesc"],
                        BinLocation = line["DefaultBin"] == DBNull.Value ? null : line["DefaultBin"],
                        FinalReceipt = "false",
                        RoundingFactor = line["RoundingFactor"],
                        SupplierOrderNo = head["SupplierOrderNo"] == DBNull.Value ? null : head["SupplierOrderNo"],
                        FromWarehouse = head["FromWarehouse"] == DBNull.Value ? null : head["FromWarehouse"]
                    }));
                }
            }
            JObject receipt = new JObject
            {
                ["ErrorMessage"] = "",
                ["TotalPurchaseLines"] = purchase ? orderLines : 0,
                ["TotalOrderLines"] = purchase ? 0 : orderLines,
                ["TotalReceiptLines"] = receiptLines.Count,
                ["ReceiptLines"] = new JArray(receiptLines)
            };
            return new JObject { ["Error"] = "", ["SubmitRetrieveReceiptLinesResponse"] = new JObject { ["BCIReceipt"] = receipt } }.ToString(Formatting.None);
        }

        // Books each line into the warehouse of its order: lines with FromWarehouse are branch-transfer receipts (type 5),
        // the others purchase receipts (type 1). ReceiptQty is added to the first open order line of the part and to the bin's stock.
        private string ConfirmReceipt(int company, string transactionOrderNo, JArray lines)
        {
            bool transfer = lines.Any(l => !string.IsNullOrEmpty(l.Value<string>("FromWarehouse")));
            string orderSql = transfer ? "SELECT t.ToWarehouse FROM ErpInboundTransfer t WHERE t.Company = @c AND t.OrderNo = @o" : "SELECT po.Warehouse FROM ErpPurchaseOrder po WHERE po.Company = @c AND po.OrderNo = @o";
            string lineTable = transfer ? "ErpInboundTransferLine" : "ErpPurchaseOrderLine", lineQty = transfer ? "ShippedQty" : "OrderedQty";
            string transactionWarehouse = null;
            List<KeyValuePair<string, string>> failed = new List<KeyValuePair<string, string>>();
            foreach (JToken line in lines)
            {
                string orderNo = line.Value<string>("OrderNo"), part = line.Value<string>("Part"), bin = line.Value<string>("BinLocation");
                double qty = line.Value<double>("ReceiptQty");
                DataTable order = Query(orderSql, "@c", company, "@o", orderNo);
                string warehouse = order.Rows.Count > 0 ? (string)order.Rows[0][0] : null;
                transactionWarehouse = transactionWarehouse ?? warehouse;
                string error = warehouse == null ? "Order " + orderNo + " does not exist in company " + company : CheckLine(company, warehouse, part, bin);
                if (error == null && Execute("UPDATE " + lineTable + " l SET l.ReceivedQty = l.ReceivedQty + @q WHERE l.Company = @c AND l.OrderNo = @o AND l.Part = @p"
                        + " ORDER BY l.ReceivedQty >= l." + lineQty + ", l.LineNo LIMIT 1", "@c", company, "@o", orderNo, "@p", part, "@q", qty) == 0)
                    error = "Part " + part + " is not on order " + orderNo;
                if (error != null)
                    failed.Add(new KeyValuePair<string, string>(part, error));
                else
                    Execute("INSERT INTO ErpStock (Company, Warehouse, Location, Part, LotNo, Qty) VALUES (@c, @w, @l, @p, '', @q) ON DUPLICATE KEY UPDATE Qty = Qty + @q",
                        "@c", company, "@w", warehouse, "@l", bin, "@p", part, "@q", qty);
            }
            return Record(transactionOrderNo, transfer ? 5 : 1, company, transactionWarehouse, lines.Count, failed);
        }

        #endregion
    }
}
