// Stand-in for the DevExpress grid, written from this project's callers (page code and markup).
// Renders an HTML table (one cell per column in every row), sorts on a header click, filters through a
// filter row, deletes / edits / inserts through its data source and raises the events the pages handle.
// Callbacks are postbacks with the argument "<command>|<value>".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.Data;

namespace DevExpress.Web.ASPxGridView
{
    public enum GridViewRowType
    {
        Header,
        Filter,
        Data,
        InlineEdit
    }

    [ParseChildren(true), PersistChildren(false)]
    public class GridViewColumn
    {
        private bool visible = true;

        public string Caption { get; set; }

        public bool Visible { get { return visible; } set { visible = value; } }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }

        public bool ReadOnly { get; set; }
    }

    public class TextEditProperties
    {
        public string DisplayFormatString { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
        private readonly TextEditProperties properties = new TextEditProperties();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TextEditProperties PropertiesTextEdit { get { return properties; } }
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
        private readonly ComboBoxProperties properties = new ComboBoxProperties();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ComboBoxProperties PropertiesComboBox { get { return properties; } }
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
        public GridViewColumn this[string fieldName] { get { return Find(c => c is GridViewDataColumn && ((GridViewDataColumn)c).FieldName == fieldName); } }
    }

    public class ASPxGridViewSettings
    {
        private readonly StateBag state;

        internal ASPxGridViewSettings(StateBag state)
        {
            this.state = state;
        }

        public bool ShowFilterRow { get { return (bool?)state["sfr"] ?? false; } set { state["sfr"] = value; } }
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
            return Data == null ? null : Data[fieldName];
        }
    }

    public class ASPxGridViewCommandButtonEventArgs : EventArgs
    {
        private bool visible = true;

        public bool Visible { get { return visible; } set { visible = value; } }
    }

    public class ASPxGridViewClientJSPropertiesEventArgs : EventArgs
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Dictionary<string, object> Properties { get { return properties; } }
    }

    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public GridViewDataColumn Column { get; internal set; }

        public WebControl Editor { get; internal set; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    public delegate void ASPxGridViewCommandButtonEventHandler(object sender, ASPxGridViewCommandButtonEventArgs e);

    public delegate void ASPxGridViewClientJSPropertiesEventHandler(object sender, ASPxGridViewClientJSPropertiesEventArgs e);

    public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        private readonly GridViewClientSideEvents clientSideEvents = new GridViewClientSideEvents();
        private readonly ASPxGridViewSettings settings;
        private readonly Dictionary<GridViewColumn, Dictionary<string, string>> comboTexts = new Dictionary<GridViewColumn, Dictionary<string, string>>();
        private DataTable data;
        private bool bound, callback;
        private ASPxGridViewClientJSPropertiesEventArgs js = new ASPxGridViewClientJSPropertiesEventArgs();

        public ASPxGridView() : base(HtmlTextWriterTag.Div)
        {
            settings = new ASPxGridViewSettings(ViewState);
        }

        public string ClientInstanceName { get; set; }

        public string KeyFieldName { get; set; }

        public bool AutoGenerateColumns { get; set; }

        public object DataSource { get; set; }

        public string DataSourceID { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get { return columns; } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewSettings Settings { get { return settings; } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewClientSideEvents ClientSideEvents { get { return clientSideEvents; } }

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;

        public event ASPxDataDeletingEventHandler RowDeleting;

        public event ASPxGridViewTableRowEventHandler HtmlRowCreated;

        public event ASPxGridViewCommandButtonEventHandler CommandButtonInitialize;

        public event ASPxGridViewClientJSPropertiesEventHandler CustomJSProperties;

        public event ASPxGridViewEditorEventHandler CellEditorInitialize;

        public event EventHandler DataBound;

        // The filter row's values as a DataView.RowFilter text; setting "" clears them.
        public string FilterExpression
        {
            get
            {
                string[] values = ViewState["fv"] as string[];
                StringBuilder sb = new StringBuilder((string)ViewState["fe"]);
                for (int i = 0; values != null && i < values.Length && i < columns.Count; i++)
                {
                    GridViewDataColumn c = columns[i] as GridViewDataColumn;
                    if (c == null || string.IsNullOrEmpty(values[i]))
                        continue;
                    StringBuilder v = new StringBuilder();
                    foreach (char ch in values[i])
                        v.Append("*%[]".IndexOf(ch) >= 0 ? "[" + ch + "]" : ch == '\'' ? "''" : ch.ToString());
                    sb.Append((sb.Length > 0 ? " AND " : "") + "Convert([" + c.FieldName + "], 'System.String') LIKE '%" + v + "%'");
                }
                return sb.ToString();
            }
            set
            {
                ViewState["fv"] = null;
                ViewState["fe"] = value;
            }
        }

        public void ClearSort()
        {
            ViewState["sf"] = null;
        }

        public override void DataBind()
        {
            data = Dx.Table(string.IsNullOrEmpty(DataSourceID) ? DataSource : Dx.Select(this, DataSourceID));
            bound = true;
            if (DataBound != null)
                DataBound(this, EventArgs.Empty);
        }

        // The rows, filtered and sorted; a DataSourceID grid not bound in this request binds
        // first (a SqlDataSource only when it has a SelectCommand).
        internal DataView Rows()
        {
            SqlDataSource s = bound || string.IsNullOrEmpty(DataSourceID) ? null : Dx.Find(this, DataSourceID) as SqlDataSource;
            if (!bound && !string.IsNullOrEmpty(DataSourceID) && (s == null || !string.IsNullOrEmpty(s.SelectCommand)))
                DataBind();
            if (data == null)
                return null;
            DataView view = new DataView(data);
            view.RowFilter = FilterExpression;
            string field = (string)ViewState["sf"];
            if (field != null && data.Columns.Contains(field))
                view.Sort = "[" + field + "]" + ((bool?)ViewState["sd"] == true ? " DESC" : " ASC");
            return view;
        }

        // A cell's text: a combo column's text for the value, or the value in DisplayFormatString.
        internal string Format(GridViewDataColumn c, DataRowView row)
        {
            object v = row.Row.Table.Columns.Contains(c.FieldName) ? row[c.FieldName] : null;
            GridViewDataComboBoxColumn combo = c as GridViewDataComboBoxColumn;
            GridViewDataTextColumn text = c as GridViewDataTextColumn;
            if (v == null || v is DBNull)
                return "";
            if (combo != null && !string.IsNullOrEmpty(combo.PropertiesComboBox.DataSourceID))
            {
                Dictionary<string, string> texts;
                if (!comboTexts.TryGetValue(c, out texts))
                {
                    comboTexts[c] = texts = new Dictionary<string, string>();
                    foreach (DataRow r in Dx.Select(this, combo.PropertiesComboBox.DataSourceID).Rows)
                        texts[ASPxComboBox.Key(r[combo.PropertiesComboBox.ValueField])] = Convert.ToString(r[combo.PropertiesComboBox.TextField]);
                }
                string t;
                return texts.TryGetValue(ASPxComboBox.Key(v), out t) ? t : Convert.ToString(v);
            }
            string format = text == null ? null : text.PropertiesTextEdit.DisplayFormatString;
            return string.IsNullOrEmpty(format) ? Convert.ToString(v) : string.Format(format, v);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!Settings.ShowFilterRow)
                return false;
            string[] values = new string[columns.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = postCollection[UniqueID + "_F" + i];
            ViewState["fv"] = values;
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            string command = eventArgument.Split('|')[0];
            string arg = eventArgument.Substring(Math.Min(eventArgument.Length, command.Length + 1));
            ASPxDataDeletingEventArgs e = new ASPxDataDeletingEventArgs();
            e.Keys[KeyFieldName ?? ""] = arg;
            switch (command)
            {
                case "CB":
                    callback = true;
                    if (CustomCallback != null)
                        CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs { Parameters = arg });
                    return;
                case "S":
                    string field = ((GridViewDataColumn)columns[int.Parse(arg)]).FieldName;
                    ViewState["sd"] = field == (string)ViewState["sf"] && (bool?)ViewState["sd"] != true;
                    ViewState["sf"] = field;
                    return;
                case "D":
                    if (RowDeleting != null)
                        RowDeleting(this, e);
                    if (e.Cancel || string.IsNullOrEmpty(DataSourceID))
                        break;
                    Source().Delete(e.Keys, new OrderedDictionary(), Done);
                    bound = false;
                    break;
                case "U":
                    Source().Update(e.Keys, Posted(), new OrderedDictionary(), Done);
                    bound = false;
                    break;
                case "I":
                    Source().Insert(Posted(), Done);
                    bound = false;
                    break;
            }
            ViewState["ek"] = command == "E" ? arg : null;
            ViewState["new"] = command == "N";
        }

        // The data source's view; a SqlDataSource sends null parameter values as DBNull.
        private DataSourceView Source()
        {
            SqlDataSource s = Dx.Find(this, DataSourceID) as SqlDataSource;
            if (s != null)
            {
                s.Deleting += Nulls;
                s.Updating += Nulls;
                s.Inserting += Nulls;
            }
            return Dx.View(this, DataSourceID);
        }

        private static void Nulls(object sender, SqlDataSourceCommandEventArgs e)
        {
            foreach (System.Data.Common.DbParameter p in e.Command.Parameters)
                if (p.Value == null)
                    p.Value = DBNull.Value;
        }

        private static bool Done(int affected, Exception ex)
        {
            return ex == null;
        }

        // The edit row's posted values by field name ("" is null; combo values in their ValueType).
        private IOrderedDictionary Posted()
        {
            OrderedDictionary values = new OrderedDictionary();
            for (int i = 0; i < columns.Count; i++)
            {
                GridViewDataColumn c = columns[i] as GridViewDataColumn;
                GridViewDataComboBoxColumn combo = c as GridViewDataComboBoxColumn;
                string v = Page.Request.Form[UniqueID + "_E" + i];
                string type = combo == null ? null : combo.PropertiesComboBox.ValueType;
                if (c != null && !c.ReadOnly && v != null)
                    values[c.FieldName] = v == "" ? null : string.IsNullOrEmpty(type) ? v : Convert.ChangeType(v, Type.GetType(type));
            }
            return values;
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            string[] formats = ViewState["fmt"] as string[];
            for (int i = 0; formats != null && i < formats.Length && i < columns.Count; i++)
                if (columns[i] is GridViewDataTextColumn)
                    ((GridViewDataTextColumn)columns[i]).PropertiesTextEdit.DisplayFormatString = formats[i];
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ViewState["fmt"] = columns.ConvertAll(c => c is GridViewDataTextColumn ? ((GridViewDataTextColumn)c).PropertiesTextEdit.DisplayFormatString : null).ToArray();
            BuildTable();
            if (CustomJSProperties != null)
                CustomJSProperties(this, js);
        }

        private string Link(string text, string arg)
        {
            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, arg)) + "\">" + text + "</a> ";
        }

        private string Input(string name, object value, string events)
        {
            return "<input type=\"text\" style=\"width:95%\" name=\"" + UniqueID + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(value)) + "\"" + events + " />";
        }

        private TableRow AddRow(Table table, TableRow row, GridViewRowType type, DataRowView data)
        {
            table.Rows.Add(row);
            for (int i = 0; i < columns.Count; i++)
            {
                TableCell cell = row is TableHeaderRow ? new TableHeaderCell() : new TableCell();
                GridViewDataColumn c = columns[i] as GridViewDataColumn;
                GridViewCommandColumn command = columns[i] as GridViewCommandColumn;
                string key = KeyOf(data);
                if (!columns[i].Visible)
                    cell.Style["display"] = "none";
                row.Cells.Add(cell);
                if (type == GridViewRowType.InlineEdit)
                    EditCell(cell, i, data);
                else if (type == GridViewRowType.Data)
                    cell.Text = c != null ? HttpUtility.HtmlEncode(Format(c, data)) : (command.ShowEditButton ? Button("Edit", "E|" + key) : "") + (command.ShowDeleteButton ? Button("Delete", "D|" + key) : "");
            }
            if (HtmlRowCreated != null && type != GridViewRowType.Header)
                HtmlRowCreated(this, new ASPxGridViewTableRowEventArgs { Row = row, RowType = type, Data = data });
            return row;
        }

        // The table of header, filter, new/edit and data rows, as the grid's only child.
        private void BuildTable()
        {
            Table table = new Table();
            table.EnableViewState = false;
            table.GridLines = GridLines.Both;
            table.CellPadding = 3;
            table.Width = Unit.Percentage(100);
            Controls.Clear();
            Controls.Add(table);
            DataView rows = Rows();
            TableRow header = AddRow(table, new TableHeaderRow(), GridViewRowType.Header, null);
            TableRow filter = Settings.ShowFilterRow ? AddRow(table, new TableRow(), GridViewRowType.Filter, null) : null;
            string[] filterValues = ViewState["fv"] as string[];
            string post = HttpUtility.HtmlAttributeEncode(Dx.Post(this, "'F|'"));
            for (int i = 0; i < columns.Count; i++)
            {
                GridViewDataColumn c = columns[i] as GridViewDataColumn;
                string caption = HttpUtility.HtmlEncode(columns[i].Caption ?? (c == null ? "" : c.FieldName));
                if (c == null)
                {
                    header.Cells[i].Text = caption + " " + (((GridViewCommandColumn)columns[i]).ShowNewButton ? Link("New", "N|") : "");
                    continue;
                }
                string arrow = c.FieldName == (string)ViewState["sf"] ? ((bool?)ViewState["sd"] == true ? " &#9660;" : " &#9650;") : "";
                header.Cells[i].Text = Link(caption + arrow, "S|" + i);
                if (filter != null)
                    filter.Cells[i].Text = Input("_F" + i, filterValues != null && i < filterValues.Length ? filterValues[i] : "", " onchange=\"" + post + "\" onkeydown=\"if(event.keyCode==13){" + post + ";return false;}\"");
            }
            if ((bool?)ViewState["new"] == true)
                AddRow(table, new TableRow(), GridViewRowType.InlineEdit, null);
            for (int r = 0; rows != null && r < rows.Count; r++)
            {
                bool edit = KeyOf(rows[r]) == (string)ViewState["ek"];
                AddRow(table, new TableRow(), edit ? GridViewRowType.InlineEdit : GridViewRowType.Data, rows[r]);
            }
        }

        private string KeyOf(DataRowView row)
        {
            return row == null || KeyFieldName == null || !row.Row.Table.Columns.Contains(KeyFieldName) ? "" : ASPxComboBox.Key(row[KeyFieldName]);
        }

        private string Button(string text, string arg)
        {
            ASPxGridViewCommandButtonEventArgs e = new ASPxGridViewCommandButtonEventArgs();
            if (CommandButtonInitialize != null)
                CommandButtonInitialize(this, e);
            return e.Visible ? Link(text, arg) : "";
        }

        // An editing cell: an input or a data-bound combo box; Update and Cancel in the command column.
        private void EditCell(TableCell cell, int i, DataRowView row)
        {
            GridViewDataColumn c = columns[i] as GridViewDataColumn;
            GridViewDataComboBoxColumn combo = c as GridViewDataComboBoxColumn;
            object value = row == null || c == null || !row.Row.Table.Columns.Contains(c.FieldName) ? null : row[c.FieldName];
            if (c == null)
                cell.Text = Link("Update", row == null ? "I|" : "U|" + KeyOf(row)) + Link("Cancel", "C|");
            else if (c.ReadOnly)
                cell.Text = row == null ? "" : HttpUtility.HtmlEncode(Format(c, row));
            else if (combo == null)
                cell.Text = Input("_E" + i, value, "");
            else
            {
                ASPxComboBox editor = new ASPxComboBox();
                editor.ID = ID + "_E" + i;
                cell.Controls.Add(editor);
                editor.DataSourceID = combo.PropertiesComboBox.DataSourceID;
                editor.TextField = combo.PropertiesComboBox.TextField;
                editor.ValueField = combo.PropertiesComboBox.ValueField;
                editor.Value = value is DBNull ? null : value;
                if (CellEditorInitialize != null)
                    CellEditorInitialize(this, new ASPxGridViewEditorEventArgs { Column = c, Editor = editor });
                editor.DataBind();
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // A hidden field named as the grid, so that LoadPostData reads the filter row on every postback.
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"\" />");
            StringBuilder members = new StringBuilder("PerformCallback:function(a){" + Dx.Post(this, "'CB|'+a") + "}");
            foreach (KeyValuePair<string, object> p in js.Properties)
                members.Append("," + p.Key + ":" + HttpUtility.JavaScriptStringEncode(Convert.ToString(p.Value), true));
            Dx.Client(writer, ClientInstanceName, ClientID, members.ToString());
            if (callback && !string.IsNullOrEmpty(ClientSideEvents.EndCallback))
                writer.Write("<script type=\"text/javascript\">window.addEventListener('load',function(){(" + ClientSideEvents.EndCallback + ")(window['" + ClientInstanceName + "'],{});});</script>");
        }
    }
}
