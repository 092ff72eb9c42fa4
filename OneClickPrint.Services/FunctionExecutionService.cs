// Shared OneClickPrint contracts: the parameters of the Manager's functions "SavePDF" and "SelectPrinter".
using System;
using System.Drawing.Printing;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService
{
    /// <summary>Parameters of "SavePDF": the PDF file to write.</summary>
    [Serializable]
    public class SavePDFParameters : FunctionParameters
    {
        public SavePDFParameters(string pdfFile)
        {
            PDFFile = pdfFile;
        }

        public string PDFFile { get; private set; }
    }

    /// <summary>Parameters of "SelectPrinter": the printer to print on, and a file to print into (null or empty: none).</summary>
    [Serializable]
    public class PrinterSettingsParameters : FunctionParameters
    {
        public PrinterSettingsParameters(PrinterSettings printerSettings, string fileName)
        {
            PrinterSettings = printerSettings;
            FileName = fileName;
        }

        public PrinterSettings PrinterSettings { get; private set; }

        public string FileName { get; private set; }
    }
}
