// STAND-IN for DevExpress (see Core.cs): namespaces that code-behinds import without using any member.
namespace DevExpress.Data { public enum ColumnSortOrder { None, Ascending, Descending } }
namespace DevExpress.Data.Filtering { public abstract class CriteriaOperator { } }
namespace DevExpress.Data.Helpers { public static class DataHelpersAnchor { } }
namespace DevExpress.Web.ASPxDataView { public class ASPxDataView : DevExpress.Web.ASPxClasses.ASPxWebControl { protected override void Render(System.Web.UI.HtmlTextWriter w) { } } }
