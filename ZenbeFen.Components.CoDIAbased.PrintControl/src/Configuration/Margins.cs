/*
 * Holds XML-serializable page margins read as attributes, all zero by default, and passed to the
 * PDF conversion in top, bottom, left, right order.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace ZenbeFen.Components.CoDIAbased.PrintControl.Configuration
{
    [Serializable]
    public class Margins
    {
        [XmlAttribute]
        public float Top = 0.0f;
        [XmlAttribute]
        public float Bottom = 0.0f;
        [XmlAttribute]
        public float Left = 0.0f;
        [XmlAttribute]
        public float Right = 0.0f;
    }
}
