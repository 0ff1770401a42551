/*
 * Tests the converter end to end by running its built executable under mono as a separate process
 * and checking what it prints. NewFolder supplies fresh temporary folders, and WritePdf writes
 * minimal PDFs into them as input. Run starts the program on those folders. Where a workbook is
 * expected, it is opened with NPOI so its sheet, header, cell types and values can be compared
 * with the lines written into the PDFs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Dravilor.Specification.Converter.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Climbs five levels from the test output folder into the program's Debug net48 build, so
        /// the program must be built before these tests run.
        /// </summary>
        static readonly string Exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
            "../../../../../src/specifikation-converter/bin/Debug/net48/specifikation-converter.exe"));

        [Fact]
        public void NoArgumentsPrintsBannerAndUsage()
        {
            string output = Run(Exe);
            Assert.Contains("specifikation-converter Version 1.0.0.0", output);
            Assert.Contains("Copyright (c) Dravilor - Dravilor", output);
            Assert.Contains("Usage: specifikation-converter <PDF-Folder> [<output-folder>]", output);
        }

        [Fact]
        public void ConvertsSpecificationsToOneSheet()
        {
            string input = NewFolder();
            // The "ud" subfolder is not created here, so the test passes only if the program
            // creates its output folder itself.
            string output = Path.Combine(NewFolder(), "ud");
            // The title line and the column heading line must not become rows: the three call
            // lines across both files give exactly three data rows.
            WritePdf(Path.Combine(input, "a.pdf"), "Specifikation til faktura med nummer 1001",
                "Dato Tid Nummer Type Varighed Pris",
                "14-03-2026 09:15:02   12345678   Mobil     00:02:13   2,97",
                "02-03-2026 17:00:00   33445566   Fastnet   00:00:45   0,20");
            WritePdf(Path.Combine(input, "b.pdf"), "Specifikation til faktura med nummer 1002",
                "28-04-2026 23:59:59   70101010   70-numre  01:10:00   14,25");

            Assert.Contains("PDF files sucessfully converted to Excel", Run(Exe, input, output));

            ISheet sheet;
            using (FileStream stream = File.OpenRead(Path.Combine(output, "specifikation.xls")))
            {
                sheet = new HSSFWorkbook(stream).GetSheet("Fakuraoversigt");
            }
            Assert.Equal(new[] { "Faktura", "Dato", "Nummer", "Type", "Varighed", "Pris" }, Cells(sheet.GetRow(0)));
            // LastRowNum is zero-based, so 3 means the header plus three data rows.
            Assert.Equal(3, sheet.LastRowNum);
            // the files are read in the order the file system lists them: rows are taken by number
            IRow[] rows = { sheet.GetRow(1), sheet.GetRow(2), sheet.GetRow(3) };
            // Sorting by the Nummer column with ordinal comparison fixes the order as 12345678,
            // 33445566, 70101010.
            Array.Sort(rows, (a, b) => string.CompareOrdinal(a.GetCell(2).StringCellValue, b.GetCell(2).StringCellValue));
            // The text "14-03-2026 09:15:02" is read day first, and "2,97" with a decimal comma
            // becomes 2.97 under the Danish culture that Run sets; 1001 comes from the file's
            // title line.
            AssertRow(rows[0], 1001, new DateTime(2026, 3, 14, 9, 15, 2), "12345678", "Mobil", "00:02:13", 2.97);
            AssertRow(rows[1], 1001, new DateTime(2026, 3, 2, 17, 0, 0), "33445566", "Fastnet", "00:00:45", 0.20);
            AssertRow(rows[2], 1002, new DateTime(2026, 4, 28, 23, 59, 59), "70101010", "70-numre", "01:10:00", 14.25);
        }

        [Fact]
        public void ChecksItsInputBeforeSaving()
        {
            // This path is never created.
            string missing = Path.Combine(NewFolder(), "mangler");
            Assert.Contains("Input PDF Directory does not exists!", Run(Exe, missing));

            string empty = NewFolder();
            Assert.Contains("No PDF files found in source directory!", Run(Exe, empty));

            string notPdf = NewFolder();
            // The file has a .pdf name but plain text content, so no text can be extracted from
            // it.
            File.WriteAllText(Path.Combine(notPdf, "faktura.pdf"), "ikke en pdf");
            Assert.Contains("No text files found in output directory!", Run(Exe, notPdf));

            // A copy of the program is run from a folder holding only the files of its build
            // directory, and there it reports that PdfToText is required.
            string withoutXpdf = NewFolder();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Exe)))
            {
                File.Copy(file, Path.Combine(withoutXpdf, Path.GetFileName(file)));
            }
            string pdfs = NewFolder();
            WritePdf(Path.Combine(pdfs, "a.pdf"), "Specifikation til faktura med nummer 1001");
            Assert.Contains("This program requires PdfToText", Run(Path.Combine(withoutXpdf, Path.GetFileName(Exe)), pdfs));

            // None of the failed runs may leave a workbook in the folder they were given.
            foreach (string folder in new[] { empty, notPdf, pdfs })
            {
                Assert.False(File.Exists(Path.Combine(folder, "specifikation.xls")));
            }

            string occupied = NewFolder();
            // A directory with the workbook's name stands in the way of the file, so saving fails
            // and the program must report an error instead of success.
            Directory.CreateDirectory(Path.Combine(occupied, "specifikation.xls"));
            string saving = Run(Exe, pdfs, occupied);
            Assert.Contains("Error : ", saving);
            Assert.DoesNotContain("sucessfully", saving);
        }

        static void AssertRow(IRow row, int faktura, DateTime dato, string nummer, string type, string varighed, double pris)
        {
            // Faktura must be stored as a number, not as text.
            Assert.Equal(CellType.Numeric, row.GetCell(0).CellType);
            Assert.Equal(faktura, row.GetCell(0).NumericCellValue);
            Assert.True(DateUtil.IsCellDateFormatted(row.GetCell(1)));
            Assert.Equal(dato, row.GetCell(1).DateCellValue);
            Assert.Equal(new[] { nummer, type, varighed }, new[] { row.GetCell(2).StringCellValue, row.GetCell(3).StringCellValue, row.GetCell(4).StringCellValue });
            // Pris is compared to six decimal places, because 0.20 and 14.25 are not exact as
            // doubles.
            Assert.Equal(pris, row.GetCell(5).NumericCellValue, 6);
        }

        static string[] Cells(IRow row)
        {
            // LastCellNum is one past the last index, which equals the cell count here because
            // every header cell is filled.
            string[] cells = new string[row.LastCellNum];
            for (int c = 0; c < cells.Length; c++)
            {
                cells[c] = row.GetCell(c).StringCellValue;
            }
            return cells;
        }

        static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no dashes, so each call makes a distinct
            // folder; the folders are not removed afterwards.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Runs the program under mono in the Danish culture and returns what it printed.
        /// </summary>
        static string Run(string exe, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(exe);
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            // With LC_ALL set to Danish, mono runs the program in the da-DK culture, where a comma
            // is the decimal separator.
            start.Environment["LC_ALL"] = "da_DK.UTF-8";
            using (Process process = Process.Start(start))
            {
                // Standard output and standard error are joined, so an assertion finds a message
                // on either stream.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Writes a one-page PDF with each line of text in Courier.
        /// </summary>
        static void WritePdf(string path, params string[] lines)
        {
            // Selects font F1 at 9 points, starts at (30, 800) with 11-point leading; each '
            // operator below moves to the next line and shows its string.
            string text = "BT /F1 9 Tf 30 800 Td 11 TL";
            foreach (string line in lines)
            {
                text += " (" + line + ") '";
            }
            text += " ET";
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            // The xref table covers six entries: the free object 0 and the five objects below.
            StringBuilder xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                // Each object's offset is recorded before it is appended, zero-padded to ten
                // digits, so that every xref entry has the same fixed width.
                xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            // The offset of the xref table, which startxref must point to.
            int start = pdf.Length;
            pdf.Append(xref).Append("trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n").Append(start).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString());
        }
    }
}
