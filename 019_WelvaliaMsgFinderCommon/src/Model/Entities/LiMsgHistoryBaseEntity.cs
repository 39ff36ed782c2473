/*
 * Base for rows kept as versions: Id and RowVersion together form a composite key, so one Id may
 * repeat once per RowVersion, and the database computes ModifiedAt itself.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    public class LiMsgHistoryBaseEntity
    {
        [Key]
        [Column(Order = 1)]
        public int Id { get; set; }

        [Column(TypeName = "datetime2")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime ModifiedAt { get; set; }

        [Required]
        [StringLength(50)]
        public string ModifiedBy { get; set; }

        [Key]
        [Column(Order = 2)]
        public int RowVersion { get; set; }
    }
}
