// Stand-in for ZenbeFen.PrintUtility's HTML converter: hands the HTML on to HtmlRenderer.PdfSharp (NuGet), laid out
// htmlWidth pixels wide and scaled to the page width, on pages of the given size, margins (points) and orientation.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CoDIA.Infrastructure.Logging;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using TheArtOfDev.HtmlRenderer.PdfSharp;

namespace ZenbeFen.PrintUtility.Transformation.Converter
{
    public static class HTMLConverter
    {
        /// <summary>Sizes (width x height in inches) of the page formats PDFsharp does not know by name.</summary>
        private static readonly Dictionary<string, XSize> Inches = new Dictionary<string, XSize>
        {
            { "A6", new XSize(105 / 25.4, 148 / 25.4) }, { "A7", new XSize(74 / 25.4, 105 / 25.4) }, { "A8", new XSize(52 / 25.4, 74 / 25.4) },
            { "A9", new XSize(37 / 25.4, 52 / 25.4) }, { "A10", new XSize(26 / 25.4, 37 / 25.4) }, { "ArchA", new XSize(9, 12) },
            { "ArchB", new XSize(12, 18) }, { "ArchC", new XSize(18, 24) }, { "ArchD", new XSize(24, 36) }, { "ArchE", new XSize(36, 48) },
            { "Flsa", new XSize(8.5, 13) }, { "HalfLetter", new XSize(5.5, 8.5) }, { "Letter11x17", new XSize(11, 17) }, { "Note", new XSize(8.5, 11) },
        };

        /// <summary>Writes the HTML as a PDF document to target; false when it could not.</summary>
        public static bool ConvertToPDF(string html, FileInfo target, float top, float bottom, float left, float right, string pageSize, bool landscape, int htmlWidth)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix && GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new FontConfigResolver();
                XSize paper;
                PageSize named;
                if (Inches.TryGetValue(pageSize, out paper)) paper = new XSize(paper.Width * 72, paper.Height * 72);
                else if (Enum.TryParse(pageSize, out named)) paper = PageSizeConverter.ToSize(named);
                else throw new ArgumentException("Unknown page size: " + pageSize);
                if (landscape) paper = new XSize(Math.Max(paper.Width, paper.Height), Math.Min(paper.Width, paper.Height));
                var content = new XSize(paper.Width - left - right, paper.Height - top - bottom);
                double scale = htmlWidth > 0 ? content.Width / htmlWidth : 1;
                var pageInHtml = new XSize(content.Width / scale, content.Height / scale);
                using (var document = new PdfDocument())
                using (var container = new HtmlContainer())
                {
                    container.Location = new XPoint(left / scale, top / scale);
                    container.MaxSize = new XSize(pageInHtml.Width, 0);
                    container.PageSize = pageInHtml;
                    container.MarginTop = (int)(top / scale);
                    container.MarginBottom = (int)(bottom / scale);
                    container.SetHtml(html);
                    using (XGraphics measure = XGraphics.CreateMeasureContext(pageInHtml, XGraphicsUnit.Point, XPageDirection.Downwards))
                        container.PerformLayout(measure);
                    for (double offset = 0; offset > -container.ActualSize.Height || document.PageCount == 0; offset -= pageInHtml.Height)
                    {
                        PdfPage page = document.AddPage();
                        page.Width = paper.Width;
                        page.Height = paper.Height;
                        using (XGraphics graphics = XGraphics.FromPdfPage(page))
                        {
                            graphics.IntersectClip(new XRect(left, top, content.Width, content.Height));
                            graphics.ScaleTransform(scale);
                            container.ScrollOffset = new XPoint(0, offset);
                            container.PerformPaint(graphics);
                        }
                    }
                    document.Save(target.FullName);
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Error("ZenbeFen.PrintUtility.HTMLConverter", "Converting to PDF failed", e);
                return false;
            }
        }

        /// <summary>Finds the TrueType file of a font family through fontconfig (Mono has no GDI to read fonts from).</summary>
        private class FontConfigResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                if (File.Exists(familyName)) return new FontResolverInfo(familyName);
                var match = Process.Start(new ProcessStartInfo("fc-match", "-f %{file} \"" + familyName + (isBold ? ":bold" : "") + (isItalic ? ":italic" : "") + ":fontformat=TrueType\"")
                { RedirectStandardOutput = true, UseShellExecute = false });
                string file = match.StandardOutput.ReadToEnd();
                match.WaitForExit();
                return File.Exists(file) ? new FontResolverInfo(file) : null;
            }

            public byte[] GetFont(string faceName) { return File.ReadAllBytes(faceName); }
        }
    }
}
