/*
 * Describes a transaction that failed, together with the lines it held. FailedTransactionDetails
 * identifies the transaction by TransactionId and TransactionOrderNo, records a failure count, and
 * has one list per line type: receipts, cycle counts, shipments, branch transfer issues, branch
 * transfer receipts and location transfers. Every line class carries an ErrorMessage string so
 * each line can report its own error, and all the lists start null.
 */
using System.Collections.Generic;

namespace eWarehouse.Model.Transaction
{
    public class FailedTransactionDetails
    {
        public int TransactionId { get; set; }
        public string TransactionOrderNo { get; set; }
        /// <summary>
        /// FailedCount is an int kept apart from the lists, and nothing here ties it to any list's
        /// Count.
        /// </summary>
        public int FailedCount { get; set; }
        public List<ReceiptLines> ReceiptLines { get; set; }
        public List<CycleCountLines> CycleCountLines { get; set; }
        public List<ShipmentLines> ShipmentLines { get; set; }
        public List<BranchTransferIssueLines> BranchTransferIssueLines { get; set; }
        public List<BranchTransferReceiptLines> BranchTransferReceiptLines { get; set; }
        public List<LocationTransferLines> LocationTransferLines { get; set; }
    }

    /// <summary>
    /// ReceiptLines and BranchTransferReceiptLines have the same fields, except that this one has
    /// SupplierOrderNo where the other has FromWarehouse.
    /// </summary>
    public class ReceiptLines
    {
        public string ReceiptNo { get; set; }
        public string OrderNo { get; set; }
        public string Part { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ReceiptQty, PlannedQty and BalanceQty are independent doubles, and BalanceQty is not
        /// computed here from the other two.
        /// </summary>
        public double ReceiptQty { get; set; }
        public double PlannedQty { get; set; }
        public double BalanceQty { get; set; }
        public string ReceiptUnit { get; set; }
        public string ReceiptUnitDesc { get; set; }
        public string BinLocation { get; set; }
        /// <summary>
        /// FinalReceipt defaults to false.
        /// </summary>
        public bool FinalReceipt { get; set; }
        public double RoundingFactor { get; set; }
        public string SupplierOrderNo { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class BranchTransferReceiptLines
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
        public bool FinalReceipt { get; set; }
        public double RoundingFactor { get; set; }
        public string FromWarehouse { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class CycleCountLines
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
        /// <summary>
        /// Variance is set on its own; this class does not derive it from StorageQuantity and
        /// QuantityConfirmed, so the three values agree only if the caller sets them consistently.
        /// </summary>
        public double Variance { get; set; }
        public string InventoryUnit { get; set; }
        public string InventoryUnitDesc { get; set; }
        public string Notes { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// This ShipmentLines shares its name with the class in eWarehouse.Model.Application but omits
    /// ToWarehouse and adds ErrorMessage, so code that imports both namespaces must qualify the
    /// name.
    /// </summary>
    public class ShipmentLines
    {
        public string Shipment { get; set; }
        public string Warehouse { get; set; }
        public string OrderNo { get; set; }
        public int OrderSet { get; set; }
        public int OrderType { get; set; }
        public int LineNo { get; set; }
        public int SequenceNo { get; set; }
        public int Position { get; set; }
        public string Part { get; set; }
        public string Description { get; set; }
        public string BinLocation { get; set; }
        public string Lot { get; set; }
        public double AdviceQty { get; set; }
        public string AdviceUnit { get; set; }
        public string InventoryUnitDesc { get; set; }
        public double RoundingFactor { get; set; }
        public string ModifiedItem { get; set; }
        public string ModifiedLocation { get; set; }
        public double ModifiedQty { get; set; }
        public string Notes { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Has the same fields, in the same order, as eWarehouse.Model.Application.ShipmentLines, plus
    /// ErrorMessage.
    /// </summary>
    public class BranchTransferIssueLines
    {
        public string Shipment { get; set; }
        public string Warehouse { get; set; }
        public string ToWarehouse { get; set; }
        public string OrderNo { get; set; }
        public int OrderSet { get; set; }
        public int OrderType { get; set; }
        public int LineNo { get; set; }
        public int SequenceNo { get; set; }
        public int Position { get; set; }
        public string Part { get; set; }
        public string Description { get; set; }
        public string BinLocation { get; set; }
        public string Lot { get; set; }
        public double AdviceQty { get; set; }
        public string AdviceUnit { get; set; }
        public string InventoryUnitDesc { get; set; }
        public double RoundingFactor { get; set; }
        public string ModifiedItem { get; set; }
        public string ModifiedLocation { get; set; }
        public double ModifiedQty { get; set; }
        public string Notes { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class LocationTransferLines
    {
        public string Warehouse { get; set; }
        public string Part { get; set; }
        public string ItemDesciption { get; set; }
        public string ShipFromLocation { get; set; }
        public string ShipToLocation { get; set; }
        public string OrderOrigin { get; set; }
        public string LotID { get; set; }
        /// <summary>
        /// AvailableTrfQty and TransferQty are set independently, and this class does not compare
        /// them.
        /// </summary>
        public double AvailableTrfQty { get; set; }
        public double TransferQty { get; set; }
        public string InventoryUnit { get; set; }
        public string InventoryUnitDesc { get; set; }
        public double RoundingFactor { get; set; }
        public string ErrorMessage { get; set; }
    }
}
