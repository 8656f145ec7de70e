// STAND-IN for the DevExpress ASPxGridView (see Core.cs). Renders a plain <table>; callbacks are XHR
// postbacks whose response replaces the grid's element. Paging and sorting are not done: every row
// that passes the filter row is rendered, in data-source order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.Data;

namespace DevExpress.Web.ASPxGridView;

public enum GridViewRowType { Data, Header, Footer, Filter, InlineEdit, EditForm, EmptyDataRow }
public enum ColumnCommandButtonType { Edit, New, Delete, Update, Cancel, ClearFilter }
public enum AutoFilterCondition { Default, BeginsWith, Contains, Equals }
public enum GridViewEditingMode { Inline, EditForm, PopupEditForm }

// ---------------- columns ----------------
public abstract class GridViewColumn
{
    bool visible = true;
    internal ASPxGridView Grid;
    public string Caption { get; set; }
    public string Name { get; set; }
    /// <summary>Display order; -1 (as in markup) hides the column. Unset columns keep declaration order.</summary>
    public int VisibleIndex { get; set; } = -2;
    public bool Visible { get => visible && VisibleIndex != -1; set { visible = value; if (value && VisibleIndex == -1) VisibleIndex = 1000; } }
    public Unit Width { get; set; }
    public int Index => Grid?.Columns.IndexOf(this) ?? -1;
    public TableItemStyle HeaderStyle { get; } = new();
    public TableItemStyle CellStyle { get; } = new();
    [TemplateContainer(typeof(GridViewHeaderTemplateContainer))] public ITemplate HeaderTemplate { get; set; }
    internal virtual string HeaderText => Caption ?? Name ?? "";
}

public class GridViewEditFormSettings { public DefaultBoolean Visible { get; set; } = DefaultBoolean.Default; }
public class GridViewDataColumnSettings
{
    public AutoFilterCondition AutoFilterCondition { get; set; }
    public DefaultBoolean AllowAutoFilter { get; set; } = DefaultBoolean.Default;
}

public class GridViewDataColumn : GridViewColumn
{
    public string FieldName { get; set; }
    public bool ReadOnly { get; set; }
    [TemplateContainer(typeof(GridViewDataItemTemplateContainer))] public ITemplate DataItemTemplate { get; set; }
    public GridViewEditFormSettings EditFormSettings { get; } = new();
    public GridViewDataColumnSettings Settings { get; } = new();
    internal override string HeaderText => Caption ?? FieldName ?? "";
    internal virtual string DisplayFormat => null;
    internal bool Editable => !ReadOnly && EditFormSettings.Visible != DefaultBoolean.False && !string.IsNullOrEmpty(FieldName);
    /// <summary>The text a cell shows for a value (also used by the filter row and the exporter).</summary>
    internal virtual string Text(object v)
    {
        var f = DisplayFormat;
        var c = CultureInfo.CurrentCulture;
        if (v == null || v is DBNull) return "";
        if (string.IsNullOrEmpty(f)) return v is DateTime d && this is GridViewDataDateColumn ? d.ToShortDateString() : Convert.ToString(v, c);
        return f.Contains("{0") ? string.Format(c, f, v) : v is IFormattable x ? x.ToString(f, c) : v.ToString();
    }
    internal virtual ASPxEditBase CreateEditor() => new ASPxTextBox();
}

public class GridViewDataTextColumn : GridViewDataColumn
{
    public TextBoxProperties PropertiesTextEdit { get; } = new();
    internal override string DisplayFormat => PropertiesTextEdit.DisplayFormatString;
}

public class GridViewDataDateColumn : GridViewDataColumn
{
    public DateEditProperties PropertiesDateEdit { get; } = new();
    internal override string DisplayFormat => PropertiesDateEdit.DisplayFormatString;
    internal override ASPxEditBase CreateEditor() => new ASPxDateEdit { EditFormat = PropertiesDateEdit.EditFormat, EditFormatString = PropertiesDateEdit.EditFormatString };
}

