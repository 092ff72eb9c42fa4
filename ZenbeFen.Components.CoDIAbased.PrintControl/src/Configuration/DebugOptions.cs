/*
 * Holds an XML-serializable debug switch; when true, a debug file name derived from the save
 * target is passed to the XSL transformation.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace ZenbeFen.Components.CoDIAbased.PrintControl.Configuration
{
    [Serializable]
    public class DebugOptions
    {
        [XmlAttribute]
        public bool SaveInputXMLAfterTransformation = false;
    }
}
