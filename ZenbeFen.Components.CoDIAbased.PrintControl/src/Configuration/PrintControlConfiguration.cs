/*
 * Holds print control settings that XmlSerializer maps to and from XML: file paths for the
 * template, input, transformation and output filter, the button's look and minimum size, and PDF,
 * conversion and debug options.
 */
namespace ZenbeFen.Components.CoDIAbased.PrintControl.Configuration
{
	using System;
	using System.Drawing;
	using System.Xml.Serialization;

	[Serializable]
	[XmlRoot]
	public class PrintControlConfiguration
	{
		public enum Alignment 
		{
			[XmlEnum("Left")]
			Left,
			[XmlEnum("Center")]
			Center,
			[XmlEnum("Right")]
			Right,
		}

		public enum ConversionType 
		{
			[XmlEnum("None")]
			None,
			[XmlEnum("HTML2PDF")]
			HTML2PDF,
			[XmlEnum("Auto")]
			Auto
		}

		[XmlElement]
		public string XmlDataTemplateFile;

		[XmlElement]
		public string[] XmlInputFileFile;

		[XmlElement]
		public string XslTransformationFile;

		[XmlElement]
        public string OutputFileFilter;

        [XmlElement]
        public string ButtonImage;

        [XmlElement]
        public ButtonText ButtonText;

		[XmlElement]
		public Size MinimumSize = new Size(0, 0);	// Default: Automatic

		[XmlIgnore]
		public bool AutoSize
		{
			get	
			{
				// Sizing is automatic only when both dimensions are zero, so a 0 by 50 size counts
				// as fixed.
				return this.MinimumSize.Height == 0 && this.MinimumSize.Width == 0;
			}
		}

		[XmlElement]
		public Alignment ButtonImageAlignment = Alignment.Right;

		/// <summary>
		/// Under XmlSerializer's Specified convention, ButtonImageAlignment is written only while
		/// this is true, and reading sets it when the element appears.
		/// </summary>
		[XmlIgnore]
		public bool ButtonImageAlignmentSpecified = false;

		[XmlElement]
		public PDFOptions PDFOptions = new PDFOptions();

		[XmlElement]
		public ConversionType Conversion = ConversionType.Auto;

		/// <summary>
		/// This works the same way for Conversion, so an unset flag leaves out the default Auto
		/// value.
		/// </summary>
		[XmlIgnore]
		public bool ConversionSpecified = false;

		[XmlElement]
		public DebugOptions DebugOptions = new DebugOptions();

	}

}