/// <summary>Shows the text of the item whose value is the cell's; items come from Items or DataSourceID.</summary>
public class GridViewDataComboBoxColumn : GridViewDataColumn
{
    bool loaded;
    public ComboBoxProperties PropertiesComboBox { get; } = new();
    ListEditItemCollection Items
    {
        get
        {
            var p = PropertiesComboBox;
            if (!loaded && !string.IsNullOrEmpty(p.DataSourceID) && Grid != null)
                foreach (var o in ASPxGridView.Select(Grid, null, p.DataSourceID) ?? new object[0])
                    p.Items.Add(Convert.ToString(DataBinder.Eval(o, p.TextField ?? p.ValueField)), Dx.To(DataBinder.Eval(o, p.ValueField ?? p.TextField), p.ValueType));
            loaded = true;
            return p.Items;
        }
    }
    internal override string Text(object v) => Items.FindByValue(v)?.Text ?? base.Text(v);
    internal override ASPxEditBase CreateEditor()
    {
        var c = new ASPxComboBox { ValueType = PropertiesComboBox.ValueType };
        foreach (var i in Items) c.Items.Add(i.Text, i.Value);
        return c;
    }
}

public class GridViewCommandColumnButton
{
    public bool Visible { get; set; }
    public string Text { get; set; }
}
public class GridViewCommandColumn : GridViewColumn
{
    public ButtonType ButtonType { get; set; } = ButtonType.Link;
    public GridViewCommandColumnButton EditButton { get; } = new();
    public GridViewCommandColumnButton NewButton { get; } = new();
    public GridViewCommandColumnButton DeleteButton { get; } = new();
    public GridViewCommandColumnButton UpdateButton { get; } = new() { Visible = true };
    public GridViewCommandColumnButton CancelButton { get; } = new() { Visible = true };
    public GridViewCommandColumnButton ClearFilterButton { get; } = new();
}

public class GridViewColumnCollection : Collection<GridViewColumn>
{
    readonly ASPxGridView owner;
    internal GridViewColumnCollection(ASPxGridView owner) { this.owner = owner; }
    protected override void InsertItem(int index, GridViewColumn item) { item.Grid = owner; base.InsertItem(index, item); }
}

// ---------------- settings: only ShowFilterRow, ShowFooter, ConfirmDelete and the texts act ----------------
public class ASPxGridViewSettings { public bool ShowFilterRow { get; set; } public bool ShowFooter { get; set; } public bool ShowGroupPanel { get; set; } }
public class ASPxGridViewBehaviorSettings { public bool ConfirmDelete { get; set; } public bool AllowSort { get; set; } = true; public bool AllowFocusedRow { get; set; } }
public class ASPxGridViewPagerSettings { public int PageSize { get; set; } = 10; public bool AlwaysShowPager { get; set; } }
public class ASPxGridViewTextSettings { public string ConfirmDelete { get; set; } public string EmptyDataRow { get; set; } }
/// <summary>
/// Mode is never read. The edited row is built the same way whatever the value. The real grid, by
/// contrast, shows its edit form in a popup window when the mode is PopupEditForm.
/// </summary>
public class ASPxGridViewEditingSettings { public GridViewEditingMode Mode { get; set; } = GridViewEditingMode.EditForm; }
public class GridViewTemplates { [TemplateContainer(typeof(GridViewEditFormTemplateContainer))] public ITemplate EditForm { get; set; } }

// ---------------- template containers ----------------
public class GridViewHeaderTemplateContainer : Control, INamingContainer { public GridViewColumn Column { get; internal set; } }
public class GridViewEditFormTemplateContainer : Control, INamingContainer, IDataItemContainer
{
    public ASPxGridView Grid { get; internal set; }
    public object DataItem { get; internal set; }
    public int VisibleIndex { get; internal set; }
    public object KeyValue => Grid.KeyOf(DataItem);
    int IDataItemContainer.DataItemIndex => VisibleIndex;
    int IDataItemContainer.DisplayIndex => VisibleIndex;
}
public class GridViewDataItemTemplateContainer : GridViewEditFormTemplateContainer
{
    public GridViewDataColumn Column { get; internal set; }
    public string Text => Column.Text(ASPxGridView.Value(DataItem, Column.FieldName));
}

