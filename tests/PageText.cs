using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace OneClickPrint.Tests
{
    /// <summary>Draws one page on a white bitmap and reads its text back with Tesseract OCR.</summary>
    internal static class PageText
    {
        public static string Read(Action<Graphics> drawPage)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var page = new Bitmap(1654, 2338))
            {
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    drawPage(graphics);
                }
                page.Save(file, ImageFormat.Png);
            }
            var ocr = Process.Start(new ProcessStartInfo("tesseract", "\"" + file + "\" -") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            string text = ocr.StandardOutput.ReadToEnd();
            ocr.WaitForExit();
            File.Delete(file);
            return text;
        }
    }
}
