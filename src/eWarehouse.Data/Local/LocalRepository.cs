/*
 * Holds the one EF Core context through which every part of LocalRepository queries and saves.
 */
using eWarehouse.Data.Local.Models;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        private readonly eWarehouseContext context;

        public LocalRepository(eWarehouseContext context)
        {
            this.context = context;
        }
    }
}