// ---------------- event args ----------------
public class ASPxGridViewCustomCallbackEventArgs : EventArgs { public string Parameters; }
public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);
public class ASPxGridViewClientJSPropertiesEventArgs : CustomJSPropertiesEventArgs { public ASPxGridViewClientJSPropertiesEventArgs(Dictionary<string, object> p) : base(p) { } }
public delegate void ASPxGridViewClientJSPropertiesEventHandler(object sender, ASPxGridViewClientJSPropertiesEventArgs e);
public class ASPxGridViewTableRowEventArgs : EventArgs
{
    internal object Item;
    public TableRow Row;
    public GridViewRowType RowType;
    public int VisibleIndex;
    public object KeyValue;
    public object GetValue(string fieldName) => ASPxGridView.Value(Item, fieldName);
}
public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);
public class ASPxGridViewCommandButtonEventArgs : EventArgs
{
    public GridViewCommandColumn Column;
    public ColumnCommandButtonType ButtonType;
    public int VisibleIndex;
    public string Text { get; set; }
    public bool Enabled { get; set; } = true;
    public bool Visible { get; set; } = true;
}
public delegate void ASPxGridViewCommandButtonEventHandler(object sender, ASPxGridViewCommandButtonEventArgs e);
public class ASPxGridViewEditorEventArgs : EventArgs
{
    public GridViewDataColumn Column;
    public ASPxEditBase Editor;
    public int VisibleIndex;
    public object KeyValue;
    public object Value;
}
public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);
public class ASPxGridViewTableFooterCellEventArgs : EventArgs { public GridViewColumn Column; public TableCell Cell; }
public delegate void ASPxGridViewTableFooterCellEventHandler(object sender, ASPxGridViewTableFooterCellEventArgs e);
public class ASPxGridViewEditFormEventArgs : EventArgs { public Control EditForm; }
public delegate void ASPxGridViewEditFormEventHandler(object sender, ASPxGridViewEditFormEventArgs e);

// ---------------- the grid ----------------
public class ASPxGridView : ASPxWebControl, INamingContainer, IPostBackEventHandler
{
    readonly Dictionary<int, string> filters = new();   // column index -> filter row text
    List<object> items, rows;                           // bound items; those passing the filter
    string editKey, rowError;
    bool isNew;
    OrderedDictionary newValues;

    public ASPxGridView() { Columns = new GridViewColumnCollection(this); }
    public GridViewColumnCollection Columns { get; }
    public ASPxGridViewSettings Settings { get; } = new();
    public ASPxGridViewBehaviorSettings SettingsBehavior { get; } = new();
    public ASPxGridViewPagerSettings SettingsPager { get; } = new();
    public ASPxGridViewTextSettings SettingsText { get; } = new();
    public ASPxGridViewEditingSettings SettingsEditing { get; } = new();
    public GridViewTemplates Templates { get; } = new();
    public string KeyFieldName { get; set; }
    public object DataSource { get; set; }
    public string DataSourceID { get; set; }
    public bool AutoGenerateColumns { get; set; } = true;

    public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
    public event ASPxGridViewClientJSPropertiesEventHandler CustomJSProperties;
    public event ASPxGridViewTableRowEventHandler HtmlRowCreated;
    public event ASPxGridViewCommandButtonEventHandler CommandButtonInitialize;
    public event ASPxGridViewEditorEventHandler CellEditorInitialize;
    public event ASPxGridViewTableFooterCellEventHandler HtmlFooterCellPrepared;
    public event ASPxGridViewEditFormEventHandler HtmlEditFormCreated;
    public event ASPxDataDeletingEventHandler RowDeleting;
    public event ASPxDataUpdatingEventHandler RowUpdating;
    public event ASPxDataInsertingEventHandler RowInserting;
    public event ASPxDataInitNewRowEventHandler InitNewRow;
    public event ASPxStartRowEditingEventHandler StartRowEditing;
    public event ASPxDataValidationEventHandler RowValidating;
    public event ASPxParseValueEventHandler ParseValue;
    protected override void OnCustomJSProperties(CustomJSPropertiesEventArgs e) => CustomJSProperties?.Invoke(this, new(e.Properties));

