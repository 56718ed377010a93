// Stand-in for the DevExpress web editors, written from this project's callers (page code and markup):
// a combo box (<select>), a date edit and a text box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    public class ListEditItem
    {
        public ListEditItem()
        {
        }

        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        public object Value { get; set; }
    }

    // A drop-down list; binds through DataSourceID and, like a DropDownList, takes the first item
    // when none is chosen. Its items are kept in ViewState.
    [ParseChildren(true)]
    public class ASPxComboBox : DataBoundControl, IPostBackDataHandler
    {
        public bool AutoPostBack { get; set; }

        public string TextField { get; set; }

        public string ValueField { get; set; }

        /// <summary>
        /// This is a plain List, whereas DevExpress uses a ListEditItemCollection with methods such
        /// as Add(text, value) and FindByValue, which code written against the real control would
        /// call.
        /// </summary>
        public List<ListEditItem> Items { get; } = new List<ListEditItem>();

        public event EventHandler SelectedIndexChanged;

        // The chosen value's Key; a chosen text ("t", set before the items are bound) goes first.
        private string Chosen { get { return (string)ViewState["v"]; } set { ViewState["v"] = value; ViewState["t"] = null; } }

        public ListEditItem SelectedItem
        {
            get
            {
                string text = (string)ViewState["t"];
                return Items.Find(i => text != null ? i.Text == text : Dx.Key(i.Value) == Chosen);
            }
        }

        public object Value { get { return SelectedItem?.Value; } set { Chosen = Dx.Key(value); } }

        public string Text { get { return SelectedItem?.Text ?? ""; } set { ViewState["t"] = value; } }

        /// <summary>
        /// Renders a plain select element with the items as options. The DevExpress combo box
        /// renders its own input and drop-down, driven by client script.
        /// </summary>
        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Select; } }

        protected override void PerformDataBinding(IEnumerable data)
        {
            Items.Clear();
            foreach (object o in data)
                Items.Add(new ListEditItem(Convert.ToString(DataBinder.GetPropertyValue(o, TextField)), DataBinder.GetPropertyValue(o, ValueField)));
        }

        protected override object SaveViewState()
        {
            ListEditItem s = SelectedItem ?? Items.FirstOrDefault();
            if (s != null)
                Chosen = Dx.Key(s.Value);
            ViewState["it"] = Items.Select(i => new Pair(i.Text, i.Value)).ToArray();
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            Pair[] items = ViewState["it"] as Pair[];
            if (items != null)
            {
                Items.Clear();
                Items.AddRange(items.Select(p => new ListEditItem((string)p.First, p.Second)));
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Chosen)
                return false;
            Chosen = posted;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (AutoPostBack)
                Attributes["onchange"] = Dx.Post(this, "''");
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            ListEditItem s = SelectedItem;
            foreach (ListEditItem i in Items)
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(Dx.Key(i.Value)) + "\"" + (i == s ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(i.Text) + "</option>");
        }
    }

    // A text box holding a date in EditFormatString; Value is a DateTime or null.
    public class ASPxDateEdit : WebControl, IPostBackDataHandler
    {
        public ASPxDateEdit() : base(HtmlTextWriterTag.Input)
        {
        }

        public string EditFormatString { get { return (string)ViewState["f"] ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; } set { ViewState["f"] = value; } }

        public DateTime MinDate { get { return (DateTime?)ViewState["min"] ?? DateTime.MinValue; } set { ViewState["min"] = value; } }

        public DateTime MaxDate { get { return (DateTime?)ViewState["max"] ?? DateTime.MaxValue; } set { ViewState["max"] = value; } }

        // "" or null empties it.
        public object Value { get { return ViewState["v"]; } set { ViewState["v"] = value == null || "".Equals(value) ? null : (object)Convert.ToDateTime(value); } }

        public DateTime Date { get { return (DateTime?)Value ?? DateTime.MinValue; } }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            DateTime d;
            if (posted != null)
                Value = DateTime.TryParseExact(posted.Trim(), EditFormatString, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) || DateTime.TryParse(posted, out d) ? (object)(d < MinDate ? MinDate : d > MaxDate ? MaxDate : d) : null;
            // Always false, so RaisePostDataChangedEvent never runs and no change event is raised.
            // The DevExpress date edit raises DateChanged when the posted date differs.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // A plain text input with no calendar drop-down, unlike the DevExpress date edit.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Value == null ? "" : Date.ToString(EditFormatString));
            base.AddAttributesToRender(writer);
        }
    }

    // A text box whose Value is its Text.
    public class ASPxTextBox : TextBox
    {
        public object Value { get { return Text; } }
    }
}
