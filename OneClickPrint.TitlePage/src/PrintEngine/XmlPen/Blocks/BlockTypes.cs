/*
 * Defines shared enums and small structs for XmlPen print blocks: how a value is aligned, what
 * kind a block is, and how a block docks horizontally and vertically. The structs are plain
 * records pairing an index with a rectangle or naming a table relation.
 */
using System;
using System.Drawing;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
    /// <summary>
    /// Enum for value alignment
    /// </summary>
    internal enum AlignType
    {
        /// <summary>
        /// Values are numbered explicitly, so casts between int and AlignType keep their meaning
        /// even if members are reordered.
        /// </summary>
        Left			= 0,
        Right			= 1,
        Center			= 2,
        NoAlignment		= 3
    }

    /// <summary>
    /// Enum for block type
    /// </summary>
    internal enum BlockType
    {
        Line                = 0,
        Picture             = 1,
        TextLabel           = 2,
        TextVariable        = 3,
        Panel               = 4,
        UserDefined         = 5,
        NotInitialized      = 6,
        PictureVariable     = 7,
        GroupPanel          = 8,
        TwoColumnGroupPanel = 9,
        FloatingPanel       = 10
    }

    /// <summary>
    /// Struct for data element
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal struct DataElement
    {
        public Int32 Index;
        public RectangleF Rectangle;
    }

    /// <summary>
    /// Struct for table relation
    /// </summary>
    internal struct TableRelation
    {
        /// <summary>
        /// Three strings naming a parent reference, a foreign key and a table, held as plain data
        /// with no checks.
        /// </summary>
        public string ParentRef;
        public string ForeignKey;
        public string TableName;
    }

    internal enum EnumDockingType
    {
        Left,
        Right,
        Fill
    }

    internal enum EnumVerticalDockingType
    {
        Normal,
        Bottom
    }
}