    // ---- data ----
    internal static IEnumerable Select(Control from, object dataSource, string dataSourceID)
    {
        if (string.IsNullOrEmpty(dataSourceID))
            return dataSource is DataSet ds ? ds.Tables[0].DefaultView : dataSource is IListSource ls ? ls.GetList() : dataSource as IEnumerable;
        IEnumerable r = null;
        FindDataSource(from, dataSourceID).GetView("").Select(DataSourceSelectArguments.Empty, d => r = d);
        return r;
    }
    static IDataSource FindDataSource(Control from, string id)
    {
        for (var nc = from.NamingContainer; nc != null; nc = nc.NamingContainer)
            if (nc.FindControl(id) is IDataSource d) return d;
        throw new HttpException("DataSourceID '" + id + "' of '" + from.ID + "' not found.");
    }
    internal static object Value(object item, string field)
    {
        if (string.IsNullOrEmpty(field) || item == null) return null;
        if (item is DataRowView r) return r.DataView.Table.Columns.Contains(field) ? r[field] : null;
        return TypeDescriptor.GetProperties(item).Find(field, true)?.GetValue(item);
    }
    internal object KeyOf(object item) => Value(item, KeyFieldName);
    string KeyText(object item) => Convert.ToString(KeyOf(item), Dx.Inv);
    DataSourceView View => string.IsNullOrEmpty(DataSourceID) ? null : FindDataSource(this, DataSourceID).GetView("");
    OrderedDictionary Keys(object item) => new() { [KeyFieldName ?? ""] = KeyOf(item) };
    OrderedDictionary Values(object item)
    {
        var d = new OrderedDictionary();
        foreach (var c in Columns.OfType<GridViewDataColumn>()) if (!string.IsNullOrEmpty(c.FieldName)) d[c.FieldName] = Value(item, c.FieldName);
        return d;
    }

    public override void DataBind()
    {
        OnDataBinding(EventArgs.Empty);
        var data = Select(this, DataSource, DataSourceID);
        items = data?.Cast<object>().ToList() ?? new List<object>();
        rows = null;
        // Columns are generated only when the bound data comes as a DataView, and each one becomes
        // a text column. The real grid also builds columns from the properties of other bound
        // lists, and it picks the column type from the field's type.
        if (Columns.Count == 0 && AutoGenerateColumns && data is DataView dv)
            foreach (DataColumn c in dv.Table.Columns) Columns.Add(new GridViewDataTextColumn { FieldName = c.ColumnName });
    }
    List<object> Rows
    {
        get
        {
            if (items == null) { if (!string.IsNullOrEmpty(DataSourceID)) DataBind(); else items = new List<object>(); }
            return rows ??= items.Where(Match).ToList();
        }
    }
    bool Match(object item)
    {
        var cmp = StringComparison.CurrentCultureIgnoreCase;
        foreach (var f in filters)
        {
            if (f.Key >= Columns.Count || Columns[f.Key] is not GridViewDataColumn c) continue;
            string t = c.Text(Value(item, c.FieldName)), v = f.Value;
            var a = c.Settings.AutoFilterCondition;
            if (a == AutoFilterCondition.Contains ? t.IndexOf(v, cmp) < 0 : a == AutoFilterCondition.Equals ? !t.Equals(v, cmp) : !t.StartsWith(v, cmp)) return false;
        }
        return true;
    }

    /// <summary>Rows that pass the filter row.</summary>
    public int VisibleRowCount => Rows.Count;
    public object GetRowValues(int visibleIndex, params string[] fieldNames)
    {
        if (visibleIndex < 0 || visibleIndex >= Rows.Count) return null;
        var item = Rows[visibleIndex];
        return fieldNames.Length == 1 ? Value(item, fieldNames[0]) : fieldNames.Select(f => Value(item, f)).ToArray();
    }
    /// <summary>Setting "" clears the filter row; reading gives the filter in DevExpress-like form.</summary>
    public string FilterExpression
    {
        get => string.Join(" And ", filters.Where(f => f.Key < Columns.Count).Select(f => "[" + ((GridViewDataColumn)Columns[f.Key]).FieldName + "] Like '" + f.Value.Replace("'", "''") + "%'"));
        // Any value that is not empty is ignored here, so the filter stays as it was. The real
        // grid parses such a value as a filter expression and applies it to its rows.
        set { if (string.IsNullOrEmpty(value)) { filters.Clear(); rows = null; } }
    }
    /// <summary>Rows are not sorted by this stand-in, so there is no sort to clear.</summary>
    public void ClearSort() { }

