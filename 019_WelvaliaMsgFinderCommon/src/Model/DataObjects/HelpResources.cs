/*
 * Help configuration with separate German and English manual URLs, plus a contact email address
 * and subject.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects {
	public class HelpResources {
		public string UserManualUrlGerman { get; set; }
		public string UserManualUrlEnglish { get; set; }
		public string ContactEmailAddress { get; set; }
		public string ContactEmailSubject { get; set; }
	}
}
