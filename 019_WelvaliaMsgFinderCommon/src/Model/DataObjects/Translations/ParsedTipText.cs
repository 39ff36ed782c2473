/*
 * One tip row from a translation file with source and target versions and texts; its identifier
 * comes from TipId alone, so TipType takes no part in identity.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	public class ParsedTipText : IEntity {
		public int TipId { get; set; }
		public string TipType { get; set; }
		public int SourceVersion { get; set; }
		public int? TargetVersion { get; set; }
		public string SourceText { get; set; }
		public string TargetText { get; set; }

		public EntityIdentifier Identifier => EntityIdentifier.ForTip(TipId);
	}
}
