// Stand-in for ZenbeFen.PrintUtility's data acquisition: fills a data template with device values read through the
// plug-in's subscriptions. The template is any XML; each element with a Reference attribute (a value reference)
// gets the value read for it as its text, written in the user's language. All else is handed back unchanged.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Exceptions;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;

namespace ZenbeFen.PrintUtility.DataAquisition
{
    public delegate void ReadingFinishedDelegate(string resultXML, CoDIAException success);

    public class DataAquisition
    {
        public const string ReferenceAttribute = "Reference";

        private readonly XmlDocument template;
        private readonly CultureInfo culture;
        private readonly object sync = new object();
        private XmlElement[] targets;
        private bool[] filled;
        private int missing;
        private IPlugin plugin;
        private int requestId;

        public event ReadingFinishedDelegate OnFillDataTemplateFinished;

        private DataAquisition(XmlDocument template, string languageId)
        {
            this.template = template;
            try { culture = CultureInfo.GetCultureInfo(languageId); }
            catch (ArgumentException) { culture = CultureInfo.InvariantCulture; }
        }

        public static DataAquisition CreateDataAquisitionFromFile(string file, string languageId)
        {
            var template = new XmlDocument();
            template.Load(file);
            return new DataAquisition(template, languageId);
        }

        /// <summary>Subscribes every referenced value; OnFillDataTemplateFinished follows when each has been read once.</summary>
        public void BeginFillDataTemplate(IPlugin plugin)
        {
            this.plugin = plugin;
            targets = template.SelectNodes("//*[@" + ReferenceAttribute + "]").Cast<XmlElement>().ToArray();
            filled = new bool[targets.Length];
            missing = targets.Length;
            if (missing == 0)
            {
                Finish(CoDIAException.Success);
                return;
            }
            plugin.OnSubscribed += Subscribed;
            plugin.OnUpdate += Updated;
            requestId = plugin.Subscribe(targets.Select((t, i) => new ClientSubscription(t.GetAttribute(ReferenceAttribute), i)).ToArray());
            plugin.ConfirmID(requestId);
        }

        private void Subscribed(int id, bool success)
        {
            if (id != requestId || success) return;
            Stop(false);
            Finish(new CoDIAException("Reading the values of the data template failed."));
        }

        private void Updated(int observerId, int objectId, object value)
        {
            if (observerId != requestId || objectId < 0 || objectId >= targets.Length) return;
            lock (sync)
            {
                if (filled[objectId]) return;
                filled[objectId] = true;
                targets[objectId].InnerText = Format(value);
                if (--missing > 0) return;
            }
            Stop(true);
            Finish(CoDIAException.Success);
        }

        private void Stop(bool subscribed)
        {
            plugin.OnSubscribed -= Subscribed;
            plugin.OnUpdate -= Updated;
            if (subscribed) plugin.Unsubscribe(requestId);
        }

        private string Format(object value)
        {
            var text = value as LocalizedStringValue;
            if (text != null && text.Value != null)
                return plugin.GetTranslatedText(text.Value.ResourceNamespace, text.Value.Id, text.Value.Guid, text.Value.DefaultText);
            object boxed = value is CoDIAValue ? ((CoDIAValue)value).BoxedValue : value;
            var formattable = boxed as IFormattable;
            return formattable != null ? formattable.ToString(null, culture) : Convert.ToString(boxed, culture);
        }

        private void Finish(CoDIAException result)
        {
            if (OnFillDataTemplateFinished != null) OnFillDataTemplateFinished(template.OuterXml, result);
        }
    }
}
