// Part of the CoDIA stand-in: the basic data types (CoDIAValue and the typed values), the device data types of
// CoDIA.Extension (connection state) and the EDD data types (menus, variables, lists) the device model serves, written
// from how the OneClickPrint modules read them (called members only).
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using CoDIA.BasicDataTypes;
using CoDIA.Extension.EDDDataTypes.ListItem;
using CoDIA.Infrastructure.Localization;

namespace CoDIA.BasicDataTypes
{
    /// <summary>A value read from a device object.</summary>
    [Serializable]
    public abstract class CoDIAValue : ServiceParameterBase
    {
        public virtual object BoxedValue { get { return null; } }
        public override string ToString() { return Convert.ToString(BoxedValue, global::System.Globalization.CultureInfo.InvariantCulture); }
    }

    [Serializable]
    public abstract class CoDIAValue<T> : CoDIAValue
    {
        protected CoDIAValue(T value) { Value = value; }
        public T Value { get; private set; }
        public override object BoxedValue { get { return Value; } }
    }

    [Serializable] public class BooleanValue : CoDIAValue<bool> { public BooleanValue(bool value) : base(value) { } }
    [Serializable] public class StringValue : CoDIAValue<string> { public StringValue(string value) : base(value) { } }
    [Serializable] public class FloatValue : CoDIAValue<float> { public FloatValue(float value) : base(value) { } }
    [Serializable] public class DoubleValue : CoDIAValue<double> { public DoubleValue(double value) : base(value) { } }
    [Serializable] public class IntegerValue : CoDIAValue<int> { public IntegerValue(int value) : base(value) { } }
    [Serializable] public class ObjectValue : CoDIAValue<object> { public ObjectValue(object value) : base(value) { } }
    [Serializable] public class LocalizedStringValue : CoDIAValue<LocalizedString> { public LocalizedStringValue(LocalizedString value) : base(value) { } }

    public interface IBasicDataObjectFlagsValue
    {
        bool IsPrintable { get; }
        bool IsNotApplicable { get; }
    }

    /// <summary>The flags of a device object.</summary>
    [Serializable]
    public class DataObjectFlagsValue : CoDIAValue, IBasicDataObjectFlagsValue
    {
        public DataObjectFlagsValue(bool isPrintable, bool isNotApplicable) { IsPrintable = isPrintable; IsNotApplicable = isNotApplicable; }
        public bool IsPrintable { get; private set; }
        public bool IsNotApplicable { get; private set; }
        public override object BoxedValue { get { return this; } }
        public override string ToString() { return "printable=" + IsPrintable + ", notApplicable=" + IsNotApplicable; }
    }
}

namespace CoDIA.Extension.DataTypes
{
    public enum EConnectionState { Online, OnlineCompatibilityWarning, OnlineFeatureRestriction, OnlineConfigurationWarning, Offline, NotAvailable, OnlineCompatibilityError }

    public interface IConnectionStateDataType { EConnectionState Value { get; } }

    [Serializable]
    public class ConnectionStateValue : CoDIAValue<EConnectionState>, IConnectionStateDataType
    {
        public ConnectionStateValue(EConnectionState value) : base(value) { }
    }
}

namespace CoDIA.Extension.EDDDataTypes
{
    /// <summary>What a child reference of a menu names: a menu or variable object, or a literal text.</summary>
    public enum EDDContainerType { Menu = 1, StringLiterals = 2 }

    /// <summary>An EDD menu: the paths of its fields, each read on its own.</summary>
    [Serializable]
    public class EDDMenu : CoDIAValue
    {
        public EDDMenu(DataObjectReferenceValue path)
        {
            Flags = new DataObjectReferenceValue(path, "Flags");
            Items = new DataObjectReferenceValue(path, "Items");
            Label = new DataObjectReferenceValue(path, "Label");
        }
        public DataObjectReferenceValue Flags { get; private set; }
        public DataObjectReferenceValue Items { get; private set; }
        public DataObjectReferenceValue Label { get; private set; }
    }

