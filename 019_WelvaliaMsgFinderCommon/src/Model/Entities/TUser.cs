/*
 * User row: only AdName is required, while the first, last and short names are optional, all of
 * them at most forty characters, with an email of up to a hundred, free-length preferences text,
 * and many-to-many permissions, roles and export templates.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tUser")]
    public class TUser : LiMsgBaseEntity
    {
        [StringLength(40)]
        public string FirstName { get; set; }

        [StringLength(40)]
        public string LastName { get; set; }

        [StringLength(40)]
        public string ShortName { get; set; }

        [Required]
        [StringLength(40)]
        public string AdName { get; set; }

        [StringLength(100)]
        public string Email { get; set; }

        public string Preferences { get; set; }

        public virtual ICollection<TPermission> Permissions { get; set; }

        public virtual ICollection<TRole> Roles { get; set; }

        public virtual ICollection<TExportTemplate> ExportTemplates { get; set; }

        /// <summary>
        /// Starts every collection empty, so a new user can be granted permissions, roles and
        /// templates at once.
        /// </summary>
        public TUser()
        {
            this.Permissions = new HashSet<TPermission>();
            this.Roles = new HashSet<TRole>();
            this.ExportTemplates = new HashSet<TExportTemplate>();
        }
    }
}
