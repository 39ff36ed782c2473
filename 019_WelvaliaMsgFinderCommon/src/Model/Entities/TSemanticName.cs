/*
 * Name of one semantic in one language, required and at most forty characters, referencing the
 * semantic and the language by their ids.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tSemanticName")]
    public class TSemanticName : LiMsgBaseEntity
    {
        public int SemanticId { get; set; }

        public int LanguageId { get; set; }

        [Required]
        [StringLength(40)]
        public string Name { get; set; }

        public virtual TLanguage Language { get; set; }

        public virtual TSemantic Semantic { get; set; }
    }
}
