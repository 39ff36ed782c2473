/*
 * Collects the outcome of a translation import: source and target language names, identifiers
 * sorted into created, changed, unchanged and not-marked lists, conflicts with their reasons, and
 * an error message. Each Add method records the entity's Identifier as it is at the time of the
 * call.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	public class TranslationImportResult {
		/// <summary>
		/// True only when Error is null and no conflict has been added; entries in the other lists
		/// do not affect it.
		/// </summary>
		public bool WasSuccessful => Error == null && !Conflicted.Any();
		public string SourceLanguage { get; set; }
		public string TargetLanguage { get; set; }

		/// <summary>
		/// These getter-only lists are initialized here, so they are never null and cannot be
		/// replaced, only appended to.
		/// </summary>
		public List<EntityIdentifier> NotMarkedForTranslation { get; } = new List<EntityIdentifier>();
		public List<EntityIdentifier> Created { get; } = new List<EntityIdentifier>();
		public List<EntityIdentifier> Changed { get; } = new List<EntityIdentifier>();
		public List<EntityIdentifier> Unchanged { get; } = new List<EntityIdentifier>();
		public List<ImportConflict> Conflicted { get; } = new List<ImportConflict>();
		public string Error { get; set; }

		public void AddNotMarkedForTranslation(EntityIdentifier identifier) => NotMarkedForTranslation.Add(identifier);

		public void AddCreated(IEntity entity) => Created.Add(entity.Identifier);

		public void AddChanged(IEntity entity) => Changed.Add(entity.Identifier);

		public void AddUnchanged(IEntity entity) => Unchanged.Add(entity.Identifier);

		public void AddConflicted(IEntity entity, ConflictReason reason) =>
			Conflicted.Add(new ImportConflict {
				Identifier = entity.Identifier,
				Reason = reason
			});
	}
}
