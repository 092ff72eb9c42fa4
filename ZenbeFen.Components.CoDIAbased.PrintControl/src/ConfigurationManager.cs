/*
 * Loads the PrintControl configuration by deserializing an XML file into a
 * PrintControlConfiguration. If the given path does not exist, it looks for the file in the device
 * type's Resources folder instead. During deserialization, four static handlers send unknown
 * attributes, elements and nodes, and unreferenced objects, to the log and to DbC.Fail, so
 * mismatches with the configuration classes are reported. Any exception while reading or
 * deserializing is logged, shown through the plugin and turned into a null result. A separate
 * property finds the shared export folder in the registry and creates it on demand.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using ZenbeFen.Components.CoDIAbased.PrintControl.Configuration;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;
using Microsoft.Win32;
using System.Configuration;


namespace ZenbeFen.Components.CoDIAbased.PrintControl
{
    /// <summary>
    /// Handles the configuration of the PrintControl plugin.
    /// </summary>
    class ConfigurationManager
    {
        #region Attributes

        /// <summary>
        /// Name of the logger for this class.
        /// </summary>
        private const string _logger = "ZenbeFen.Components.CoDIAbased.PrintControl.PrintControlConfiguration";

        #endregion


        #region Public methods


        /// <summary>
        /// Returns null when reading or deserializing fails, so callers must handle a missing
        /// configuration. The plugin supplies both the fallback root path and the error display.
        /// </summary>
        public static PrintControlConfiguration InitializeConfiguration( string filename, IPlugin plugin )
        {
            Log.Debug( _logger, "InitializeConfiguration: " + filename );
            PrintControlConfiguration configuration = null;

            // check if filename exists
            if ( File.Exists( filename ) == false )
            {
                // use the file in the resources folder of the device type
                string resourcesPath = System.IO.Path.Combine( plugin.DeviceTypeRootPath, "Resources" );
                // A name such as PrintControl.xml becomes
                // DeviceTypeRootPath\Resources\PrintControl.xml. This fallback is not checked for
                // existence, so a missing file surfaces as an exception inside the try block.
                filename = System.IO.Path.Combine( resourcesPath, filename );
            }

            try
            {
                string xml;

                using (StreamReader reader = new StreamReader(filename))
                {
                    xml = reader.ReadToEnd();
                }

                // The text is read only for the debug log, and this check skips building the long
                // log string when debug logging is off.
                if (Log.IsEnabledFor.Debug(_logger))
                {
                    Log.Debug(_logger, "Configuration=" + xml);
                }

                byte[] ConfigurationByteArray = File.ReadAllBytes(filename);
                MemoryStream stream = new MemoryStream(ConfigurationByteArray);

                XmlSerializer serializer = new XmlSerializer(typeof(PrintControlConfiguration));

                // The handlers are attached only around Deserialize. Removing them with new
                // delegate instances works because delegate equality compares target and method,
                // and both handlers here are static.
                serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);
                serializer.UnknownElement += new XmlElementEventHandler(serializer_UnknownElement);
                serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
                serializer.UnreferencedObject += new UnreferencedObjectEventHandler(serializer_UnreferencedObject);
                configuration = serializer.Deserialize(stream) as PrintControlConfiguration;
                serializer.UnknownAttribute -= new XmlAttributeEventHandler(serializer_UnknownAttribute);
                serializer.UnknownElement -= new XmlElementEventHandler(serializer_UnknownElement);
                serializer.UnknownNode -= new XmlNodeEventHandler(serializer_UnknownNode);
                serializer.UnreferencedObject -= new UnreferencedObjectEventHandler(serializer_UnreferencedObject);
            }
            catch (System.Exception ex)
            {
                Log.Error( _logger, "Configuration of PrintControl has errors", ex  );
                // The message includes the exception's ToString output, so the user sees the type,
                // message and stack trace.
                plugin.ShowErrorMessage( "Configuration of PrintControl has errors: " + ex );
            }
            return configuration;
        }


        /// <summary>
        /// Line and position come from the XML reader and point at the offending attribute in the
        /// file; the three handlers below follow the same log-then-DbC.Fail pattern.
        /// </summary>
        private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            string message = string.Format( "Unknown Attribute {0} in line {1} position {2}",
                e.Attr, e.LineNumber, e.LinePosition );

            Log.Error( _logger, message );
            DbC.Fail( _logger, message );
        }


        private static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
        {
            string message = string.Format( "Unknown Element {0} in line {1} position {2}",
                e.Element, e.LineNumber, e.LinePosition );

            Log.Error( _logger, message );
            DbC.Fail( _logger, message );
        }


        private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            string message = string.Format( "Unknown Node {0} in line {1} position {2}",
                e.Text, e.LineNumber, e.LinePosition );

            Log.Error( _logger, message );
            DbC.Fail( _logger, message );
        }


        private static void serializer_UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
        {
            string message = string.Format( "Unreferenced Object {0} with id {1}",
                e.UnreferencedObject, e.UnreferencedId );

            Log.Error( _logger, message );
            DbC.Fail( _logger, message );
        }


        /// <summary>
        /// Gets the default directory containing the user export files.
        /// </summary>
        /// <value>The default directory.</value>
        public static string DefaultDirectory
        {
            get
            {
                // Reads the Common Documents shell folder from HKLM; DbC.Require checks that both
                // the key and its value exist.
                RegistryKey rkKey = Registry.LocalMachine.OpenSubKey( "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders" );
                DbC.Require( "ZenbeFen.Components.CoDIAbased.PrintControl", rkKey != null, "Cannot get the shell folders from the registry" );
                object rkValue = rkKey.GetValue( "Common Documents" );
                rkKey.Close();
                DbC.Require( "ZenbeFen.Components.CoDIAbased.PrintControl", rkValue != null, "Cannot get the common document folder from the registry" );
                String aPath = rkValue.ToString();
                // For example, a value of C:\Users\Public\Documents yields that folder followed by
                // a fixed subpath ending in DTM\Export.
                String aName = aPath + "\\Landezo+Dradalio\\DTM\\Export";

                // Create directory if not available
                DirectoryInfo aInfo = new DirectoryInfo( aName );
                if (aInfo.Exists == false)
                {
                    // CreateDirectory also creates any missing intermediate folders, and every get
                    // repeats the registry lookup and the existence check.
                    Directory.CreateDirectory(aName);
                }

                Log.Debug(_logger, "DefaultDirectory=" + aName);
                return aName;
            }
        }
        #endregion
    }
}
