/*
 * Tip of a given type, with its localized texts and its links to the message types it applies to.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tTip")]
    public class TTip : LiMsgBaseEntity
    {
        public int TipTypeId { get; set; }

        public virtual ICollection<TMessageTypeTip> MessageTypeTips { get; set; }

        public virtual TTipType TipType { get; set; }

        public virtual ICollection<TTipText> TipTexts { get; set; }

        public TTip()
        {
            MessageTypeTips = new HashSet<TMessageTypeTip>();
            TipTexts = new HashSet<TTipText>();
        }

        /// <summary>
        /// Compares each text's Language navigation with the target id; it gives null when nothing
        /// matches and throws when two texts share that language.
        /// </summary>
        public TTipText GetTipTextForLanguage(TLanguage targetLanguage)
        {
            return TipTexts.SingleOrDefault(a => a.Language.Id == targetLanguage.Id);
        }
    }
}
