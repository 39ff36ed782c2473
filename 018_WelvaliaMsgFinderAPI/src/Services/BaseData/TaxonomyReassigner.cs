/*
 * Moves everything attached to one taxonomy item, either a Liuid or a component, onto another: its
 * message types, message type tips and export template filters. The public Reassign loads both
 * items with their related collections. The private Reassign then moves the three collections
 * inside one transaction and saves once before committing. Each move adds the entries to the
 * target and then clears the source, so the source ends up with none of them.
 */
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.BaseData
{
    public class TaxonomyReassigner : ITaxonomyReassigner
    {
        public ILiMsgContext Context { get; }

        public TaxonomyReassigner(ILiMsgContext context)
        {
            Context = context;
        }

        public async Task Reassign(TaxonomyReassignmentDto reassignmentDto)
        {
            var currentTaxonomyItem = await GetTaxonomyItem(reassignmentDto.CurrentLiuidId, reassignmentDto.CurrentComponentId);
            var newTaxonomyItem = await GetTaxonomyItem(reassignmentDto.NewLiuidId, reassignmentDto.NewComponentId);
            await Reassign(currentTaxonomyItem, newTaxonomyItem);
        }

        private async Task Reassign(TTaxonomyItem currentTaxonomyItem, TTaxonomyItem newTaxonomyItem)
        {
            // The three moves only change tracked entities in memory; SaveChangesAsync writes them
            // all at once, and Commit runs only after the save finishes without throwing.
            using (var transaction = Context.BeginTransaction())
            {
                this.ReassignMessageTypes(currentTaxonomyItem, newTaxonomyItem);
                ReassignMessageTypeTips(currentTaxonomyItem, newTaxonomyItem);
                ReassignExportTemplateFilters(currentTaxonomyItem, newTaxonomyItem);
                await Context.SaveChangesAsync();
                transaction.Commit();
            }
        }

        private async Task<TTaxonomyItem> GetTaxonomyItem(int? currentLiuidId, int? currentComponentId)
        {
            // A Liuid id takes precedence; the component id is used only when the Liuid id is
            // null, and .Value throws if both are null.
            if (currentLiuidId != null)
            {
                // SingleAsync throws when no row, or more than one row, has the id.
                var liuid = await Context.Liuids
                    .Include(_ => _.MessageTypes)
                    .Include(_ => _.MessageTypeTips)
                    .Include(_ => _.ExportTemplateFilters)
                    .SingleAsync(_ => _.Id == currentLiuidId.Value);
                return liuid;
            }
            else
            {
                var component = await Context.Components
                     .Include(_ => _.MessageTypes)
                     .Include(_ => _.MessageTypeTips)
                     .Include(_ => _.ExportTemplateFilters)
                     .SingleAsync(_ => _.Id == currentComponentId.Value);
                return component;
            }
        }

        private void ReassignMessageTypes(TTaxonomyItem currentTaxonomyItem, TTaxonomyItem newTaxonomyItem)
        {
            // Except skips message types the target already has, so a type shared by both items is
            // not added twice.
            var missingMessageTypeReferences = currentTaxonomyItem.AbstractMessageTypes.Except(newTaxonomyItem.AbstractMessageTypes);
            foreach (var missingMessageTypeReference in missingMessageTypeReferences)
            {
                newTaxonomyItem.AbstractMessageTypes.Add(missingMessageTypeReference);
            }
            currentTaxonomyItem.AbstractMessageTypes.Clear();
        }

        private static void ReassignMessageTypeTips(TTaxonomyItem currentTaxonomyItem, TTaxonomyItem newTaxonomyItem)
        {
            // Tips and export filters are added without any duplicate check, unlike message types.
            foreach (var messageTypeTip in currentTaxonomyItem.MessageTypeTips)
            {
                newTaxonomyItem.MessageTypeTips.Add(messageTypeTip);
            }
            currentTaxonomyItem.MessageTypeTips.Clear();
        }

        private static void ReassignExportTemplateFilters(TTaxonomyItem currentTaxonomyItem, TTaxonomyItem newTaxonomyItem)
        {
            foreach (var exportTemplateFilter in currentTaxonomyItem.ExportTemplateFilters)
            {
                newTaxonomyItem.ExportTemplateFilters.Add(exportTemplateFilter);
            }
            currentTaxonomyItem.ExportTemplateFilters.Clear();
        }
    }
}
