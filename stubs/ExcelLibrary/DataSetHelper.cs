// Stand-in for ExcelLibrary (code.google.com/p/excellibrary), which no package registry here serves:
// only DataSetHelper.CreateWorkbook, which the program calls; NPOI writes the .xls.
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelLibrary
{
    /// <summary>
    /// Saves a DataSet as an Excel workbook.
    /// </summary>
    public static class DataSetHelper
    {
        /// <summary>
        /// Writes one sheet per table, named after it: a header row of column names, then one row per DataRow.
        /// </summary>
        /// <param name="filePath">
        /// The .xls file to write.
        /// </param>
        /// <param name="dataset">
        /// The tables to save.
        /// </param>
        public static void CreateWorkbook(string filePath, DataSet dataset)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            ICellStyle dateStyle = workbook.CreateCellStyle();
            dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("dd-MM-yyyy HH:mm:ss");
            foreach (DataTable table in dataset.Tables)
            {
                ISheet sheet = workbook.CreateSheet(table.TableName);
                IRow header = sheet.CreateRow(0);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
                }
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    IRow row = sheet.CreateRow(r + 1);
                    for (int c = 0; c < table.Columns.Count; c++)
                    {
                        object value = table.Rows[r][c];
                        ICell cell = row.CreateCell(c);
                        TypeCode code = Convert.GetTypeCode(value);
                        if (code == TypeCode.DateTime)
                        {
                            cell.SetCellValue((DateTime)value);
                            cell.CellStyle = dateStyle;
                        }
                        else if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
                        {
                            cell.SetCellValue(Convert.ToDouble(value));
                        }
                        else
                        {
                            cell.SetCellValue(Convert.ToString(value));
                        }
                    }
                }
            }
            using (FileStream stream = File.Create(filePath))
            {
                workbook.Write(stream);
            }
        }
    }
}
