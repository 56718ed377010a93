// Stand-in for the DevExpress grid, written from this project's callers (page code and markup).
// Renders an HTML table (one cell per column in every row), sorts on a header click, filters through a
// filter row, deletes / edits / inserts through its data source and raises the events the pages handle.
// Callbacks are postbacks with the argument "<command>|<value>".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.Data;

namespace DevExpress.Web.ASPxGridView
{
    /// <summary>
    /// Only two row types exist here, whereas DevExpress's GridViewRowType has more, such as
    /// Header, Filter, Group and Footer. HtmlRowCreated fires only for the data rows, never for the
    /// header, filter or new-item rows.
    /// </summary>
    public enum GridViewRowType
    {
        Data,
        InlineEdit
    }

    [ParseChildren(true)]
    public class GridViewColumn
    {
        public string Caption { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
    }

    public class TextEditProperties
    {
        public string DisplayFormatString { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
        public TextEditProperties PropertiesTextEdit { get; } = new TextEditProperties();
    }

    public class ComboBoxProperties
    {
        public string DataSourceID { get; set; }

        public string TextField { get; set; }

        public string ValueField { get; set; }

        public string ValueType { get; set; }
    }

    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        public ComboBoxProperties PropertiesComboBox { get; } = new ComboBoxProperties();
    }

    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowDeleteButton { get; set; }

        public bool ShowEditButton { get; set; }

        public bool ShowNewButton { get; set; }
    }

    public class GridViewColumnCollection : List<GridViewColumn>
    {
        // Named apart from List's int indexer, so that the markup parser still finds one "Item".
        [System.Runtime.CompilerServices.IndexerName("Column")]
        public GridViewColumn this[string fieldName] { get { return Find(c => (c as GridViewDataColumn)?.FieldName == fieldName); } }
    }

    public class ASPxGridViewSettings
    {
        internal StateBag State;

        public bool ShowFilterRow { get { return (bool?)State["sfr"] == true; } set { State["sfr"] = value; } }
    }

    public class GridViewClientSideEvents
    {
        public string EndCallback { get; set; }
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public string Parameters { get; internal set; }
    }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        internal DataRowView Data;

        public TableRow Row { get; internal set; }

        public GridViewRowType RowType { get; internal set; }

