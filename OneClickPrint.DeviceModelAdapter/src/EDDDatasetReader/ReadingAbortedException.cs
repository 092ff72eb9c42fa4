/*
 * Exception for an aborted reading process, marked as an expected classification rather than an
 * unexpected failure.
 */
using System;

using CoDIA.Infrastructure.Exceptions;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
    [Serializable]
    class ReadingAbortedException : CoDIAException
    {
        internal ReadingAbortedException()
            : base(ExceptionClassification.Expected, "The reading process has been aborted.")
        { }
    }
}
