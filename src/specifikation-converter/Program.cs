/*
 * Converts a folder of PDF phone specifications into one Excel workbook. Main checks the arguments
 * and the pdftotext tool, then runs pdftotext on each PDF to write a layout-preserving UTF-8 text
 * file into the output folder. It reads every text file there into one list of lines, parses call
 * rows into a DataTable and saves it as specifikation.xls. Each stage draws a fifty-dot progress
 * bar. A failure before saving prints a red error, shows the usage line and returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Data;

namespace Dravilor.Specification.Converter
{
    class Program
    {
        /// <summary>
        /// The main.
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        static void Main(string[] args)
        {
            string inputFolder = string.Empty;
            string outputFolder = string.Empty;
            // Collects lines from all text files in read order; parsing depends on this order,
            // because an invoice header must come before the call lines it applies to.
            List<string> listContent = new List<string>();
            DateTime dTime;

            // Making dataset for Excel
            DataSet ds = new DataSet();
            // Column order and types must match the object array built for each parsed row below.
            DataTable dt = ds.Tables.Add("Fakuraoversigt");
            dt.Columns.Add("Faktura", typeof(int));
            dt.Columns.Add("Dato", typeof(DateTime));
            dt.Columns.Add("Nummer", typeof(string));
            dt.Columns.Add("Type", typeof(string));
            dt.Columns.Add("Varighed", typeof(TimeSpan));
            dt.Columns.Add("Pris", typeof(decimal));

            AssemblyHelper ah = new AssemblyHelper();

            Console.WriteLine("{0} Version {1}", ah.FileName, ah.AssemblyVersion);
            Console.WriteLine("{0} - {1}", ah.AssemblyCopyright, ah.AssemblyCompany);
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine("This program requires PdfToText - part of Xpdf tools");
            Console.WriteLine("Xpdf is licensed under the GNU General Public License (GPL), version 2");
            Console.WriteLine("Read more about Xpdf on the website http://www.foolabs.com/xpdf");
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine("This program also makes use of the ExcelLibrary, a Excel fileformat");
            Console.WriteLine("library hosted on http://code.google.com/p/excellibrary/");
            
            // Accepts one or two arguments: the PDF folder and an optional output folder.
            if (args.Length == 0 || args.Length > 2)
            {
                ShowHelp(ah.FileName);
                return;
            }

            // Checked before the arguments, so a missing tool is reported even when the folders
            // are valid.
            if (!File.Exists(ah.PdfToTextPath))
            {
                Console.Beep();
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Error:" + Environment.NewLine + "This program requires PdfToText, part of Xpdf from Glyph & Cog, LLC" + 
                    Environment.NewLine + "Please download it from http://www.foolabs.com/xpdf/" +
                    Environment.NewLine + "and place the files in a subfolder xpdf next to the " +
                    ah.FileName + " assembly" + Environment.NewLine);
                Console.ForegroundColor = ConsoleColor.White;
                ShowHelp(ah.FileName);
                return;
            }
            
            for (int i = 0; i < args.Length; i++) 
            {
                switch (i) { 
                    case 0:
                        inputFolder = args[i];
                        // Output defaults to the input folder, so text files and the workbook land
                        // beside the PDFs unless a second argument is given.
                        outputFolder = inputFolder;
                        if (!Directory.Exists(inputFolder)) 
                        {
                            Console.Beep();
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("Error:" + Environment.NewLine + "Input PDF Directory does not exists!" + Environment.NewLine);
                            Console.ForegroundColor = ConsoleColor.White;
                            ShowHelp(ah.FileName);
                            return;
                        }
                    break;
                    case 1:
                        outputFolder = args[i];
                        if (!Directory.Exists(outputFolder)) 
                        {
                            // A missing output folder is created rather than rejected.
                            Directory.CreateDirectory(outputFolder);
                        }
                    break;
                default: 
                        Console.Beep();
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Error:" + Environment.NewLine + "Used parameters is not correct!" + Environment.NewLine);
                        Console.ForegroundColor = ConsoleColor.White;
                        ShowHelp(ah.FileName);
                        return;
                }
            }

            // Make sure, that last char is a slash
            if (!outputFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // Output paths below are built by plain string concatenation, so the trailing
                // separator keeps file names inside the folder.
                outputFolder += Path.DirectorySeparatorChar; 
            }

            // Get pdf-files
            DirectoryInfo dirInfo = new DirectoryInfo(inputFolder);
            FileInfo[] fileInfo = dirInfo.GetFiles("*.pdf");

            if (fileInfo.Length == 0) 
            {
                Console.Beep();
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Error:" + Environment.NewLine + "No PDF files found in source directory!" + Environment.NewLine);
                Console.ForegroundColor = ConsoleColor.White;
                ShowHelp(ah.FileName);
                return;
            }

            Console.WriteLine("|-----------------------|------------------------|");
            Console.WriteLine("0%                     50%                    100%");
            Console.WriteLine("Processing PDF files");
            int total = fileInfo.Length;
            int barWidth = 50;
            int iProg = 0;
            int cProg = 0;
            char c = '.';
            for (int i = 0; i < fileInfo.Length; i++)
            {
                using (Process process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = false;
                    process.StartInfo.FileName = ah.PdfToTextPath;
                    // The -layout option keeps column positions, so a call line splits into its
                    // fields. The text file name swaps the extension, e.g. bill.pdf becomes
                    // bill.txt in the output folder. Quotes allow spaces in paths.
                    process.StartInfo.Arguments = "-layout -enc UTF-8 \"" + fileInfo[i].FullName + "\" \"" + outputFolder + fileInfo[i].Name.Replace(fileInfo[i].Extension, ".txt") + "\"";
                    process.Start();
                    // Waiting keeps conversions sequential and ensures each text file is written
                    // before the next stage reads the folder.
                    process.WaitForExit();
                }

                // Integer division maps progress onto 50 dots. With 3 files the targets are 16, 33
                // and 50, and the loop prints dots until the count catches up, so the bar ends at
                // 50.
                int currProgress = (((iProg += 1) * barWidth) / total);
                while (cProg != currProgress)
                {
                    cProg += 1; 
                    Console.Write(c);
                }        
            }

            Console.WriteLine(Environment.NewLine);

            dirInfo = new DirectoryInfo(outputFolder);
            // Every .txt file in the output folder is read, including any that this run did not
            // produce.
            fileInfo = dirInfo.GetFiles("*.txt");

            if (fileInfo.Length == 0)
            {
                Console.Beep();
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Error:" + Environment.NewLine + "No text files found in output directory!" + Environment.NewLine);
                Console.ForegroundColor = ConsoleColor.White;
                ShowHelp(ah.FileName);
                return;
            }
            
            Console.WriteLine("Reading text files");
            total = fileInfo.Length;
            iProg = 0;
            cProg = 0;

            for (int i = 0; i < fileInfo.Length; i++)
            {
                // Byte order mark detection is on, so the encoding is taken from the BOM when one
                // is present.
                using (StreamReader sr = new StreamReader(fileInfo[i].FullName, true)) 
                {
                    while (sr.Peek() >= 0)
                    {
                        listContent.Add(sr.ReadLine());
                    }                
                }

                int currProgress = (((iProg += 1) * barWidth) / total);
                while (cProg != currProgress)
                {
                    cProg += 1;
                    Console.Write(c);
                }
            }

            Console.WriteLine(Environment.NewLine);

            Console.WriteLine("Parsing text files");
            total = listContent.Count;
            iProg = 0;
            cProg = 0;

            string faktura = string.Empty;
            foreach (string line in listContent)
            {
                // Fields are separated by runs of spaces, which the layout output puts between
                // columns. Only lines with exactly six tokens are considered.
                string[] content = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (content.Length == 6) 
                {
                    if (content[0].Contains("Specifikation"))
                    {
                        // A header line whose first token contains Specifikation sets the invoice
                        // number from its sixth token. That number applies to all later call lines
                        // until the next header.
                        faktura = content[5];
                    }
                    // A call line starts with date and time tokens. The first two tokens, joined
                    // by a space, must parse as a date and time in the current culture; lines
                    // where they do not add no row.
                    if (DateTime.TryParse(content[0] + " " + content[1], out dTime))
                    {
                        // Invoice, duration and price are parsed with the current culture. A parse
                        // failure throws, and this loop has no handler.
                        dt.Rows.Add(new object[] { int.Parse(faktura), dTime, content[2], content[3], TimeSpan.Parse(content[4]), decimal.Parse(content[5]) });
                    }
                }
                
                int currProgress = (((iProg += 1) * barWidth) / total);
                while (cProg != currProgress)
                {
                    cProg += 1;
                    Console.Write(c);
                }
            }

            Console.WriteLine(Environment.NewLine);
            Console.WriteLine("Saving Excel data");
            
            try
            {
                // Writes the whole DataSet through ExcelLibrary to specifikation.xls in the output
                // folder.
                ExcelLibrary.DataSetHelper.CreateWorkbook(outputFolder + "specifikation.xls", ds);
            }
            catch (Exception e)
            {
                Console.Beep();
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Error : {0}", e.Message);
                Console.ForegroundColor = ConsoleColor.White;
                return;
            }
            finally
            {
                // Disposal runs whether saving succeeds or fails.
                dt.Dispose();
                ds.Dispose();
            }

            Console.WriteLine("PDF files sucessfully converted to Excel");
        }
        /// <summary>
        /// The show help.
        /// </summary>
        /// <param name="FileName">
        /// The file name.
        /// </param>
        private static void ShowHelp(string FileName)
        {
            // Angle brackets mark placeholders, and square brackets mark the optional output
            // folder.
            Console.WriteLine("Usage: " + FileName + " <PDF-Folder> [<output-folder>]");
        }
    }
}
