// STAND-IN for DevExpress (see Core.cs): the data event arguments of the grid (DevExpress.Web.Data).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.Web.ASPxGridView;

namespace DevExpress.Web.Data;

/// <summary>
/// Argument types and handler delegates for the grid's data events; the cancellable ones inherit
/// Cancel from CancelEventArgs, and validation counts as having errors when RowError is non-empty
/// or any column error is added.
/// </summary>
public class ASPxDataDeletingEventArgs : CancelEventArgs
{
    public OrderedDictionary Keys;
    public OrderedDictionary Values;
}
public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);
public class ASPxDataUpdatingEventArgs : CancelEventArgs
{
    public OrderedDictionary Keys;
    public OrderedDictionary OldValues;
    public OrderedDictionary NewValues;
}
public delegate void ASPxDataUpdatingEventHandler(object sender, ASPxDataUpdatingEventArgs e);
public class ASPxDataInsertingEventArgs : CancelEventArgs { public OrderedDictionary NewValues; }
public delegate void ASPxDataInsertingEventHandler(object sender, ASPxDataInsertingEventArgs e);
public class ASPxDataInitNewRowEventArgs : EventArgs { public OrderedDictionary NewValues { get; } = new(); }
public delegate void ASPxDataInitNewRowEventHandler(object sender, ASPxDataInitNewRowEventArgs e);
public class ASPxStartRowEditingEventArgs : CancelEventArgs { public object EditingKeyValue; }
public delegate void ASPxStartRowEditingEventHandler(object sender, ASPxStartRowEditingEventArgs e);
public class ASPxParseValueEventArgs : EventArgs
{
    public string FieldName;
    public object Value { get; set; }
}
public delegate void ASPxParseValueEventHandler(object sender, ASPxParseValueEventArgs e);
public class ASPxDataValidationEventArgs : EventArgs
{
    public bool IsNewRow;
    public OrderedDictionary Keys;
    public OrderedDictionary OldValues;
    public OrderedDictionary NewValues;
    public string RowError { get; set; }
    public Dictionary<GridViewColumn, string> Errors { get; } = new();
    public bool HasErrors => !string.IsNullOrEmpty(RowError) || Errors.Count > 0;
}
public delegate void ASPxDataValidationEventHandler(object sender, ASPxDataValidationEventArgs e);
