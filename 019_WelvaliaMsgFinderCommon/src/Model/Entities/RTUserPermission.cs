/*
 * Link row granting a permission to a user; UserId then PermissionId form its composite key, so
 * each user and permission pair can occur only once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.rtUserPermission")]
    public class RTUserPermission : LiMsgBaseEntity
    {
        [Column(Order = 1)]
        [Key]
        public int UserId { get; set; }

        [Column(Order = 2)]
        [Key]
        public int PermissionId { get; set; }

        public virtual TPermission Permission { get; set; }

        public virtual TUser User { get; set; }
    }
}
