/*
 * EF Core context for the application's local database: it exposes one DbSet per table, and
 * OnModelCreating gives every entity its table name and primary key. There is no OnConfiguring
 * override, so the database provider and connection come only from the options passed to the
 * constructor. OnModelCreating configures no relationships, indexes or column types, so EF Core
 * conventions decide those. Value generation is switched off only for the entities that call
 * ValueGeneratedNever; every other key follows EF Core's defaults.
 */
using Microsoft.EntityFrameworkCore;

namespace eWarehouse.Data.Local.Models
{
    public partial class eWarehouseContext : DbContext
    {
        /// <summary>
        /// Passes the options straight to DbContext; nothing here reads a connection string, so
        /// targeting a different database means building different options.
        /// </summary>
        public eWarehouseContext(DbContextOptions<eWarehouseContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// Each set is virtual, so a derived context or a test double can override it. EF Core
        /// assigns these properties when the context is constructed, so they are not null on a
        /// working context.
        /// </summary>
        public virtual DbSet<MstUser> MstUser { get; set; }
        public virtual DbSet<MstRole> MstRole { get; set; }
        public virtual DbSet<MstRoleMenu> MstRoleMenu { get; set; }
        public virtual DbSet<MstRoleAuthorization> MstRoleAuthorization { get; set; }
        public virtual DbSet<MstEmployeeImage> MstEmployeeImage { get; set; }
        public virtual DbSet<MstApplicationConfiguration> MstApplicationConfiguration { get; set; }
        public virtual DbSet<MstIntroduction> MstIntroduction { get; set; }
        public virtual DbSet<MstEnumData> MstEnumData { get; set; }
        public virtual DbSet<MstCompanyAndServiceCenterDetail> MstCompanyAndServiceCenterDetail { get; set; }
        public virtual DbSet<MstAppVersions> MstAppVersions { get; set; }
        public virtual DbSet<MstApplicationImages> MstApplicationImages { get; set; }
        public virtual DbSet<MstModule> MstModule { get; set; }
        public virtual DbSet<MstNotifFunctionalPoint> MstNotifFunctionalPoint { get; set; }
        public virtual DbSet<MstNotifAction> MstNotifAction { get; set; }
        public virtual DbSet<MstNotifSendTo> MstNotifSendTo { get; set; }
        public virtual DbSet<MstFunctionalPointSendToMapping> MstFunctionalPointSendToMapping { get; set; }
        public virtual DbSet<MstDeviceType> MstDeviceType { get; set; }
        public virtual DbSet<MstCulture> MstCulture { get; set; }
        public virtual DbSet<MstVendorMapping> MstVendorMapping { get; set; }
        public virtual DbSet<MstEdition> MstEdition { get; set; }
        public virtual DbSet<MstCountry> MstCountry { get; set; }
        public virtual DbSet<MstMobileMenu> MstMobileMenu { get; set; }
        public virtual DbSet<MstTransactionType> MstTransactionType { get; set; }
        public virtual DbSet<MstIntegratorUrl> MstIntegratorUrl { get; set; }
        public virtual DbSet<MstApiClient> MstApiClient { get; set; }
        public virtual DbSet<MstAzureServiceSetup> MstAzureServiceSetup { get; set; }
        public virtual DbSet<MstKeyVaultConfiguration> MstKeyVaultConfiguration { get; set; }
        public virtual DbSet<MstTemplateAttribute> MstTemplateAttribute { get; set; }
        public virtual DbSet<TrnNotifSetup> TrnNotifSetup { get; set; }
        public virtual DbSet<TrnNotifSetupAdvanced> TrnNotifSetupAdvanced { get; set; }
        public virtual DbSet<TrnNotifTemplateSetup> TrnNotifTemplateSetup { get; set; }
        public virtual DbSet<TrnSessionLog> TrnSessionLog { get; set; }
        public virtual DbSet<TrnUserToken> TrnUserToken { get; set; }
        public virtual DbSet<TrnTransaction> TrnTransaction { get; set; }
        public virtual DbSet<TrnFailedTransaction> TrnFailedTransaction { get; set; }

        /// <summary>
        /// EF Core runs this once per context type when it first builds the model and then caches
        /// the result, rather than running it for each instance. Every entity gets an explicit
        /// HasKey because no key name is Id or the class name followed by Id, which is what EF
        /// Core's convention looks for. Without a key, building the model fails.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Each block maps one entity to the table of the same name. ToTable matches EF Core's
            // default of using the DbSet property name, but keeps the table name fixed if a DbSet
            // is ever renamed.
            modelBuilder.Entity<MstUser>(entity =>
            {
                entity.HasKey(e => e.UserId);
                entity.ToTable("MstUser");
            });
            modelBuilder.Entity<MstRole>(entity =>
            {
                entity.HasKey(e => e.RoleId);
                entity.ToTable("MstRole");
            });
            modelBuilder.Entity<MstRoleMenu>(entity =>
            {
                entity.HasKey(e => e.RoleMenuId);
                entity.ToTable("MstRoleMenu");
                // ValueGeneratedNever turns off database-generated values for this key, so the
                // application must set RoleMenuId before inserting. An unset key goes in as its
                // default value, and a second such row clashes on the key. The same is done for
                // MstModule, MstNotifFunctionalPoint, MstNotifAction, MstNotifSendTo,
                // MstDeviceType, MstEdition and MstTransactionType.
                entity.Property(e => e.RoleMenuId).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstRoleAuthorization>(entity =>
            {
                entity.HasKey(e => e.RoleAuthorizationId);
                entity.ToTable("MstRoleAuthorization");
            });
            modelBuilder.Entity<MstEmployeeImage>(entity =>
            {
                entity.HasKey(e => e.EmpImageId);
                entity.ToTable("MstEmployeeImage");
            });
            modelBuilder.Entity<MstApplicationConfiguration>(entity =>
            {
                entity.HasKey(e => e.ConfigurationId);
                entity.ToTable("MstApplicationConfiguration");
            });
            modelBuilder.Entity<MstIntroduction>(entity =>
            {
                entity.HasKey(e => e.IntroductionId);
                entity.ToTable("MstIntroduction");
            });
            modelBuilder.Entity<MstEnumData>(entity =>
            {
                entity.HasKey(e => e.EnumDataId);
                entity.ToTable("MstEnumData");
            });
            modelBuilder.Entity<MstCompanyAndServiceCenterDetail>(entity =>
            {
                entity.HasKey(e => e.CompanyAndServiceCenterDetailId);
                entity.ToTable("MstCompanyAndServiceCenterDetail");
            });
            modelBuilder.Entity<MstAppVersions>(entity =>
            {
                entity.HasKey(e => e.AppVersionId);
                entity.ToTable("MstAppVersions");
            });
            modelBuilder.Entity<MstApplicationImages>(entity =>
            {
                entity.HasKey(e => e.ApplicationImageId);
                entity.ToTable("MstApplicationImages");
            });
            modelBuilder.Entity<MstModule>(entity =>
            {
                entity.HasKey(e => e.ModuleId);
                entity.ToTable("MstModule");
                // ModuleId is a short, so caller-assigned module numbers must fit between -32768
                // and 32767.
                entity.Property(e => e.ModuleId).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstNotifFunctionalPoint>(entity =>
            {
                entity.HasKey(e => e.FunctionalPointNo);
                entity.ToTable("MstNotifFunctionalPoint");
                entity.Property(e => e.FunctionalPointNo).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstNotifAction>(entity =>
            {
                entity.HasKey(e => e.ActionId);
                entity.ToTable("MstNotifAction");
                entity.Property(e => e.ActionId).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstNotifSendTo>(entity =>
            {
                entity.HasKey(e => e.SendToId);
                entity.ToTable("MstNotifSendTo");
                entity.Property(e => e.SendToId).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstFunctionalPointSendToMapping>(entity =>
            {
                // Composite key in the order FunctionalPointNo, then SendToId. Each pair may
                // appear only once, and Find on this set takes the two values in that order. EF
                // Core does not generate values for composite keys by convention, so both parts
                // come from the caller.
                entity.HasKey(e => new { e.FunctionalPointNo, e.SendToId });
                entity.ToTable("MstFunctionalPointSendToMapping");
            });
            modelBuilder.Entity<MstDeviceType>(entity =>
            {
                entity.HasKey(e => e.DeviceId);
                entity.ToTable("MstDeviceType");
                entity.Property(e => e.DeviceId).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstCulture>(entity =>
            {
                // EF Core generates key values by convention only for numeric and Guid keys, so a
                // non-numeric CultureCode must always be supplied by the caller.
                entity.HasKey(e => e.CultureCode);
                entity.ToTable("MstCulture");
            });
            modelBuilder.Entity<MstVendorMapping>(entity =>
            {
                entity.HasKey(e => e.VendorMappingID);
                entity.ToTable("MstVendorMapping");
            });
            modelBuilder.Entity<MstEdition>(entity =>
            {
                entity.HasKey(e => e.EditionID);
                entity.ToTable("MstEdition");
                entity.Property(e => e.EditionID).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstCountry>(entity =>
            {
                entity.HasKey(e => e.CountryId);
                entity.ToTable("MstCountry");
            });
            modelBuilder.Entity<MstMobileMenu>(entity =>
            {
                // No ValueGeneratedNever here, so an int MobileMenuId is left for the database to
                // assign on insert, as for every other int key in this method without that call.
                entity.HasKey(e => e.MobileMenuId);
                entity.ToTable("MstMobileMenu");
            });
            modelBuilder.Entity<MstTransactionType>(entity =>
            {
                entity.HasKey(e => e.TransactionTypeId);
                entity.ToTable("MstTransactionType");
                entity.Property(e => e.TransactionTypeId).ValueGeneratedNever();
            });
            modelBuilder.Entity<MstIntegratorUrl>(entity =>
            {
                entity.HasKey(e => e.IntegratorUrlId);
                entity.ToTable("MstIntegratorUrl");
            });
            modelBuilder.Entity<MstApiClient>(entity =>
            {
                entity.HasKey(e => e.ApiClientId);
                entity.ToTable("MstApiClient");
            });
            modelBuilder.Entity<MstAzureServiceSetup>(entity =>
            {
                entity.HasKey(e => e.AzureServiceSetupId);
                entity.ToTable("MstAzureServiceSetup");
            });
            modelBuilder.Entity<MstKeyVaultConfiguration>(entity =>
            {
                entity.HasKey(e => e.KeyVaultConfigurationId);
                entity.ToTable("MstKeyVaultConfiguration");
            });
            modelBuilder.Entity<MstTemplateAttribute>(entity =>
            {
                entity.HasKey(e => e.TemplateAttributeId);
                entity.ToTable("MstTemplateAttribute");
            });
            // None of the Trn entities calls ValueGeneratedNever, so their keys follow EF Core's
            // default value generation.
            modelBuilder.Entity<TrnNotifSetup>(entity =>
            {
                entity.HasKey(e => e.NotifSetupId);
                entity.ToTable("TrnNotifSetup");
            });
            modelBuilder.Entity<TrnNotifSetupAdvanced>(entity =>
            {
                entity.HasKey(e => e.NotifSetupAdvId);
                entity.ToTable("TrnNotifSetupAdvanced");
            });
            modelBuilder.Entity<TrnNotifTemplateSetup>(entity =>
            {
                entity.HasKey(e => e.TemplateSetupId);
                entity.ToTable("TrnNotifTemplateSetup");
            });
            modelBuilder.Entity<TrnSessionLog>(entity =>
            {
                entity.HasKey(e => e.SessionLogId);
                entity.ToTable("TrnSessionLog");
            });
            modelBuilder.Entity<TrnUserToken>(entity =>
            {
                entity.HasKey(e => e.UserTokenId);
                entity.ToTable("TrnUserToken");
            });
            // TrnTransaction and TrnFailedTransaction are mapped independently. Both carry
            // TransactionId and TransactionOrderNo, but no foreign key is declared, so EF Core
            // neither checks nor cascades between them.
            modelBuilder.Entity<TrnTransaction>(entity =>
            {
                entity.HasKey(e => e.TransactionId);
                entity.ToTable("TrnTransaction");
            });
            modelBuilder.Entity<TrnFailedTransaction>(entity =>
            {
                entity.HasKey(e => e.FailedTransactionId);
                entity.ToTable("TrnFailedTransaction");
            });
        }
    }
}
