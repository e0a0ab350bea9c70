/*
 * Carries employee shapes: a list row with TotalCount, a shift tied to a service center, and a
 * detail row that adds an email address.
 */
namespace eWarehouse.Model.Master
{
    public class EmployeeMain
    {
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string ServiceCenter { get; set; }
        public int TotalCount { get; set; }
    }

    public class Shifts
    {
        public int ShiftID { get; set; }
        public string ServiceCenter { get; set; }
    }

    public class EmployeeDetails
    {
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeEmail { get; set; }
        /// <summary>
        /// NonServiceEmployee is an int rather than a bool, so callers decide how to read its
        /// values.
        /// </summary>
        public int NonServiceEmployee { get; set; }
    }
}
