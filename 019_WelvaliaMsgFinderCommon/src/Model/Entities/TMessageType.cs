/*
 * Single message type inside a subgroup, identified by a numeric code whose string and hex forms
 * the database computes; it links to components, liuids, localized texts, semantics and tips, and
 * can look up its text for one language.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tMessageType")]
    public class TMessageType : LiMsgBaseEntity
    {

        public int MessageSubgroupId { get; set; }

        public long Code { get; set; }

        /// <summary>
        /// Computed columns are never written by Entity Framework and are only read back after
        /// saving, so a new instance has no value here until then.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(10)]
        public string CodeAsString { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(10)]
        public string CodeAsHexString { get; set; }

        [StringLength(100)]
        public string DefineName { get; set; }

        public int? Spn { get; set; }
        public byte? Fmi { get; set; }
        public bool IsOperationRelevant { get; set; }
        public bool IsServiceRelevant { get; set; }

        public virtual ICollection<TComponent> Components { get; set; }

        public virtual ICollection<TLiuid> Liuids { get; set; }

        public virtual TMessageSubgroup MessageSubgroup { get; set; }

        public virtual ICollection<TMessageText> MessageTexts { get; set; }

        public virtual ICollection<TMessageTypeSemantic> MessageTypeSemantics { get; set; }

        public virtual ICollection<TMessageTypeTip> MessageTypeTips { get; set; }

        public TMessageType()
        {
            MessageTexts = new HashSet<TMessageText>();
            MessageTypeSemantics = new HashSet<TMessageTypeSemantic>();
            MessageTypeTips = new HashSet<TMessageTypeTip>();
            Liuids = new HashSet<TLiuid>();
            Components = new HashSet<TComponent>();
        }

        /// <summary>
        /// Matches on each text's Language navigation, so Language must be loaded; it returns null
        /// when no text matches and throws when two texts share the language, e.g. texts for
        /// languages 1 and 2 with a request for 2 return the second.
        /// </summary>
        public TMessageText GetMessageTextForLanguage(TLanguage language)
        {
            return MessageTexts.SingleOrDefault(a => a.Language.Id == language.Id);
        }
    }
}
