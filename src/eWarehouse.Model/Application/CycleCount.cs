/*
 * Request and response shapes for cycle counting. A retrieve request sends ApplicationData, a
 * company number, a warehouse and an order number; its response nests the order's lines and their
 * total under SubmitRetrieveCCOrderDetailsResponse.BCICycleCount. A process request sends the same
 * line type back with TransactionData and the application user, and its response returns the order
 * number and a message.
 */
using System.Collections.Generic;

namespace eWarehouse.Model.Application
{
    /// <summary>
    /// One count line, shared by the retrieve result and the process request; StorageQuantity,
    /// QuantityConfirmed and Variance are doubles.
    /// </summary>
    public class CycleCountOrderLinesRequest
    {
        public string OrderNo { get; set; }
        public int OrderType { get; set; }
        public int LineNo { get; set; }
        public string Part { get; set; }
        public string Description { get; set; }
        public string BinLocation { get; set; }
        public string LotNo { get; set; }
        public double StorageQuantity { get; set; }
        public double QuantityConfirmed { get; set; }
        public double Variance { get; set; }
        public string InventoryUnit { get; set; }
        public string InventoryUnitDesc { get; set; }
        public string Notes { get; set; }
    }

    public class CycleCountOrderLinesRoot
    {
        public string TransactionOrderNo { get; set; }
        public List<CycleCountOrderLinesRequest> CycleCountOrderLines { get; set; }
    }

    public class RetrieveCycleCountOrderDetailsRoot
    {
        public string Warehouse { get; set; }
        public string OrderNo { get; set; }
    }

    /// <summary>
    /// TotalCycleCountOrderLines is a separate int and is not derived from the list here.
    /// </summary>
    public class CycleCountOrderLinesResult
    {
        public int TotalCycleCountOrderLines { get; set; }
        public List<CycleCountOrderLinesRequest> CycleCountOrderLines { get; set; }
    }

    public class SubmitRetrieveCCOrderDetailsResponse
    {
        public CycleCountOrderLinesResult BCICycleCount { get; set; }
    }

    public class RetrieveCycleCountOrderDetailsRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public int CompanyNo { get; set; }
        public RetrieveCycleCountOrderDetailsRoot BCICycleCount { get; set; }
    }

    /// <summary>
    /// Message is a list and Error a single string, alongside the nested result.
    /// </summary>
    public class RetrieveCycleCountOrderDetailsResponse
    {
        public List<string> Message { get; set; }
        public string Error { get; set; }
        public SubmitRetrieveCCOrderDetailsResponse SubmitRetrieveCCOrderDetailsResponse { get; set; }
    }

    public class ProcessCycleCountOrderLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public TransactionData TransactionData { get; set; }
        public int CompanyNo { get; set; }
        public string ApplicationUser { get; set; }
        public CycleCountOrderLinesRoot BCICycleCount { get; set; }
    }

    public class ProcessCycleCountOrderLinesResponse
    {
        public string TransactionOrderNo { get; set; }
        public string Message { get; set; }
    }
}
