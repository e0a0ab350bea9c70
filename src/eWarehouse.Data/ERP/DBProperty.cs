/*
 * Names of ERP-database procedures, one constant per query, each value spelled exactly like its
 * constant, odd spellings included.
 */
namespace eWarehouse.Data.ERP
{
    public static class DBProperty
    {
        public const string CheckGetInProgressTransactions = "CheckGetInProgressTransactions";
        public const string CheckGetVendorMappingPartsForReceipting = "CheckGetVendorMappingPartsForReceipting";
        public const string GetAllEmployees = "GetAllEmployees";
        public const string GetBinLocations = "GetBinLocations";
        public const string GetBinLocationsForLocationTransfer = "GetBinLocationsForLocationTransfer";
        public const string GetBranchTransferIssueOrderDetails = "GetBranchTransferIssueOrderDetails";
        public const string GetCompanyList = "GetCompanyList";
        public const string GetDashbaordCounts = "GetDashbaordCounts";
        public const string GetEmployeeCode = "GetEmployeeCode";
        public const string GetJobCode = "GetJobCode";
        public const string GetMasterPartsForVendorMapping = "GetMasterPartsForVendorMapping";
        public const string GetPartsForBranchTransferIssue = "GetPartsForBranchTransferIssue";
        public const string GetPartsForBranchTransferReceipting = "GetPartsForBranchTransferReceipting";
        public const string GetPartsForCycleCounting = "GetPartsForCycleCounting";
        public const string GetPartsForLocationTransfer = "GetPartsForLocationTransfer";
        public const string GetPartsForReceipting = "GetPartsForReceipting";
        public const string GetPartsForShipping = "GetPartsForShipping";
        public const string GetShifts = "GetShifts";
        public const string GetShipmentOrderDetails = "GetShipmentOrderDetails";
        public const string GetWarehousePutAwayParam = "GetWarehousePutAwayParam";
        public const string SearchBranchTransferIssueOrders = "SearchBranchTransferIssueOrders";
        public const string SearchShipmentOrders = "SearchShipmentOrders";
        public const string GetServiceCenterList = "GetServiceCenterList";
    }
}
