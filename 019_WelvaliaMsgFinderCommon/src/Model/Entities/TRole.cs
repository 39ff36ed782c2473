/*
 * Role with a name, a description, and many-to-many sets of permissions and users; neither string
 * has length or required attributes, so mapping conventions decide their columns.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tRole")]
    public class TRole : LiMsgBaseEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public virtual ICollection<TPermission> Permissions { get; set; }

        public virtual ICollection<TUser> Users { get; set; }

        public TRole()
        {
            Permissions = new HashSet<TPermission>();
            Users = new HashSet<TUser>();
        }
    }
}
