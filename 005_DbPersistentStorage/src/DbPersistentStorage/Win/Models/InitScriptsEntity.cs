/*
 * Maps one row of the InitScripts table, which holds only an auto-assigned Id and a script name.
 */
using SQLite;

namespace DbPersistentStorage.Win.Models
{
    [Table("InitScripts")]
    public class InitScriptsEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [MaxLength(100)]
        public string ScriptName { get; set; }
    }
}
