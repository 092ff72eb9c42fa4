using CoDIA.Infrastructure.Exceptions;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
  /// <summary>
  /// This exception is used to notify that the reading of an EDD dataset has been canceled.
  /// </summary>
  [System.Serializable()]
  internal class ReadingCanceledException: CoDIAException
  {
    /// <summary>
    /// The constructor of the ReadingCanceledException class.
    /// </summary>
    internal ReadingCanceledException() :
      base(ExceptionClassification.ReadingResult, "The reading process was canceled.")
    {
    }
  }
}
