using System;
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

/// <summary>
/// Writes a DataTable as a workbook: the caption lines and the column names (bold), the rows,
/// then the footer lines. version "2007" gives .xlsx, any other .xls.
/// </summary>
public class GenericExcelExport
{
    /// <summary>types[i] is the kind of column i ("D" decimal, written as a number; anything else
    /// text); sizes[i] its SQL size, "precision,scale" for "D" (the scale sets the decimals shown);
    /// widths[i] its width in characters. The workbook is saved as folder\fileName.xls(x) and sent
    /// to the browser as a download.</summary>
    public void ExportToExcel(string[] types, string[] sizes, string[] widths, DataTable dt, string folder,
        string version, string fileName, string[] caption, string[] footer)
    {
        IWorkbook workbook = version == "2007" ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
        Write(workbook, dt, caption, footer, types, sizes, widths);
        fileName += version == "2007" ? ".xlsx" : ".xls";
        Directory.CreateDirectory(folder);
        using (FileStream file = File.Create(Path.Combine(folder, fileName)))
            workbook.Write(file);
        Send(File.ReadAllBytes(Path.Combine(folder, fileName)), fileName);
    }

    internal static void Write(IWorkbook workbook, DataTable dt, string[] caption, string[] footer,
        string[] types, string[] sizes, string[] widths)
    {
        ISheet sheet = workbook.CreateSheet("Sheet1");
        IFont boldFont = workbook.CreateFont();
        boldFont.IsBold = true;
        ICellStyle bold = workbook.CreateCellStyle();
        bold.SetFont(boldFont);
        int r = 0;
        foreach (string line in caption ?? new string[0])
        {
            ICell cell = sheet.CreateRow(r++).CreateCell(0);
            cell.SetCellValue(line ?? "");
            cell.CellStyle = bold;
        }

        IRow header = sheet.CreateRow(r++);
        ICellStyle[] styles = new ICellStyle[dt.Columns.Count];
        bool[] numeric = new bool[dt.Columns.Count];
        for (int c = 0; c < dt.Columns.Count; c++)
        {
            header.CreateCell(c).SetCellValue(dt.Columns[c].ColumnName);
            header.GetCell(c).CellStyle = bold;
            if (widths != null && c < widths.Length) sheet.SetColumnWidth(c, Math.Min(255, Convert.ToInt32(widths[c])) * 256);
            numeric[c] = types == null ? IsNumber(dt.Columns[c].DataType) : c < types.Length && types[c] == "D";
            if (numeric[c] && sizes != null && c < sizes.Length && sizes[c].Contains(","))
            {
                styles[c] = workbook.CreateCellStyle();
                styles[c].DataFormat = workbook.CreateDataFormat().GetFormat("#,##0." + new string('0', Convert.ToInt32(sizes[c].Split(',')[1])));
            }
        }
        foreach (DataRow row in dt.Rows)
        {
            IRow line = sheet.CreateRow(r++);
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                ICell cell = line.CreateCell(c);
                double number;
                if (numeric[c] && row[c] != DBNull.Value && double.TryParse(Convert.ToString(row[c], System.Globalization.CultureInfo.InvariantCulture),
                    System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number))
                {
                    cell.SetCellValue(number);
                    if (styles[c] != null) cell.CellStyle = styles[c];
                }
                else
                    cell.SetCellValue(row[c].ToString());
            }
        }
        foreach (string line in footer ?? new string[0])
            sheet.CreateRow(r++).CreateCell(0).SetCellValue(line ?? "");
    }

    static bool IsNumber(Type type)
    {
        return type == typeof(decimal) || type == typeof(double) || type == typeof(float)
            || type == typeof(int) || type == typeof(long) || type == typeof(short);
    }

    /// <summary>Sends the file to the browser as a download and ends the request.</summary>
    internal static void Send(byte[] content, string fileName)
    {
        HttpResponse response = HttpContext.Current.Response;
        response.Clear();
        response.ContentType = fileName.EndsWith(".xlsx")
            ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : "application/vnd.ms-excel";
        response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
        response.BinaryWrite(content);
        response.End();
    }
}
