using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
    /// <summary>
    /// Helper class to track single fields of a dataset.
    /// </summary>
    class DataFieldInformation
    {
        #region [ Constructors ]

        public DataFieldInformation(int fieldIndex)
        {
            FieldIndex = fieldIndex;
        }

        #endregion Constructors

        #region [ Properties ]

        /// <summary>
        /// Index of the represented field in the dataset.
        /// </summary>
        internal int FieldIndex { get; private set; }

        /// <summary>
        /// Number of errors being caught while reading from this field.
        /// </summary>
        internal int ReadingErrorsCounter
        {
            get { return _readingErrorsCounter; }
            set
            {
                DbC.Require(this, value >= 0, "Value must be equal or above as zero.");

                _readingErrorsCounter = value;
            }
        }

        #endregion Properties

        #region [ Members ]

        private int _readingErrorsCounter;

        #endregion Members
    }
}
