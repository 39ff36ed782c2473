/*
 * Domain form of user preferences: a UI language and id-to-visibility maps for tip types and text
 * languages.
 */
using System.Collections.Generic;

namespace Welvalia.MsgFinder.Common.Model.DataObjects {
	public class UserPreferences {
		public string UILanguage { get; set; }
		public Dictionary<int, bool> ShownTipTypes { get; set; }
		public Dictionary<int, bool> ShownTextLanguages { get; set; }
	}
}
