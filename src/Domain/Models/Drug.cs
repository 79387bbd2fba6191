/*
 * Maps a row of the SQLite Drug table keyed by LogicalId. The name and both dates are indexed for
 * lookup, and the content is kept as compressed bytes. The name is required and limited to 400
 * characters.
 */
using System;
using System.ComponentModel.Design.Serialization;
using SQLite;

namespace dormelia.Domain.Models
{
    [Table("Drug")]
    public class Drug
    {
        [PrimaryKey]
        public int? LogicalId { get; set; }

        [Indexed]
        [NotNull]
        [MaxLength(400)]
        public string Name { get; set; }

        [Indexed]
        [NotNull]
        public DateTime EntityGeneratedDate { get; set; }

        [Indexed]
        [NotNull]
        public DateTime EntityModifiedDate { get; set; }

        [MaxLength(400)]
        public string CompanyName { get; set; }

        [NotNull]
        public byte[] ZippedContent { get; set; }
    }
}
