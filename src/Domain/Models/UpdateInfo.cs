/*
 * SQLite row recording, under an integer key, until when the data stays valid.
 */
using SQLite;

namespace dormelia.Domain.Models
{
    [Table("UpdateInfo")]
    public class UpdateInfo
    {
        [PrimaryKey]
        public int Id { get; set; }

        [NotNull]
        public DateTime DataValidTo { get; set; }

    }
}
