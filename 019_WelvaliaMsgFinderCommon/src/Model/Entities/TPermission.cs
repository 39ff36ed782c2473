/*
 * Named permission with a required code and name of up to fifty characters each, an optional
 * description of up to 1024, a permanence flag, and the users and roles that hold it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tPermission")]
    public class TPermission : LiMsgBaseEntity
    {
        [Required]
        [StringLength(50)]
        public string Code { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [StringLength(1024)]
        public string Description { get; set; }

        public virtual ICollection<TUser> Users { get; set; }

        public virtual ICollection<TRole> Roles { get; set; }

        public bool IsPermanent { get; set; }

        /// <summary>
        /// Empty sets let users and roles be added right after construction.
        /// </summary>
        public TPermission()
        {
            this.Users = new HashSet<TUser>();
            this.Roles = new HashSet<TRole>();
        }
    }
}