        public object GetValue(string fieldName)
        {
            return Data[fieldName];
        }
    }

    /// <summary>
    /// These arguments are empty, unlike DevExpress's, which carry the button type, the row index
    /// and Visible and Enabled flags. A handler therefore cannot identify or hide a button here.
    /// </summary>
    public class ASPxGridViewCommandButtonEventArgs : EventArgs
    {
    }

    public class ASPxGridViewClientJSPropertiesEventArgs : EventArgs
    {
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }

    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public GridViewDataColumn Column { get; internal set; }

        public WebControl Editor { get; internal set; }
    }

    [ParseChildren(true)]
    public class ASPxGridView : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        private readonly Dictionary<GridViewColumn, DataTable> comboRows = new Dictionary<GridViewColumn, DataTable>();
        private readonly ASPxGridViewClientJSPropertiesEventArgs js = new ASPxGridViewClientJSPropertiesEventArgs();
        private DataTable data;
        private bool bound, callback;

        public ASPxGridView() : base(HtmlTextWriterTag.Div)
        {
            Settings.State = ViewState;
        }

        public string ClientInstanceName { get; set; }

        public string KeyFieldName { get; set; }

        /// <summary>
        /// Ignored: columns come only from Columns, whereas DevExpress builds columns from the data
        /// when this is true (its default) and no columns are declared.
        /// </summary>
        public bool AutoGenerateColumns { get; set; }

        public object DataSource { get; set; }

        public string DataSourceID { get; set; }

        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        public ASPxGridViewSettings Settings { get; } = new ASPxGridViewSettings();

        public GridViewClientSideEvents ClientSideEvents { get; } = new GridViewClientSideEvents();

        public event EventHandler<ASPxGridViewCustomCallbackEventArgs> CustomCallback;

        public event EventHandler<ASPxDataDeletingEventArgs> RowDeleting;

        public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowCreated;

        public event EventHandler<ASPxGridViewCommandButtonEventArgs> CommandButtonInitialize;

        public event EventHandler<ASPxGridViewClientJSPropertiesEventArgs> CustomJSProperties;

        public event EventHandler<ASPxGridViewEditorEventArgs> CellEditorInitialize;

        public event EventHandler DataBound;

        // The filter row's values (contains) as a DataView.RowFilter text; setting it clears them.
        public string FilterExpression
        {
            get
            {
                string[] values = ViewState["fv"] as string[] ?? new string[0];
                List<string> parts = new List<string>();
                for (int i = 0; i < values.Length; i++)
                    if (!string.IsNullOrEmpty(values[i]) && Columns[i] is GridViewDataColumn c)
                        parts.Add("Convert([" + c.FieldName + "], 'System.String') LIKE '%" + Regex.Replace(values[i], @"[*%\[\]]", "[$0]").Replace("'", "''") + "%'");
                return string.Join(" AND ", parts);
            }
            set
            {
                // The assigned value is ignored, whereas DevExpress applies it as the grid's
                // filter criteria.
                ViewState["fv"] = null;
            }
        }

        public void ClearSort()
        {
            ViewState["sf"] = null;
        }

        public override void DataBind()
        {
            // DataSource must be a DataView. DevExpress also binds to a DataTable, a list or any
            // IEnumerable, each of which throws an InvalidCastException here.
            data = DataSourceID == null ? ((DataView)DataSource).ToTable() : Dx.Select(this, DataSourceID);
            bound = true;
            DataBound?.Invoke(this, EventArgs.Empty);
        }

        // The rows, filtered and sorted; a DataSourceID grid not bound in this request binds
        // first (when its SqlDataSource has a SelectCommand).
        internal DataView Rows()
        {
            if (!bound && DataSourceID != null && !string.IsNullOrEmpty(((SqlDataSource)Dx.Find(this, DataSourceID)).SelectCommand))
                DataBind();
            DataTable table = data ?? new DataTable();
            string field = (string)ViewState["sf"];
            string sort = table.Columns.Contains(field ?? "") ? "[" + field + "]" + ((bool?)ViewState["sd"] == true ? " DESC" : "") : "";
            return new DataView(table, FilterExpression, sort, DataViewRowState.CurrentRows);
        }

        // A cell's text: a combo column's text for the value, or the value in DisplayFormatString.
        internal string Format(GridViewDataColumn c, DataRowView row)
        {
            object v = row.Row.Table.Columns.Contains(c.FieldName) ? row[c.FieldName] : null;
            ComboBoxProperties combo = (c as GridViewDataComboBoxColumn)?.PropertiesComboBox;
            string format = (c as GridViewDataTextColumn)?.PropertiesTextEdit.DisplayFormatString;
            if (combo != null)
            {
                DataTable texts;
                if (!comboRows.TryGetValue(c, out texts))
                    comboRows[c] = texts = Dx.Select(this, combo.DataSourceID);
                DataRow r = texts.Select().FirstOrDefault(x => Dx.Key(x[combo.ValueField]) == Dx.Key(v));
                v = r == null ? v : r[combo.TextField];
            }
            return v == null || v is DBNull || string.IsNullOrEmpty(format) ? Convert.ToString(v) : string.Format(format, v);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (Settings.ShowFilterRow)
                ViewState["fv"] = Enumerable.Range(0, Columns.Count).Select(i => postCollection[UniqueID + "_F" + i]).ToArray();
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            string[] a = eventArgument.Split(new[] { '|' }, 2);
            ASPxDataDeletingEventArgs e = new ASPxDataDeletingEventArgs();
            // The key goes in as the posted string, whereas DevExpress gives the key field's value
            // in its own type. A handler that casts e.Keys[KeyFieldName] to an int fails here.
            e.Keys[KeyFieldName] = a[1];
            switch (a[0])
            {
                case "CB":
                    callback = true;
                    CustomCallback?.Invoke(this, new ASPxGridViewCustomCallbackEventArgs { Parameters = a[1] });
                    return;
                case "S":
                    string field = ((GridViewDataColumn)Columns[int.Parse(a[1])]).FieldName;
                    ViewState["sd"] = field == (string)ViewState["sf"] && (bool?)ViewState["sd"] != true;
                    ViewState["sf"] = field;
                    return;
                case "D":
                    RowDeleting?.Invoke(this, e);
                    if (!e.Cancel)
                        Source().Delete(e.Keys, new OrderedDictionary(), Done);
                    break;
                case "U":
                    // Updates and inserts go straight to the data source, and no RowUpdating,
                    // RowInserting or RowValidating event is raised, unlike DevExpress. Handlers
                    // for those events never run and cannot cancel the change or alter its values.
                    Source().Update(e.Keys, Posted(), new OrderedDictionary(), Done);
                    break;
                case "I":
                    Source().Insert(Posted(), Done);
                    break;
            }
            ViewState["ek"] = a[0] == "E" ? a[1] : null;
            ViewState["new"] = a[0] == "N";
        }

        // The data source's view; a SqlDataSource sends null parameter values as DBNull.
        private DataSourceView Source()
        {
            SqlDataSource s = (SqlDataSource)Dx.Find(this, DataSourceID);
            s.Deleting += Nulls;
            s.Updating += Nulls;
            s.Inserting += Nulls;
            return ((IDataSource)s).GetView("");
        }

        private static void Nulls(object sender, SqlDataSourceCommandEventArgs e)
        {
            foreach (DbParameter p in e.Command.Parameters)
                if (p.Value == null)
                    p.Value = DBNull.Value;
        }

        // After a change through the data source the grid binds again; a failure is rethrown.
        private bool Done(int affected, Exception ex)
        {
            bound = false;
            return false;
        }

        // The edit row's posted values by field name ("" is null; combo values in their ValueType).
        private IOrderedDictionary Posted()
        {
            OrderedDictionary values = new OrderedDictionary();
            for (int i = 0; i < Columns.Count; i++)
            {
                string v = Page.Request.Form[UniqueID + "_E" + i], type = (Columns[i] as GridViewDataComboBoxColumn)?.PropertiesComboBox.ValueType;
                if (Columns[i] is GridViewDataColumn c && v != null)
                    values[c.FieldName] = v == "" ? null : type == null ? v : Convert.ChangeType(v, Type.GetType(type));
            }
            return values;
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            string[] formats = (string[])ViewState["fmt"];
            for (int i = 0; formats != null && i < Columns.Count; i++)
                if (Columns[i] is GridViewDataTextColumn c)
                    c.PropertiesTextEdit.DisplayFormatString = formats[i];
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // LoadPostData reads the filter row on every postback; no field may be named as the grid, since
            // inline handlers of the form would find that field under the grid's client name.
            Page.RegisterRequiresPostBack(this);
            ViewState["fmt"] = Columns.Select(c => (c as GridViewDataTextColumn)?.PropertiesTextEdit.DisplayFormatString).ToArray();
            BuildTable();
            CustomJSProperties?.Invoke(this, js);
        }

        private string Link(string text, string arg)
        {
            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, arg)) + "\">" + text + "</a> ";
        }

        private string Input(string name, object value, string events)
        {
            return "<input type=\"text\" style=\"width:95%\" name=\"" + UniqueID + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(value)) + "\"" + events + " />";
        }

        // A row with one cell for each column; cells of hidden columns are hidden.
        private TableRow AddRow(Table table, TableRow row)
        {
            table.Rows.Add(row);
            foreach (GridViewColumn c in Columns)
            {
                TableCell cell = row is TableHeaderRow ? new TableHeaderCell() : new TableCell();
                if (!c.Visible)
                    cell.Style["display"] = "none";
                row.Cells.Add(cell);
            }
            return row;
        }

        // The table of header, filter, new / edit and data rows, as the grid's only child.
        private void BuildTable()
        {
            Table table = new Table { EnableViewState = false, GridLines = GridLines.Both, CellPadding = 3, Width = Unit.Percentage(100) };
            Controls.Clear();
            Controls.Add(table);
            TableRow header = AddRow(table, new TableHeaderRow()), filter = Settings.ShowFilterRow ? AddRow(table, new TableRow()) : null;
            string[] values = ViewState["fv"] as string[];
            string post = HttpUtility.HtmlAttributeEncode(Dx.Post(this, "'F|'"));
            for (int i = 0; i < Columns.Count; i++)
            {
                GridViewDataColumn c = Columns[i] as GridViewDataColumn;
                if (c == null)
                {
                    header.Cells[i].Text = HttpUtility.HtmlEncode(Columns[i].Caption) + " " + (((GridViewCommandColumn)Columns[i]).ShowNewButton ? Link("New", "N|") : "");
                    continue;
                }
                string arrow = c.FieldName != (string)ViewState["sf"] ? "" : (bool?)ViewState["sd"] == true ? " &#9660;" : " &#9650;";
                header.Cells[i].Text = Link(HttpUtility.HtmlEncode(c.Caption ?? c.FieldName) + arrow, "S|" + i);
                if (filter != null)
                    filter.Cells[i].Text = Input("_F" + i, values?[i], " onchange=\"" + post + "\"");
            }
            if ((bool?)ViewState["new"] == true)
                BodyRow(table, null, true);
            // Every filtered row is rendered on one page, whereas DevExpress pages the rows (ten
            // per page by default) and shows a pager.
            foreach (DataRowView r in Rows())
            {
                bool edit = Dx.Key(r[KeyFieldName]) == (string)ViewState["ek"];
                TableRow row = BodyRow(table, r, edit);
                HtmlRowCreated?.Invoke(this, new ASPxGridViewTableRowEventArgs { Row = row, RowType = edit ? GridViewRowType.InlineEdit : GridViewRowType.Data, Data = r });
            }
        }

        // A data row, or an editing row (r null for a new one): inputs, a data-bound combo box for a
        // combo column, Update and Cancel in the command column.
        private TableRow BodyRow(Table table, DataRowView r, bool edit)
        {
            TableRow row = AddRow(table, new TableRow());
            string key = r == null ? "" : Dx.Key(r[KeyFieldName]);
            for (int i = 0; i < Columns.Count; i++)
            {
                GridViewDataColumn c = Columns[i] as GridViewDataColumn;
                GridViewCommandColumn command = Columns[i] as GridViewCommandColumn;
                ComboBoxProperties combo = (c as GridViewDataComboBoxColumn)?.PropertiesComboBox;
                if (!edit)
                    row.Cells[i].Text = c != null ? HttpUtility.HtmlEncode(Format(c, r)) : Button(command.ShowEditButton, "Edit", "E|" + key) + Button(command.ShowDeleteButton, "Delete", "D|" + key);
                else if (c == null)
                    row.Cells[i].Text = Link("Update", r == null ? "I|" : "U|" + key) + Link("Cancel", "C|");
                else if (combo == null)
                    row.Cells[i].Text = Input("_E" + i, r?[c.FieldName], "");
                else
                {
                    ASPxComboBox editor = new ASPxComboBox();
                    editor.ID = ID + "_E" + i;
                    row.Cells[i].Controls.Add(editor);
                    editor.DataSourceID = combo.DataSourceID;
                    editor.TextField = combo.TextField;
                    editor.ValueField = combo.ValueField;
                    editor.Value = r?[c.FieldName];
                    CellEditorInitialize?.Invoke(this, new ASPxGridViewEditorEventArgs { Column = c, Editor = editor });
                    editor.DataBind();
                }
            }
            return row;
        }

        private string Button(bool shown, string text, string arg)
        {
            if (shown)
                CommandButtonInitialize?.Invoke(this, new ASPxGridViewCommandButtonEventArgs());
            return shown ? Link(text, arg) : "";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // The client object has only PerformCallback and the custom properties. DevExpress
            // requires custom property names to start with "cp", and its client object has many
            // more methods, such as Refresh and GetRowKey.
            Dx.Client(writer, ClientInstanceName, "PerformCallback:function(a){" + Dx.Post(this, "'CB|'+a") + "}"
                + string.Concat(js.Properties.Select(p => "," + p.Key + ":" + HttpUtility.JavaScriptStringEncode(Convert.ToString(p.Value), true))));
            // EndCallback runs once the reloaded page has loaded, with an empty event object.
            // DevExpress calls it in place after the callback returns, without reloading the page.
            if (callback && ClientSideEvents.EndCallback != null)
                writer.Write("<script type=\"text/javascript\">window.addEventListener('load',function(){(" + ClientSideEvents.EndCallback + ")(window['" + ClientInstanceName + "'],{});});</script>");
        }
    }
}
