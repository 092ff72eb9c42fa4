/*
 * Reads the print module's settings once, in the constructor, from a dictionary of string values
 * and exposes them as read-only properties. OfflinePrint, OnlinePrint and ParametersCount are
 * required: each must be present and a string, or a DbC check fails. The first two become menu
 * references. Optional attributes switch the three IsPrintable overrides, create a block-transfer
 * configuration and set the two ft/in display units. Optional attributes that are absent or empty
 * keep their defaults, which are false or null.
 */
using System;
using System.Collections;

using CoDIA.BasicDataTypes;
using CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.RequestIdentifiers;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers
{
  internal class ConfigurationManager
  {
    #region Private fields

    private DataObjectReferenceValue offlineParametersMenu = null;
    private DataObjectReferenceValue onlineParametersMenu = null;
    #endregion

    #region Constructors

    public ConfigurationManager(IDictionary moduleConfiguration, IModuleConfigAccess config)
    {
      DbC.RequireParameterNotNull(this, moduleConfiguration);
      DbC.Require(this, moduleConfiguration.Contains("OfflinePrint"), "Module attribute \"OfflinePrint\" not defined.");
      DbC.Require(this, moduleConfiguration.Contains("OnlinePrint"), "Module attribute \"OnlinePrint\" not defined.");
      DbC.Require(this, moduleConfiguration.Contains("ParametersCount"), "Module attribute \"ParametersCount\" not defined.");

      // The as-cast turns a non-string value into null, which then fails the Require below.
      string value = moduleConfiguration["OfflinePrint"] as string;
      DbC.Require(this, value != null, "Invalid value of module configuration attribute: OfflinePrint");
      this.offlineParametersMenu = new DataObjectReferenceValue(value);

      value = moduleConfiguration["OnlinePrint"] as string;
      DbC.Require(this, value != null, "Invalid value of module configuration attribute: OnlinePrint");
      this.onlineParametersMenu = new DataObjectReferenceValue(value);

      // Only the presence and string type of ParametersCount are checked here; its text is not
      // parsed.
      value = moduleConfiguration["ParametersCount"] as string;
      DbC.Require(this, value != null, "Invalid value of module configuration attribute: ParametersCount");

      // Defaults applied before the optional attributes are examined.
      this.OverrideIsPrintableForMenu = false;
      this.OverrideIsPrintableForVariable = false;
      this.OverrideIsPrintableForMenuItems = false;
      this.ParameterBlockDataTransferConfiguration = null;

      string optionalModuleConfigValue;
      string attribName = "OverrideIsPrintableForMenu";
      if (moduleConfiguration.Contains(attribName))
      {
        optionalModuleConfigValue = moduleConfiguration[attribName] as string;
        // Compared after ToUpper, so "true" or "True" give true, and any other text gives false.
        this.OverrideIsPrintableForMenu = (optionalModuleConfigValue.ToUpper() == "TRUE") ;
      }

      // The key is plural, OverrideIsPrintableForVariables, while the property name is singular.
      attribName = "OverrideIsPrintableForVariables";
      if (moduleConfiguration.Contains(attribName))
      {
        optionalModuleConfigValue = moduleConfiguration[attribName] as string;
        this.OverrideIsPrintableForVariable = (optionalModuleConfigValue.ToUpper() == "TRUE");
      }

      attribName = "OverrideIsPrintableForMenuItems";
      if (moduleConfiguration.Contains(attribName))
      {
        optionalModuleConfigValue = moduleConfiguration[attribName] as string;
        this.OverrideIsPrintableForMenuItems = (optionalModuleConfigValue.ToUpper() == "TRUE");
      }

      attribName = "UploadWithBlockDataTransfer";
      if (moduleConfiguration.Contains(attribName))
      {
        optionalModuleConfigValue = moduleConfiguration[attribName] as string;
        // An absent or empty value leaves ParameterBlockDataTransferConfiguration null.
        if (!string.IsNullOrEmpty(optionalModuleConfigValue))
        {
          ParameterBlockDataTransferConfiguration = new ParameterBlockDataTransferConfiguration(optionalModuleConfigValue);
        }
      }

      attribName = "UnitForDisplay_ft_in_8";
      if (moduleConfiguration.Contains(attribName))
      {
        optionalModuleConfigValue = moduleConfiguration[attribName] as string;
        // UnitInch8 stays null unless a non-empty value is given; UnitInch16 below follows the
        // same rule.
        if (!string.IsNullOrEmpty(optionalModuleConfigValue))
        {
          UnitInch8 = optionalModuleConfigValue;
        }
      }

      attribName = "UnitForDisplay_ft_in_16";
      if (moduleConfiguration.Contains(attribName))
      {
        optionalModuleConfigValue = moduleConfiguration[attribName] as string;
        if (!string.IsNullOrEmpty(optionalModuleConfigValue))
        {
          UnitInch16 = optionalModuleConfigValue;
        }
      }
    }

    #endregion

    #region Internal Properties

    /// <summary>
    /// Both menu references are set only in the constructor and are never null afterwards, because
    /// construction fails first.
    /// </summary>
    internal DataObjectReferenceValue OfflineParametersMenu
    {
      get
      {
        return this.offlineParametersMenu;
      }
    }

    internal DataObjectReferenceValue OnlineParametersMenu
    {
      get
      {
        return this.onlineParametersMenu;
      }
    }

    #endregion

    #region Public properties

    public bool OverrideIsPrintableForMenu
    {
      get;
      private set;
    }

    public bool OverrideIsPrintableForVariable
    {
      get;
      private set;
    }

    public bool OverrideIsPrintableForMenuItems
    {
      get;
      private set;
    }

    public ParameterBlockDataTransferConfiguration ParameterBlockDataTransferConfiguration { get; private set; }

    public string UnitInch8
    {
      get; private set; }

    public string UnitInch16
    {
      get; private set;
    }

    #endregion
  }
}
