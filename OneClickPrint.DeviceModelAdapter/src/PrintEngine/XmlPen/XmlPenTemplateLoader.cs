/*
 * Reads and checks XML print templates. Static helpers fetch attributes, run XPath queries with
 * the prefix "x" bound to the template schema's namespace, and load the executing assembly's
 * embedded resources as XML or text. LoadValidateXml validates a template from a resource, file or
 * string against a schema from the same kinds of source. It writes a running log to
 * ValidationResult and, on success, keeps the validated XML in ResourceXmlFile.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen
{
    using System;
    using System.Xml;
    using System.Xml.Schema;
    using System.IO;
    using System.Reflection;


    public class XmlPenTemplateLoader
    {
        private const string UriSchema = "http://www.zenbefen.biz/XMLPrintCatalog.xsd";

        /// <summary>
        /// Selects how a path argument is read: as a manifest resource name, as a file path, or as
        /// the XML text itself.
        /// </summary>
        public enum XmlLoadingType
        {
            XmlAsResource,
            XmlAsFile,
            XmlAsText
        }

        /// <summary>
        /// Log built by LoadValidateXml and reset at the start of each call.
        /// </summary>
        private string parseResult = string.Empty;
        public string ValidationResult
        {
            get { return parseResult; }
        }

        /// <summary>
        /// Set by any caught exception or validation event during LoadValidateXml; when set, the
        /// method returns false.
        /// </summary>
        private bool hasErrors;

        /// <summary>
        /// Holds the outer XML of the last successfully validated document; a failed validation
        /// leaves it unchanged.
        /// </summary>
        public string ResourceXmlFile { get; private set; }

        /// <summary>
        /// Returns defaultValue when the attribute is absent or the node has no attribute
        /// collection; the exception from a null Attributes is swallowed.
        /// </summary>
        public static string GetAttribute(XmlNode node, string id, string defaultValue)
        {
            string retVal = defaultValue;

            try
            {
                XmlNode attribute = node.Attributes.GetNamedItem(id);

                if (attribute != null)
                {
                    retVal = attribute.Value;
                }
            }
            catch 
            {
            }

            return retVal;
        }

        /// <summary>
        /// Queries may use "x:" for elements in the template schema namespace; under XPath 1.0,
        /// unprefixed names match only elements in no namespace. An invalid expression returns
        /// null.
        /// </summary>
        public static XmlNode GetNode(string xPath, XmlNode node)
        {
            XmlNamespaceManager xmlnsManager = InitializeXMLNSManager(node);

            if (xmlnsManager == null)
                return null;

            XmlNode retVal = null;

            try
            {
                retVal = node.SelectSingleNode(xPath, xmlnsManager);
            }
            catch 
            {
            }

            return retVal;
        }

        /// <summary>
        /// Same lookup as GetNode, but returns every match, or null for an invalid expression.
        /// </summary>
        public static XmlNodeList GetNodes(string xPath, XmlNode node)
        {
            XmlNamespaceManager xmlnsManager = InitializeXMLNSManager(node);

            if (xmlnsManager == null)
                return null;

            XmlNodeList retVal = null;

            try
            {
                retVal = node.SelectNodes(xPath, xmlnsManager);
            }
            catch 
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns the resource's root element and its content as a string, with DTDs refused. A
        /// missing resource or any read error gives an empty string.
        /// </summary>
        public static string LoadResourceXml(string id)
        {
            string retVal = string.Empty;

            Assembly currAssembly = Assembly.GetExecutingAssembly();

            try
            {
                Stream s = currAssembly.GetManifestResourceStream(id);

                if (s != null)
                {
                    XmlTextReader xmlText = new XmlTextReader(s);
                    xmlText.ProhibitDtd = true;
                    xmlText.MoveToContent();
                    retVal = xmlText.ReadOuterXml();
                    s.Close();
                }
            }
            catch 
            {
                retVal = string.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the whole resource as text, or an empty string when it is missing or unreadable.
        /// </summary>
        public static string LoadTextResource(string id)
        {
            string retVal = string.Empty;

            Assembly currAssembly = Assembly.GetExecutingAssembly();

            try
            {
                Stream s = currAssembly.GetManifestResourceStream(id);

                if (s != null)
                {
                    StreamReader xmlText = new StreamReader(s); 

                    retVal = xmlText.ReadToEnd();
                    s.Close();
                }
            }
            catch
            {
                retVal = string.Empty;
            }

            return retVal;
        }

        public static XmlDocument CreateXmlDoc(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading never fetches external entities or DTDs; malformed text
            // throws from LoadXml.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return doc;
        }

        public static XmlNamespaceManager InitializeXMLNSManager(XmlNode doc)
        {
            XmlNamespaceManager retVal = null;

            // A node without an owner document is the document itself, whose name table is used
            // directly.
            if (doc.OwnerDocument == null)
            {
                retVal = new XmlNamespaceManager(((XmlDocument)doc).NameTable);
            }
            else
            {
                retVal = new XmlNamespaceManager(doc.OwnerDocument.NameTable);
            }

            if (retVal != null)
            {
                retVal.AddNamespace("x", UriSchema);
            }

            return retVal;
        }

        /// <summary>
        /// Reads the schema first, then the document. After attaching the handlers it adds the
        /// schema, switches to schema validation and lets XmlDocument.Load drive the reader.
        /// Returns true only when no step threw and no validation event fired.
        /// </summary>
        public bool LoadValidateXml(string xmlSchemaPath, XmlLoadingType schemaLoadingType, string xmlFile, XmlLoadingType loadingType)
        {
            XmlValidatingReader validator = null;
            XmlDocument doc = null;

            bool result = false;

            hasErrors = false;
            parseResult = String.Empty;

            Assembly currAssembly = Assembly.GetExecutingAssembly();
            Stream xmlSchemaStr = null;

            try
            {
                switch (schemaLoadingType)
                {
                    case XmlLoadingType.XmlAsResource:

                        xmlSchemaStr = currAssembly.GetManifestResourceStream(xmlSchemaPath);
                        break;

                    case XmlLoadingType.XmlAsFile:

                        xmlSchemaStr = new FileStream(xmlSchemaPath, FileMode.Open, FileAccess.Read);
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception e)
            {
                this.parseResult = e.Message;
                this.hasErrors = true;
                return false;
            }

            Stream xmlToValidateStr = null;

            try
            {
                switch (loadingType)
                {
                    case XmlLoadingType.XmlAsResource:

                        xmlToValidateStr = currAssembly.GetManifestResourceStream(xmlFile);
                        // XmlNodeType.Element makes the reader parse its input as an XML fragment
                        // with no parser context.
                        validator = new XmlValidatingReader(xmlToValidateStr, XmlNodeType.Element, null);
                        break;

                    case XmlLoadingType.XmlAsText:

                        // For XmlAsText, xmlFile holds the XML itself, not a path.
                        validator = new XmlValidatingReader(xmlFile, XmlNodeType.Element, null);
                        break;

                    case XmlLoadingType.XmlAsFile:

                        xmlToValidateStr = new FileStream(xmlFile, FileMode.Open, FileAccess.Read);
                        validator = new XmlValidatingReader(xmlToValidateStr, XmlNodeType.Element, null);
                        break;

                    default:
                        break;
                }
            }
            catch (System.Exception e)
            {
                this.parseResult = e.Message;
                this.hasErrors = true;
                if (xmlSchemaStr != null)
                {
                    xmlSchemaStr.Close();
                }
                return false;
            }
            // One handler watches both the reader and its schema collection, so errors in the
            // document or in compiling the schema are logged and set hasErrors.
            validator.ValidationEventHandler += new ValidationEventHandler(XmlValidatorValidationEventHandler);
            validator.Schemas.ValidationEventHandler += new ValidationEventHandler(XmlValidatorValidationEventHandler);

            // load schema
            try
            {
                parseResult += String.Format("Loading Schema\r\n--------------------------\r\n");

                // For XmlAsText the schema path argument is parsed as the schema text; otherwise
                // the stream opened above is read.
                XmlSchema s = (schemaLoadingType == XmlLoadingType.XmlAsText) ? XmlSchema.Read(new StringReader(xmlSchemaPath), null) : XmlSchema.Read(xmlSchemaStr, null);
                validator.Schemas.Add(s);

                // start xml schema validation
                validator.ValidationType = ValidationType.Schema;

                parseResult += String.Format("Validation Started\r\n--------------------------\r\n");

                doc = new XmlDocument();
                doc.XmlResolver = null;

                // Loading pulls every node through the validating reader, which raises the
                // validation events.
                doc.Load(validator);

                result = !this.hasErrors; // succesfull validation
            }
            catch (XmlException e)
            {
                parseResult += "***Xml error\r\n";
                parseResult += String.Format("  Message:{0}\r\n", e.Message);
                this.hasErrors = true;
            }
            catch (XmlSchemaException e)
            {
                parseResult += "***Xml error\r\n";
                parseResult += String.Format("  Message:{0}\r\n", e.Message);
                this.hasErrors = true;
            }
            catch (System.Exception e)
            {
                parseResult += "***Error\r\n";
                parseResult += String.Format("  Message:{0}\r\n", e.Message);
                this.hasErrors = true;
            }

            parseResult += String.Format("Validation finished\r\n--------------------------\r\n");

            parseResult += "Validation Type was:" + validator.ValidationType.ToString();

            if (xmlSchemaStr != null)
            {
                xmlSchemaStr.Close();
            }
            if (xmlToValidateStr != null)
            {
                xmlToValidateStr.Close();
            }

            if (this.hasErrors)
            {
                result = false;
            }
            else
            {
                if (doc != null)
                {
                    ResourceXmlFile = doc.OuterXml;
                }
            }

            return result;
        }

        /// <summary>
        /// Every event, warning or error alike, sets hasErrors and appends its severity and message
        /// to the log.
        /// </summary>
        private void XmlValidatorValidationEventHandler(object sender, ValidationEventArgs e)
        {
            this.hasErrors = true;
            parseResult += "***Validation error\r\n";
            parseResult += String.Format("  Severity:{0}\r\n", e.Severity);
            parseResult += String.Format("  Message:{0}\r\n", e.Message);
        }
    }
}
