/*
 * Shapes the payloads for confirming shipment lines and branch transfer issue lines, and the
 * replies to them. Each request carries ApplicationData, TransactionData, a company number, a user
 * name and a ShipmentLinesRoot that groups ShipmentLines under one TransactionOrderNo. The two
 * request types differ only in the name of that root property, SELRODEXShipment versus
 * BCIShipment, so a payload written for one will not bind to the other. Both responses return the
 * TransactionOrderNo with a Message string.
 */
using System.Collections.Generic;

namespace eWarehouse.Model.Application
{
    /// <summary>
    /// Unlike the ShipmentLines class in eWarehouse.Model.Transaction, this one has ToWarehouse and
    /// no ErrorMessage, so converting between the two takes explicit copying.
    /// </summary>
    public class ShipmentLines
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
        /// <summary>
        /// AdviceQty and ModifiedQty are separate doubles, and nothing here relates one to the
        /// other or applies RoundingFactor.
        /// </summary>
        public double AdviceQty { get; set; }
        public string AdviceUnit { get; set; }
        public string InventoryUnitDesc { get; set; }
        public double RoundingFactor { get; set; }
        public string ModifiedItem { get; set; }
        public string ModifiedLocation { get; set; }
        public double ModifiedQty { get; set; }
        public string Notes { get; set; }
    }

    public class ShipmentLinesRoot
    {
        public string TransactionOrderNo { get; set; }
        /// <summary>
        /// Stays null unless assigned, so an unfilled root has no list at all rather than an empty
        /// one.
        /// </summary>
        public List<ShipmentLines> ShipmentLines { get; set; }
    }

    public class ConfirmShipmentLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public TransactionData TransactionData { get; set; }
        public int CompanyNo { get; set; }
        public string ApplicationUser { get; set; }
        public ShipmentLinesRoot SELRODEXShipment { get; set; }
    }

    public class ConfirmShipmentLinesResponse
    {
        public string TransactionOrderNo { get; set; }
        public string Message { get; set; }
    }

    public class ConfirmBranchTransferIssueLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public TransactionData TransactionData { get; set; }
        public int CompanyNo { get; set; }
        public string ApplicationUser { get; set; }
        public ShipmentLinesRoot BCIShipment { get; set; }
    }

    public class ConfirmBranchTransferIssueLinesResponse
    {
        public string TransactionOrderNo { get; set; }
        public string Message { get; set; }
    }
}
