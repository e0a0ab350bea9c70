/*
 * Gives every entity type the same reads and writes on a tenant's app database. Each call opens
 * its own context from ConnectionSetting and disposes it before returning. Nothing carries over
 * between calls, and an entity returned by one call is not attached to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local.Models;
using Microsoft.EntityFrameworkCore;

namespace eWarehouse.Data.Local
{
    // Entity access on the app database of the tenant each call names; results are materialised and untracked.
    public class GenericRepository<T> where T : class
    {
        /// <summary>
        /// Holds no state of its own; each method asks it for a fresh context.
        /// </summary>
        private readonly ConnectionSetting connectionSetting = new ConnectionSetting();

        public IEnumerable<T> GetAll(string tenantCode)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
                return context.Set<T>().AsNoTracking().ToList();
        }

        /// <summary>
        /// A null filter returns every row of the table.
        /// </summary>
        public IEnumerable<T> GetWithFilter(string tenantCode, Expression<Func<T, bool>> filter = null)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
                return Filter(context, filter).ToList();
        }

        public IEnumerable<T> Get(string tenantCode, Expression<Func<T, bool>> filter = null)
        {
            return GetWithFilter(tenantCode, filter);
        }

        /// <summary>
        /// Filtering runs in the database. Sorting, paging and the total count come from
        /// SortExpression&lt;T&gt;.Page, called while the context is still open.
        /// </summary>
        public IEnumerable<T> Get(string tenantCode, SortExpression<T> sortBy, out int totalCount, Expression<Func<T, bool>> filter, int pageNumber, int pageSize)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
                return SortExpression<T>.Page(Filter(context, filter), sortBy, out totalCount, pageNumber, pageSize);
        }

        /// <summary>
        /// Distinct applies to the filtered rows before sorting and paging.
        /// </summary>
        public IEnumerable<T> GetDistinct(string tenantCode, SortExpression<T> sortBy, out int totalCount, Expression<Func<T, bool>> filter, int pageNumber, int pageSize)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
                return SortExpression<T>.Page(Filter(context, filter).Distinct(), sortBy, out totalCount, pageNumber, pageSize);
        }

        public T GetbyId(int id, string tenantCode)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
            {
                // Find assumes a single int key and returns null when no row has it.
                T entity = context.Set<T>().Find(id);
                if (entity != null)
                    context.Entry(entity).State = EntityState.Detached;
                return entity;
            }
        }

        public T Insert(T entity, string tenantCode)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
            {
                context.Set<T>().Add(entity);
                // Generated keys are written back into the same instance that is returned.
                context.SaveChanges();
                return entity;
            }
        }

        public T Update(T entity, int id, string tenantCode)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
            {
                // A missing id returns null and changes nothing.
                T stored = context.Set<T>().Find(id);
                if (stored == null)
                    return null;
                // Copies the matching property values onto the stored row; SaveChanges then writes
                // only the values that changed.
                context.Entry(stored).CurrentValues.SetValues(entity);
                context.SaveChanges();
                return stored;
            }
        }

        public IEnumerable<T> UpdateRange(List<T> entities, string tenantCode)
        {
            using (eWarehouseContext context = connectionSetting.SetContext(tenantCode))
            {
                // Every entity is attached as modified, so all of its columns are written.
                context.Set<T>().UpdateRange(entities);
                context.SaveChanges();
                return entities;
            }
        }

        private static IQueryable<T> Filter(eWarehouseContext context, Expression<Func<T, bool>> filter)
        {
            IQueryable<T> query = context.Set<T>().AsNoTracking();
            return filter == null ? query : query.Where(filter);
        }
    }
}
