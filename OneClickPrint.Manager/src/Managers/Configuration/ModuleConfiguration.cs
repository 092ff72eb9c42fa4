/*
 * Holds one module's four settings from ApplicationServerConf.xml: port alias name, order, label
 * and help. Each setter uses DbC.Require to ask that the value was not set before, and the label
 * and help setters also ask for a non-null value. After all settings are assigned,
 * CheckConfiguration goes through the four in a fixed order and calls DbC.Fail for each one still
 * missing, naming its full "OneClickPrint.Manager.<module>.<attribute>" key.
 */
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Text;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers.Configuration
{
    class ModuleConfiguration
    {
        /// <summary>
        /// Read only to build error messages. It is the middle part of the configuration key in
        /// those messages.
        /// </summary>
        readonly string _ModuleName;
        string _PortAliasName = null;
        int _Order = 0;
        /// <summary>
        /// This flag is needed because _Order starts at 0, and 0 is also a valid configured order.
        /// Without it, an unset Order and an Order set to 0 would look the same.
        /// </summary>
        bool _OrderInitialized = false;
        LocalizedString _Label = null;
        LocalizedString _Help = null;

        public ModuleConfiguration(string ModuleName)
        {
            _ModuleName = ModuleName;
        }
        public string PortAliasName
        {
            get { return _PortAliasName; }
            set
            {
                // Only the stored field is tested, not the incoming value. Assigning null keeps
                // _PortAliasName null, so a later assignment still passes this check and
                // CheckConfiguration still reports the alias missing.
                DbC.Require(
                    this,
                    _PortAliasName == null,
                    new LazyString(
                        "PortAliasName of ",
                        _ModuleName,
                        " can only be initialized once. Please check your ApplicationServerConf.xml."));
                _PortAliasName = value;
            }
        }
        public int Order
        {
            get { return _Order; }
            set
            {
                DbC.Require(
                    this,
                    _OrderInitialized == false,
                     new LazyString(
                        "Order of ",
                        _ModuleName,
                        " can only be initialized once. Please check your ApplicationServerConf.xml."));
                _Order = value;
                // The flag is set after the value is stored. Any second assignment then fails the
                // requirement, even one with the same number.
                _OrderInitialized = true;
            }
        }
        public LocalizedString Label
        {
            get { return _Label; }
            set
            {
                // The null test comes before the set-once test. A null value is therefore reported
                // as a wrong value type instead of passing through and leaving Label unset.
                DbC.Require(
                    this,
                    value != null,
                    new LazyString(
                        "The value of \"OneClickPrint.Manager.",
                        _ModuleName,
                        ".Label\" must be a localized string. Please check your ApplicationServerConf.xml"));
                DbC.Require(
                    this,
                    _Label == null,
                    new LazyString(
                        "Label of ",
                        _ModuleName,
                        " can only be initialized once. Please check your ApplicationServerConf.xml"));
                _Label = value;
            }
        }
        public LocalizedString Help
        {
            get { return _Help; }
            set
            {
                DbC.Require(
                    this,
                    value != null,
                    new LazyString(
                        "The value of \"OneClickPrint.Manager.",
                        _ModuleName,
                        ".Help\" must be a localized string. Please check your ApplicationServerConf.xml"));
                DbC.Require(
                    this,
                    _Help == null,
                    new LazyString(
                        "Help of ",
                        _ModuleName,
                        " can only be initialized once. Please check your ApplicationServerConf.xml"));
                _Help = value;
            }
        }
        /// <summary>
        /// The checks run in the order PortAliasName, Order, Label, Help. Order is tested through
        /// its flag rather than its value, so an Order set to 0 counts as present.
        /// </summary>
        public void CheckConfiguration()
        {
            if (_PortAliasName == null)
            {
                DbC.Fail(
                    this,
                    "Missing attribute in the ApplicationServerConf.xml: OneClickPrint.Manager." + _ModuleName + ".PortAliasName");
            }
            if (_OrderInitialized == false)
            {
                DbC.Fail(
                    this,
                    "Missing attribute in the ApplicationServerConf.xml: OneClickPrint.Manager." + _ModuleName + ".Order");
            }
            if (_Label == null)
            {
                DbC.Fail(
                    this,
                    "Missing attribute in the ApplicationServerConf.xml: OneClickPrint.Manager." + _ModuleName + ".Label");
            }
            if (_Help == null)
            {
                DbC.Fail(
                    this,
                    "Missing attribute in the ApplicationServerConf.xml: OneClickPrint.Manager." + _ModuleName + ".Help");
            }
        }
    }
}
