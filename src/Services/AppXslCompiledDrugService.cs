/*
 * Runs XSLT over drug XML strings and returns the result as text. One path loads a stylesheet
 * asset into an XslTransform on first use and reuses it afterwards. The other path takes a
 * caller-supplied XslCompiledTransform and passes the input through when none is given. Both paths
 * prepend a UTF-8 declaration when it is missing, write through Utf8StringWriter and strip empty
 * namespace declarations from the output.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using dormelia.Domain.Interfaces;

namespace dormelia.Services;
#nullable disable

internal class AppXslCompiledDrugService : IAppXslCompiledDrugService
{
    private readonly IAppLocalFileStorageService AppLocalFileStorageService;
    /// <summary>
    /// Static, so it serializes the first load across every instance, though each instance keeps
    /// its own xsltTransform.
    /// </summary>
    private static readonly SemaphoreSlim _xsltLock = new(1, 1);
    /// <summary>
    /// Null until the first transform call loads it; later calls reuse it.
    /// </summary>
    XslTransform xsltTransform;

    public AppXslCompiledDrugService(IAppLocalFileStorageService appLocalFileStorageService, ILogger<AppXslCompiledDrugService> logger)
    {
        this.AppLocalFileStorageService = appLocalFileStorageService;
    }

    public async Task<string> TransformXmlUsingXslTransformAsync(string inputXmlString)
    {
        try
        {
            var xmlDeclaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

            // Adds a declaration when the input lacks one; any declaration counts as present.
            if (!inputXmlString.StartsWith("<?xml ", StringComparison.InvariantCultureIgnoreCase))
            {
                inputXmlString = xmlDeclaration + inputXmlString;
            }
            
            // Only the null check and the load run under the lock, so two first calls cannot both
            // load; the transform itself runs outside the lock.
            await _xsltLock.WaitAsync();
            
            try
            {
                if (xsltTransform == null)
                {
                    // An exception here still releases the lock in the finally before it reaches
                    // the outer catch.
                    var xsltString = await AppLocalFileStorageService.LoadMauiPackageAsset("pro_praeparat.xslt");

                    var xsltDoc = new System.Xml.XmlDocument
                    {
                        PreserveWhitespace = true
                    };

                    xsltDoc.LoadXml(xsltString);
                    xsltTransform = new System.Xml.Xsl.XslTransform();
                    xsltTransform.Load(xsltDoc);
                }
            }
            finally
            {
                _xsltLock.Release();
            }
            
            await using var writer = new Utf8StringWriter();
            using var reader = new StringReader(inputXmlString);
            using var xr = XmlReader.Create(reader);
            var xdoc = new System.Xml.XPath.XPathDocument(xr);
            // No argument list is passed, so the stylesheet runs with only its own parameter
            // defaults.
            xsltTransform.Transform(xdoc, null, writer);
            var output = writer.ToString();
            // Strips empty namespace declarations, but only where a space stands on both sides; one
            // space stays between the parts it stood between.
            output = output.Replace(" xmlns=\"\" ", " ");

            return output;
        }
        catch (Exception ex)
        {
            // Errors are written to the console and then rethrown unchanged, so callers still see
            // the original exception.
            Console.WriteLine("XML Transformation failed: " + ex.Message);
            Console.WriteLine("Stack trace: " + ex.StackTrace);
            throw;
        }

    }

    public async Task<string> TransformXmlToString(string iXML, XslCompiledTransform xslCompiledTransform)
    {
        var xmlDeclaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

        if (!iXML.StartsWith("<?xml ", StringComparison.InvariantCultureIgnoreCase))
        {
            iXML = xmlDeclaration + iXML;
        }


        await using var writer = new Utf8StringWriter();
        using var reader = new StringReader(iXML);
        using var xmlReader = XmlReader.Create(reader);

        string output;

        // With no transform, the input, including any prepended declaration, is returned after
        // only the namespace cleanup.
        if (xslCompiledTransform == null)
        {
            output = iXML;
        }
        else
        {
            var xdoc = new System.Xml.XPath.XPathDocument(xmlReader);
            xslCompiledTransform.Transform(xdoc, null, writer);
            output = writer.ToString();
        }

        output = output.Replace(" xmlns=\"\" ", " ");

        return output;

    }
}

/// <summary>
/// StringWriter reports UTF-16 by default; reporting UTF-8 here makes an XML declaration written
/// through it name UTF-8.
/// </summary>
public class Utf8StringWriter : StringWriter
{
    public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;
}
