/*
 * Entity Framework 6 database context for the message catalogue: it exposes one DbSet per table,
 * stamps the current user name into ModifiedBy before every save, and maps columns and
 * relationships in OnModelCreating. The configuration-based constructor reads the connection
 * string and keeps a user name provider. The string constructor turns off the database initializer
 * and raises the command timeout. Each SaveChanges overload runs the stamping step first and then
 * the base save, so the stamped values are written in the same round trip. BeginTransaction and
 * OpenAsync let callers group several saves on one connection and transaction.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Welvalia.MsgFinder.Common.Services.UserContext;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    /// <summary>
    /// Implements ILiMsgContext, so consumers can depend on the interface. Database is exposed
    /// through that interface by the explicit member at the bottom of the class.
    /// </summary>
    public class LiMsgContext : DbContext, ILiMsgContext
    {
        /// <summary>
        /// Stays null when the context is built through the string-only constructor. In that case
        /// SetModifiedByOnChangedEntities returns early and ModifiedBy keeps whatever value the
        /// caller set.
        /// </summary>
        public IUserNameProvider UserNameProvider { get; }

        /// <summary>
        /// Reads the colon-separated configuration key. A missing key makes the IConfiguration
        /// indexer return null, and that null goes straight to the base DbContext constructor. The
        /// chained constructor body runs first, so the timeout and initializer are set before
        /// UserNameProvider is assigned.
        /// </summary>
        public LiMsgContext(IConfiguration configuration, IUserNameProvider userNameProvider)
            : this(configuration["ConnectionStrings:DefaultConnection"])
        {
            UserNameProvider = userNameProvider;
        }

        /// <summary>
        /// Accepts either a connection string or a connection-string name, as DbContext resolves
        /// it.
        /// </summary>
        public LiMsgContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            // A null initializer stops EF from creating, checking or migrating the database for
            // this context type. The schema must already exist. The setting is static per context
            // type, so repeating it on every construction changes nothing after the first call.
            Database.SetInitializer<LiMsgContext>(null);
            // Applies a 300-second timeout to every command issued through this context's
            // Database, including queries and the statements sent by SaveChanges.
            Database.CommandTimeout = 300;
        }

        /// <summary>
        /// The property names differ from the entity type names, so code and LINQ queries use these
        /// names. Table, column and relationship details come from attributes on the entities and
        /// from OnModelCreating below.
        /// </summary>
        public virtual DbSet<RTExportTemplateLanguage> ExportTemplateLanguages { get; set; }
        public virtual DbSet<RTExportTemplateTipType> ExportTemplateTipTypes { get; set; }
        public virtual DbSet<TComponent> Components { get; set; }
        public virtual DbSet<TExportTemplate> ExportTemplates { get; set; }
        public virtual DbSet<TExportTemplateFilter> ExportTemplateFilters { get; set; }
        public virtual DbSet<TLanguage> Languages { get; set; }
        public virtual DbSet<TLiuid> Liuids { get; set; }
        public virtual DbSet<TMessageGroup> MessageGroups { get; set; }
        public virtual DbSet<TMessageSubgroup> MessageSubgroups { get; set; }
        public virtual DbSet<TMessageText> MessageTexts { get; set; }
        public virtual DbSet<HistoryTMessageText> HistoryMessageTexts { get; set; }
        public virtual DbSet<TMessageType> MessageTypes { get; set; }
        public virtual DbSet<TMessageTypeSemantic> MessageTypeSemantics { get; set; }
        public virtual DbSet<TMessageTypeTip> MessageTypeTips { get; set; }
        public virtual DbSet<TPermission> Permissions { get; set; }
        public virtual DbSet<TSemantic> Semantics { get; set; }
        public virtual DbSet<TSemanticName> SemanticNames { get; set; }
        public virtual DbSet<TTip> Tips { get; set; }
        public virtual DbSet<TTipText> TipTexts { get; set; }
        public virtual DbSet<HistoryTTipText> HistoryTipTexts { get; set; }
        public virtual DbSet<TTipType> TipTypes { get; set; }
        public virtual DbSet<TTipTypeName> TipTypeNames { get; set; }
        public virtual DbSet<TUser> Users { get; set; }
        public virtual DbSet<TRole> Roles { get; set; }
        public virtual DbSet<TWorkflowStatus> WorkflowStatuses { get; set; }
        public virtual DbSet<TWorkflowStatusName> WorkflowStatusNames { get; set; }
        public virtual DbSet<TSystemOption> SystemOptions { get; set; }
        public virtual DbSet<TXmlExportTransformation> XmlExportTransformations { get; set; }

        /// <summary>
        /// Wraps the transaction from Database.BeginTransaction in LimsgTransaction. SaveChanges
        /// calls on this same context then take part in it until it is committed or rolled back. A
        /// second transaction cannot be started on the context while one is open.
        /// </summary>
        public ILimsgTransaction BeginTransaction()
        {
            return new LimsgTransaction(this.Database.BeginTransaction());
        }

        /// <summary>
        /// Stamps ModifiedBy before the base save. The stamped values are part of the change set
        /// that base.SaveChanges detects and writes. Calling the base first would leave the stamp
        /// unsaved until a later save.
        /// </summary>
        public override int SaveChanges()
        {
            SetModifiedByOnChangedEntities();

            return base.SaveChanges();
        }

        /// <summary>
        /// Same ordering as the synchronous save: the stamping step runs synchronously before the
        /// asynchronous base save starts. Stamping only assigns the same user name, so running it
        /// more than once is harmless.
        /// </summary>
        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            SetModifiedByOnChangedEntities();

            return base.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Overload without a token, kept in step with the others so that every save path stamps
        /// ModifiedBy.
        /// </summary>
        public override Task<int> SaveChangesAsync()
        {
            SetModifiedByOnChangedEntities();

            return base.SaveChangesAsync();
        }

        /// <summary>
        /// Opens the underlying connection explicitly. Once the connection has been opened by the
        /// caller, EF6 does not close it after each query or save, so the connection stays open
        /// across operations until the context is disposed.
        /// </summary>
        public async Task OpenAsync()
        {
            await Database.Connection.OpenAsync();
        }

        /// <summary>
        /// Runs only when a provider exists and returns a non-null name. Either null skips all
        /// stamping without error. The empty string is not null, so it is stamped like any other
        /// name.
        /// </summary>
        private void SetModifiedByOnChangedEntities()
        {
            var userName = UserNameProvider?.UserName;
            if (userName == null)
                return;

            // Only entries whose entity is LiMsgBaseEntity or a subclass are visited. Entries()
            // also runs change detection, so an entity edited in place shows up here as Modified
            // even if its state was never set by hand.
            foreach (var entry in ChangeTracker.Entries<LiMsgBaseEntity>())
            {
                // Unchanged and Deleted entries are skipped. Reading an entity never stamps it,
                // and a row being deleted gets no new ModifiedBy.
                if (entry.State == EntityState.Added || entry.State == EntityState.Modified)
                {
                    entry.Entity.ModifiedBy = userName;

                    // For an update, the column is flagged explicitly so it is always sent.
                    // Example: user A edits a row last saved by A. The new value equals the
                    // original, so without the flag ModifiedBy might not be treated as changed.
                    // Added entries need no flag because inserts write every mapped column.
                    if (entry.State == EntityState.Modified)
                        entry.Property(_ => _.ModifiedBy).IsModified = true;
                }
            }
        }

        /// <summary>
        /// Fluent mapping shared by all entities. HasPrecision(0) on each ModifiedAt stores whole
        /// seconds, so a value with a fraction will not compare equal to itself after a round trip.
        /// IsUnicode(false) makes the string columns varchar rather than nvarchar, so text outside
        /// the column's code page is not kept as written.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<RTExportTemplateLanguage>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<RTExportTemplateLanguage>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<RTExportTemplateTipType>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<RTExportTemplateTipType>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TComponent>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<TComponent>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TComponent>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TExportTemplate>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<TExportTemplate>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TExportTemplate>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // The three child collections of an export template are the only relationships here
            // mapped with cascade delete. Deleting a template row removes its language links,
            // tip-type links and filters in the database.
            modelBuilder.Entity<TExportTemplate>()
                .HasMany(e => e.ExportTemplateLanguages)
                .WithRequired(e => e.ExportTemplate)
                .HasForeignKey(e => e.ExportTemplateId)
                .WillCascadeOnDelete(true);

            modelBuilder.Entity<TExportTemplate>()
                .HasMany(e => e.ExportTemplateTipTypes)
                .WithRequired(e => e.ExportTemplate)
                .HasForeignKey(e => e.ExportTemplateId)
                .WillCascadeOnDelete(true);

            modelBuilder.Entity<TExportTemplate>()
                .HasMany(e => e.ExportTemplateFilters)
                .WithRequired(e => e.ExportTemplate)
                .HasForeignKey(e => e.ExportTemplateId)
                .WillCascadeOnDelete(true);

            // The foreign key is optional, so DefaultXmlExportTransformationId may be null. No
            // cascade is set, and EF6 does not cascade optional relationships by convention, so a
            // transformation still referenced by templates is not deleted along with them.
            modelBuilder.Entity<TExportTemplate>()
                .HasOptional(e => e.DefaultXmlExportTransformation)
                .WithMany(xet => xet.ExportTemplates)
                .HasForeignKey(e => e.DefaultXmlExportTransformationId);

            modelBuilder.Entity<TExportTemplateFilter>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TExportTemplateFilter>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TLanguage>()
                .Property(e => e.IsoCode)
                .IsUnicode(false);

            modelBuilder.Entity<TLanguage>()
                .Property(e => e.Locale)
                .IsUnicode(false);

            modelBuilder.Entity<TLanguage>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TLanguage>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // Every language relationship disables cascade. Deleting a language that still has
            // texts, names or export links fails on the foreign key, so the children must be
            // removed or moved first.
            modelBuilder.Entity<TLanguage>()
                .HasMany(e => e.ExportTemplateLanguages)
                .WithRequired(e => e.Language)
                .HasForeignKey(e => e.LanguageId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TLanguage>()
                .HasMany(e => e.MessageTexts)
                .WithRequired(e => e.Language)
                .HasForeignKey(e => e.LanguageId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TLanguage>()
                .HasMany(e => e.SemanticNames)
                .WithRequired(e => e.Language)
                .HasForeignKey(e => e.LanguageId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TLanguage>()
                .HasMany(e => e.TipTexts)
                .WithRequired(e => e.Language)
                .HasForeignKey(e => e.LanguageId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TLanguage>()
                .HasMany(e => e.TipTypeNames)
                .WithRequired(e => e.Language)
                .HasForeignKey(e => e.LanguageId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TLanguage>()
                .HasMany(e => e.WorkflowStatusNames)
                .WithRequired(e => e.Language)
                .HasForeignKey(e => e.LanguageId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TLiuid>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<TLiuid>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TLiuid>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // Maps a many-to-many relationship to a join table in the data schema. The left key
            // always refers to the entity the chain starts from. The same relationship is
            // configured again from the TMessageType side further down with the keys swapped, and
            // both mappings must name the same table and columns.
            modelBuilder.Entity<TLiuid>()
                .HasMany(e => e.MessageTypes)
                .WithMany(m => m.Liuids)
                .Map(mtm =>
                {
                    mtm.MapLeftKey("LiuidId");
                    mtm.MapRightKey("MessageTypeId");
                    mtm.ToTable("rtMessageTypeLiuid", "data");
                });

            // Same pattern for components: configured here from TComponent and again from
            // TMessageType further down, and both must agree on rtMessageTypeComponent and its two
            // key columns.
            modelBuilder.Entity<TComponent>()
                .HasMany(e => e.MessageTypes)
                .WithMany(m => m.Components)
                .Map(mtm =>
                {
                    mtm.MapLeftKey("ComponentId");
                    mtm.MapRightKey("MessageTypeId");
                    mtm.ToTable("rtMessageTypeComponent", "data");
                });

            modelBuilder.Entity<TMessageGroup>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<TMessageGroup>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TMessageGroup>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // Optional link: a filter's MessageGroupId may be null, so one filter can point at a
            // group, a subgroup, both or neither.
            modelBuilder.Entity<TMessageGroup>()
                .HasMany(e => e.ExportTemplateFilters)
                .WithOptional(e => e.MessageGroup)
                .HasForeignKey(e => e.MessageGroupId);

            // Cascade off: deleting a group that still has subgroups is rejected by the foreign
            // key.
            modelBuilder.Entity<TMessageGroup>()
                .HasMany(e => e.MessageSubgroups)
                .WithRequired(e => e.MessageGroup)
                .HasForeignKey(e => e.MessageGroupId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TMessageSubgroup>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<TMessageSubgroup>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TMessageSubgroup>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // As with groups, MessageSubgroupId on a filter is nullable and is not cascaded.
            modelBuilder.Entity<TMessageSubgroup>()
                .HasMany(e => e.ExportTemplateFilters)
                .WithOptional(e => e.MessageSubgroup)
                .HasForeignKey(e => e.MessageSubgroupId);

            // Every message type requires a subgroup. Cascade is off, so a subgroup cannot be
            // deleted while message types still use it.
            modelBuilder.Entity<TMessageSubgroup>()
                .HasMany(e => e.MessageTypes)
                .WithRequired(e => e.MessageSubgroup)
                .HasForeignKey(e => e.MessageSubgroupId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TMessageText>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TMessageText>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<HistoryTMessageText>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<HistoryTMessageText>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TMessageType>()
                .Property(e => e.CodeAsString)
                .IsUnicode(false);

            // Fixed length plus non-Unicode maps this property to char rather than varchar, so a
            // shorter stored value may come back padded with trailing spaces.
            modelBuilder.Entity<TMessageType>()
                .Property(e => e.CodeAsHexString)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<TMessageType>()
                .Property(e => e.DefineName)
                .IsUnicode(false);

            modelBuilder.Entity<TMessageType>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TMessageType>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // The three message type children are required and not cascaded. Deleting a message
            // type means removing its texts, semantic links and tip links first.
            modelBuilder.Entity<TMessageType>()
                .HasMany(e => e.MessageTexts)
                .WithRequired(e => e.MessageType)
                .HasForeignKey(e => e.MessageTypeId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TMessageType>()
                .HasMany(e => e.MessageTypeSemantics)
                .WithRequired(e => e.MessageType)
                .HasForeignKey(e => e.MessageTypeId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TMessageType>()
                .HasMany(e => e.MessageTypeTips)
                .WithRequired(e => e.MessageType)
                .HasForeignKey(e => e.MessageTypeId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TMessageTypeSemantic>()
                .Property(e => e.Conversion)
                .IsUnicode(false);

            modelBuilder.Entity<TMessageTypeSemantic>()
                .Property(e => e.Url)
                .IsUnicode(false);

            modelBuilder.Entity<TMessageTypeSemantic>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TMessageTypeSemantic>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TMessageTypeTip>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TMessageTypeTip>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TPermission>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<TPermission>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<TPermission>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<TPermission>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TPermission>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // First of two mappings of the user–permission join. Seen from TPermission, the left
            // key is PermissionId and the right key is UserId. The TUser mapping below swaps them
            // for the same rtUserPermission table.
            modelBuilder.Entity<TPermission>()
                .HasMany(e => e.Users)
                .WithMany(e => e.Permissions)
                .Map(mtm =>
                {
                    mtm.MapRightKey("UserId");
                    mtm.MapLeftKey("PermissionId");
                    mtm.ToTable("rtUserPermission", "data");
                });

            modelBuilder.Entity<TSemantic>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<TSemantic>()
                .Property(e => e.Url)
                .IsUnicode(false);

            modelBuilder.Entity<TSemantic>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TSemantic>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // Semantics keep their message-type links and localized names through required,
            // non-cascading keys, so those rows must go before the semantic itself.
            modelBuilder.Entity<TSemantic>()
                .HasMany(e => e.MessageTypeSemantics)
                .WithRequired(e => e.Semantic)
                .HasForeignKey(e => e.SemanticId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TSemantic>()
                .HasMany(e => e.SemanticNames)
                .WithRequired(e => e.Semantic)
                .HasForeignKey(e => e.SemanticId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TSemanticName>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<TSemanticName>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TSemanticName>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TTip>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TTip>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // Tips follow the same rule for their message-type links and texts: required keys and
            // no cascade.
            modelBuilder.Entity<TTip>()
                .HasMany(e => e.MessageTypeTips)
                .WithRequired(e => e.Tip)
                .HasForeignKey(e => e.TipId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TTip>()
                .HasMany(e => e.TipTexts)
                .WithRequired(e => e.Tip)
                .HasForeignKey(e => e.TipId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TTipText>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TTipText>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TTipType>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<TTipType>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TTipType>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // Tip types own export-template links, tips and localized names, all required and not
            // cascaded. A tip type in use cannot be deleted directly.
            modelBuilder.Entity<TTipType>()
                .HasMany(e => e.ExportTemplateTipTypes)
                .WithRequired(e => e.TipType)
                .HasForeignKey(e => e.TipTypeId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TTipType>()
                .HasMany(e => e.Tips)
                .WithRequired(e => e.TipType)
                .HasForeignKey(e => e.TipTypeId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TTipType>()
                .HasMany(e => e.TipTypeNames)
                .WithRequired(e => e.TipType)
                .HasForeignKey(e => e.TipTypeId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TTipTypeName>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TTipTypeName>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            modelBuilder.Entity<TUser>()
                .Property(e => e.AdName)
                .IsUnicode(false);

            modelBuilder.Entity<TUser>()
                .Property(e => e.Email)
                .IsUnicode(false);

            modelBuilder.Entity<TUser>()
                .Property(e => e.Preferences)
                .IsUnicode(false);

            modelBuilder.Entity<TUser>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TUser>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // The second side of the user–permission join: here UserId is the left key. This must
            // stay the mirror of the TPermission mapping above.
            modelBuilder.Entity<TUser>()
                .HasMany(e => e.Permissions)
                .WithMany(e => e.Users)
                .Map(mtm =>
                    {
                        mtm.MapLeftKey("UserId");
                        mtm.MapRightKey("PermissionId");
                        mtm.ToTable("rtUserPermission", "data");
                    });

            // Gives each user a set of export templates through rtUserExportTemplate. This join
            // has no cascade rule of its own. Removing a template from user.ExportTemplates
            // deletes only the join row.
            modelBuilder.Entity<TUser>()
                .HasMany(user => user.ExportTemplates)
                .WithMany(exportTemplate => exportTemplate.Users)
                .Map(mtm =>
                {
                    mtm.MapLeftKey("UserId");
                    mtm.MapRightKey("ExportTemplateId");
                    mtm.ToTable("rtUserExportTemplate", "data");
                });

            modelBuilder.Entity<TWorkflowStatus>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<TWorkflowStatus>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TWorkflowStatus>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);

            // Message texts and tip texts each require a workflow status, and cascade is off, so a
            // status still used by any text cannot be deleted.
            modelBuilder.Entity<TWorkflowStatus>()
                .HasMany(e => e.MessageTexts)
                .WithRequired(e => e.WorkflowStatus)
                .HasForeignKey(e => e.WorkflowStatusId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TWorkflowStatus>()
                .HasMany(e => e.TipTexts)
                .WithRequired(e => e.WorkflowStatus)
                .HasForeignKey(e => e.WorkflowStatusId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TWorkflowStatus>()
                .HasMany(e => e.WorkflowStatusNames)
                .WithRequired(e => e.WorkflowStatus)
                .HasForeignKey(e => e.WorkflowStatusId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TWorkflowStatusName>()
                .Property(e => e.ModifiedAt)
                .HasPrecision(0);

            modelBuilder.Entity<TWorkflowStatusName>()
                .Property(e => e.ModifiedBy)
                .IsUnicode(false);


            //many-to-many
            modelBuilder.Entity<TMessageType>()
                .HasMany(t => t.Liuids)
                .WithMany(l => l.MessageTypes)
                .Map(mtm =>
                {
                    // Mirror of the TLiuid mapping above, with MessageTypeId now the left key, for
                    // the same rtMessageTypeLiuid table.
                    mtm.MapLeftKey("MessageTypeId");
                    mtm.MapRightKey("LiuidId");
                    mtm.ToTable("rtMessageTypeLiuid", "data");
                });

            modelBuilder.Entity<TMessageType>()
                .HasMany(t => t.Components)
                .WithMany(c => c.MessageTypes)
                .Map(mtm =>
                {
                    // Mirror of the TComponent mapping above for rtMessageTypeComponent, keys
                    // swapped to match this side.
                    mtm.MapLeftKey("MessageTypeId");
                    mtm.MapRightKey("ComponentId");
                    mtm.ToTable("rtMessageTypeComponent", "data");
                });
            //many-to-many
            modelBuilder.Entity<TRole>()
                .HasMany(r => r.Permissions)
                .WithMany(p => p.Roles)
                .Map(mtm =>
                {
                    // Roles link to permissions through rtRolePermission. This relationship is
                    // configured again from the TPermission side below with the keys swapped.
                    mtm.MapLeftKey("RoleId");
                    mtm.MapRightKey("PermissionId");
                    mtm.ToTable("rtRolePermission", "data");
                });

            modelBuilder.Entity<TRole>()
                .HasMany(r => r.Users)
                .WithMany(u => u.Roles)
                .Map(mtm =>
                {
                    // Roles link to users through rtUserRole. The TUser mapping at the end of the
                    // method repeats it from the user side.
                    mtm.MapLeftKey("RoleId");
                    mtm.MapRightKey("UserId");
                    mtm.ToTable("rtUserRole", "data");
                });

            //many-to-many
            modelBuilder.Entity<TPermission>()
                .HasMany(r => r.Roles)
                .WithMany(p => p.Permissions)
                .Map(mtm =>
                {
                    // Permission-side mirror of the role–permission join. Both sides must name
                    // rtRolePermission and the same two key columns.
                    mtm.MapLeftKey("PermissionId");
                    mtm.MapRightKey("RoleId");
                    mtm.ToTable("rtRolePermission", "data");
                });

            //many-to-many
            modelBuilder.Entity<TUser>()
                .HasMany(r => r.Roles)
                .WithMany(p => p.Users)
                .Map(mtm =>
                {
                    // User-side mirror of the role–user join. Both sides must name rtUserRole and
                    // the same two key columns.
                    mtm.MapLeftKey("UserId");
                    mtm.MapRightKey("RoleId");
                    mtm.ToTable("rtUserRole", "data");
                });
        }

        /// <summary>
        /// Explicit interface member that returns the same Database object as the inherited
        /// property, so code holding only ILiMsgContext can reach connection and transaction
        /// operations.
        /// </summary>
        Database ILiMsgContext.Database => Database;
    }
}
