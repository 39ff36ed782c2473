/*
 * Name and description of one tip type in one language; both are required and limited to 255
 * characters, and the row references the tip type and the language by id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tTipTypeName")]
    public class TTipTypeName : LiMsgBaseEntity
    {
        public int TipTypeId { get; set; }
        public int LanguageId { get; set; }

        [Required]
        [StringLength(255)]
        public string Name { get; set; }

        [Required]
        [StringLength(255)]
        public string Description { get; set; }

        public virtual TLanguage Language { get; set; }

        public virtual TTipType TipType { get; set; }
    }
}
