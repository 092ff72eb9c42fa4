// Shared OneClickPrint contracts: the types every part uses for print items and their configuration.
using System;
using CoDIA.BasicDataTypes;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services
{
    /// <summary>
    /// Identifies one print item. Equal by value, so an identifier still matches after the catalog has
    /// been cloned or passed on (it is compared with ==, Equals and used as a Hashtable key).
    /// </summary>
    [Serializable]
    public class PrintItemIdentifier : ServiceParameterBase
    {
        private readonly Guid id;

        /// <summary>Creates a new, unique identifier (done by <c>OneClickPrintItem</c>).</summary>
        public PrintItemIdentifier()
        {
            id = Guid.NewGuid();
        }

        public override bool Equals(object obj)
        {
            return obj is PrintItemIdentifier other && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override string ToString()
        {
            return id.ToString();
        }
    }

    /// <summary>Page orientation of a print item.</summary>
    public enum PrintPageOrientation
    {
        Portrait = 0,
        Landscape = 1,
        /// <summary>Same as <see cref="Portrait"/>.</summary>
        Vertical = Portrait
    }

    /// <summary>
    /// Names the GUI control that edits a special configuration (e.g. the cover page editor).
    /// </summary>
    [Serializable]
    public class PrintItemConfigurationControlInfo
    {
        public PrintItemConfigurationControlInfo(string className)
        {
            ClassName = className;
        }

        /// <summary>Full type name of the editor control.</summary>
        public string ClassName { get; private set; }
    }

    /// <summary>
    /// The print settings of one print item. An item is printed if it is enabled, printable and selected.
    /// </summary>
    [Serializable]
    public class OneClickPrintConfiguration : ServiceParameterBase, ICloneable
    {
        /// <param name="isSelected">The user chose the item for printing.</param>
        /// <param name="isPrintable">The item can be printed itself (false for container items); owned by the catalog.</param>
        /// <param name="isEnabled">The user may change the item.</param>
        /// <param name="hasColors">Print in colour.</param>
        /// <param name="printPageOrientation">Page orientation.</param>
        public OneClickPrintConfiguration(bool isSelected, bool isPrintable, bool isEnabled, bool hasColors,
                                          PrintPageOrientation printPageOrientation)
        {
            IsSelected = isSelected;
            IsPrintable = isPrintable;
            IsEnabled = isEnabled;
            HasColors = hasColors;
            PrintPageOrientation = printPageOrientation;
        }

        public bool IsSelected { get; set; }

        public bool IsPrintable { get; set; }

        public bool IsEnabled { get; set; }

        public bool HasColors { get; set; }

        public PrintPageOrientation PrintPageOrientation { get; set; }

        /// <summary>
        /// The GUI editor for this configuration, or null if the common settings are enough.
        /// </summary>
        public virtual PrintItemConfigurationControlInfo PrintItemConfigurationControlInfo
        {
            get { return null; }
        }

        /// <summary>A copy of the same type (subclasses hold only values and strings).</summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
