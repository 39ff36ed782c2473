/*
 * User preferences: a UI language string plus two maps from integer id to a shown flag, one for
 * tip types and one for text languages.
 */
using Welvalia.MsgFinder.Common.Constants;
using System.Collections.Generic;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class UserPreferencesDto {
		public string UILanguage { get; set; }
		public Dictionary<int, bool> ShownTipTypes { get; set; }
		public Dictionary<int, bool> ShownTextLanguages { get; set; }
	}
}
