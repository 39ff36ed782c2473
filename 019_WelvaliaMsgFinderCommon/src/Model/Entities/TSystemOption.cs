/*
 * Name and value pair mapped to config.tSystemOption rather than a data table; the name is
 * required, the value and description are optional, and each is capped at 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("config.tSystemOption")]
    public class TSystemOption : LiMsgBaseEntity
    {
        [Required]
        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(255)]
        public string Value { get; set; }

        [StringLength(255)]
        public string Description { get; set; }
    }
}
