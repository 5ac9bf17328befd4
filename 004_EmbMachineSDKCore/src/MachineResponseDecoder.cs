/*
 * Turns XML bodies returned by the sewing CGI into typed results. Both decoders treat an empty
 * body as no answer and return null or "". Otherwise they look for fixed child elements under
 * whatever root element the document has. Missing elements fall back to defaults, but malformed
 * XML or non-numeric sizes throw to the caller.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace EmbMachineSDK.Core;

/// <summary>
/// Machine Response Decoder
/// </summary>
public class MachineResponseDecoder
{
    /// <summary>
    /// Example: a root holding data_path with upload_path "/x", upload_size 100 and upload_freesize
    /// 40 gives SubUrl "/x", TotalSize 100 and FreeSize 40; without the size elements those values
    /// stay 0.
    /// </summary>
    public static UploadInfo? DecodeSendFileInfo(string body)
    {
        if (string.IsNullOrEmpty(body))
        {
            return null;
        }

        var document = CreateDocument(body);
        var subUrl = "";
        var totalSize = 0;
        var freeSize = 0;

        var dataElement = document.Root?.Element("data_path");
        if (dataElement != null)
        {
            var uploadPathElement = dataElement.Element("upload_path");
            if (uploadPathElement != null)
            {
                subUrl = uploadPathElement.Value;
            }

            var uploadSizeElement = dataElement.Element("upload_size");
            if (uploadSizeElement != null)
            {
                // int.Parse throws on empty or non-numeric text, and nothing here catches it.
                totalSize = int.Parse(uploadSizeElement.Value);
            }

            var uploadFreeSizeElement = dataElement.Element("upload_freesize");
            if (uploadFreeSizeElement != null)
            {
                freeSize = int.Parse(uploadFreeSizeElement.Value);
            }
        }

        // A missing or empty upload_path makes the whole result null even when sizes were read, so
        // callers never get sizes without a path.
        if (string.IsNullOrEmpty(subUrl))
        {
            return null;
        }

        return new UploadInfo
        {
            SubUrl = subUrl,
            TotalSize = totalSize,
            FreeSize = freeSize
        };
    }

    /// <summary>
    /// A missing search_info or device_name element gives an empty name rather than null.
    /// </summary>
    public static string DecodeMachineName(string body)
    {
        if (string.IsNullOrEmpty(body))
        {
            return "";
        }

        var document = CreateDocument(body);
        var machineName = "";

        // Child of the root node with Name = "search_info"
        var searchInfoElement = document.Root?.Element("search_info");
        if (searchInfoElement != null)
        {
            // Getting "device_name" element
            var deviceNameElement = searchInfoElement.Element("device_name");
            if (deviceNameElement != null)
            {
                machineName = deviceNameElement.Value;
            }
        }

        return machineName;
    }

    /// <summary>
    /// The string is parsed once into an XDocument; any XML error propagates from XDocument.Load to
    /// the decoder's caller.
    /// </summary>
    private static XDocument CreateDocument(string data)
    {
        using var reader = new StringReader(data);
        var settings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Parse,
            XmlResolver = null,
        };

        return XDocument.Load(XmlReader.Create(reader, settings));
    }
}
