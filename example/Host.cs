/*
 * Builds and starts a CoDIA ApplicationServer from an XML configuration file. Each Module element
 * becomes a module with a Hashtable of its Config entries, and each Connection element then links
 * a module's alias to a provider for a port type. All modules are added before any connection is
 * made, and Start is called last.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.Localization;
using CoDIA.Runtime;

namespace OneClickPrint.Example
{
    /// <summary>The host's part: reads the configuration and starts the configured modules on the CoDIA runtime.</summary>
    public static class Host
    {
        public static ApplicationServer Start(string configurationFile)
        {
            var document = new XmlDocument();
            document.Load(configurationFile);
            var server = new ApplicationServer(new ResourceManager());
            foreach (XmlElement module in document.SelectNodes("/ApplicationServer/Module"))
            {
                var config = new Hashtable();
                foreach (XmlElement entry in module.SelectNodes("Config"))
                {
                    // An entry with an id attribute becomes a LocalizedString built from the
                    // module name and the entry's id, guid and value; otherwise the plain value
                    // string is stored, and a repeated key overwrites the earlier one.
                    config[entry.GetAttribute("key")] = entry.HasAttribute("id")
                        ? (object)new LocalizedString(module.GetAttribute("name"), entry.GetAttribute("id"), entry.GetAttribute("guid"), entry.GetAttribute("value"), null)
                        : entry.GetAttribute("value");
                }
                if (module.HasAttribute("class"))
                {
                    // a module the host makes itself, e.g. the device model: its main port class by type name
                    var mainPort = (MainPortBase)Activator.CreateInstance(Type.GetType(module.GetAttribute("class"), true));
                    server.AddModule(module.GetAttribute("name"), module.GetAttribute("type"), mainPort, config);
                }
                else
                {
                    // Without a class attribute, the module is loaded from the assembly named in
                    // its assembly attribute.
                    server.AddModule(module.GetAttribute("name"), module.GetAttribute("type"), Assembly.Load(module.GetAttribute("assembly")), config);
                }
            }
            foreach (XmlElement connection in document.SelectNodes("/ApplicationServer/Connection"))
            {
                server.Connect(connection.GetAttribute("module"), connection.GetAttribute("alias"), connection.GetAttribute("provider"), connection.GetAttribute("portType"));
            }
            server.Start();
            return server;
        }
    }
}
