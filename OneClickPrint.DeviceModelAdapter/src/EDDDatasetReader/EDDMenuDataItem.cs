/*
 * Gathers printing information for one EDD menu through a small state machine driven by read
 * responses. The constructor queues only the Flags field. When the Flags response arrives,
 * ParseInformation either marks the menu Ready (not printable) or queues Items and Label. The
 * Items response registers a child reference for each valid, non-duplicated menu or parameter
 * entry and for each printable string entry without visibility selectors, keeping one printable
 * flag per child. Once Flags, Items and Label have all been received, the state becomes Ready and
 * SetReadyState is called. RemoveEmptyMenus later walks the child items bottom-up and clears
 * IsPrintable on menus without printable children.
 */
using System;
using System.Collections;

using CoDIA;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.RequestIdentifiers;
using CoDIA.Services.Application.DataAccess;
using DataAccessService = CoDIA.Services.Application.DataAccess.DataAccessService;

using CoDIA.BasicDataTypes;
using CoDIA.Extension.DataTypes;
using CoDIA.Extension.EDDDataTypes;
using CoDIA.Extension.EDDDataTypes.List;
using CoDIA.Extension.EDDDataTypes.ListItem;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
  /// <summary>
  /// Represents various information about menu data contained within a Dataset.
  /// </summary>
  public class EDDMenuDataItem : DataItemInformation
  {
    #region Private constant fields

    /// <summary>
    /// Bit values are ORed into dataFieldsReadyStatus as responses arrive, so AllDataFields (0x07)
    /// means all three fields were received. The same values, cast to int, serve as the field
    /// indices registered with the base class.
    /// </summary>
    [Flags]
    private enum EDDMenuDataFields
    {
      None = 0x00,
      Items = 0x01,
      Label = 0x02,
      Flags = 0x04,

      AllDataFields = Items | Label | Flags
    }


    /// <summary>
    /// Nothing means waiting for Flags. IsPrintableEvaluationCompleted means Items and Label are
    /// queued. Ready means no more responses are expected.
    /// </summary>
    private enum EDDMenuReadingState
    {
      Nothing,
      IsPrintableEvaluationCompleted,
      Ready
    }

    #endregion

    #region Private fields

    private readonly BooleanValue validity;
    private readonly EDDMenu eddMenuObject;
    /// <summary>
    /// Null until Items is parsed. During parsing it holds one flag per raw list entry; afterwards
    /// it holds one flag per child reference added.
    /// </summary>
    private bool[] isPrintableFlags;
    private string label;
    private EDDMenuReadingState readingState;
    private EDDMenuDataFields dataFieldsReadyStatus;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="EDDMenuDataItem"/> class.
    /// </summary>
    /// <param name="resourceManager">contains logic to extract localized strings.</param>
    /// <param name="clientReferenceFactory">factory to store reference to 'clientReferences' type.</param>
    /// <param name="menuObject">a reference to <see cref="EDDMenu"/> instance.</param>
    /// <param name="dataFlags">flags of the data object the data item represents</param>
    public EDDMenuDataItem(IResourceManager resourceManager, RequestIdentifierFactory clientReferenceFactory, EDDMenu menuObject, IBasicDataObjectFlagsValue dataFlags)
      : base(resourceManager, clientReferenceFactory, false)
    {
      DbC.RequireParameterNotNull(this, menuObject);
      this.label = null;
      this.validity = null;
      this.readingState = EDDMenuReadingState.Nothing;
      this.eddMenuObject = menuObject;
      this.dataFieldsReadyStatus = EDDMenuDataFields.None;

      DbC.Require(this, dataFlags is DataObjectFlagsValue, "DataObjectFlagsValue expected for menu flags");

      // Initial value from the caller's flags; it is overwritten when the Flags field response is
      // parsed.
      this.IsPrintable = (dataFlags as DataObjectFlagsValue).IsPrintable;

      // Only Flags is requested up front; Items and Label are requested only if the menu turns out
      // printable.
      this.AddFieldForReading(EDDMenuDataFields.Flags, menuObject.Flags);

      // The name is the first label string, or empty when the label array is empty.
      this.Name = ExtractName(menuObject);
     }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the item name.
    /// </summary>
    public string Name
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is valid.
    /// </summary>
    /// <value>true if this instance is valid; otherwise, false.</value>
    public bool IsValid
    {
      get
      {
        DbC.Require(this, this.validity != null, "The Validity data field was not initialized yet.");
        return this.validity.Value;
      }
    }
    
    /// <summary>
    /// Gets the label of the menu.
    /// </summary>
    /// <value>the label, or an empty string if the label was not read.</value>
    public string Label
    {
      get
      {
        // Stays empty until a Label response carrying a LocalizedStringValue has been parsed.
        string result = string.Empty;
        if(this.label != null)
        {
          result = this.label;
        }
        return result;
      }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Determines whether the item on the specified index is printable.
    /// </summary>
    /// <param name="index">The index of the item to examine.</param>
    /// <returns>
    /// 	<c>true</c> if the item is printable; otherwise, <c>false</c>.
    /// </returns>
    public bool IsItemPrintable(int index)
    {
      // The meaning of index depends on timing: inside the Items loop it is a raw list position,
      // and after parsing it is a child position.
      MenuItemsList.CheckIfIndexNotOutOfRange(this, index, this.isPrintableFlags, true);
      return this.isPrintableFlags[index];
    }

    /// <summary>
    /// Parses the information.
    /// </summary>
    /// <param name="clientReference"></param>
    /// <param name="readResponseData">The read response data which contains the information for the data.</param>
    public override void ParseInformation(int clientReference, DataAccessService.ReadResponseData readResponseData)
    {
      CoDIAValue dataValue = readResponseData.Value;
      // The field is recovered from the index it was registered under when queued.
      EDDMenuDataFields dataField = (EDDMenuDataFields)this.GetIndexByClientReference(clientReference);

      // Flags may only arrive first. Items and Label may only arrive after Flags showed the menu
      // printable, so a response for a Ready menu fails here.
      DbC.Require(this, (dataField == EDDMenuDataFields.Flags && readingState == EDDMenuReadingState.Nothing) ||
                  (dataField == EDDMenuDataFields.Label && readingState == EDDMenuReadingState.IsPrintableEvaluationCompleted) ||
                  (dataField == EDDMenuDataFields.Items && readingState == EDDMenuReadingState.IsPrintableEvaluationCompleted),
                  "Invalid reading state. Check internal state machine");

      bool readingFinishedWithErrors = false;
      // Only when ProcessReadingResult returns true is the field parsed and marked received.
      // Otherwise only the Ready check below runs.
      if (ProcessReadingResult(clientReference, dataValue))
      {
        if (this.IsReadingFinishedWithErrors(clientReference))
        {
          readingFinishedWithErrors = true;
        }

        switch (dataField)
        {
          case EDDMenuDataFields.Flags:

            DataObjectFlagsValue dataFlags = readResponseData.Flags as DataObjectFlagsValue;
            // On an error response the type assertion is skipped, and missing flags then count as
            // not printable.
            if (!readingFinishedWithErrors)
            {
              DbC.Assert(this, dataFlags != null, "Expected that received flags id type of 'DataObjectFlagsValue'");
            }
            this.IsPrintable = (dataFlags != null) && dataFlags.IsPrintable;
            // A non-printable menu goes straight to Ready, and Items and Label are never
            // requested.
            if (this.IsPrintable == false)
            {
              this.readingState = EDDMenuReadingState.Ready;
            }
            else
            {
              // Ready is reached later through RemoveFieldForReading, once Flags, Items and Label
              // have all been ORed into dataFieldsReadyStatus.
              AddFieldForReading(EDDMenuDataFields.Items, this.eddMenuObject.Items);
              AddFieldForReading(EDDMenuDataFields.Label, this.eddMenuObject.Label);
              this.readingState = EDDMenuReadingState.IsPrintableEvaluationCompleted;
            }

            break;

          case EDDMenuDataFields.Items:

            if (!readingFinishedWithErrors)
            {
              DbC.Assert(this, dataValue is MenuItemsList, "It is expected that received Items field must be of the MenuItemsList type.");
            }
            else
            {
              // An error response is treated as an empty list, which adds no children and leaves
              // an empty flag array.
              dataValue = new MenuItemsList();
            }

            MenuItemsList menuItemsList = dataValue as MenuItemsList;
            this.isPrintableFlags = menuItemsList.GetIsPrintableFlags();
            ArrayList parameterReferencesForReading = new ArrayList();
            MenuListItem[] parameterList = menuItemsList.GetCompleteList();
            bool[] validities = menuItemsList.GetValidities();
            // validities and isPrintableFlags are indexed in parallel with parameterList. Null or
            // invalid entries are skipped without adding a flag.
            for (int items = 0; items < parameterList.Length; items++)
            {
              MenuListItem menuListItem = parameterList[items];
              if (menuListItem == null)
              {
                Log.Error(this, string.Format("Unknown item found in MenuListItem {0} at index {1}", menuItemsList, items));
                continue;
              }
              if (validities[items] == false)
              {
                //invalid item - to be skipped
                continue;
              }
              if (menuListItem is MenuMenuListItem || menuListItem is ParameterMenuListItem)
              {
                ComplexMenuListItem complexMenuListItem = menuListItem as ComplexMenuListItem;
                MenuListItemAttribute menuListItemAttributes = complexMenuListItem.Attributes;

                // Entries with the Duplicate attribute add neither a child reference nor a flag.
                if ((menuListItemAttributes & MenuListItemAttribute.Duplicate) == 0)
                {
                  // i.e. the pointing is not duplicated; duplicated pointings are not readable
                  base.AddChildDataReference(new DataReference(complexMenuListItem.Name, (int)EDDContainerType.Menu));
                  // One flag is appended per child added, keeping flags aligned with children.
                  // Example: raw [printable menu A, invalid B, printable string C without
                  // selectors] gives children A and C with flags [true, true].
                  parameterReferencesForReading.Add(this.isPrintableFlags[items]);
                }
              }

              if (menuListItem is StringMenuListItem)
              {
                // Here isPrintableFlags still holds the raw per-entry flags, because it is only
                // replaced after the loop.
                if (this.IsItemPrintable(items) == true)
                {
                  StringMenuListItem stringMenuListItem = menuListItem as StringMenuListItem;
                  // Only string entries with no visibility-selecting parameters are referenced.
                  // They are referenced in the StringLiterals container under their localized
                  // text.
                  bool addToReading = (stringMenuListItem.ParameterSelectedForVisibility.Length == 0);
                  if (addToReading == true)
                  {
                    base.AddChildDataReference(new DataReference(new DataObjectReferenceValue(ResourceManager.GetString(stringMenuListItem.Text)),
                                                                 (int)EDDContainerType.StringLiterals));
                    parameterReferencesForReading.Add(this.isPrintableFlags[items]);
                  }
                }
              }
            }

            // Replaces the raw flags with the per-child flags collected above.
            this.isPrintableFlags = (bool[])parameterReferencesForReading.ToArray(typeof(bool));
            break;

          case EDDMenuDataFields.Label:

            if (readingFinishedWithErrors == false)
            {
              DbC.Assert(this, dataValue is LocalizedStringValue, "It is expected that received Label field must be of the LocalizedStringValue type.");
            }

            LocalizedStringValue labelStringValue = dataValue as LocalizedStringValue;
            // A non-localized or missing value leaves label null, so Label keeps returning an
            // empty string.
            if (labelStringValue != null)
            {
              this.label = ResourceManager.GetString(labelStringValue.Value);
            }
            break;

          default:
            DbC.Fail(this, "Unknown data field found.");
            break;
        }
        // Marks the field received, which may switch the state to Ready, and releases its base
        // registration.
        RemoveFieldForReading(dataField, clientReference);
      }

      // Checked even when the response was not processed, so a menu made Ready by its Flags field
      // is completed here.
      if (readingState == EDDMenuReadingState.Ready)
      {
        SetReadyState();
      }

    }

    /// <summary>
    /// Removes all child menus that don't contain any printable variables or menus.
    /// </summary>
    public void RemoveEmptyMenus()
    {
      // Each child menu is pruned first, so its IsPrintable reflects its own subtree before being
      // counted. Example: children [empty submenu, non-printable variable] yield a count of 0, so
      // this menu becomes non-printable. The method never sets IsPrintable to true, and a menu
      // with no children always ends up non-printable.
      DataItemInformation[] childs = this.ChildDataItems;

      int printableChildCount = 0;
      foreach (DataItemInformation childDataItem in childs)
      {
        EDDMenuDataItem eddChildDataItem = childDataItem as EDDMenuDataItem;
        if (eddChildDataItem != null)
        {
          eddChildDataItem.RemoveEmptyMenus();
        }

        if (childDataItem == null)
        {
          continue;
        }

        if (childDataItem.IsPrintable == true)
        {
          printableChildCount++;
        }
      }

      if (printableChildCount == 0)
      {
        this.IsPrintable = false;
      }
    }

    #endregion

    #region Private methods

    private string ExtractName(EDDMenu menuObject)
    {
      // Label.Value is a string array; only its first element is used.
      string[] menuLabels = menuObject.Label.Value;
      string menuName = string.Empty;
      if ((menuLabels.Length >= 1))
      {
        menuName = menuLabels[0];
      }
      return menuName;
    }

    private void AddFieldForReading(EDDMenuDataFields dataField, DataObjectReferenceValue dataRefValue)
    {
      base.AddFieldForReading((int)dataField, dataRefValue);
    }

    private void RemoveFieldForReading(EDDMenuDataFields dataField, int clientReference)
    {
      // The flag is ORed in before the base removal, so the Ready transition is decided on the
      // updated set.
      this.dataFieldsReadyStatus |= dataField;
      if (this.dataFieldsReadyStatus == EDDMenuDataFields.AllDataFields)
      {
        readingState = EDDMenuReadingState.Ready;
      }

      base.RemoveFieldForReading((int)dataField, clientReference);
    }
    #endregion
  }
}
