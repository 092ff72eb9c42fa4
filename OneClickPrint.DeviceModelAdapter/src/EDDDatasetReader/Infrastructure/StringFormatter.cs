/*
 * Formats one value with a C printf-style format string by turning its first placeholder into .NET
 * composite and standard numeric format strings. FormatAsPrintf checks its preconditions and uses
 * a regular expression to find the first placeholder. It reads that placeholder's flags, width,
 * precision and conversion letter, then converts the value to a type that suits the conversion. It
 * builds the text in steps: digits, then sign or radix prefix, then zero padding, then space
 * alignment to the field width. The result replaces that placeholder inside the whole format
 * string, and each "%%" becomes "%".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;



namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader.Infrastructure
{
    /// <summary>
    /// Static class with no fields; each call works only on its own arguments and local variables.
    /// </summary>
    public static class StringFormatter
    {
        #region Public Methods

        /// <summary>
        /// Returns the format string with its first real placeholder replaced by the formatted
        /// value. It returns the value's own ToString() text when the format is null or empty or
        /// has no valid placeholder. An unsupported TypeCode, or any failure while converting or
        /// formatting, is raised as CoDIAException.
        /// </summary>
        public static string FormatAsPrintf(string ansicFormat, object value)
        {
            // The "is ValueType" test is false for null and for every reference type, string
            // included.
            DbC.Require(typeof(StringFormatter), value is ValueType,
                "The parameter \"value\" must be not null and must inherit from System.ValueType.");

            // An empty string comes back only for a null value that gets past the check above.
            if (value == null)
            {
                return String.Empty;
            }

            string ret;
            // With no format, no printf rules apply and the text is whatever the value's
            // ToString() gives in the current culture.
            if (IsNullOrEmptyString(ansicFormat))
            {
                ret = value.ToString();
            }
            else
            {
                // This check only needs a '%' somewhere; whether it starts a valid placeholder is
                // decided later by the regex.
                DbC.Require(typeof(StringFormatter), (ansicFormat.IndexOf("%") >= 0),
                    "The parameter \"ansicFormat\" must have at least one placeholder that starts with \"%\". character");
                TypeCode valueType = Convert.GetTypeCode(value);
                switch (valueType)
                {
                    case TypeCode.Byte:
                    case TypeCode.Char:
                    case TypeCode.SByte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Single:
                    case TypeCode.String:
                        break;
                    // Boolean, DateTime, DBNull, Empty and Object type codes are refused here,
                    // before the format string is parsed.
                    default:
                        throw new CoDIAException(
                            string.Format("The type of the 'value' argument is not supported: {0}.", value.GetType()));
                }

                string string2print = string.Empty;
                // Groups: 1 holds the flags, 2 the field width, 3 the digits after the dot, 4 an
                // h/l length modifier that is matched but never used, and 5 the conversion letter.
                // Regex.Match finds only the first placeholder, so any later ones stay as literal
                // text.
                // An escaped "%%" is matched as a whole and skipped, so it never starts a placeholder.
                string placeholderPattern = "%%|%{1}([-+0 #]*)(\\d*)(?:\\.(\\d*))?([hl])?([cCdiouxXeEfgGnps]{1})";
                Match matcher = Regex.Match(ansicFormat, placeholderPattern,
                    RegexOptions.Singleline);
                // Skipping the "%%" matches lets "100%% of %d" format the %d rather than stop at
                // the escaped percent sign.
                while (matcher.Success && matcher.Value == "%%")
                {
                    matcher = matcher.NextMatch();
                }
                if (matcher.Success && matcher.Groups.Count == 6)
                {
                    // Groups[0] is the common found placeholder
                    string flags = matcher.Groups[1].Success ? matcher.Groups[1].Value : String.Empty;
                    // Each flag is a separate yes/no test, so the order and repeats of flag
                    // characters do not matter: "-0" and "0-0" give the same result.
                    bool isLeftJustified = (flags.IndexOf("-") == -1) ? false : true;
                    bool isPlusFlagged = (flags.IndexOf('+') == -1) ? false : true;
                    bool isSpaceFlagged = (flags.IndexOf(' ') == -1) ? false : true;
                    bool isZeroFlagged = (flags.IndexOf('0') == -1) ? false : true;
                    bool is3Flagged = (flags.IndexOf('#') == -1) ? false : true;
                    string strfieldWidth = matcher.Groups[2].Success ? matcher.Groups[2].Value : String.Empty;
                    // The width text is parsed outside the try block below, so an Int32 overflow
                    // from a very long digit run is not wrapped in CoDIAException.
                    int fieldWidth = (strfieldWidth.Length > 0) ? Int32.Parse(strfieldWidth) : 0;
                    // A dot with no digits still counts as a precision: "%.f" gives precision 0
                    // and strPrecision "0", which differs from having no dot at all.
                    bool isPrecisionSpecified = matcher.Groups[3].Success ? true : false;
                    string strPrecision = isPrecisionSpecified ? matcher.Groups[3].Value : String.Empty;
                    int precision = (strPrecision.Length > 0) ? Int32.Parse(strPrecision) : 0;
                    // Re-printing the parsed number strips leading zeros, so ".05" becomes "5".
                    // With no dot it stays empty, and the .NET specifiers built from it keep their
                    // own default precision.
                    strPrecision = isPrecisionSpecified ? precision.ToString() : String.Empty;
                    string conversion = matcher.Groups[5].Success ? matcher.Groups[5].Value : String.Empty;

                    // As in C, '+' wins over ' ' when both are given.
                    if (isPlusFlagged && isSpaceFlagged) isSpaceFlagged = false;
                    // This prefix is used only by the d/i branch; the e, f and g branches read the
                    // flags again themselves.
                    string prefix = String.Empty;
                    if (isPlusFlagged) prefix = "+";
                    else if (isSpaceFlagged) prefix = " ";
                    // Left justification cancels zero padding; the zero flag survives only when a
                    // precision is given with the "o" conversion.
                    if (isLeftJustified && isZeroFlagged)
                    {
                        isZeroFlagged = (isPrecisionSpecified && (conversion == "o")) ? true : false;
                    }
                    string containerFormat = "{0}";
                    // For example "%-8d" gives "{0,-8}" and "%8d" gives "{0,8}", and composite
                    // alignment pads with spaces on the right or left. A width of 0 or 1 keeps
                    // "{0}", because any non-empty text already fills one column. Alignment never
                    // shortens longer text.
                    if (fieldWidth > 1)
                    {
                        containerFormat = string.Format(",{0}{1}", (isLeftJustified) ? "-" : String.Empty, fieldWidth);
                        // The doubled braces come out as literal braces, which turns ",-8" into
                        // "{0,-8}".
                        containerFormat = string.Format("{{0{0}}}", containerFormat);
                    }

                    // Every exception raised while converting or formatting inside this block is
                    // rethrown as CoDIAException, with the original as its inner exception.
                    try
                    {
                        switch (conversion)
                        {
                            case "c":
                            case "C":
                                // Each branch first turns the value into something Convert.ToChar
                                // accepts: a char, a one-character string or a byte.
                                switch (valueType)
                                {
                                    case TypeCode.Char:
                                        break;
                                    case TypeCode.String:
                                        // Converts value.ToString() to char value, may throw
                                        if (valueType == TypeCode.String && value.ToString().Length > 1)
                                        {
                                            value = value.ToString()[0];
                                        }
                                        break;
                                    case TypeCode.Byte:
                                        // Converts the byte value to char: byte = 0 to char = 0; byte = 255 to char = 255
                                        break;
                                    // In an unchecked context these integer casts keep the low 8
                                    // bits: Int32 321 becomes 65, printed as 'A', and SByte -1
                                    // becomes 255.
                                    case TypeCode.SByte:
                                        value = (byte)(((SByte)value));
                                        break;
                                    case TypeCode.Int16:
                                        value = (byte)(((Int16)value));
                                        break;
                                    case TypeCode.UInt16:
                                        value = (byte)(((UInt16)value));
                                        break;
                                    case TypeCode.Int32:
                                        value = (byte)(((Int32)value));
                                        break;
                                    case TypeCode.UInt32:
                                        value = (byte)(((UInt32)value));
                                        break;
                                    case TypeCode.Int64:
                                        value = (byte)(((Int64)value));
                                        break;
                                    case TypeCode.UInt64:
                                        value = (byte)(((UInt64)value));
                                        break;
                                    // Converting a Decimal outside 0 to 255 to byte throws
                                    // OverflowException whatever the context, and the catch wraps
                                    // it; any fraction is dropped first.
                                    case TypeCode.Decimal:
                                        value = (byte)(((Decimal)value));
                                        break;
                                    case TypeCode.Double:
                                        value = (byte)(((Double)value));
                                        break;
                                    case TypeCode.Single:
                                        value = (byte)(((Single)value));
                                        break;
                                    default:
                                        break;
                                }
                                // may throw
                                string2print = Convert.ToChar(value).ToString();

                                // Zeros are made by formatting 0 with "d" and the missing count:
                                // "%05c" with 'A' gives "{0:d4}", so the text is "0000A".
                                if (isZeroFlagged && (fieldWidth > string2print.Length))
                                {
                                    string strFormat = string.Format("{{0:d{0}}}", fieldWidth - string2print.Length);
                                    string2print = string.Format("{0}{1}", string.Format(strFormat, 0), string2print);
                                }
                                string2print = string.Format(containerFormat, string2print);
                                break;
                            case "d":
                            case "i":
                                // Integer types pass through unchanged. Only types the "d"
                                // specifier cannot format are changed to Int64.
                                switch (valueType)
                                {
                                    case TypeCode.Char:
                                    case TypeCode.String:
                                    case TypeCode.Double:
                                    case TypeCode.Single:
                                    case TypeCode.Decimal:
                                        // may throw
                                        value = Convert.ToInt64(value);
                                        break;
                                    default:
                                        break;
                                }
                                // This builds "{0:d}", or "{0:d5}" for precision 5. The "d"
                                // specifier pads digits with zeros to the precision and keeps the
                                // minus sign outside that count: -42 becomes "-00042".
                                string2print = string.Format("{{0:d{0}}}", strPrecision);
                                string2print = string.Format(string2print, value);
                                // A negative number already carries its sign, so the '+' or ' '
                                // prefix is dropped.
                                if (string2print.StartsWith("-"))
                                {
                                    prefix = String.Empty;
                                }
                                // The zero target is the precision when one is given, otherwise
                                // the width, and the prefix counts toward it. For "%06d" with -42,
                                // the text "-42" gets 3 zeros, giving "000-42".
                                if (isZeroFlagged && ((isPrecisionSpecified) ? precision : fieldWidth) > (string2print.Length + prefix.Length))
                                {
                                    string strFormat = string.Format("{{0:d{0}}}",
                                        ((isPrecisionSpecified) ? precision : fieldWidth) - (string2print.Length + prefix.Length));
                                    string2print = string.Format("{0}{1}", string.Format(strFormat, 0), string2print);

                                    // Moves the minus sign in front of the added zeros: "000-42"
                                    // becomes "-00042".
                                    int minus = string2print.IndexOf('-');
                                    if (minus > 0)
                                    {
                                        string2print = string2print.Remove(minus, 1).Insert(0, "-");
                                    }
                                }
                                // The prefix goes in front of the digits and any zeros: "%+05d"
                                // with 42 pads "42" to "0042", then gives "+0042".
                                string2print = string.Format(containerFormat, prefix + string2print);
                                break;
                            case "o":
                                // Convert.ToString(x, 8) writes negative numbers as
                                // two's-complement digits at the width of the argument's type, so
                                // each cast here sets that width.
                                switch (valueType)
                                {
                                    case TypeCode.Byte:
                                        // Byte, Char and SByte are printed as 8-bit values, so
                                        // SByte -1 gives "377".
                                        string2print = Convert.ToString((Byte)value, 8);
                                        break;
                                    case TypeCode.Char:
                                        // Casting a Char to byte keeps only its low 8 bits.
                                        string2print = Convert.ToString((byte)((Char)(value)), 8);
                                        break;
                                    case TypeCode.SByte:
                                        string2print = Convert.ToString((byte)((SByte)value), 8);
                                        break;
                                    case TypeCode.Int16:
                                        string2print = Convert.ToString((Int16)value, 8);
                                        break;
                                    case TypeCode.UInt16:
                                        // UInt16 and UInt32 are reinterpreted as signed values of
                                        // the same size, so UInt16 65535 becomes Int16 -1 and
                                        // prints as "177777".
                                        string2print = Convert.ToString((Int16)((UInt16)value), 8);
                                        break;
                                    case TypeCode.Int32:
                                        string2print = Convert.ToString((Int32)value, 8);
                                        break;
                                    case TypeCode.UInt32:
                                        string2print = Convert.ToString((Int32)((UInt32)value), 8);
                                        break;
                                    case TypeCode.Int64:
                                        string2print = Convert.ToString((Int64)value, 8);
                                        break;
                                    case TypeCode.Decimal:
                                        // Decimal, Double, Single and numeric strings are cut
                                        // toward zero to Int64; a string is parsed as a Double in
                                        // the current culture first.
                                        string2print = Convert.ToString((Int64)((Decimal)value), 8);
                                        break;
                                    case TypeCode.Double:
                                        string2print = Convert.ToString((Int64)((Double)value), 8);
                                        break;
                                    case TypeCode.Single:
                                        string2print = Convert.ToString((Int64)((Single)value), 8);
                                        break;
                                    case TypeCode.String:
                                        string2print = Convert.ToString((Int64)Double.Parse((String)value), 8);
                                        break;
                                    case TypeCode.UInt64:
                                        string2print = Convert.ToString((Int64)((UInt64)value), 8);
                                        break;
                                    default:
                                        break;
                                }
                                // '#' makes sure the octal text starts with 0: 8 gives "10", which
                                // becomes "010", while zero stays "0". With a precision, the text
                                // is padded to that length instead: "%#.5o" with 8 gives "00010".
                                if (is3Flagged)
                                {
                                    int length = (isPrecisionSpecified && ((precision > string2print.Length) ||
                                        value.Equals(Convert.ChangeType(0, value.GetType())))) ?
                                        precision : string2print.Length + (string2print.StartsWith("0") ? 0 : 1);
                                    string2print = string2print.PadLeft(length, '0');
                                }
                                // The zero target is the precision if one was given, otherwise the
                                // field width.
                                if (isZeroFlagged && ((isPrecisionSpecified) ? precision : fieldWidth) > string2print.Length)
                                {
                                    string strFormat = string.Format("{{0:d{0}}}",
                                        ((isPrecisionSpecified) ? precision : fieldWidth) - string2print.Length);
                                    string2print = string.Format("{0}{1}", string.Format(strFormat, 0), string2print);
                                }
                                string2print = string.Format(containerFormat, string2print);
                                break;
                            case "u":
                                // Signed types are reinterpreted as the unsigned type of the same
                                // size, so Int32 -1 becomes 4294967295. Byte and the unsigned
                                // types pass through unchanged.
                                switch (valueType)
                                {
                                    case TypeCode.Char:
                                        // Convert.ToByte throws for a char whose code is above
                                        // 255, and the catch wraps it.
                                        value = Convert.ToByte(value);
                                        break;
                                    case TypeCode.SByte:
                                        value = (byte)(((SByte)value));
                                        break;
                                    case TypeCode.Int16:
                                        value = (UInt16)(((Int16)value));
                                        break;
                                    case TypeCode.Int32:
                                        value = (UInt32)(((Int32)value));
                                        break;
                                    case TypeCode.Int64:
                                        value = (UInt64)(((Int64)value));
                                        break;
                                    case TypeCode.Decimal:
                                        // Decimal, Double, Single and parsed strings lose their
                                        // fraction when cast to UInt64; a negative Decimal throws
                                        // OverflowException.
                                        value = (UInt64)(((Decimal)value));
                                        break;
                                    case TypeCode.Double:
                                        value = (UInt64)(((Double)value));
                                        break;
                                    case TypeCode.Single:
                                        value = (UInt64)(((Single)value));
                                        break;
                                    case TypeCode.String:
                                        value = (UInt64)Double.Parse((String)value);
                                        break;
                                    default:
                                        break;
                                }
                                // As in the d/i branch, the "d" specifier applies the precision as
                                // the minimum digit count. No sign prefix is added, because the
                                // value is unsigned here.
                                string2print = string.Format("{{0:d{0}}}", strPrecision);
                                string2print = string.Format(string2print, value);
                                // Zero padding works as in the signed case, without the sign
                                // handling, since the text cannot start with '-'.
                                if (isZeroFlagged && ((isPrecisionSpecified) ? precision : fieldWidth) > string2print.Length)
                                {
                                    string strFormat = string.Format("{{0:d{0}}}",
                                        ((isPrecisionSpecified) ? precision : fieldWidth) - string2print.Length);
                                    string2print = string.Format("{0}{1}", string.Format(strFormat, 0), string2print);
                                }
                                string2print = string.Format(containerFormat, string2print);
                                break;
                            case "x":
                            case "X":
                                // The value is first turned unsigned, as for "u", so a negative
                                // number shows its two's-complement bits: Int16 -1 gives "ffff".
                                switch (valueType)
                                {
                                    case TypeCode.Char:
                                        value = Convert.ToByte(value);
                                        break;
                                    case TypeCode.SByte:
                                        value = (byte)(((SByte)value));
                                        break;
                                    case TypeCode.Int16:
                                        value = (UInt16)(((Int16)value));
                                        break;
                                    case TypeCode.Int32:
                                        value = (UInt32)(((Int32)value));
                                        break;
                                    case TypeCode.Int64:
                                        value = (UInt64)(((Int64)value));
                                        break;
                                    case TypeCode.Decimal:
                                        value = (UInt64)(((Decimal)value));
                                        break;
                                    case TypeCode.Double:
                                        value = (UInt64)(((Double)value));
                                        break;
                                    case TypeCode.Single:
                                        value = (UInt64)(((Single)value));
                                        break;
                                    case TypeCode.String:
                                        value = (UInt64)Double.Parse((String)value);
                                        break;
                                    default:
                                        break;
                                }
                                // This builds "{0:x}" or "{0:X4}". The case of the letter picks
                                // the case of the hex digits, and the precision is the minimum
                                // number of digits.
                                string2print = string.Format("{{0:{0}{1}}}", conversion, strPrecision);
                                string2print = string.Format(string2print, value);
                                string prefix16 = string.Empty;
                                // As in C, '#' adds "0x" or "0X" only for a non-zero value.
                                if (is3Flagged && !value.Equals(Convert.ChangeType(0, value.GetType())))
                                {
                                    prefix16 = string.Format("0{0}", conversion);
                                }
                                // Without a precision, the prefix takes up part of the width:
                                // "%#08x" with 255 pads "ff" with 4 zeros after "0x", giving
                                // "0x0000ff".
                                if (isZeroFlagged && ((isPrecisionSpecified) ? precision : fieldWidth - prefix16.Length) > string2print.Length)
                                {
                                    string strFormat = string.Format("{{0:d{0}}}",
                                        ((isPrecisionSpecified) ? precision : fieldWidth - prefix16.Length) - string2print.Length);
                                    string2print = string.Format("{0}{1}{2}", prefix16, string.Format(strFormat, 0), string2print);
                                }
                                else
                                {
                                    // With no zero padding, the prefix goes straight in front of
                                    // the digits, and the container below adds any spaces.
                                    string2print = prefix16 + string2print;
                                }
                                string2print = string.Format(containerFormat, string2print);
                                break;
                            case "e":
                            case "E":
                            case "f":
                            case "g":
                            case "G":
                                // Numeric types go to the .NET specifier as they are; only char
                                // and string need turning into a Double.
                                switch (valueType)
                                {
                                    case TypeCode.Char:
                                    case TypeCode.String:
                                        // A char '7' becomes 7.0. String text is parsed in the
                                        // current culture, and non-numeric text throws, which the
                                        // catch wraps.
                                        value = Double.Parse(value.ToString());
                                        break;
                                    case TypeCode.Byte:
                                    case TypeCode.SByte:
                                    case TypeCode.Int16:
                                    case TypeCode.UInt16:
                                    case TypeCode.Int32:
                                    case TypeCode.UInt32:
                                    case TypeCode.Int64:
                                    case TypeCode.UInt64:
                                    case TypeCode.Decimal:
                                    case TypeCode.Double:
                                    case TypeCode.Single:
                                    default:
                                        break;
                                }
                                // As in C, six digits is the default precision.
                                if (!isPrecisionSpecified)
                                {
                                    strPrecision = "6";
                                }
                                // This builds, for example, "{0:e6}", where 1234.5 gives
                                // "1.234500e+003" with a three-digit exponent. "f2" gives two
                                // fixed decimals, and "g6" gives up to six significant digits.
                                string2print = string.Format("{{0:{0}{1}}}", conversion, strPrecision);
                                string2print = string.Format(string2print, value);
                                // The '+' or ' ' flag is added only to text that is not negative.
                                if (!string2print.StartsWith("-"))
                                {
                                    if (isPlusFlagged)
                                    {
                                        string2print = "+" + string2print;
                                    }
                                    else if (isSpaceFlagged)
                                    {
                                        string2print = " " + string2print;
                                    }
                                }
                                // The separator comes from the current culture, the same culture
                                // the string.Format calls above used.
                                string decSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                                // '#' adds ".0" when the text has neither a decimal separator nor
                                // an exponent: "%#g" with 100 gives "100.0".
                                if (is3Flagged && (string2print.IndexOf(decSeparator) == -1) && (string2print.ToUpper().IndexOf("E") == -1))
                                {
                                    string2print = string2print + ".0";
                                }
                                // Zeros are added in front of everything, and then the sign is
                                // moved to the front. For "%010.2f" with -3.14159, the text
                                // "-3.14" becomes "00000-3.14" and then "-000003.14".
                                if (isZeroFlagged && fieldWidth > string2print.Length)
                                {
                                    string strFormat = string.Format("{{0:d{0}}}",
                                        fieldWidth - string2print.Length);
                                    string2print = string.Format("{0}{1}", string.Format(strFormat, 0), string2print);
                                    int minus = string2print.IndexOf('-');
                                    // A '-' right after 'E' is the exponent's sign and stays where
                                    // it is. For "%012.2e" with 0.001, the text "0001.00e-003" is
                                    // left unchanged.
                                    if ((minus > 0) && (string2print.ToUpper()[minus - 1] != 'E'))
                                    {
                                        string2print = string2print.Remove(minus, 1).Insert(0, "-");
                                    }
                                    else if (isPlusFlagged)
                                    {
                                        // With '+' set, the leading plus sign is moved in front of
                                        // the zeros in the same way.
                                        minus = string2print.IndexOf('+');
                                        if ((minus > 0) && (string2print.ToUpper()[minus - 1] != 'E'))
                                        {
                                            string2print = string2print.Remove(minus, 1).Insert(0, "+");
                                        }
                                    }
                                    else if (isSpaceFlagged)
                                    {
                                        // With ' ' set, the leading space is moved in front of the
                                        // zeros.
                                        minus = string2print.IndexOf(' ');
                                        if (minus > 0)
                                        {
                                            string2print = string2print.Remove(minus, 1).Insert(0, " ");
                                        }
                                    }
                                }
                                string2print = string.Format(containerFormat, string2print);
                                break;
                            case "s":
                                // Any supported type prints through its own ToString(), so a
                                // Double follows the current culture.
                                string2print = value.ToString();
                                // The precision cuts the text to that many characters: "%.3s" with
                                // 12345 gives "123".
                                if (isPrecisionSpecified && (string2print.Length > precision))
                                {
                                    string2print = string2print.Substring(0, precision);
                                }
                                // Zero padding is also applied to text: "%05s" with 42 gives
                                // "00042".
                                if (isZeroFlagged && (fieldWidth > string2print.Length))
                                {
                                    string strFormat = string.Format("{{0:d{0}}}", fieldWidth - string2print.Length);
                                    string2print = string.Format("{0}{1}", string.Format(strFormat, 0), string2print);
                                }
                                string2print = string.Format(containerFormat, string2print);
                                break;
                            case "n":
                            // "n" and "p" produce nothing here, so the value's plain ToString()
                            // text is used below.
                            case "p":
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        // The message contains both the value and the format string; the original
                        // exception is kept as the inner exception.
                        throw new CoDIAException(string.Format(
                            "Failed to format the '{0}' value by the 'ansicFormat': {1}", value, ansicFormat), exception);
                    }

                    // An empty result here comes from "n" or "p", or from a branch that left no
                    // text; the value's plain text is used instead.
                    if (string2print == string.Empty)
                    {
                        string2print = value.ToString();
                    }
                    // Every occurrence of the matched placeholder text is swapped, and each "%%"
                    // becomes "%". For example, "%d-%d" with 7 gives "7-7", because both
                    // placeholders are the same text.
                    string formatted = string2print;
                    // The replacement runs over the original format string, so any text around the
                    // placeholders is kept unchanged.
                    string2print = Regex.Replace(ansicFormat, placeholderPattern,
                        m => (m.Value == "%%") ? "%" : ((m.Value == matcher.Value) ? formatted : m.Value),
                        RegexOptions.Singleline);
                }
                // If no real placeholder matched, as in "100%%" or "%z", the whole format string
                // is ignored and only the value's ToString() text comes back.
                if (string2print != string.Empty)
                {
                    ret = string2print;
                }
                else
                {
                    ret = value.ToString();
                }
            }

            return ret;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared null-or-empty test for the format string, used once before any parsing.
        /// </summary>
        private static bool IsNullOrEmptyString(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        #endregion
    }
}
