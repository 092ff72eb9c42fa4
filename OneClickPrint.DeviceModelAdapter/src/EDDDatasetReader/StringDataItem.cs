namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
    using System.Linq;
    using CoDIA.Infrastructure;
    using CoDIA.Infrastructure.DesignByContract;
    using CoDIA.Infrastructure.Localization;
    using CoDIA.Infrastructure.RequestIdentifiers;
    using CoDIA.Services.Application.DataAccess;
    using DataAccessService = CoDIA.Services.Application.DataAccess.DataAccessService;
    /// <summary>
    /// Defines fixed text data item.
    /// </summary>
    public class StringDataItem:DataItemInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringDataItem" /> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="position">Zero is the top of the block. Negative means above the top, positive means below. </param>
        /// <param name="printable">Specifies if header or footer should be printed.</param>
        public StringDataItem(string text, int position, bool printable)
        {
            // Check input parameters
            DbC.RequireParameterNotNull(this, text);

            // Initialize parameters
            this.Text = text;
            this.Position = position;

            this.IsPrintable = printable;

            this.SetReadyState();
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; private set; }
        /// <summary>
        /// Gets the position. Zero is the top of the block, negative means above the top, positive means below. 
        /// </summary>
        /// <value>The position.</value>
        public int Position { get; private set; }

        /// <summary>
        /// This method is called when some data are read from the device.
        /// </summary>
        /// <param name="clientReference">Client reference identifying response.</param>
        /// <param name="readResponseData">Response data.</param>
        public override void ParseInformation(int clientReference, DataAccessService.ReadResponseData readResponseData)
        {
            DbC.Fail(this,"ParseInformation is not used for StringDataItem");
        }
    }
}
