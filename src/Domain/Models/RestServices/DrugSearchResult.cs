/*
 * One search hit, read from the Identifier and Description XML elements and stored as a SQLite row
 * keyed by Identifier.
 */
using System.Xml.Serialization;
using SQLite;

namespace dormelia.Domain.Models.RestServices;

[Table("DrugSearchResult")]
[Serializable]
public class DrugSearchResult
{
    [PrimaryKey]
    [XmlElement(ElementName = "Identifier")]
    public int Identifier { get; set; }

    [MaxLength(600)]
    [NotNull]
    [Indexed]
    [XmlElement(ElementName = "Description")]
    public string? Description { get; set; }

}
