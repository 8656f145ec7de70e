using System;
using System.Data;
using System.Globalization;

/// <summary>Formats and conversions the pages share.</summary>
public class Converter
{
    static readonly CultureInfo Us = CultureInfo.GetCultureInfo("en-US");

    /// <summary>A number from the current time to the millisecond, to keep upload file names apart.</summary>
    public string GetAutoGenerateNo()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmssfff");
    }

    /// <summary>The edit format of the date editors ("Date" is the only kind asked for).</summary>
    public string GetDateFormat(string kind)
    {
        return "dd-MM-yyyy";
    }

    /// <summary>Whole number with thousands separators, sign kept: -1234.5 gives "-1,235".</summary>
    public string getFormattedvalueWithounDecimalPlaceOriginalSign(decimal value)
    {
        return value.ToString("#,##0", Us);
    }

    /// <summary>Thousands separators and 2 decimals, or 4 when the value has digits beyond the
    /// second decimal: 1234.5 gives "1,234.50", 1.2345 gives "1.2345".</summary>
    public string getFormattedvaluecheckorginaldecimaltwoorfour(decimal value)
    {
        return value.ToString(Math.Round(value, 2) == value ? "#,##0.00" : "#,##0.0000", Us);
    }

    /// <summary>US money format without the symbol: 1234.5 gives "1,234.50".</summary>
    public string formatmoneyinUs(decimal value)
    {
        return value.ToString("#,##0.00", Us);
    }

    /// <summary>A date text (as DateTime.ToString gives it) as "dd-MMM-yyyy", e.g. "05-Jan-2024".</summary>
    public string ArrangeDate2(string date)
    {
        return Convert.ToDateTime(date).ToString("dd-MMM-yyyy", Us);
    }

    /// <summary>The table as &lt;NewDataSet&gt;&lt;Table&gt;&lt;COLUMN&gt;value&lt;/COLUMN&gt;...&lt;/Table&gt;...&lt;/NewDataSet&gt;
    /// (a procedure reads it with XPath /NewDataSet/Table).</summary>
    public string ConvertDataTableToXML(DataTable dt)
    {
        DataSet ds = new DataSet("NewDataSet");
        DataTable copy = dt.Copy();
        copy.TableName = "Table";
        ds.Tables.Add(copy);
        return ds.GetXml();
    }

    /// <summary>Sends the table as an .xls download with title as its first line.</summary>
    public void ExportToExcel(DataTable dt, string title)
    {
        new ExcelFile().Send(dt, "Export", new string[] { title }, null);
    }
}