    /// <summary>An EDD variable: the paths of its fields, each read on its own.</summary>
    [Serializable]
    public class EDDVariable : CoDIAValue
    {
        public EDDVariable(DataObjectReferenceValue path)
        {
            Path = path;
            Flags = new DataObjectReferenceValue(path, "Flags");
            Label = new DataObjectReferenceValue(path, "Label");
            Unit = new DataObjectReferenceValue(path, "Unit");
            Value = new DataObjectReferenceValue(path, "Value");
        }
        protected DataObjectReferenceValue Path { get; private set; }
        public DataObjectReferenceValue Flags { get; private set; }
        public DataObjectReferenceValue Label { get; private set; }
        public DataObjectReferenceValue Unit { get; private set; }
        public new DataObjectReferenceValue Value { get; private set; }
    }

    [Serializable]
    public class ArithmeticEDDVariable : EDDVariable
    {
        public ArithmeticEDDVariable(DataObjectReferenceValue path) : base(path) { }
        public DataObjectReferenceValue DISPLAY_FORMAT { get { return new DataObjectReferenceValue(Path, "DISPLAY_FORMAT"); } }
        public DataObjectReferenceValue SCALING_FACTOR { get { return new DataObjectReferenceValue(Path, "SCALING_FACTOR"); } }
    }

    [Serializable]
    public class EnumerationEDDVariable : EDDVariable
    {
        public EnumerationEDDVariable(DataObjectReferenceValue path) : base(path) { }
        public DataObjectReferenceValue EnumList { get { return new DataObjectReferenceValue(Path, "EnumList"); } }
    }

    [Serializable] public class StringEDDVariable : EDDVariable { public StringEDDVariable(DataObjectReferenceValue path) : base(path) { } }
    [Serializable] public class StringPasswordEDDVariable : EDDVariable { public StringPasswordEDDVariable(DataObjectReferenceValue path) : base(path) { } }
    [Serializable] public class TimeEDDVariable : EDDVariable { public TimeEDDVariable(DataObjectReferenceValue path) : base(path) { } }

    [Serializable]
    public class EDDScalingFactor : CoDIAValue
    {
        public EDDScalingFactor(bool useScalingFactor, double value) { UseScalingFactor = useScalingFactor; Value = value; }
        public bool UseScalingFactor { get; private set; }
        public double Value { get; private set; }
        public override object BoxedValue { get { return Value; } }
    }

    /// <summary>A point of time as the device shows it.</summary>
    [Serializable]
    public class EDDTime : CoDIAValue<DateTime>
    {
        public EDDTime(DateTime value) : base(value) { }
        public override string ToString() { return Value.ToString("yyyy-MM-dd HH:mm:ss", global::System.Globalization.CultureInfo.InvariantCulture); }
    }

    [Serializable]
    public abstract class EDDListType : CoDIAValue { }
}

namespace CoDIA.Extension.EDDDataTypes.ListItem
{
    public interface IEnumListItem { uint Value { get; } LocalizedString Description { get; } }
    public interface IBitEnumListItem { uint Value { get; } LocalizedString Description { get; } }

    [Serializable]
    public class EnumListItem : IEnumListItem, IBitEnumListItem
    {
        public EnumListItem(uint value, LocalizedString description) { Value = value; Description = description; }
        public uint Value { get; private set; }
        public LocalizedString Description { get; private set; }
    }

    [Flags] public enum MenuListItemAttribute { None = 0, Duplicate = 1 }

    [Serializable] public abstract class MenuListItem { }

    [Serializable]
    public abstract class ComplexMenuListItem : MenuListItem
    {
        protected ComplexMenuListItem(DataObjectReferenceValue name, MenuListItemAttribute attributes) { Name = name; Attributes = attributes; }
        public DataObjectReferenceValue Name { get; private set; }
        public MenuListItemAttribute Attributes { get; private set; }
    }

