/*
 * Abstraction of an Entity Framework 6 data context that lists one DbSet per table, with history
 * sets beside the message and tip text sets, plus the Database facade, a transaction starter, and
 * synchronous and asynchronous saves.
 */
using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.Common.Model.Entities {
	public interface ILiMsgContext {
		Database Database { get; }
		DbSet<RTExportTemplateLanguage> ExportTemplateLanguages { get; set; }
		DbSet<RTExportTemplateTipType> ExportTemplateTipTypes { get; set; }
		DbSet<TComponent> Components { get; set; }
		DbSet<TExportTemplate> ExportTemplates { get; set; }
		DbSet<TExportTemplateFilter> ExportTemplateFilters { get; set; }
		DbSet<TLanguage> Languages { get; set; }
		DbSet<TLiuid> Liuids { get; set; }
		DbSet<TMessageGroup> MessageGroups { get; set; }
		DbSet<TMessageSubgroup> MessageSubgroups { get; set; }
		DbSet<TMessageText> MessageTexts { get; set; }
		DbSet<HistoryTMessageText> HistoryMessageTexts { get; set; }
		DbSet<TMessageType> MessageTypes { get; set; }
		DbSet<TMessageTypeSemantic> MessageTypeSemantics { get; set; }
		DbSet<TMessageTypeTip> MessageTypeTips { get; set; }
		DbSet<TPermission> Permissions { get; set; }
		DbSet<TRole> Roles { get; set; }
		DbSet<TSemantic> Semantics { get; set; }
		DbSet<TSemanticName> SemanticNames { get; set; }
		DbSet<TTip> Tips { get; set; }
		DbSet<TTipText> TipTexts { get; set; }
		DbSet<HistoryTTipText> HistoryTipTexts { get; set; }
		DbSet<TTipType> TipTypes { get; set; }
		DbSet<TTipTypeName> TipTypeNames { get; set; }
		DbSet<TUser> Users { get; set; }
		DbSet<TWorkflowStatus> WorkflowStatuses { get; set; }
		DbSet<TWorkflowStatusName> WorkflowStatusNames { get; set; }
		DbSet<TSystemOption> SystemOptions { get; set; }
		DbSet<TXmlExportTransformation> XmlExportTransformations { get; set; }
		/// <summary>
		/// Returns an ILimsgTransaction; end it with Commit or Rollback, and dispose it afterwards
		/// because it is IDisposable.
		/// </summary>
		ILimsgTransaction BeginTransaction();
		int SaveChanges();
		Task<int> SaveChangesAsync(CancellationToken cancellationToken);
		Task<int> SaveChangesAsync();
		Task OpenAsync();
	}
}
