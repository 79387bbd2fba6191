/*
 * XML-deserialized root holding DrugSearchResult items read from DrugSearchResult elements under a
 * DrugSearchResults element.
 */
using System.Xml.Serialization;

namespace dormelia.Domain.Models.RestServices;


[Serializable]
public class DrugSearchInfoStructure
{

    [XmlArray("DrugSearchResults")]
    [XmlArrayItem("DrugSearchResult")]
    public DrugSearchResult[]? DrugSearchResults { get; set; }

}
