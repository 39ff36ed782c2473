/*
 * Bundles reference data into one transfer object: groups, two taxonomy trees, languages and tip
 * types, each as an array.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class BaseDataDto {
		public GroupDto[] Groups { get; set; }
		public TaxonomyItemDto[] Liuids { get; set; }
		public TaxonomyItemDto[] Components { get; set; }
		public LanguageDto[] Languages { get; set; }
		public TipTypeDto[] TipTypes { get; set; }
	}
}
