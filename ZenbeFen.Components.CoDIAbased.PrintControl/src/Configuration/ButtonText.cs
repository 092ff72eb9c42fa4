/*
 * Defines XML-serializable button captions: one LocalizedText for the idle state and one for
 * saving. Each gives a resource namespace, id and uuid, plus a default text, as attributes.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace ZenbeFen.Components.CoDIAbased.PrintControl.Configuration
{
    [Serializable]

    public class ButtonText
    {
        [XmlElement]
        public LocalizedText Idle;
        [XmlElement]
        public LocalizedText Saving;
    }

    [Serializable]
    public class LocalizedText
    {
        [XmlAttribute]
        public string ResourceNamespace;
        [XmlAttribute]
        public string ResourceId;
        [XmlAttribute]
        public string ResourceUuid;
        [XmlAttribute]
        public string DefaultText;
    }
}
