namespace ExportCSV.Classes
{
    /// <summary>Frm_INWXTRADES creates one before an import; it calls nothing on it.</summary>
    public class ClsSQLCSV
    {
    }
}
