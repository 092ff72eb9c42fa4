using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Tracing;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine
{
  /// <summary>
  /// This class provides functionalities for the Ghostscript conversion toolkit.
  /// </summary>
  public class PDFConverter
  {
    /// <summary>
    /// converts PDF to postscript
    /// </summary>
    private const string OptionsPDF2PS = "-q -I\"{lib}\";\"{fonts}\" -sOutputFile#\"{out}\" -dNOPAUSE -dBATCH -dSAFER -sDEVICE#pswrite \"{in}\"";

    /// <summary>
    /// converts postscript into pdf
    /// </summary>
    private const string OptionsPS2PDF = "-q -I\"{lib}\";\"{fonts}\" -sOutputFile#\"{out}\" -dNOPAUSE -dBATCH -dNOSAFER -sDEVICE#pdfwrite {in}";

    /// <summary>
    /// Merges ps files into one
    /// </summary>
    private const string OptionsMergePS = "-I\"{lib}\";\"{fonts}\" -dNOCACHE -dNOPAUSE -sDEVICE=pswrite -sOutputFile=\"{out}\" -dBATCH {in}";

    /// <summary>
    /// location of ghostscript binaries.
    /// </summary>
    private string pathBin;

    /// <summary>
    /// location of general font files for ghostscript
    /// </summary>
    private string pathFont;

    /// <summary>
    /// base location of ghostscript
    /// </summary>
    private string pathLib;

    /// <summary>
    /// GS application for ps -> pdf conversion
    /// </summary>
    private string applPstopdfApp;

    /// <summary>
    /// GS application for pdf -> ps conversion
    /// </summary>
    private string applPdftopsApp;

    /// <summary>
    /// Name of the ghostscript executable file for: postscript -> pdf
    /// </summary>
    private string applPstopdf = "gswin32c.exe";

    /// <summary>
    /// Name of the ghostscript executable file for: pdf -> postscript
    /// </summary>
    private string applPdftops = "gswin32c.exe";

    /// <summary>
    /// PDF converter constructor.
    /// </summary>
    /// <param name="gsPath">Location of the ghostscript installation</param>
    public PDFConverter(string gsPath)
    {
      pathBin = gsPath + "\\bin";
      pathLib = gsPath + "\\lib";
      pathFont = gsPath + "\\fonts";
      applPstopdfApp = pathBin + "\\" + applPstopdf;
      applPdftopsApp = pathBin + "\\" + applPdftops;
    }

    ///<summary>
    ///convert ps 2 pdf
    ///</summary>
    public bool ConvertPsToPDF(string[] thePathToPSFile, string thePathToPDFFile, out string stdOutStream)
    {
      DbC.RequireParameterNotNull(this, thePathToPSFile, thePathToPDFFile);
      DbC.Require(this, !thePathToPSFile.Equals(string.Empty), "source postscript file not defined");
      DbC.Require(this, !thePathToPDFFile.Equals(string.Empty), "target pdf file not defined");

      bool result = RunConvert(thePathToPSFile, thePathToPDFFile, this.applPstopdfApp, false, out stdOutStream);

      return result;
    }

    /// <summary>
    /// convert 2 ps
    /// </summary>
    public bool ConvertPDFToPs(string[] thePathToPDFFile, string thePathToPsFile, out string stdOutStream)
    {
      DbC.RequireParameterNotNull(this, thePathToPsFile, thePathToPDFFile);
      DbC.Require(this, !thePathToPDFFile.Equals(string.Empty), "source pdf file not defined");
      DbC.Require(this, !thePathToPsFile.Equals(string.Empty), "target postscript file not defined");

      return RunConvert(thePathToPDFFile, thePathToPsFile, applPdftopsApp, true, out stdOutStream);
    }

    /// <summary>
    /// merge ps files
    /// </summary>
    public bool RunMerge(string[] input, string output, out string stdOutStream)
    {
      DbC.RequireParameterNotNull(input);
      DbC.RequireParameterNotNull(output);
      string sOptions = PDFConverter.OptionsMergePS;
      StringBuilder inputFile = new StringBuilder();
      for (int i = 0; i < input.Length; i++)
      {
        inputFile.Append("\"");
        inputFile.Append(input[i]);
        inputFile.Append("\" ");
      }
      sOptions = sOptions.Replace("{in}", inputFile.ToString());
      sOptions = sOptions.Replace("{out}", output);
      sOptions = sOptions.Replace("{lib}", this.pathLib);
      sOptions = sOptions.Replace("{fonts}", this.pathFont);
      return RunProcess(sOptions, this.applPdftopsApp, out stdOutStream);
    }

    /// <summary>
    /// gets ghostscriptconfiguration and opens the converting application with given source and target file
    /// </summary>
    private bool RunConvert(string[] input, string output, string cmd, bool bPDF2PS, out string stdOutStream)
    {
      string sOptions;
      if (bPDF2PS)
      {
        sOptions = PDFConverter.OptionsPDF2PS;
      }
      else
      {
        sOptions = PDFConverter.OptionsPS2PDF;
      }

      string inputFile = string.Empty;
      foreach (string s in input)
      {
        inputFile = inputFile + "\"" + s + "\" ";
      }

      sOptions = sOptions.Replace("{in}", inputFile);
      sOptions = sOptions.Replace("{out}", output);
      sOptions = sOptions.Replace("{lib}", this.pathLib);
      sOptions = sOptions.Replace("{fonts}", this.pathFont);

      return RunProcess(sOptions, cmd, out stdOutStream);
    }

    /// <summary>
    /// Starts the given application with the given arguments.
    /// </summary>
    private bool RunProcess(string args, string cmd, out string stdOutStream)
    {
      stdOutStream = string.Empty;
      bool result = false;

      try
      {
        Process proc = new Process();
        proc.StartInfo.FileName = cmd;
        proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        proc.StartInfo.CreateNoWindow = true;
        proc.StartInfo.Arguments = args;
        proc.StartInfo.UseShellExecute = false;
        proc.StartInfo.RedirectStandardOutput = true;
        proc.StartInfo.RedirectStandardError = true;
        proc.StartInfo.WorkingDirectory = pathBin;
        result = proc.Start();
        Task<string> errorReader = proc.StandardError.ReadToEndAsync();
        stdOutStream = proc.StandardOutput.ReadToEnd();
        proc.WaitForExit();

        string error = errorReader.Result;

        if (proc.ExitCode != 0)
        {
          result = false;
        }

        if (!result)
        {
          stdOutStream = stdOutStream + "\n";
          stdOutStream = stdOutStream + error;
        }

        proc.Close();
        proc = null;
      }
      catch (Exception ex)
      {
        stdOutStream = stdOutStream + ex.Message;
        result = false;
      }

      return result;
    }
  }
}
