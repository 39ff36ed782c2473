/*
 * Semantic definition with a required code of up to fifty characters and an optional URL, tied to
 * message types through TMessageTypeSemantic and to localized names through TSemanticName.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tSemantic")]
    public class TSemantic : LiMsgBaseEntity
    {
        [Required]
        [StringLength(50)]
        public string Code { get; set; }

        [StringLength(255)]
        public string Url { get; set; }

        public virtual ICollection<TMessageTypeSemantic> MessageTypeSemantics { get; set; }

        public virtual ICollection<TSemanticName> SemanticNames { get; set; }

        /// <summary>
        /// Empty sets keep both collections non-null on new instances.
        /// </summary>
        public TSemantic()
        {
            MessageTypeSemantics = new HashSet<TMessageTypeSemantic>();
            SemanticNames = new HashSet<TSemanticName>();
        }
    }
}
