/*
 * Builds the base data a client needs in one object: message groups with their subgroups, the
 * Liuid and component taxonomy trees, all languages, and tip types named in one chosen language.
 * ComposeBaseData first reads the user's preferred UI language and picks the response language
 * from it and the requested name. It then loads each table fully and maps the rows into DTOs
 * through AutoMapper. Taxonomy rows become trees by recursive descent from the level-0 items. Only
 * tip type names depend on the chosen language; the other lists are the same for every caller.
 */
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using System.Data.Entity;
using AutoMapper;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Welvalia.MsgFinder.API.Services.BaseData
{
    public class BaseDataProvider : IBaseDataProvider
    {
        public ILiMsgContext LiMsgContext { get; }

        public IMapper Mapper { get; }

        public IUserPreferencesService UserPreferencesLanguageService { get; }

        public BaseDataProvider(ILiMsgContext liMsgContext, IMapper mapper, IUserPreferencesService userPreferencesLanguageService)
        {
            LiMsgContext = liMsgContext;
            Mapper = mapper;
            UserPreferencesLanguageService = userPreferencesLanguageService;
        }

        public async Task<BaseDataDto> ComposeBaseData(string userAdName, string languageEnglishName = null)
        {
            var userPreferencesUILanguage = await UserPreferencesLanguageService.GetUserUILanguage(userAdName);
            // The language is resolved before any data is loaded; its Id is used only when tip
            // type names are mapped below.
            var responseLanguage = this.DetermineResponseLanguage(languageEnglishName, userPreferencesUILanguage);

            var liuids = await LiMsgContext.Liuids.AsQueryable<TTaxonomyItem>().ToListAsync();
            var components = await LiMsgContext.Components.AsQueryable<TTaxonomyItem>().ToListAsync();
            var languages = await LiMsgContext.Languages.ToListAsync();
            var tipTypes = await LiMsgContext.TipTypes.ToListAsync();
            var baseData = new BaseDataDto
            {
                Groups = await this.GetGroups(),
                Liuids = MapTaxonomyItems(liuids),
                Components = MapTaxonomyItems(components),
                Languages = MapLanguages(languages),
                TipTypes = MapTipTypes(tipTypes, responseLanguage.Id)
            };
            return baseData;
        }

        /// <summary>
        /// Returns language against which entities will be localized. (If language needs to be localized against it's EnglishName should be provided)
        /// </summary>
        /// <param name="requestedLanguageEnglishName"></param>
        /// <param name="userPreferencesUILanguage"></param>
        /// <returns><see cref="TLanguage"/></returns>
        private TLanguage DetermineResponseLanguage(string requestedLanguageEnglishName, string userPreferencesUILanguage)
        {
            var supportedUILanguageNames = Enum.GetNames(typeof(SupportedUILanguages));
            // Keeps only languages whose EnglishName matches a SupportedUILanguages name, then
            // ranks them: a case-sensitive match on the requested name first, then a
            // case-insensitive match on the user's preference, then English. Example: requested
            // "German" with preference "french" gives German; an unmatched request with preference
            // "french" gives French; otherwise English.
            var languages = this.LiMsgContext.Languages
                .Where(_ => supportedUILanguageNames.Contains(_.EnglishName))
                .OrderByDescending(_ => _.EnglishName == requestedLanguageEnglishName)
                .ThenByDescending(_ => _.EnglishName.ToLower() == userPreferencesUILanguage.ToLower())
                .ThenByDescending(_ => _.EnglishName.ToLower() == SupportedUILanguages.English.ToString().ToLower())
                .ToList();
            // First throws if no stored language matches a supported name.
            return languages.First();
        }

        public async Task<GroupDto[]> GetGroups()
        {
            var messageGroups = await this.LiMsgContext.MessageGroups.Include(_ => _.MessageSubgroups).OrderBy(_ => _.Name).ToListAsync();
            return messageGroups.Select(MapGroup).ToArray();
        }

        private GroupDto MapGroup(TMessageGroup messageGroup)
        {
            var group = Mapper.Map<GroupDto>(messageGroup);
            // Subgroups are sorted by name after the group is mapped, so their order does not
            // depend on how the collection was loaded.
            group.Subgroups = messageGroup.MessageSubgroups
                .OrderBy(a => a.Name)
                .Select(subgroup => Mapper.Map<SubgroupDto>(subgroup))
                .ToArray();
            return group;
        }

        private TaxonomyItemDto[] MapTaxonomyItems(List<TTaxonomyItem> taxonomyItems)
        {
            var topLevelTaxonomyItems = taxonomyItems.Where(a => a.HierarchyLevel == 0);
            return topLevelTaxonomyItems.Select(sourceItem => MapTaxonomyItem(taxonomyItems, sourceItem)).ToArray();
        }

        private TaxonomyItemDto MapTaxonomyItem(List<TTaxonomyItem> taxonomyItems, TTaxonomyItem sourceItem)
        {
            var taxonomyItemDto = Mapper.Map<TaxonomyItemDto>(sourceItem);
            // Descendants are drawn from the list passed in, which in recursion is the parent's
            // own descendant set, so each deeper level scans fewer items.
            var childSourceItems = taxonomyItems.Where(taxonomyItem => taxonomyItem.HierarchyId.IsDescendantOf(sourceItem.HierarchyId)).ToList();
            // Only items exactly one level below become children; deeper ones are reached by the
            // recursive call. Example: under a level-0 item, a level-1 descendant is a child and a
            // level-2 descendant is that child's child.
            var directChildSourceItems = childSourceItems.Where(taxonomyItem => taxonomyItem.HierarchyLevel == sourceItem.HierarchyLevel + 1).ToList();
            if (childSourceItems.Any())
            {
                taxonomyItemDto.Children = directChildSourceItems.Select(childSourceItem => MapTaxonomyItem(childSourceItems, childSourceItem)).ToArray();
            }
            return taxonomyItemDto;
        }

        private LanguageDto[] MapLanguages(List<TLanguage> languages)
        {
            return languages.Select(language => Mapper.Map<LanguageDto>(language)).ToArray();
        }

        private TipTypeDto[] MapTipTypes(List<TTipType> tipTypes, int languageId)
        {
            return tipTypes.Select(tipType =>
            {
                var tipTypeDto = Mapper.Map<TipTypeDto>(tipType);
                // SingleOrDefault gives a null Name when the tip type has no name in that
                // language, and throws if it has more than one.
                tipTypeDto.Name = tipType.TipTypeNames.SingleOrDefault(a => a.LanguageId == languageId)?.Name;
                return tipTypeDto;
            })
            .ToArray();
        }
    }
}