    [Serializable] public class MenuMenuListItem : ComplexMenuListItem { public MenuMenuListItem(DataObjectReferenceValue name, MenuListItemAttribute attributes) : base(name, attributes) { } }
    [Serializable] public class ParameterMenuListItem : ComplexMenuListItem { public ParameterMenuListItem(DataObjectReferenceValue name, MenuListItemAttribute attributes) : base(name, attributes) { } }

    [Serializable]
    public class StringMenuListItem : MenuListItem
    {
        public StringMenuListItem(LocalizedString text, DataObjectReferenceValue[] parameterSelectedForVisibility) { Text = text; ParameterSelectedForVisibility = parameterSelectedForVisibility; }
        public LocalizedString Text { get; private set; }
        public DataObjectReferenceValue[] ParameterSelectedForVisibility { get; private set; }
    }
}

namespace CoDIA.Extension.EDDDataTypes.List
{
    using CoDIA.Extension.EDDDataTypes;

    /// <summary>The values of an enumeration with their texts.</summary>
    [Serializable]
    public class EnumItemsList : EDDListType
    {
        private readonly EnumListItem[] items;
        public EnumItemsList(IEnumerable<EnumListItem> items) { this.items = items.ToArray(); }
        /// <summary>The item of the value.</summary>
        public IEnumListItem[] GetItems(uint value) { return items.Where(i => i.Value == value).ToArray<IEnumListItem>(); }
    }

    /// <summary>The bits of a bit enumeration with their texts.</summary>
    [Serializable]
    public class BitEnumItemsList : EDDListType
    {
        private readonly EnumListItem[] items;
        public BitEnumItemsList(IEnumerable<EnumListItem> items) { this.items = items.ToArray(); }
        /// <summary>The items whose bits are set in the value.</summary>
        public IBitEnumListItem[] GetItems(uint value) { return items.Where(i => (value & i.Value) != 0).ToArray<IBitEnumListItem>(); }
    }

    /// <summary>The items of a menu with their printable and validity flags.</summary>
    [Serializable]
    public class MenuItemsList : CoDIAValue
    {
        private readonly MenuListItem[] items;
        private readonly bool[] printable;
        private readonly bool[] valid;

        public MenuItemsList() : this(new MenuListItem[0], new bool[0], new bool[0]) { }
        public MenuItemsList(MenuListItem[] items, bool[] printable, bool[] valid) { this.items = items; this.printable = printable; this.valid = valid; }

        public bool[] GetIsPrintableFlags() { return (bool[])printable.Clone(); }
        public MenuListItem[] GetCompleteList() { return (MenuListItem[])items.Clone(); }
        public bool[] GetValidities() { return (bool[])valid.Clone(); }

        public static void CheckIfIndexNotOutOfRange(object caller, int index, Array array, bool throwOnError)
        {
            bool inRange = array != null && index >= 0 && index < array.Length;
            if (!inRange && throwOnError) CoDIA.Infrastructure.DesignByContract.DbC.Fail(caller, "Index " + index + " is out of range.");
        }

        public override string ToString() { return "MenuItemsList(" + items.Length + ")"; }
    }
}

namespace CoDIA.Extension.EDDDataTypes.EDDDataTypes
{
    /// <summary>Shows a length given in feet as feet and inches, the inches rounded to 1/8 or 1/16.</summary>
    public static class ValueHelper
    {
        public static string PrintInch8(double feet) { return PrintInch(feet, 8); }
        public static string PrintInch16(double feet) { return PrintInch(feet, 16); }

        private static string PrintInch(double feet, int denominator)
        {
            long parts = (long)Math.Round(Math.Abs(feet) * 12 * denominator);
            long wholeFeet = parts / (12 * denominator), inches = parts % (12 * denominator) / denominator, numerator = parts % denominator;
            string text = (feet < 0 ? "-" : "") + wholeFeet + "' " + inches;
            if (numerator != 0)
            {
                long d = denominator;
                while (numerator % 2 == 0) { numerator /= 2; d /= 2; }
                text += " " + numerator + "/" + d;
            }
            return text + "\"";
        }
    }
}
