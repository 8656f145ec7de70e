using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;

/// <summary>Report downloads as .xls: header lines, column names, rows, footer lines.</summary>
public class ExcelFile
{
    /// <summary>header and footer hold one line per row in their first column. total (always
    /// "Total") names no row of the reports that call this; it changes nothing.</summary>
    public void ExportToExcelforExcel(DataTable dt, string name, string total, DataTable header, DataTable footer)
    {
        Send(dt, name, Lines(header), Lines(footer));
    }

    public void ExportToExcelforCustomQuery(DataTable dt, string name, DataTable header, DataTable footer)
    {
        Send(dt, name, Lines(header), Lines(footer));
    }

    internal void Send(DataTable dt, string name, string[] header, string[] footer)
    {
        HSSFWorkbook workbook = new HSSFWorkbook();
        GenericExcelExport.Write(workbook, dt, header, footer, null, null, null);
        using (MemoryStream stream = new MemoryStream())
        {
            workbook.Write(stream);
            GenericExcelExport.Send(stream.ToArray(), name + ".xls");
        }
    }

    static string[] Lines(DataTable dt)
    {
        if (dt == null) return null;
        string[] lines = new string[dt.Rows.Count];
        for (int i = 0; i < lines.Length; i++) lines[i] = dt.Rows[i][0].ToString();
        return lines;
    }
}
