/*
 * Reads employee and shift data from a tenant's ERP database through stored procedures and maps
 * the rows into model lists. Every public method follows the same path: open a scoped logger with
 * the call's arguments, resolve the tenant's connection data, build a DbParameter list, run one
 * stored procedure into a DataSet and project the rows of its first table. The methods share no
 * state, and each call builds its own DBHelper. On an exception inside the try, the logger records
 * it and the original exception is rethrown. An empty or missing result set yields an empty list
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Model.Master;

namespace eWarehouse.Master
{
    /// <summary>
    /// This class contains methods related to Employee functionality
    /// </summary>
    public class EmployeeManager
    {
        /// <summary>
        /// This method will return List of Employees for Employee Search Page
        /// </summary>
        /// <param name="tenantCode">Tenant name</param>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="filter">Search/Filter value from an user</param>
        /// <param name="sorting">Sorting (if user has selected) on each column</param>
        /// <param name="company">Selected company</param>
        /// <param name="serviceCenterList">Service centers for the selected company</param>
        /// <returns>List of Employees</returns>
        public List<EmployeeMain> GetAllEmployees(string tenantCode, int pageNumber, int pageSize, string filter, string sorting, string company, string serviceCenterList)
        {
            using NLogger objlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, pageNumber, pageSize, filter, sorting, company, serviceCenterList);
            // The logger is a using declaration, so it stays in scope for the catch below and is
            // disposed when the method returns or throws.
            try
            {
                List<EmployeeMain> employeeList = new List<EmployeeMain>();
                // A new DBHelper is created on every call from the tenant's data and pointed at
                // the ERP database, so nothing is cached between calls.
                DBHelper dBHelper = new DBHelper(new TenantHelper().GetTenantData(tenantCode), DBHelper.DatabaseType.ERP);
                // Company and the service-center list are always sent. The list is wrapped in
                // single quotes, so "SC1,SC2" is passed as the single string "'SC1,SC2'".
                List<DbParameter> parameterList = new List<DbParameter>()
                {
                    dBHelper.GetParameter(DBParameter.Company, company),
                    dBHelper.GetParameter(DBParameter.ServCntrList, "'" + serviceCenterList + "'")
                };

                // Optional parameters are added only when they carry a value. An empty filter or
                // sorting string, or a page number or page size of zero, leaves that parameter out
                // of the list entirely.
                if (!string.IsNullOrEmpty(filter))
                {
                    parameterList.Add(dBHelper.GetParameter(DBParameter.SearchCriteria, filter));
                }
                if (pageNumber != 0)
                {
                    parameterList.Add(dBHelper.GetParameter(DBParameter.PageIndex, pageNumber));
                }
                if (pageSize != 0)
                {
                    parameterList.Add(dBHelper.GetParameter(DBParameter.PageSize, pageSize));
                }
                if (!string.IsNullOrEmpty(sorting))
                {
                    parameterList.Add(dBHelper.GetParameter(DBParameter.Sorting, sorting));
                }

                // Only table 0 of the DataSet is read, and the DataSet is disposed once its rows
                // have been copied into the list.
                using (var dataSet = dBHelper.GetDataSet(DBProperty.GetAllEmployees, parameterList, System.Data.CommandType.StoredProcedure))
                {
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                        {
                            // Field<int> on TotalCount throws if the column holds DBNull, and that
                            // exception reaches the catch and is rethrown.
                            employeeList.Add(new EmployeeMain()
                            {
                                EmployeeCode = dataRow.Field<string>("EmployeeCode"),
                                EmployeeName = dataRow.Field<string>("EmployeeName"),
                                ServiceCenter = dataRow.Field<string>("ServiceCenter"),
                                TotalCount = dataRow.Field<int>("TotalCount"),
                            });
                        }
                    }
                }
                // When no rows match, the list is empty, never null.
                return employeeList;
            }
            catch (Exception ex)
            {
                objlog.logError(ex);
                // The bare throw rethrows the same exception with its original stack trace after
                // it has been logged.
                throw;
            }
        }

        /// <summary>
        /// This method will return List of Shifts for the shift search field 
        /// </summary>
        /// <param name="dictionary">Parameters from body</param>
        /// <returns>List of Shifts</returns>
        public List<Shifts> GetShifts(Dictionary<string, string> dictionary)
        {
            using NLogger objlog = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary);
            // TenantCode is read when the logger is built, before the try, so a missing TenantCode
            // key throws without being logged here.
            try
            {
                List<Shifts> shiftList = new List<Shifts>();

                DBHelper dBHelper = new DBHelper(new TenantHelper().GetTenantData(dictionary["TenantCode"].ToString()), DBHelper.DatabaseType.ERP);
                // The DefCompany, DefServiceCen and EmpCode keys must all exist, because the
                // indexer throws KeyNotFoundException for a missing key. Only a null EmpCode value
                // is replaced by an empty string. Unlike GetAllEmployees, the service-center list
                // is passed without added quotes.
                List<DbParameter> parameterList = new List<DbParameter>()
                {
                    dBHelper.GetParameter(DBParameter.Company, dictionary["DefCompany"].ToString()),
                    dBHelper.GetParameter(DBParameter.ServCntrList, dictionary["DefServiceCen"].ToString()),
                    dBHelper.GetParameter(DBParameter.EmpCode, dictionary["EmpCode"] != null ? dictionary["EmpCode"].ToString() : string.Empty)
                };

                using (var dataSet = dBHelper.GetDataSet(DBProperty.GetShifts, parameterList, System.Data.CommandType.StoredProcedure))
                {
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                        {
                            // The resulting list holds one Shifts per row of table 0, carrying
                            // that row's ShiftID and ServiceCenter.
                            shiftList = dataSet.Tables[0].AsEnumerable().Select(dataRow => new Shifts
                            {
                                ShiftID = dataRow.Field<int>("ShiftID"),
                                ServiceCenter = dataRow.Field<string>("ServiceCenter")
                            }).ToList();
                        }
                    }
                }

                // When the procedure returns no rows, the list is empty.
                return shiftList;
            }
            catch (Exception ex)
            {
                objlog.logError(ex);
                throw;
            }
        }

        /// <summary>
        /// This method is used to get EmployeeCode Information
        /// </summary>
        /// <param name="tenantCode">Tenant code</param>
        /// <param name="prefix">User input prefix</param>
        /// <param name="compName">Company Name</param>
        /// <returns>EmployeeInfo</returns>
        public List<EmployeeDetails> GetEmpCode(string tenantCode, string prefix, string compName)
        {
            using NLogger objlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, prefix, compName);
            try
            {
                List<EmployeeDetails> employee = new();
                DBHelper dBHelper = new(new TenantHelper().GetTenantData(tenantCode), DBHelper.DatabaseType.ERP);
                // The user's prefix is sent as the EmpCode parameter, and both values are passed
                // exactly as received.
                List<DbParameter> parameterList = new()
                {
                    dBHelper.GetParameter(DBParameter.Company, compName),
                    dBHelper.GetParameter(DBParameter.EmpCode, prefix)

                };
                using (var dataSet = dBHelper.GetDataSet(DBProperty.GetEmployeeCode, parameterList, System.Data.CommandType.StoredProcedure))
                {
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                        {
                            // The EmpCode, EmpName, EmpMail and NonSerEmp columns map onto the
                            // model's properties. NonSerEmp is read as a non-nullable int, so a
                            // DBNull value throws.
                            employee = dataSet.Tables[0].AsEnumerable().Select(dataRow => new EmployeeDetails
                            {
                                EmployeeCode = dataRow.Field<string>("EmpCode"),
                                EmployeeName = dataRow.Field<string>("EmpName"),
                                EmployeeEmail = dataRow.Field<string>("EmpMail"),
                                NonServiceEmployee = dataRow.Field<int>("NonSerEmp")

                            }).ToList();
                        }
                    }
                }
                // When nothing matches, the list is empty, never null.
                return employee;
            }
            catch (Exception ex)
            {
                objlog.logError(ex);
                throw;
            }
        }
    }
}
