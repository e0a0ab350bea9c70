using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Master;
using eWarehouse.Model.Master;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace eWarehouse.Tests
{
    // Does the host's part: creates the managers with their repositories, a distributed cache and the default settings.
    public static class TestHost
    {
        public const string Tenant = "DEMO";

        public static readonly IDistributedCache Cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));

        public static readonly IOptions<DefaultSetting> Settings = Options.Create(new DefaultSetting { JwtKey = "test-jwt-key-of-the-ewarehouse-tests", JwtIssuer = "eWarehouse", JwtExpireHours = "8" });

        public static UserManager UserManager()
        {
            return new UserManager(new GenericRepository<MstUser>(), new GenericRepository<MstRoleAuthorization>(), new GenericRepository<MstRoleMenu>(),
                new GenericRepository<MstEmployeeImage>(), new GenericRepository<MstApplicationConfiguration>(), new GenericRepository<MstRole>(),
                new GenericRepository<MstIntroduction>(), new GenericRepository<MstEnumData>(), Cache);
        }
    }
}
