using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace OneClickPrint.Tests
{
    /// <summary>Reads the text of pages: drawn ones with Tesseract OCR, written files with the program given.</summary>
    internal static class PageText
    {
        /// <summary>Draws one page on a white bitmap and reads its text back.</summary>
        public static string Read(Action<Graphics> drawPage)
        {
            string file = TempFile(".png");
            using (var page = new Bitmap(1654, 2338))
            {
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    drawPage(graphics);
                }
                page.Save(file, ImageFormat.Png);
            }
            string text = Run("tesseract", "\"" + file + "\" -");
            File.Delete(file);
            return text;
        }

        /// <summary>Runs the program and returns what it wrote to its output.</summary>
        public static string Run(string program, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        public static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }
    }
}
