using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace ZenbeFen.Components.CoDIAbased.PrintControl.Configuration
{
    [Serializable]
    public class PDFOptions
    {
        [XmlIgnore]
        public bool HTMLWidthSpecified = false;

        [XmlElement]
        public Margins Margins = new Margins();

        [XmlElement]
        public int HTMLWidth = 1200;

        [XmlIgnore]
        public bool IsOrientationLandscapeSpecified = true;

        [XmlElement]
        public bool IsOrientationLandscape = false;

        [XmlIgnore]
        public bool FormatSpecified = true;
        public enum PdfPageSize
        {
            /// <summary>
            /// A0
            /// </summary>
            A0,
            /// <summary>
            /// A1
            /// </summary>
            A1,
            /// <summary>
            /// A10
            /// </summary>
            A10,
            /// <summary>
            /// A2
            /// </summary>
            A2,
            /// <summary>
            /// A3
            /// </summary>
            A3,
            /// <summary>
            /// A4 (595 x 842px)
            /// </summary>
            A4,
            /// <summary>
            /// A5 (420 x 595px)
            /// </summary>
            A5,
            /// <summary>
            /// A6
            /// </summary>
            A6,
            /// <summary>
            /// A7
            /// </summary>
            A7,
            /// <summary>
            /// A8
            /// </summary>
            A8,
            /// <summary>
            /// A9
            /// </summary>
            A9,
            /// <summary>
            /// ArchA (9 x 12in)
            /// </summary>
            ArchA,
            /// <summary>
            /// ArchB (12 x 18in)
            /// </summary>
            ArchB,
            /// <summary>
            /// ArchC (18 x 24in)
            /// </summary>
            ArchC,
            /// <summary>
            /// ArchD (24 x 36in)
            /// </summary>
            ArchD,
            /// <summary>
            /// ArchE (36 x 48in)
            /// </summary>
            ArchE,
            /// <summary>
            /// B0
            /// </summary>
            B0,
            /// <summary>
            /// B1
            /// </summary>
            B1,
            /// <summary>
            /// B2
            /// </summary>
            B2,
            /// <summary>
            /// B3
            /// </summary>
            B3,
            /// <summary>
            /// B4
            /// </summary>
            B4,
            /// <summary>
            /// B5
            /// </summary>
            B5,
            /// <summary>
            /// FLSA (8.5 x 13in)
            /// </summary>
            Flsa,
            /// <summary>
            /// HalfLetter (5,5 x 8,5in)
            /// </summary>
            HalfLetter,
            /// <summary>
            /// Ledger (11 x 17in)
            /// </summary>
            Ledger,
            /// <summary>
            /// Legal (8.5 x 14in)
            /// </summary>
            Legal,
            /// <summary>
            /// Letter (8.5 x 11in)
            /// </summary>
            Letter,
            /// <summary>
            /// Letter11x17 (11 x 17in)
            /// </summary>
            Letter11x17,
            /// <summary>
            /// Note (8.5 x 11in)
            /// </summary>
            Note,
        }

        [XmlElement]
        public PdfPageSize Format = PdfPageSize.A4;
    }
}