    // ---- deleting and editing (raise the events, then use the DataSourceID's view unless cancelled) ----
    public void DeleteRow(int visibleIndex) => Delete(Keys(Rows[visibleIndex]), Values(Rows[visibleIndex]));
    // The browser names the row by its place in the list it was shown; the keys of that list come back in $K,
    // so a row another user removed meanwhile is deleted by its own key, and no other row takes its place.
    void DeleteShown(int visibleIndex)
    {
        var shown = Page.Request.Form[UniqueID + "$K"]?.Split(',');
        if (string.IsNullOrEmpty(KeyFieldName) || shown == null || visibleIndex >= shown.Length) { DeleteRow(visibleIndex); return; }
        string key = Uri.UnescapeDataString(shown[visibleIndex]);
        var item = Rows.FirstOrDefault(r => KeyText(r) == key);
        Delete(item != null ? Keys(item) : new OrderedDictionary { [KeyFieldName] = key }, item != null ? Values(item) : new OrderedDictionary());
    }
    void Delete(OrderedDictionary keys, OrderedDictionary values)
    {
        var e = new ASPxDataDeletingEventArgs { Keys = keys, Values = values };
        RowDeleting?.Invoke(this, e);
        if (!e.Cancel && View is DataSourceView v && v.CanDelete) { v.Delete(e.Keys, e.Values, (n, ex) => false); items = rows = null; }
    }
    public bool IsEditing => isNew || editKey != null;
    public bool IsNewRowEditing => isNew;
    public void AddNewRow()
    {
        CancelEdit(); isNew = true;
        var e = new ASPxDataInitNewRowEventArgs();
        InitNewRow?.Invoke(this, e);
        newValues = e.NewValues;
    }
    public void StartEdit(int visibleIndex)
    {
        var key = KeyOf(Rows[visibleIndex]);
        var e = new ASPxStartRowEditingEventArgs { EditingKeyValue = key };
        rowError = null;
        StartRowEditing?.Invoke(this, e);
        if (!e.Cancel && !isNew) editKey = Convert.ToString(key, Dx.Inv);
    }
    public void CancelEdit() { isNew = false; editKey = rowError = null; }
    /// <summary>Validation runs in UpdateEdit (RowValidating); this stand-in has nothing more to check.</summary>
    public void DoRowValidation() { }
    /// <summary>Reads the edit row's inputs (ParseValue per field), validates, then inserts or updates.</summary>
    public void UpdateEdit()
    {
        if (!IsEditing) return;
        var nv = new OrderedDictionary();
        for (int i = 0; i < Columns.Count; i++)
        {
            var s = Page.Request.Form[UniqueID + "$E" + i];
            if (Columns[i] is not GridViewDataColumn c || !c.Editable || s == null) continue;
            object val = s;
            if (c is GridViewDataDateColumn dd && s.Length > 0) val = ((ASPxDateEdit)dd.CreateEditor()).Parse(s) ?? val;
            if (c is GridViewDataComboBoxColumn cc) val = Dx.To(val, cc.PropertiesComboBox.ValueType);
            var pe = new ASPxParseValueEventArgs { FieldName = c.FieldName, Value = val };
            ParseValue?.Invoke(this, pe);
            nv[c.FieldName] = pe.Value;
        }
        var item = isNew ? null : Rows.FirstOrDefault(r => KeyText(r) == editKey);
        OrderedDictionary keys = item == null ? new() : Keys(item), old = item == null ? new() : Values(item);
        var ve = new ASPxDataValidationEventArgs { IsNewRow = isNew, Keys = keys, OldValues = old, NewValues = nv };
        RowValidating?.Invoke(this, ve);
        if (ve.HasErrors) { rowError = ve.RowError ?? string.Join("; ", ve.Errors.Values); newValues = nv; return; }
        var v = View;
        if (isNew)
        {
            var ie = new ASPxDataInsertingEventArgs { NewValues = nv };
            RowInserting?.Invoke(this, ie);
            if (!ie.Cancel && v != null && v.CanInsert) v.Insert(nv, (n, ex) => false);
        }
        else
        {
            var ue = new ASPxDataUpdatingEventArgs { Keys = keys, OldValues = old, NewValues = nv };
            RowUpdating?.Invoke(this, ue);
            if (!ue.Cancel && v != null && v.CanUpdate) v.Update(keys, nv, old, (n, ex) => false);
        }
        CancelEdit();
        if (v != null) items = rows = null;
    }

