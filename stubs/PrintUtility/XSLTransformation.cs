// Stand-in for ZenbeFen.PrintUtility's XSL transformation: runs .NET's XslCompiledTransform on the filled data
// template; each input file is handed to the style sheet as a parameter named by its file name (without extension).
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace ZenbeFen.PrintUtility.Transformation
{
    public static class XSLTransformation
    {
        /// <summary>Transforms the XML with the style sheet; writes the XML to debugOutputFile first when one is given.</summary>
        public static string Transform(string xml, FileInfo xsl, string debugOutputFile, FileInfo[] inputFiles)
        {
            if (debugOutputFile != null) File.WriteAllText(debugOutputFile, xml);
            var transform = new XslCompiledTransform();
            transform.Load(xsl.FullName);
            var arguments = new XsltArgumentList();
            foreach (FileInfo input in inputFiles ?? new FileInfo[0])
                arguments.AddParam(Path.GetFileNameWithoutExtension(input.Name), "", new XPathDocument(input.FullName).CreateNavigator());
            using (var reader = XmlReader.Create(new StringReader(xml)))
            using (var result = new EncodedStringWriter(transform.OutputSettings.Encoding))
            {
                using (XmlWriter writer = XmlWriter.Create(result, transform.OutputSettings))
                    transform.Transform(reader, arguments, writer);
                return result.ToString();
            }
        }

        /// <summary>Lets the output declare the style sheet's encoding, in which the caller writes the text.</summary>
        private class EncodedStringWriter : StringWriter
        {
            private readonly Encoding encoding;
            public EncodedStringWriter(Encoding encoding) { this.encoding = encoding; }
            public override Encoding Encoding { get { return encoding; } }
        }
    }
}
