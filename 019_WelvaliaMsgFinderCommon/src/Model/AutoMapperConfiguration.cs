/*
 * Builds one AutoMapper configuration that converts between the entity types and their DTOs,
 * mostly in both directions, and returns a mapper compiled from it. Most maps copy members by
 * matching names. A few customize members: blank deactivation texts become null, stylesheets
 * convert between UTF-8 bytes and strings, and user and role permission collections flatten to ids
 * going out and are ignored coming in. Import conflicts are split into three identifier lists by
 * reason.
 */
using AutoMapper;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;


namespace Welvalia.MsgFinder.Common.Model
{
    public class AutoMapperConfiguration
    {

        /// <summary>
        /// Each call compiles a fresh configuration and mapper, so callers that keep the returned
        /// IMapper avoid repeating that work.
        /// </summary>
        public static IMapper GetMapper()
        {
            return new MapperConfiguration(cfg =>
            {
                // With null collections disallowed, a null source collection maps to an empty
                // destination collection instead of null.
                cfg.AllowNullCollections = false;

                //MessageType
                cfg.CreateMap<TMessageType, MessageTypeDto>()
                    .ForMember(_ => _.IsServiceRelevant, opt => opt.MapFrom(_ => _.IsServiceRelevant))
                    .ForMember(_ => _.IsOperationRelevant, opt => opt.MapFrom(_ => _.IsOperationRelevant))
                    ;
                cfg.CreateMap<MessageTypeDto, TMessageType>()
                    .ForMember(_ => _.IsServiceRelevant, opt => opt.MapFrom(_ => _.IsServiceRelevant))
                    .ForMember(_ => _.IsOperationRelevant, opt => opt.MapFrom(_ => _.IsOperationRelevant))
                    ;

                //Subgroup
                cfg.CreateMap<TMessageSubgroup, SubgroupDto>();
                cfg.CreateMap<SubgroupDto, TMessageSubgroup>();
				
				 //Group
                cfg.CreateMap<TMessageGroup, GroupDto>();
                cfg.CreateMap<GroupDto, TMessageGroup>();

                //MessageText
                cfg.CreateMap<TMessageText, MessageTextDto>();
                // History text rows map to the same DTO as current texts, so both can be returned
                // in one shape.
                cfg.CreateMap<HistoryTMessageText, MessageTextDto>();
                // Blank deactivation text is stored as null: "", "   " and null all become null,
                // so an empty value is never saved as text.
                cfg.CreateMap<MessageTextDto, TMessageText>().ForMember(_ => _.DeactivationText, opt => opt.MapFrom(_ => EmptyToNull(_.DeactivationText)));
                // The first-text DTO follows the same blank-to-null rule as the regular text DTO.
                cfg.CreateMap<FirstMessageTextDto, TMessageText>().ForMember(_ => _.DeactivationText, opt => opt.MapFrom(_ => EmptyToNull(_.DeactivationText)));

                //Language
                cfg.CreateMap<TLanguage, LanguageDto>();
                cfg.CreateMap<LanguageDto, TLanguage>();

                //TaxonomyItem
                cfg.CreateMap<TTaxonomyItem, TaxonomyItemDto>();
                cfg.CreateMap<TaxonomyItemDto, TTaxonomyItem>();

                //TipTypes
                cfg.CreateMap<TTipType, TipTypeDto>();
                cfg.CreateMap<TipTypeDto, TTipType>()
                    ;

                //Tips
                cfg.CreateMap<TTip, TipDto>();
                cfg.CreateMap<TipDto, TTip>();

                //TipTexts
                cfg.CreateMap<TTipText, TipTextDto>();
                // Tip texts, unlike message texts, carry no blank-to-null rule, so empty strings
                // pass through unchanged.
                cfg.CreateMap<HistoryTTipText, TipTextDto>();
                cfg.CreateMap<TipTextDto, TTipText>();
                cfg.CreateMap<FirstTipTextDto, TTipText>();

                //MessageTypeTips
                cfg.CreateMap<TMessageTypeTip, MessageTypeTipDto>();
                cfg.CreateMap<MessageTypeTipDto, TMessageTypeTip>();
                // These two DTOs each produce a whole sequence of tip-link entities, built by the
                // named converter types rather than by member matching.
                cfg.CreateMap<FirstMessageTypeTipDto, IEnumerable<TMessageTypeTip>>().ConvertUsing<FirstMessageTypeTipConverter>();
                cfg.CreateMap<MessageTypeTipCreationDto, IEnumerable<TMessageTypeTip>>().ConvertUsing<MessageTypeTipConverter>();

                //ExportTemplates
                cfg.CreateMap<TExportTemplate, ExportTemplateDto>()
                    .ForMember(dto => dto.IsFavorite, opt => opt.Ignore());
                // Going in, DoNotValidate stops configuration validation from flagging IsFavorite
                // as an unmapped source member.
                cfg.CreateMap<ExportTemplateDto, TExportTemplate>()
                    .ForSourceMember(dto => dto.IsFavorite, opt => opt.DoNotValidate());

                //XmlExportTransformations
                cfg.CreateMap<TXmlExportTransformation, XmlExportTransformationDto>()
                    .ForMember(_ => _.Stylesheet, opt => opt.MapFrom(transformation => Encoding.UTF8.GetString(transformation.Stylesheet)))
                    ;
                // The reverse map encodes the stylesheet string back to UTF-8 bytes, so a round
                // trip keeps the same text.
                cfg.CreateMap<XmlExportTransformationDto, TXmlExportTransformation>()
                    .ForMember(_ => _.Stylesheet, opt => opt.MapFrom(transformation => Encoding.UTF8.GetBytes(transformation.Stylesheet)))
                    ;

                //User preferences
                cfg.CreateMap<UserPreferences, UserPreferencesDto>();
                cfg.CreateMap<UserPreferencesDto, UserPreferences>();

                //Help resources
                cfg.CreateMap<HelpResources, HelpResourcesDto>();

                // user
                cfg.CreateMap<TUser, UserSearchResultDto>();
                // permission
                cfg.CreateMap<TPermission, PermissionDto>();
                cfg.CreateMap<PermissionDto, TPermission>();
                // user
                cfg.CreateMap<TUser, UserDto>()
                    .ForMember(_ => _.Permissions, opt => opt.MapFrom(user => user.Permissions.Select(_ => _.Id)))
                    .ForMember(_ => _.Roles, opt => opt.MapFrom(user => user.Roles.Select(_ => _.Id)))
                    ;
                // Incoming permission and role ids are ignored, so mapping a DTO never changes
                // these entity collections.
                cfg.CreateMap<UserDto, TUser>()
                    .ForMember(_ => _.Permissions, opt => opt.Ignore())
                    .ForMember(_ => _.Roles, opt => opt.Ignore())
                    ;
                // role
                cfg.CreateMap<TRole, RoleDto>()
                    .ForMember(_ => _.Permissions, opt => opt.MapFrom(role => role.Permissions.Select(_ => _.Id)))
                    ;
                cfg.CreateMap<RoleDto, TRole>()
                    .ForMember(_ => _.Permissions, opt => opt.Ignore())
                    ;

                // translations
                cfg.CreateMap<TranslationTextCompleteness, TranslationTextsCompletenessDto>();
                // ExportTemplate and SourceLanguage are left unset by the mapper and keep their
                // default values.
                cfg.CreateMap<TranslationsExportParametersDto, TranslationsExportParameters>()
                    .ForMember(_ => _.ExportTemplate, opt => opt.Ignore())
                    .ForMember(_ => _.SourceLanguage, opt => opt.Ignore());
                cfg.CreateMap<TranslationImportParametersDto, TranslationImportParameters>();

                // Each reason maps to its enum member name, e.g. NonExistingItem becomes
                // "NonExistingItem".
                cfg.CreateMap<ConflictReason, string>().ConvertUsing(src => src.ToString());
                // Conflicts are split by reason into three identifier lists; a conflict whose
                // reason is not one of the three appears in none of them.
                cfg.CreateMap<TranslationImportResult, TranslationImportResultDto>()
                    .ForMember(_ => _.ConflictedInvalid, opt => opt.MapFrom(result => result.Conflicted.Where(c => c.Reason == ConflictReason.EmptyOrMissingTranslation).Select(c => c.Identifier)))
                    .ForMember(_ => _.ConflictedMissing, opt => opt.MapFrom(result => result.Conflicted.Where(c => c.Reason == ConflictReason.NonExistingItem).Select(c => c.Identifier)))
                    .ForMember(_ => _.ConflictedVersion, opt => opt.MapFrom(result => result.Conflicted.Where(c => c.Reason == ConflictReason.SourceHigherVersion).Select(c => c.Identifier)));
             }).CreateMapper();
        }

        /// <summary>
        /// Returns null for null, empty or whitespace-only input and the original string otherwise,
        /// e.g. " a " stays " a ".
        /// </summary>
        private static string EmptyToNull(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }
    }
}