    // ---- postback: own state in a hidden input "<filter row><new row><1:edited key>", filter inputs $F<column> ----
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        var s = Page.IsPostBack ? Page.Request.Form[UniqueID + "$S"] : null;
        if (s == null) return;
        Settings.ShowFilterRow = s[0] == '1';
        isNew = s[1] == '1';
        editKey = s.Length > 3 && s[2] == '1' ? s.Substring(4) : null;
        for (int i = 0; i < Columns.Count; i++)
            if (Page.Request.Form[UniqueID + "$F" + i] is string v && v.Length > 0) filters[i] = v;
    }
    public void RaisePostBackEvent(string arg)
    {
        int c = (arg ??= "").IndexOf(':');
        string verb = c < 0 ? arg : arg.Substring(0, c), a = arg.Substring(c + 1);
        switch (verb)
        {
            case "CB": CustomCallback?.Invoke(this, new() { Parameters = a }); break;
            case "DEL": DeleteShown(int.Parse(a)); break;
            case "EDIT": StartEdit(int.Parse(a)); break;
            case "NEW": AddNewRow(); break;
            case "UPD": UpdateEdit(); break;
            case "CANCEL": CancelEdit(); break;
            case "CLRF": FilterExpression = ""; break;
        }
    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (items == null && !string.IsNullOrEmpty(DataSourceID)) DataBind();
        BuildTable();
    }

    // ---- rendering: a Table child built at PreRender, so HtmlRowCreated handlers can change its cells ----
    List<GridViewColumn> VisibleColumns() => Columns.Where(c => c.Visible).Select((c, i) => (c, i))
        .OrderBy(x => x.c.VisibleIndex >= 0 ? x.c.VisibleIndex : x.i).ThenBy(x => x.i).Select(x => x.c).ToList();
    string Call(string js) => "javascript:" + ClientRef + "." + js + ";";
    static string Button(ButtonType type, string text, string js, bool enabled)
    {
        text = HttpUtility.HtmlEncode(text);
        if (type == ButtonType.Button)
            return "<input type=\"button\" value=\"" + text + "\"" + (enabled ? " onclick=\"" + Dx.Attr(js) + "return false;\"" : " disabled=\"disabled\"") + " />";
        return enabled ? "<a href=\"" + Dx.Attr(js) + "\">" + text + "</a>" : "<a class=\"dxDisabled\" disabled=\"disabled\">" + text + "</a>";
    }
    static string Html(string s) => s.Length == 0 ? "&nbsp;" : HttpUtility.HtmlEncode(s);
    static void Template(ITemplate t, Control container, TableCell cell) { t.InstantiateIn(container); cell.Controls.Add(container); container.DataBind(); }

    void BuildTable()
    {
        Controls.Clear();
        var t = new Table { ID = "DXMainTable", CssClass = "dxgv", CellSpacing = 0, EnableViewState = false };
        if (!Width.IsEmpty) t.Width = Unit.Percentage(100);
        Controls.Add(t);
        var cols = VisibleColumns();
        TableRow Row(string css, GridViewRowType type, Action<TableRow, GridViewColumn, TableCell> fill)
        {
            var r = new TableRow { CssClass = css };
            t.Rows.Add(r);
            foreach (var c in cols) { var cell = type == GridViewRowType.Header ? new TableHeaderCell() : new TableCell(); r.Cells.Add(cell); fill(r, c, cell); }
            if (type != GridViewRowType.Data) RowCreated(r, type, -1, null);
            return r;
        }
        Row("dxgvHeader", GridViewRowType.Header, (r, c, h) =>
        {
            h.ApplyStyle(c.HeaderStyle);
            if (!c.Width.IsEmpty) h.Width = c.Width;
            if (c.HeaderTemplate != null) Template(c.HeaderTemplate, new GridViewHeaderTemplateContainer { Column = c }, h);
            else if (c is GridViewCommandColumn cc && cc.NewButton.Visible) h.Text = Button(cc.ButtonType, cc.NewButton.Text ?? "New", Call("AddNewRow()"), true);
            else h.Text = Html(c.HeaderText);
        });
        if (Settings.ShowFilterRow)
            Row("dxgvFilterRow", GridViewRowType.Filter, (r, c, cell) =>
            {
                if (c is GridViewDataColumn dc && !string.IsNullOrEmpty(dc.FieldName) && dc.Settings.AllowAutoFilter != DefaultBoolean.False)
                    cell.Text = "<input type=\"text\" name=\"" + UniqueID + "$F" + c.Index + "\" value=\"" + Dx.Attr(filters.TryGetValue(c.Index, out var fv) ? fv : "")
                        + "\" onkeydown=\"return " + ClientRef + ".fk(event)\" onchange=\"" + ClientRef + ".fc()\" />";
                else if (c is GridViewCommandColumn cc && cc.ClearFilterButton.Visible) cell.Text = Button(cc.ButtonType, cc.ClearFilterButton.Text ?? "Clear", Call("ClearFilter()"), true);
                else cell.Text = "&nbsp;";
            });
        if (isNew) EditRow(t, cols, null, -1);
        var list = Rows;
        for (int i = 0; i < list.Count; i++)
        {
            var item = list[i];
            if (editKey != null && KeyText(item) == editKey) { EditRow(t, cols, item, i); continue; }
            RowCreated(Row("dxgvDataRow", GridViewRowType.Data, (r, c, cell) =>
            {
                cell.ApplyStyle(c.CellStyle);
                if (c is not GridViewDataColumn dc) cell.Text = CommandButtons((GridViewCommandColumn)c, i);
                else if (dc.DataItemTemplate != null) Template(dc.DataItemTemplate, new GridViewDataItemTemplateContainer { Grid = this, Column = dc, DataItem = item, VisibleIndex = i }, cell);
                else cell.Text = Html(dc.Text(Value(item, dc.FieldName)));
            }), GridViewRowType.Data, i, item);
        }
        if (list.Count == 0 && !isNew) Span(t, cols, "dxgvEmptyDataRow", SettingsText.EmptyDataRow ?? "No data to display", GridViewRowType.EmptyDataRow);
        if (Settings.ShowFooter)
            Row("dxgvFooter", GridViewRowType.Footer, (r, c, cell) => { cell.Text = "&nbsp;"; HtmlFooterCellPrepared?.Invoke(this, new() { Column = c, Cell = cell }); });
    }

    void Span(Table t, List<GridViewColumn> cols, string css, string text, GridViewRowType? type)
    {
        var r = new TableRow { CssClass = css };
        t.Rows.Add(r);
        r.Cells.Add(new TableCell { ColumnSpan = Math.Max(1, cols.Count), Text = HttpUtility.HtmlEncode(text) });
        if (type != null) RowCreated(r, type.Value, -1, null);
    }

    void RowCreated(TableRow r, GridViewRowType type, int index, object item) =>
        HtmlRowCreated?.Invoke(this, new() { Row = r, RowType = type, VisibleIndex = index, Item = item, KeyValue = KeyOf(item) });

    string CommandButtons(GridViewCommandColumn c, int i)
    {
        var html = new List<string>();
        void Add(ColumnCommandButtonType type, GridViewCommandColumnButton b, string def, string js)
        {
            if (!b.Visible) return;
            var e = new ASPxGridViewCommandButtonEventArgs { Column = c, ButtonType = type, Text = b.Text ?? def, VisibleIndex = i };
            CommandButtonInitialize?.Invoke(this, e);
            if (e.Visible) html.Add(Button(c.ButtonType, e.Text, js, e.Enabled));
        }
        Add(ColumnCommandButtonType.Edit, c.EditButton, "Edit", Call("StartEditRow(" + i + ")"));
        Add(ColumnCommandButtonType.Delete, c.DeleteButton, "Delete", Call("DeleteRow(" + i + ")"));
        return html.Count == 0 ? "&nbsp;" : string.Join("&nbsp;", html);
    }

    /// <summary>The edited (or new) row: Templates.EditForm in one cell, else an editor per editable column.</summary>
    void EditRow(Table t, List<GridViewColumn> cols, object item, int index)
    {
        var r = new TableRow { CssClass = "dxgvEditingRow" };
        t.Rows.Add(r);
        if (Templates.EditForm != null)
        {
            var ct = new GridViewEditFormTemplateContainer { Grid = this, DataItem = item, VisibleIndex = index };
            var cell = new TableCell { ColumnSpan = cols.Count };
            r.Cells.Add(cell);
            Template(Templates.EditForm, ct, cell);
            HtmlEditFormCreated?.Invoke(this, new() { EditForm = ct });
        }
        else
        {
            foreach (var c in cols)
            {
                var cell = new TableCell();
                r.Cells.Add(cell);
                cell.ApplyStyle(c.CellStyle);
                if (c is GridViewCommandColumn cc)
                {
                    cell.Text = Button(cc.ButtonType, cc.UpdateButton.Text ?? "Update", Call("UpdateEdit()"), true) + "&nbsp;" + Button(cc.ButtonType, cc.CancelButton.Text ?? "Cancel", Call("CancelEdit()"), true);
                    continue;
                }
                var dc = (GridViewDataColumn)c;
                object v = (rowError != null || item == null) && newValues != null && newValues.Contains(dc.FieldName) ? newValues[dc.FieldName] : Value(item, dc.FieldName);
                if (!dc.Editable) { cell.Text = HttpUtility.HtmlEncode(dc.Text(v)); continue; }
                var ed = dc.CreateEditor();
                ed.ID = "E" + dc.Index;
                ed.ClientInstanceName = "";
                ed.Width = Unit.Percentage(100);
                cell.Controls.Add(ed);
                ed.Value = v is DBNull ? null : v;
                CellEditorInitialize?.Invoke(this, new() { Column = dc, Editor = ed, VisibleIndex = index, KeyValue = KeyOf(item), Value = v });
            }
            HtmlEditFormCreated?.Invoke(this, new() { EditForm = r });
        }
        RowCreated(r, item == null ? GridViewRowType.EditForm : GridViewRowType.InlineEdit, index, item);
        if (rowError != null) Span(t, cols, "dxgvError", rowError, null);
    }

    protected override void Render(HtmlTextWriter w)
    {
        w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
        if (!string.IsNullOrEmpty(CssClass)) w.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
        if (!Width.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
        AddVisibility(w);
        AddJsProperties(w, "rows", Rows.Count);
        w.RenderBeginTag(HtmlTextWriterTag.Div);
        w.Write("<input type=\"hidden\" name=\"{0}$S\" value=\"{1}{2}{3}\" />", UniqueID, Settings.ShowFilterRow ? 1 : 0, isNew ? 1 : 0, Dx.Attr(editKey != null ? "1:" + editKey : "0"));
        w.Write("<input type=\"hidden\" name=\"{0}$K\" value=\"{1}\" />", UniqueID, Dx.Attr(string.Join(",", Rows.Select(r => Uri.EscapeDataString(KeyText(r))))));
        RenderChildren(w);
        w.RenderEndTag();
        RenderClientObject(w, "grid", "conf:" + (SettingsBehavior.ConfirmDelete ? Dx.Str(SettingsText.ConfirmDelete ?? "Confirm Delete?") : "null"));
    }

    // ---- for the exporter ----
    internal List<GridViewDataColumn> ExportColumns() => VisibleColumns().OfType<GridViewDataColumn>().Where(c => !string.IsNullOrEmpty(c.FieldName)).ToList();
    internal List<object> ExportRows() => Rows;
}
