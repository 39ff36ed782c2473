/*
 * Options for an import run: the import type, a simulate-only switch, flags that choose which
 * texts or parent items may be updated or created, and the raw content to import.
 */
using Welvalia.MsgFinder.Common.Constants;
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class ImportParametersDto {
		public string Type { get; set; }
		public bool SimulateOnly { get; set; }
		public bool UpdateExistingTexts { get; set; }
		public bool UpdateTextsNotQuestionable { get; set; }
		public bool UpdateTextsWithHigherVersion { get; set; }
		public bool CreateNewTexts { get; set; }
		public bool CreateNewParentItems { get; set; }
		public string Content { get; set; }
	}
}
