using System;
using System.IO;
using System.Web;

/// <summary>Helpers the pages share.</summary>
public class GenericMethod
{
    public enum WhichCall { DetailsCall, ForPageLoad, OnPageLoad, Constructor }

    /// <summary>Called from Page_PreInit with { "null" }. The larger program set up its session
    /// state here; the sign-in handler fills the session, and every page checks Session["userid"]
    /// and calls SignOff itself, so there is nothing left to do.</summary>
    public void PageInitializer(WhichCall call, string[] arguments)
    {
    }

    /// <summary>The value of the scalar SQL function dbo.function(argument) as an int (NULL is 0).</summary>
    public int CallGeneric_ScalerFunction_Int(string function, string argument)
    {
        object value = new DBEngine(null).Query("select dbo." + function + "(@p0)", argument).Rows[0][0];
        return value == DBNull.Value ? 0 : Convert.ToInt32(value);
    }

    /// <summary>Writes content to path (a site path such as "../ExportFiles/x.txt" is mapped from
    /// the current page), creating the folder.</summary>
    public void WriteFile(string content, string path, bool append)
    {
        if (!Path.IsPathRooted(path)) path = HttpContext.Current.Server.MapPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (StreamWriter writer = new StreamWriter(path, append))
            writer.Write(content);
    }

    /// <summary>The import procedures read comma-separated text, so only .csv and .txt files are taken
    /// (fileName may also be the extension itself).</summary>
    public static bool IsImportFile(string fileName)
    {
        string extension = Path.GetExtension(fileName).ToLower();
        return extension == ".csv" || extension == ".txt";
    }

    public DateTime GetDate()
    {
        return new DBEngine(null).GetDate();
    }

    // The two lookups below name the list that the client's CallAjax(this,'GenericAjaxList',event,
    // '<descriptor>') asks for; the GenericAjaxList handler reads the descriptor:
    //   "Exchanges"                    - Master_Exchange rows;
    //   "UnderlyingAssets~<segment>"   - the underlying assets (Master_Products) of that exchange segment.

    public string GetExchangesDetail()
    {
        return "Exchanges";
    }

    /// <summary>type "A" (all assets) is the only one the pages ask for.</summary>
    public string GetUnderLyingAssets(string type, int segment)
    {
        return "UnderlyingAssets~" + segment;
    }
}
