/*
 * Request and response shapes for moving stock between locations. A retrieve request names a
 * warehouse and part under SELRODEXLocationTransfer, and its response nests the matching lines and
 * a total. A confirm request sends lines back with TransactionData and the application user, and
 * its response returns the order number and a message.
 */
using System.Collections.Generic;

namespace eWarehouse.Model.Application
{
    /// <summary>
    /// One transfer line, shared by the retrieve result and the confirm request; the quantities and
    /// RoundingFactor are doubles.
    /// </summary>
    public class LocationTransferLinesReq
    {
        public string Warehouse { get; set; }
        public string Part { get; set; }
        public string ItemDesciption { get; set; }
        public string ShipFromLocation { get; set; }
        public string ShipToLocation { get; set; }
        public string OrderOrigin { get; set; }
        public string LotID { get; set; }
        public double AvailableTrfQty { get; set; }
        public double TransferQty { get; set; }
        public string InventoryUnit { get; set; }
        public string InventoryUnitDesc { get; set; }
        public double RoundingFactor { get; set; }
    }

    public class LocationTransferLinesRoot
    {
        public string TransactionOrderNo { get; set; }
        public List<LocationTransferLinesReq> LocationTransferLines { get; set; }
    }

    public class RetrieveLocationTransferLinesRoot
    {
        public string Warehouse { get; set; }
        public string Part { get; set; }
    }

    public class LocationTransferLinesResult
    {
        /// <summary>
        /// TotalOrderLines is carried as its own number beside the list.
        /// </summary>
        public int TotalOrderLines { get; set; }
        public List<LocationTransferLinesReq> LocationTransferLines { get; set; }
    }

    public class SubmitRetrieveLocationTransferLinesResponse
    {
        public LocationTransferLinesResult SELRODEXLocationTransfer { get; set; }
    }

    public class RetrieveLocationTransferLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public int CompanyNo { get; set; }
        public RetrieveLocationTransferLinesRoot SELRODEXLocationTransfer { get; set; }
    }

    public class RetrieveLocationTransferLinesResponse
    {
        public List<string> Message { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Unlike the matching properties in the other response types, this name begins with a
        /// lower-case letter, so code reading it must use that exact spelling.
        /// </summary>
        public SubmitRetrieveLocationTransferLinesResponse submitRetrieveLocationTransferLinesResponse { get; set; }
    }

    public class ConfirmLocationTransferLinesRequest
    {
        public ApplicationData ApplicationData { get; set; }
        public TransactionData TransactionData { get; set; }
        public int CompanyNo { get; set; }
        public string ApplicationUser { get; set; }
        public LocationTransferLinesRoot SELRODEXLocationTransfer { get; set; }
    }

    public class ConfirmLocationTransferLinesResponse
    {
        public string TransactionOrderNo { get; set; }
        public string Message { get; set; }
    }
}
