namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
    public enum DataFieldType
    {
        MenuParameter = 0,  // menus and parameter
        String              // string value
    }
}
