/*
 * Builds the printable text for one EDD variable. The variable's fields are read through the read
 * queue inherited from DataItemInformation. The constructor queues only the Flags field. When that
 * response arrives, ParseInformation decides whether the variable is printable and, unless reading
 * is deferred, queues Unit, Label, Value and the fields that belong to the variable's subtype.
 * Each answered field sets its bit in dataFieldsReadyStatus, and once the needed bits are all set
 * the state becomes Ready, the text is formatted and SetReadyState is called. As an alternative, a
 * caller can take the references from GetAllInformationReferences, read them elsewhere and pass
 * the results, in the same order, to SetAllInformation.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
    using CoDIA.BasicDataTypes;
    using CoDIA.Extension.DataTypes;
    using CoDIA.Extension.EDDDataTypes;
    using CoDIA.Extension.EDDDataTypes.EDDDataTypes;
    using CoDIA.Extension.EDDDataTypes.List;
    using CoDIA.Extension.EDDDataTypes.ListItem;
    using CoDIA.Infrastructure;
    using CoDIA.Infrastructure.DesignByContract;
    using CoDIA.Infrastructure.Localization;
    using CoDIA.Infrastructure.RequestIdentifiers;
    using CoDIA.Services.Application.DataAccess;
    using DataAccessService = CoDIA.Services.Application.DataAccess.DataAccessService;
    using System;
    using System.Text;

    /// <summary>
    /// Defines data item read from an EDD variable.
    /// </summary>
    public class EDDVariableDataItem : DataItemInformation
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EDDVariableDataItem" /> class.
        /// </summary>
        /// <param name="resourceManager">Resource manager object.</param>
        /// <param name="clientReferenceFactory">The client reference factory.</param>
        /// <param name="variableObject">The variable object.</param>
        /// <param name="readLater">The variable will be read later.</param>
        /// <param name="unit_inch8">Unit inch/8</param>
        /// <param name="unit_inch16">Unit inch/16</param>
        public EDDVariableDataItem(IResourceManager resourceManager, RequestIdentifierFactory clientReferenceFactory, EDDVariable variableObject, bool readLater, string unit_inch8, string unit_inch16)
            : base(resourceManager, clientReferenceFactory, true)
        {
            // Check input parameters
            DbC.RequireParameterNotNull(this, variableObject);

            // Initialize local fields
            this.label = null;
            this.value = null;
            // stringValue starts empty rather than null, so StringValue returns an empty string
            // before any formatting has happened.
            this.stringValue = string.Empty;
            this.unit = null;
            this.scalingFactor = null;
            this.displayFormat = null;
            this.enumerationList = null;
            // These two unit strings are compared with the localized unit text. A match switches
            // the value to inch-fraction formatting in CreateStringValue and blanks the Unit
            // property.
            this.unitInch8 = unit_inch8;
            this.unitInch16 = unit_inch16;

            // Initialize state machine
            this.readingState = EDDVariableReadingState.Nothing;
            this.eddVariableObject = variableObject;
            // No field counts as answered yet. RemoveFieldForReading ORs in one bit per response,
            // and preset bits are added for fields that the variable's subtype does not have.
            this.dataFieldsReadyStatus = EDDVariableDataFields.None;
            this.readLater = readLater;

            // Add field for evaluating printable status
            this.AddFieldForReading(EDDVariableDataFields.Flags, variableObject.Flags);

            // Name is built once from the label parts held by the variable object, not from the
            // localized label that is read later.
            this.Name = this.ExtractName(variableObject);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label
        {
            get
            {
                // Returns an empty string, never null, while the Label response has not been
                // processed.
                string result = string.Empty;

                if (this.label != null)
                {
                    result = this.label;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        /// <value>The unit.</value>
        public string Unit
        {
            get
            {
                string result = string.Empty;

                if (this.unit != null)
                {
                    result = this.unit;
                    // An inch unit is hidden, because values in those units are printed with the
                    // inch helpers and carry their own notation. Any other unit text is returned
                    // unchanged.
                    if (unit == this.unitInch16 || unit == this.unitInch8)
                    {
                        result = string.Empty;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public CoDIAValue Value
        {
            get
            {
                // Stays null until the Value field has been read or injected through
                // SetAllInformation.
                CoDIAValue result = null;

                if (this.value != (ServiceParameterBase)null)
                {
                    result = this.value;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the string value.
        /// </summary>
        /// <value>The string value.</value>
        public string StringValue
        {
            get
            {
                string result = string.Empty;

                if (this.stringValue != null)
                {
                    // The null check means callers always get a string, empty until
                    // CreateStringValue has run.
                    result = this.stringValue.ToString();
                }

                return result;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// This method is called when some data are read from the device.
        /// </summary>
        /// <param name="clientReference">Client reference identifying response.</param>
        /// <param name="readResponseData">Response data.</param>
        public override void ParseInformation(int clientReference, DataAccessService.ReadResponseData readResponseData)
        {
            CoDIAValue value = readResponseData.Value;
            bool stopReading = false;

            // Identify field for which the reading is caused.
            EDDVariableDataFields dataField = (EDDVariableDataFields)this.GetIndexByClientReference(clientReference);

            // If reading state is incorrect, assert
            bool readingStateCheck =
                ((dataField == EDDVariableDataFields.Flags && this.readingState == EDDVariableReadingState.Nothing) ||
                (((dataField & (EDDVariableDataFields.AllDataFieldsWithoutFlags)) > EDDVariableDataFields.None) &&
                this.readingState == EDDVariableReadingState.IsPrintableEvaluationCompleted));

            DbC.Require(this, readingStateCheck, "Invalid reading state. Check internal state machine");

            // It evaluate reading status
            if (this.ProcessReadingResult(clientReference, value))
            {
                // Some checks are done only if this preparation wasn't finished before.
                if (this.IsReadingFinishedWithErrors(clientReference))
                {
                    // Once the base class reports the reading finished with errors, the type
                    // asserts in the cases below are skipped. The as-casts then store null instead
                    // of failing on an unexpected value.
                    stopReading = true;
                }

                // Process read data
                switch (dataField)
                {
                    case EDDVariableDataFields.Flags:
                        // If Flags is not a DataObjectFlagsValue, IsPrintable keeps whatever value
                        // it had before and the decision below uses that value.
                        DataObjectFlagsValue flagsValue = readResponseData.Flags as DataObjectFlagsValue;

                        if (flagsValue != (ServiceParameterBase)null)
                        {
                            this.IsPrintable = flagsValue.IsPrintable;
                            // A not-applicable variable is treated as not printable even if its
                            // printable flag is set.
                            if (flagsValue.IsNotApplicable == true)
                            {
                                this.IsPrintable = false;
                            }
                        }

                        // If variable is not printable => change state and don't read additional data.
                        if (this.IsPrintable == false)
                        {
                            // Nothing more is queued for a non-printable variable, so it goes
                            // straight to Ready and no text is formatted for it.
                            this.readingState = EDDVariableReadingState.Ready;
                        }
                        else
                        {
                            // Change state
                            this.readingState = EDDVariableReadingState.IsPrintableEvaluationCompleted;

                            // If variable object should be read later, then all data fields will be read later.
                            // Otherwise it is necessary to read all fields from EDD variable object.
                            if (readLater == false)
                            {
                                // With readLater false, every remaining field is queued now. For a
                                // plain variable the queued bits Unit, Label and Value (64+4+1)
                                // plus Flags (2) and the preset bits 16+8+32 add up to 127, which
                                // is AllDataFields.
                                this.AddFieldForReading(EDDVariableDataFields.Unit, this.eddVariableObject.Unit);
                                this.AddFieldForReading(EDDVariableDataFields.Label, this.eddVariableObject.Label);
                                this.AddFieldForReading(EDDVariableDataFields.Value, this.eddVariableObject.Value);

                                //Not all variable objects have these fields.
                                if (this.eddVariableObject is ArithmeticEDDVariable)
                                {
                                    ArithmeticEDDVariable arithmeticObject = this.eddVariableObject as ArithmeticEDDVariable;
                                    this.AddFieldForReading(EDDVariableDataFields.DisplayFormat, arithmeticObject.DISPLAY_FORMAT);
                                    this.AddFieldForReading(EDDVariableDataFields.ScalingFactor, arithmeticObject.SCALING_FACTOR);
                                }
                                else
                                {
                                    // Fields that a subtype lacks are marked ready right away.
                                    // Without this, AllDataFields could never be reached and the
                                    // state would never become Ready.
                                    this.dataFieldsReadyStatus |= EDDVariableDataFields.DisplayFormat;
                                    this.dataFieldsReadyStatus |= EDDVariableDataFields.ScalingFactor;
                                }

                                if (this.eddVariableObject is EnumerationEDDVariable)
                                {
                                    EnumerationEDDVariable enumObject = this.eddVariableObject as EnumerationEDDVariable;
                                    this.AddFieldForReading(EDDVariableDataFields.EnumerationList, enumObject.EnumList);
                                }
                                else
                                {
                                    // Same reasoning as for DisplayFormat and ScalingFactor:
                                    // non-enumeration variables never receive an EnumerationList
                                    // response.
                                    this.dataFieldsReadyStatus |= EDDVariableDataFields.EnumerationList;
                                }
                            }
                        }

                        break;
                    case EDDVariableDataFields.Unit:
                        if (stopReading == false)
                        {
                            // Unit and Label arrive as localized keys that are resolved to display
                            // text through the resource manager.
                            DbC.Assert(this, value is LocalizedStringValue, "It is expected that received Unit field must be of the LocalizedStringValue type.");
                        }
                        LocalizedStringValue localizedStringUnit = value as LocalizedStringValue;
                        if (localizedStringUnit != (ServiceParameterBase)null)
                        {
                            // The unit is stored as resolved text. That is why it is compared with
                            // unitInch8 and unitInch16, which are plain strings.
                            this.unit = this.ResourceManager.GetString(localizedStringUnit.Value);
                        }
                        break;
                    case EDDVariableDataFields.Label:
                        if (stopReading == false)
                        {
                            DbC.Assert(this, value is LocalizedStringValue, "It is expected that received Label field must be of the LocalizedStringValue type.");
                        }
                        LocalizedStringValue localizedStringLabel = value as LocalizedStringValue;
                        if (localizedStringLabel != (ServiceParameterBase)null)
                        {
                            this.label = this.ResourceManager.GetString(localizedStringLabel.Value);
                        }
                        break;
                    case EDDVariableDataFields.Value:
                        if (stopReading == false)
                        {
                            // The value is stored even if it is null. CreateStringValue then
                            // produces an empty string for a non-enumeration variable.
                            DbC.Assert(this, value != (ServiceParameterBase)null, "It is expected that received Value field must be not null.");
                        }
                        this.value = value;
                        break;
                    case EDDVariableDataFields.DisplayFormat:
                        if (stopReading == false)
                        {
                            DbC.Assert(this, value is StringValue, "It is expected that received DisplayFormat field must be of the StringValue type.");
                        }
                        this.displayFormat = value as StringValue;
                        break;
                    case EDDVariableDataFields.ScalingFactor:
                        if (stopReading == false)
                        {
                            DbC.Assert(this, value is EDDScalingFactor, "It is expected that received ScalingFactor field must be of the EDDScalingFactor type.");
                        }
                        // A wrongly typed response becomes null here, and CreateStringValue then
                        // skips scaling.
                        this.scalingFactor = value as EDDScalingFactor;
                        break;
                    case EDDVariableDataFields.EnumerationList:
                        if (stopReading == false)
                        {
                            DbC.Assert(this, value is EnumItemsList || value is BitEnumItemsList, "It is expected that received EnumerationList field must be of the BitEnumItemsList or EnumItemsList type.");
                        }
                        // Both EnumItemsList and BitEnumItemsList are kept under the common
                        // EDDListType. FormatEnumerationValue tells them apart again.
                        this.enumerationList = value as EDDListType;
                        break;
                    default:
                        // Any field index outside the known flags points to a client reference
                        // that was not queued by this class.
                        DbC.Fail(this, "Unknown data field found.");
                        break;
                }

                // Remove reading dependency from the queue
                this.RemoveFieldForReading(dataField, clientReference);
            }

            // Check if the data are ready 
            if (this.readingState == EDDVariableReadingState.Ready)
            {
                // This check also runs when ProcessReadingResult returns false. Text is only built
                // for printable variables, but SetReadyState is called either way.
                if (this.IsPrintable)
                {
                    this.CreateStringValue();
                }

                this.SetReadyState();
            }
        }

        /// <summary>
        /// Gets information about read references.
        /// </summary>
        /// <returns>Array of links. Links are sorted the same way as are stored in variables.</returns>
        public string[] GetAllInformationReferences()
        {
            // The array layout must match the index checks in SetAllInformation: Value, Label,
            // Unit, then DisplayFormat and ScalingFactor for arithmetic variables or EnumList for
            // enumeration variables.
            DbC.RequireParameterNotNull(this, this.eddVariableObject);

            string[] retValue;

            if (this.eddVariableObject is ArithmeticEDDVariable)
            {
                // The length depends on subtype: 5 for arithmetic, 4 for enumeration and 3
                // otherwise. This is the same count that SetAllInformation requires.
                retValue = new string[5];
            }
            else if (this.eddVariableObject is EnumerationEDDVariable)
            {
                retValue = new string[4];
            }
            else
            {
                retValue = new string[3];
            }

            // The entries are the string forms of the data object references, in a different order
            // from the one ParseInformation queues them in.
            retValue[0] = this.eddVariableObject.Value.ToString();
            retValue[1] = this.eddVariableObject.Label.ToString();
            retValue[2] = this.eddVariableObject.Unit.ToString();

            if (this.eddVariableObject is ArithmeticEDDVariable)
            {
                retValue[3] = (this.eddVariableObject as ArithmeticEDDVariable).DISPLAY_FORMAT.ToString();
                retValue[4] = (this.eddVariableObject as ArithmeticEDDVariable).SCALING_FACTOR.ToString();
            }

            if (this.eddVariableObject is EnumerationEDDVariable)
            {
                retValue[3] = (this.eddVariableObject as EnumerationEDDVariable).EnumList.ToString();
            }

            return retValue;
        }

        /// <summary>
        /// Sets the datafields like reading was done from device.
        /// </summary>
        /// <param name="values">Array of read values = ordered exactly as it is returned in the GetAllInformationReferences</param>
        public void SetAllInformation(CoDIAValue[] values)
        {
            // Fills the fields directly from values read elsewhere. The readingState and
            // dataFieldsReadyStatus are not touched and SetReadyState is not called.
            DbC.RequireParameterNotNull(this, values);

            if (this.eddVariableObject is ArithmeticEDDVariable)
            {
                // The length check uses the same subtype order as GetAllInformationReferences. An
                // arithmetic variable therefore needs exactly 5 values.
                DbC.Require(this, values.Length == 5, "5 values expected but got " + values.Length.ToString());
            }
            else if (this.eddVariableObject is EnumerationEDDVariable)
            {
                DbC.Require(this, values.Length == 4, "4 values expected but got " + values.Length.ToString());
            }
            else
            {
                DbC.Require(this, values.Length == 3, "3 values expected but got " + values.Length.ToString());
            }

            this.value = values[0];

            DbC.Assert(this, values[1] is LocalizedStringValue, "It is expected that received Label field must be of the LocalizedStringValue type.");
            LocalizedStringValue localizedStringLabel = values[1] as LocalizedStringValue;
            // Unlike ParseInformation, there is no null check after the cast, so a value of the
            // wrong type reaches GetString through a null reference.
            this.label = this.ResourceManager.GetString(localizedStringLabel.Value);

            DbC.Assert(this, values[2] is LocalizedStringValue, "It is expected that received Unit field must be of the LocalizedStringValue type.");
            LocalizedStringValue localizedStringUnit = values[2] as LocalizedStringValue;
            this.unit = this.ResourceManager.GetString(localizedStringUnit.Value);

            if (this.eddVariableObject is ArithmeticEDDVariable)
            {
                DbC.Assert(this, values[3] is StringValue, "It is expected that received DisplayFormat field must be of the StringValue type.");
                this.displayFormat = values[3] as StringValue;
                DbC.Assert(this, values[4] is EDDScalingFactor, "It is expected that received ScalingFactor field must be of the EDDScalingFactor type.");
                this.scalingFactor = values[4] as EDDScalingFactor;
            }

            if (this.eddVariableObject is EnumerationEDDVariable)
            {
                DbC.Assert(this, values[3] is EnumItemsList || values[3] is BitEnumItemsList, "It is expected that received EnumerationList field must be of the BitEnumItemsList or EnumItemsList type.");
                this.enumerationList = values[3] as EDDListType;
            }

            // IsPrintable comes from the Flags response processed earlier, so that response must
            // have been handled before this call for any text to be produced.
            if (this.IsPrintable == true)
            {
                this.CreateStringValue();
            }
        }

        /// <summary>
        /// Joins every label part except the last with dots. For example, parts A, B and C give
        /// "A.B". With fewer than two parts the name is an empty string.
        /// </summary>
        private string ExtractName(EDDVariable variableObject)
        {
            string[] names = variableObject.Label.Value;
            StringBuilder sb = new StringBuilder();

            if (names.Length >= 2)
            {
                sb.Append(names[0]);

                for (int i = 1; i < names.Length - 1; i++)
                {
                    sb.Append('.');
                    sb.Append(names[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Add the field for specified index to the queue of fields for reading
        /// </summary>
        /// <param name="dataField">Data field</param>
        /// <param name="dataRefValue">Data object reference value</param>
        private void AddFieldForReading(EDDVariableDataFields dataField, DataObjectReferenceValue dataRefValue)
        {
            // The enum flag value becomes the integer index under which the base class tracks the
            // read. GetIndexByClientReference returns it unchanged.
            base.AddFieldForReading((int)dataField, dataRefValue);
        }

        /// <summary>
        /// Remove the field for specified clientReference from the queue of fields for reading
        /// </summary>
        /// <param name="dataField">Data field</param>
        /// <param name="clientReference">Client reference to remove</param>
        private void RemoveFieldForReading(EDDVariableDataFields dataField, int clientReference)
        {
            // Evaluate reading status
            this.dataFieldsReadyStatus |= dataField;
            // With readLater false, all seven bits (127) are needed before the state becomes
            // Ready. With readLater true, only the Flags bit is needed, because no other fields
            // are queued in that case.
            if ((this.dataFieldsReadyStatus == EDDVariableDataFields.AllDataFields && this.readLater == false) ||
                (this.dataFieldsReadyStatus == EDDVariableDataFields.Flags && this.readLater == true))
            {
                this.readingState = EDDVariableReadingState.Ready;
            }

            // Remove the field from the reading queue
            base.RemoveFieldForReading((int)dataField, clientReference);
        }

        /// <summary>
        /// Creates the string.
        /// </summary>
        private void CreateStringValue()
        {
            // The order of precedence is enumeration text first, then the password mask, then the
            // formatted value. A null value leaves the result empty.
            string result = string.Empty;

            if (this.enumerationList != (ServiceParameterBase)null)
            {
                result = this.FormatEnumerationValue();
            }

            // Defense not to print unsupported values, e.g. password.
            else if (this.eddVariableObject is StringPasswordEDDVariable)
            {
                // The password value is never formatted. A fixed mask is printed instead.
                result = "****";
            }
            else
            {
                // Format data depending on value type
                if (this.value != (ServiceParameterBase)null)
                {
                    object valueBoxed;
                    // An EDDTime value is printed through its own ToString instead of its boxed
                    // value.
                    if (this.value is EDDTime)
                    {
                        valueBoxed = this.value.ToString();
                    }
                    else
                    {
                        valueBoxed = this.value.BoxedValue;
                    }

                    if (this.scalingFactor != (ServiceParameterBase)null)
                    {
                        // When a scaling factor object is present, valueBoxed is reset to the raw
                        // boxed value before the factor is considered.
                        valueBoxed = this.value.BoxedValue;
                        if (this.scalingFactor.UseScalingFactor == true)
                        {
                            try
                            {
                                // The result becomes a double. For example, a factor of 0.1
                                // applied to a raw 250 gives 25.0. A value that cannot be
                                // converted to double fails the contract check.
                                valueBoxed = this.scalingFactor.Value * Convert.ToDouble(valueBoxed);
                            }
                            catch (Exception e)
                            {
                                DbC.Fail(this, "Cannot apply scaling factor for specified value type. Original exception: " + e.Message);
                            }
                        }
                    }

                    // Inch formatting takes priority over displayFormat. It uses the unscaled
                    // Float or Double value, and other value types fall through to the branches
                    // below.
                    if (this.unit != null && (this.unit == this.unitInch8 || this.unit == this.unitInch16) &&
                        ((this.value is FloatValue || this.value is DoubleValue)))
                    {
                        double v = 0;
                        if (this.value is FloatValue)
                        {
                            v = (this.value as FloatValue).Value;
                        }
                        else if (this.value is DoubleValue)
                        {
                            v = (this.value as DoubleValue).Value;
                        }
                        if (this.unit == this.unitInch8)
                        {
                            result = ValueHelper.PrintInch8(v);
                        }
                        else
                        {
                            result = ValueHelper.PrintInch16(v);
                        }
                    }
                    else if (this.displayFormat != (ServiceParameterBase)null)
                    {
                        string format = this.displayFormat.Value;
                        if (format != string.Empty)
                        {
                            // The display format is stored without its leading percent sign, so
                            // the prefix is added to form a printf specification. For example,
                            // "6.2f" becomes "%6.2f". An empty format stays empty.
                            format = FormatPlaceHolderPrefix + format;
                        }
                        result = Infrastructure.StringFormatter.FormatAsPrintf(format, valueBoxed);
                    }
                    else
                    {
                        // With no format, the value's own ToString is used. This includes the
                        // double produced by scaling.
                        result = valueBoxed.ToString();
                    }
                }
            }

            this.stringValue = result;
        }

        /// <summary>
        /// Format the raw value as enumeration value
        /// </summary>
        /// <returns>Formatted value</returns>
        private string FormatEnumerationValue()
        {
            // A null value yields an empty string rather than the missing-value marker.
            string result = string.Empty;
            bool valueFound = false;

            // Get the enum value - index in the enum list
            uint index = 0;
            if (this.value != (ServiceParameterBase)null)
            {
                try
                {
                    // The variable's value is used as the enumeration key that selects the list
                    // items.
                    index = Convert.ToUInt32(this.value.BoxedValue);
                }
                catch (Exception e)
                {
                    DbC.Fail(this, "Cannot convert variable value to specified enumeration list item. Index is invalid. Original exception: " + e.Message);
                }

                result = string.Empty;
                if (this.enumerationList is BitEnumItemsList)
                {
                    BitEnumItemsList bitEnumList = this.enumerationList as BitEnumItemsList;
                    // For a bit enumeration, GetItems receives the whole value, and every returned
                    // item's localized description is appended followed by the separator.
                    IBitEnumListItem[] items = bitEnumList.GetItems(index);

                    foreach (IBitEnumListItem item in items)
                    {
                        result += this.ResourceManager.GetString(item.Description);
                        result += BitEnumValueSeparator;
                    }

                    valueFound = true;
                }
                // A bit enumeration list that has already been handled is skipped here, so at most
                // one branch contributes text.
                if (valueFound == false && this.enumerationList is EnumItemsList)
                {
                    EnumItemsList enumItemsList = this.enumerationList as EnumItemsList;
                    IEnumListItem[] items = enumItemsList.GetItems(index);

                    foreach (IEnumListItem item in items)
                    {
                        result += this.ResourceManager.GetString(item.Description);
                        result += BitEnumValueSeparator;
                    }

                    valueFound = true;
                }

                if (result != string.Empty)
                {
                    // Cuts off the trailing separator. For example, "Alarm, Warning, " becomes
                    // "Alarm, Warning".
                    result = result.Remove(result.Length - BitEnumValueSeparator.Length, BitEnumValueSeparator.Length);
                }
                else
                {
                    // When no list item matches the value, a fixed placeholder is printed instead
                    // of an empty cell.
                    result = EnumMissingValue;
                }

                // Reached only when the list is neither of the two supported list types.
                if (!valueFound)
                {
                    DbC.Fail(this, "Unsupported enumeration type is found. It is not possible to format value as enumeration member.");
                }
            }

            return result;
        }
        #endregion

        #region Enumerations
        /// <summary>
        /// Describes reading stage of the variable object 
        /// </summary>
        private enum EDDVariableReadingState
        {
            /// <summary>
            /// Nothing is ready
            /// </summary>
            Nothing = 0,
            /// <summary>
            /// IsPrintable evaluation done
            /// </summary>
            IsPrintableEvaluationCompleted = 1,
            /// <summary>
            /// Everything is ready
            /// </summary>
            Ready = 2,
        }
        #endregion

        #region Fields
        /// <summary>
        /// Prefix that turns the stored display format into a printf specification.
        /// </summary>
        private const string FormatPlaceHolderPrefix = "%";
        /// <summary>
        /// Used between item descriptions for both kinds of enumeration list.
        /// </summary>
        private const string BitEnumValueSeparator = ", ";
        private const string EnumMissingValue = "---";

        /// <summary>
        /// When true, only Flags is read from the device, and the other fields are expected through
        /// SetAllInformation.
        /// </summary>
        private readonly bool readLater;
        private readonly string unitInch8;
        private readonly string unitInch16;
        /// <summary>
        /// The variable whose subtype decides which fields exist, how many references are listed
        /// and how the value is formatted.
        /// </summary>
        private readonly EDDVariable eddVariableObject;
        private string label;
        private string unit;
        /// <summary>
        /// Moves from Nothing to IsPrintableEvaluationCompleted and then to Ready, or from Nothing
        /// directly to Ready when the variable is not printable.
        /// </summary>
        private EDDVariableReadingState readingState;
        private CoDIAValue value;
        private EDDScalingFactor scalingFactor;
        private StringValue displayFormat;
        private EDDListType enumerationList;
        private string stringValue;
        /// <summary>
        /// A bit set of answered or not-applicable fields that is compared with the combined flags
        /// below.
        /// </summary>
        private EDDVariableDataFields dataFieldsReadyStatus;

        /// <summary>
        /// Describes data fields
        /// </summary>
        [Flags]
        private enum EDDVariableDataFields
        {
            /// <summary>
            /// Each field has its own bit so that answered fields can be ORed together. The values
            /// also serve as the integer indexes of the read queue.
            /// </summary>
            None = 0,
            Label = 1,
            Flags = 2,
            Value = 4,
            ScalingFactor = 8,
            DisplayFormat = 16,
            EnumerationList = 32,
            Unit = 64,
            /// <summary>
            /// Fields that may only be read after printability is known. Used in the state check in
            /// ParseInformation.
            /// </summary>
            AllDataFieldsWithoutFlags = Label | Value | ScalingFactor | DisplayFormat | EnumerationList | Unit,
            /// <summary>
            /// All seven bits, 127 in total, which must all be set before a fully read variable
            /// becomes Ready.
            /// </summary>
            AllDataFields = Label | Flags | Value | ScalingFactor | DisplayFormat | EnumerationList | Unit,
            AllDataFieldsPBDT = Flags
        }
        #endregion
    }
}
