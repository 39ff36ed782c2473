/*
 * Node of a taxonomy tree; Children nests further nodes, and each node has a path and a
 * deprecation flag.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TaxonomyItemDto : BaseModelDto {
		public string FullPath { get; set; }
		public string Name { get; set; }
		public bool IsDeprecated { get; set; }

		public TaxonomyItemDto[] Children { get; set; }
	}
}
