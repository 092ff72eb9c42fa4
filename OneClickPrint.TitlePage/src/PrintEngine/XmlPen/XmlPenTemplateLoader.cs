/*
 * Reads template XML and plain text from resources embedded in the executing assembly. It also
 * loads a template from a resource, a file or a string while validating it against an XSD schema,
 * and keeps a text log of each step and every validation message in ValidationResult. When loading
 * ends without errors, the template's outer XML is kept in ResourceXmlFile for later parsing. The
 * static helpers query template nodes with XPath, with the prefix x bound to the catalog schema
 * namespace, and read attributes with fallbacks. Block classes call these helpers while
 * initializing from their XML definitions.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Reflection;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
	public class XmlPenTemplateLoader
	{
        /// <summary>
        /// Selects where LoadValidateXml reads the schema or the document from: an embedded
        /// resource name, a file path, or the XML text itself.
        /// </summary>
        public enum EnumXmlLoadingType
        {
            XmlAsResource,
            XmlAsFile,
            XmlAsText
        }

        public XmlPenTemplateLoader()
        {
            ValidationResult = string.Empty;
        }

        public string ValidationResult { get; private set; }

         public string ResourceXmlFile { get; private set; }

        /// <summary>
        /// Returns the attribute's value, or defaultValue when the attribute is absent or the node
        /// has no attribute collection; any exception from the lookup is swallowed and also yields
        /// the default.
        /// </summary>
        public static string GetAttribute(XmlNode node, string id, string defaultValue)
        {
            string s = defaultValue;
            try
            {
                XmlNode parameter = node.Attributes.GetNamedItem(id);

                if (null != parameter)
                {
                    s = parameter.Value;
                }
            }
            catch{}

            return s;
        }
      
		/// <summary>
		/// Evaluates xPath relative to node with a manager that binds the x prefix to the schema
		/// namespace; an invalid path yields null, the same as no match.
		/// </summary>
		public static XmlNode GetNode(string xPath, XmlNode node)
		{
			XmlNode xmlPenBlock = null;

            XmlNamespaceManager xmlnsManager = InitializeXMLNSManager(node);
            if (null != xmlnsManager)
			{
				try
				{
                    xmlPenBlock = node.SelectSingleNode(xPath, xmlnsManager);
				}
                catch { }
				
			}
			return xmlPenBlock;
		}

		/// <summary>
		/// Works like GetNode but returns all matches; null means the path could not be evaluated,
		/// while an empty list means nothing matched.
		/// </summary>
		public static XmlNodeList GetNodes(string xPath, XmlNode node)
		{
			XmlNodeList nodeList = null;
            XmlNamespaceManager xmlnsManager = InitializeXMLNSManager(node);
            if (null != xmlnsManager)
            {
                try
                {
                    nodeList = node.SelectNodes(xPath, xmlnsManager);
                }
                catch { }

            }

			return nodeList;
		}

		/// <summary>
		/// Reads the named embedded resource with DTD processing prohibited, moves to the root
		/// element and returns its outer XML; a missing resource or a parse failure gives an empty
		/// string instead of an exception.
		/// </summary>
		public static string LoadResourceXml(string id)
		{

			string s = string.Empty;
			XmlTextReader reader;

			Assembly assembly = Assembly.GetExecutingAssembly();
           
			try
			{
				Stream stream = assembly.GetManifestResourceStream(id);

				if (stream != null)
				{

					reader = new XmlTextReader(stream);
		
					reader.ProhibitDtd = true;
					reader.MoveToContent();
					s = reader.ReadOuterXml();
					stream.Close();
				}
			}
            catch
			{
				s = string.Empty;
			}
			
			return s;
		}

        /// <summary>
        /// Returns the whole named embedded resource as text, or an empty string when the resource
        /// is missing or cannot be read.
        /// </summary>
        public static string LoadTextResource(string id)
        {

            string s = string.Empty;

            Assembly assembly = Assembly.GetExecutingAssembly();

            try
            {
                Stream stream = assembly.GetManifestResourceStream(id);

                if (stream != null)
                {
                    StreamReader reader = new StreamReader(stream);

                    s = reader.ReadToEnd();
                    stream.Close();
                }
            }
            catch
            {
                s = string.Empty;
            }

            return s;
        }    

		/// <summary>
		/// Parses xml with no resolver, so external entities are not fetched; malformed input
		/// throws from LoadXml, which this method does not catch.
		/// </summary>
		public static XmlDocument CreateXmlDoc(string xml)
		{
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;			
			xmlDoc.LoadXml(xml);
			return xmlDoc;
		}

        /// <summary>
        /// A node that is itself an XmlDocument has no OwnerDocument, so its own NameTable is used;
        /// any other node shares its document's table, which the manager needs to match names.
        /// </summary>
        public static XmlNamespaceManager InitializeXMLNSManager(XmlNode doc)
        {
            XmlNamespaceManager nsManager = null;
            if (doc.OwnerDocument == null)
            {
                nsManager = new XmlNamespaceManager((doc as XmlDocument).NameTable);
            }
            else
            {
                nsManager = new XmlNamespaceManager(doc.OwnerDocument.NameTable);
            }

            if(null != nsManager)
            {
                nsManager.AddNamespace("x", UriSchema);
            }
            
            

            return nsManager;
        }



		/// <summary>
		/// Opens the schema and document sources, attaches the validation handler, reads the schema
		/// into the validating reader and loads the document through it, then closes the streams. A
		/// failure opening either source returns false at once, with the exception message as
		/// ValidationResult. XML or schema exceptions during loading are logged and leave the
		/// result false, and ResourceXmlFile is set only when hasErrors ends up false.
		/// </summary>
		public bool LoadValidateXml(string xmlSchemaPath, EnumXmlLoadingType schemaLoadingType, string xmlFile, EnumXmlLoadingType loadingType)
		{
			XmlSchema xmlSchema;
			XmlValidatingReader XmlValidator = null;
            XmlDocument XmlDoc = null;
			bool result = false;

			hasErrors = false;
			ValidationResult = string.Empty;
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream schemaStream = null;
			Stream xmlFileStream;

			try
			{
				// Only the resource and file cases open a stream here; for XmlAsText the schema
				// stream stays null.
				if (schemaLoadingType == EnumXmlLoadingType.XmlAsResource)
				{
					schemaStream = assembly.GetManifestResourceStream(xmlSchemaPath); 
				}
				if (schemaLoadingType == EnumXmlLoadingType.XmlAsFile)
				{
					schemaStream = new FileStream(xmlSchemaPath, FileMode.Open,FileAccess.Read);
				}
			}
			catch(Exception ex)
			{
				ValidationResult = ex.Message;
				hasErrors = true;
				return false;
			}
			
			xmlFileStream = null;
			try
			{
				if (loadingType == EnumXmlLoadingType.XmlAsResource)
				{
					xmlFileStream = assembly.GetManifestResourceStream(xmlFile);
					// The Element node type parses the input as a fragment whose top level holds
					// elements.
					XmlValidator = new XmlValidatingReader(xmlFileStream,XmlNodeType.Element, (XmlParserContext) null);
				}

				if (loadingType == EnumXmlLoadingType.XmlAsText)
				{
					XmlValidator = new XmlValidatingReader(xmlFile,XmlNodeType.Element, (XmlParserContext) null);
				}

				if (loadingType == EnumXmlLoadingType.XmlAsFile)
				{
					xmlFileStream = new FileStream(xmlFile, FileMode.Open, FileAccess.Read);
					XmlValidator = new XmlValidatingReader(xmlFileStream,XmlNodeType.Element, (XmlParserContext) null);
				}
			}
			catch(Exception ex)
			{
				if (null != schemaStream)
				{
					schemaStream.Close();
				}
				ValidationResult = ex.Message;
				hasErrors = true;
				return false;
			}

			// The reader reports problems in the document and the schema set reports problems in
			// the schema itself, so both feed the same log.
			XmlValidator.ValidationEventHandler += new ValidationEventHandler(this.XmlValidator_ValidationEventHandler);
			XmlValidator.Schemas.ValidationEventHandler += new ValidationEventHandler(XmlValidator_ValidationEventHandler);

			
			try
			{
				ValidationResult += "Loading Schema\r\n--------------------------\r\n";
        
                xmlSchema = (schemaLoadingType == EnumXmlLoadingType.XmlAsText) ? XmlSchema.Read(new StringReader(xmlSchemaPath), null) : XmlSchema.Read(schemaStream, null);
                XmlValidator.Schemas.Add(xmlSchema);
			
				XmlValidator.ValidationType = ValidationType.Schema;
			
				ValidationResult += "Validation Started\r\n--------------------------\r\n";
                XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
				XmlDoc.Load(XmlValidator);
				
				result = true;
			}
			catch (XmlException xmlEx) 
			{
				ValidationResult += "***Xml error\r\n";
				ValidationResult += string.Format("  Message:{0}\r\n", xmlEx.Message);
				hasErrors = true;
			}
			catch(XmlSchemaException xmlEx) 
			{
				ValidationResult += "***Xml error\r\n";
				ValidationResult += string.Format("  Message:{0}\r\n", xmlEx.Message);
				hasErrors = true;
			}
		
			ValidationResult += "Validation finished\r\n--------------------------\r\n";
			ValidationResult += ("Validation Type was:" + XmlValidator.ValidationType.ToString());

			if (null != schemaStream)
			{
				schemaStream.Close();
			}

			if (null != xmlFileStream)
			{
				xmlFileStream.Close();
			}

			if (true == hasErrors)
			{
				result = false;
			}
			else
			{
				if (null != XmlDoc)
				{
					this.ResourceXmlFile = XmlDoc.OuterXml;
				}
			}

			return result;
		}

		/// <summary>
		/// Appends the severity and message of each validation event to the log and sets hasErrors.
		/// </summary>
		private void XmlValidator_ValidationEventHandler(object sender, ValidationEventArgs e) 
		{
			hasErrors = true;
			ValidationResult += "***Validation error\r\n";
			ValidationResult += (string.Format("  Severity:{0}\r\n", e.Severity));
			ValidationResult += (string.Format("  Message:{0}\r\n", e.Message));
		}

		private bool hasErrors = false;
		private const string UriSchema = "http://www.zenbefen.biz/XMLPrintCatalog.xsd";
	}
}
