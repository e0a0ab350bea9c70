/*
 * Stores and reads employee images for a tenant through an injected MstEmployeeImage repository,
 * keyed by employee code. UploadImage inserts a new active record for each employee code not yet
 * stored. Otherwise it refreshes the stored image and reactivates it, and it reports 1 only when
 * every item succeeded. GetEmployeeImage reads the active image for one employee code and maps it
 * to an EmployeeImageView. Both methods log failures through NLogger and rethrow them.
 */
using eWarehouse.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    public class EmployeeImageManager
    {
        GenericRepository<MstEmployeeImage> _repoEmpImage;
        GenericRepository<MstUser> _repoUser;

        public EmployeeImageManager
            (GenericRepository<MstEmployeeImage> repoEmpImage, GenericRepository<MstUser> repoUser)
        {
            try
            {
                _repoEmpImage = repoEmpImage;
                _repoUser = repoUser;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns 1 when every item was inserted or updated and 0 otherwise. An empty list returns
        /// 1, because 0 successes equals a count of 0.
        /// </summary>
        public int UploadImage(List<EmployeeImageView> employeeImageView, string userName, string tenantCode)
        {
            using (NLogger nLogger = new NLogger(userName, tenantCode, MethodBase.GetCurrentMethod(), employeeImageView, userName, tenantCode))
            {
                try
                {
                    int success = 0;
                    MstEmployeeImage model = null;
                    foreach (EmployeeImageView element in employeeImageView)
                    {
                        model = new MstEmployeeImage();
                        // The lookup uses EmployeeCode alone, so an existing record is reused even
                        // if the item names a different company or service center.
                        var employeeDetails = _repoEmpImage.GetWithFilter(tenantCode, x => x.EmployeeCode == element.EmployeeCode);
                        if (employeeDetails.Count() == 0)
                        {
                            model.ImageData = element.Image;
                            model.ImagePath = element.ImagePath;
                            model.Company = element.Company;
                            model.ServiceCenter = element.ServiceCenter;
                            model.EmployeeCode = element.EmployeeCode;
                            model.IsActive = true;
                            model.CreatedBy = userName;
                            model.CreatedOn = DateTime.UtcNow;
                            // An inserted record counts as a success only when the repository
                            // hands back a non-zero EmpImageId.
                            model = _repoEmpImage.Insert(model, tenantCode);
                            if (model.EmpImageId != 0)
                            {
                                success++;
                            }
                        }
                        else
                        {
                            // SingleOrDefault throws if more than one record shares the employee
                            // code. The stored record keeps its Company and ServiceCenter, and an
                            // inactive record becomes active again.
                            model = employeeDetails.SingleOrDefault();
                            model.ImageData = element.Image;
                            model.ImagePath = element.ImagePath;
                            model.IsActive = true;
                            model.ModifiedBy = userName;
                            model.ModifiedOn = DateTime.UtcNow;
                            model = _repoEmpImage.Update(model, model.EmpImageId, tenantCode);
                            // A successful update is judged by ModifiedOn being set on the record
                            // that Update returns.
                            if (model.ModifiedOn != null)
                            {
                                success++;
                            }
                        }
                    }
                    if (success == employeeImageView.Count)
                        return 1;
                    return 0;
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex);
                    throw ex;
                }
            }
        }        

        /// <summary>
        /// Returns an empty EmployeeImageView, not null, when the employee has no active image;
        /// userId is used only for logging.
        /// </summary>
        public EmployeeImageView GetEmployeeImage(string userId, string tenantCode, string employeeCode)
        {
            using (NLogger nLogger = new NLogger(userId, tenantCode, MethodBase.GetCurrentMethod(), userId, tenantCode, employeeCode))
            {
                try
                {
                    EmployeeImageView model = new EmployeeImageView();
                    IEnumerable<MstEmployeeImage>? data = _repoEmpImage.Get(tenantCode, enc => enc.IsActive == true && enc.EmployeeCode == employeeCode).ToList();
                    if (data != null && data.Count() > 0)
                    {
                        // SingleOrDefault throws when more than one active image exists for the
                        // code. EmployeeName and TotalCount are filled with blank values here.
                        model = data.Select(a => new EmployeeImageView
                        {
                            EmployeeCode = a.EmployeeCode,
                            EmployeeName = "",
                            Company = a.Company,
                            ServiceCenter = a.ServiceCenter,
                            TotalCount = 0,
                            Image = a.ImageData,
                            ImageId = a.EmpImageId,
                            ImagePath = a.ImagePath
                        }).SingleOrDefault();
                    }
                    return model;
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex);
                    throw ex;
                }
            }
        }
    }
}
