/*
 * Maps one name/value pair of the DbParameters table, with Name indexed for lookups and Value
 * allowed up to 2048 characters.
 */
using SQLite;

namespace DbPersistentStorage.Win.Models
{
    [Table("DbParameters")]
    public class DbParametersEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed, MaxLength(100)]
        public string Name { get; set; }

        [MaxLength(2048)]
        public string Value { get; set; }
    }
}
