/*
 * Help details with a single manual URL, unlike HelpResources, plus a contact email address and
 * subject.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class HelpResourcesDto {
		public string UserManualUrl { get; set; }
		public string ContactEmailAddress { get; set; }
		public string ContactEmailSubject { get; set; }
	}
}
