/*
 * Request and response shapes for receipts, in two parallel sets: plain receipts and branch
 * transfer receipts. Each retrieve request sends ApplicationData, a company number, a warehouse
 * and an order number, and each response nests lines and totals under
 * SubmitRetrieveReceiptLinesResponse.BCIReceipt. Each confirm request sends lines back with
 * TransactionData and the application user. Both sets share ReceiptLinesReq, ReceiptLinesRoot,
 * RetrieveReceiptLinesRoot and the nested response type, so changing one of those changes both
 * sets.
 */
using System.Collections.Generic;

namespace eWarehouse.Model.Application
{
    /// <summary>
    /// One receipt line: FinalReceipt is a string rather than a bool, and the quantities and
    /// RoundingFactor are doubles.
    /// </summary>
    public class ReceiptLinesReq
    {
        public string ReceiptNo { get; set; }
        public string OrderNo { get; set; }
        public string Part { get; set; }
        public string Description { get; set; }
        public double ReceiptQty { get; set; }
        public double PlannedQty { get; set; }
        public double BalanceQty { get; set; }
        public string ReceiptUnit { get; set; }
        public string ReceiptUnitDesc { get; set; }
        public string BinLocation { get; set; }
        public string FinalReceipt { get; set; }
        public double RoundingFactor { get; set; }
        public string SupplierOrderNo { get; set; }
        public string FromWarehouse { get; set; }
    }

    public class ReceiptLinesRoot
    {
        public string TransactionOrderNo { get; set; }
        public List<ReceiptLinesReq> ReceiptLines { get; set; }
    }

    public class RetrieveReceiptLinesRoot
    {
        public string Warehouse { get; set; }
        public string OrderNo { get; set; }
    }

    /// <summary>
    /// Carries its own ErrorMessage beside the outer response's Error, plus three separate totals
    /// for purchase, order and receipt lines.
    /// </summary>
    public class ReceiptLinesResult
    {
        public string ErrorMessage { get; set; }
        public int TotalPurchaseLines { get; set; }
        public int TotalOrderLines { get; set; }
        public int TotalReceiptLines { get; set; }
        public List<ReceiptLinesReq> ReceiptLines { get; set; }
    }

    public class SubmitRetrieveReceiptLinesResponse
    {
        public ReceiptLinesResult BCIReceipt { get; set; }
    }

    public class RetrieveReceiptLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public int CompanyNo { get; set; }
        public RetrieveReceiptLinesRoot BCIReceipt { get; set; }
    }

    /// <summary>
    /// Message is a list and Error a single string.
    /// </summary>
    public class RetrieveReceiptLinesResponse
    {
        public List<string> Message { get; set; }
        public string Error { get; set; }
        public SubmitRetrieveReceiptLinesResponse SubmitRetrieveReceiptLinesResponse { get; set; }
    }

    public class ConfirmReceiptLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public TransactionData TransactionData { get; set; }
        public int CompanyNo { get; set; }
        public string ApplicationUser { get; set; }
        public ReceiptLinesRoot BCIReceipt { get; set; }
    }

    /// <summary>
    /// The type name ends in Respons, and callers must use it as spelled.
    /// </summary>
    public class ConfirmReceiptLinesRespons
    {
        public string TransactionOrderNo { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Same fields as RetrieveReceiptLinesRequest, kept as a separate type for branch transfer
    /// receipts.
    /// </summary>
    public class RetrieveBranchTransferReceiptLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public int CompanyNo { get; set; }
        public RetrieveReceiptLinesRoot BCIReceipt { get; set; }
    }

    public class RetrieveBranchTransferReceiptLinesResponse
    {
        public List<string> Message { get; set; }
        public string Error { get; set; }
        public SubmitRetrieveReceiptLinesResponse SubmitRetrieveReceiptLinesResponse { get; set; }
    }

    /// <summary>
    /// Same shape as ConfirmReceiptLinesRequest, reusing ReceiptLinesRoot for the lines.
    /// </summary>
    public class ConfirmBranchTransferReceiptLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public TransactionData TransactionData { get; set; }
        public int CompanyNo { get; set; }
        public string ApplicationUser { get; set; }
        public ReceiptLinesRoot BCIReceipt { get; set; }
    }

    /// <summary>
    /// Same shape as ConfirmReceiptLinesRespons.
    /// </summary>
    public class ConfirmBranchTransferReceiptLinesRespons
    {
        public string TransactionOrderNo { get; set; }
        public string Message { get; set; }
    }
}
