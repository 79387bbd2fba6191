/*
 * Internal contract for applying XSLT to an XML string and returning the result as a string.
 */
using System.Xml.Xsl;

namespace dormelia.Domain.Interfaces;

interface IAppXslCompiledDrugService
{
    Task<string> TransformXmlUsingXslTransformAsync(string inputXmlString);
    Task<string> TransformXmlToString(string iXML, XslCompiledTransform xslCompiledTransform);
}
