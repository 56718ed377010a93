// Stand-in for the DevExpress web editors, written from this project's callers (page code and markup):
// a combo box (<select>), a date edit and a text box, each with a small client object under ClientInstanceName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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

    public class ListEditItemCollection : List<ListEditItem>
    {
    }

    // A drop-down list; binds through DataSourceID like a DropDownList, keeps its items in ViewState.
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxComboBox : DataBoundControl, IPostBackDataHandler
    {
        private readonly ListEditItemCollection items = new ListEditItemCollection();

        public string ClientInstanceName { get; set; }

        public bool AutoPostBack { get; set; }

        public string TextField { get; set; }

        public string ValueField { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }

        public event EventHandler SelectedIndexChanged;

        // The chosen value as text ("" for a null value); null when nothing is chosen.
        private string Chosen { get { return (string)ViewState["v"]; } set { ViewState["v"] = value; ViewState["t"] = null; } }

        internal static string Key(object v)
        {
            return v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public ListEditItem SelectedItem
        {
            get
            {
                string text = (string)ViewState["t"];
                return items.Find(i => text != null ? i.Text == text : Chosen != null && Key(i.Value) == Chosen);
            }
        }

        public object Value { get { return SelectedItem == null ? null : SelectedItem.Value; } set { Chosen = Key(value); } }

        // Setting it chooses the item with that text (also when the items are bound later).
        public string Text { get { return SelectedItem == null ? "" : SelectedItem.Text; } set { ViewState["t"] = value; } }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Select; } }

        protected override void PerformDataBinding(IEnumerable data)
        {
            items.Clear();
            if (data == null)
                return;
            foreach (object o in data)
            {
                string text = string.IsNullOrEmpty(TextField) ? o.ToString() : Convert.ToString(DataBinder.GetPropertyValue(o, TextField));
                object value = string.IsNullOrEmpty(ValueField) ? text : DataBinder.GetPropertyValue(o, ValueField);
                items.Add(new ListEditItem(text, value is DBNull ? null : value));
            }
        }

        protected override object SaveViewState()
        {
            ListEditItem s = SelectedItem;
            if (s == null && items.Count > 0)
                s = items[0];
            if (s != null)
                Chosen = Key(s.Value);
            ViewState["it"] = items.ConvertAll(i => new Pair(i.Text, i.Value)).ToArray();
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            Pair[] state = ViewState["it"] as Pair[];
            if (state == null)
                return;
            items.Clear();
            foreach (Pair p in state)
                items.Add(new ListEditItem((string)p.First, p.Second));
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || (posted == Chosen && ViewState["t"] == null))
                return false;
            Chosen = posted;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, EventArgs.Empty);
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
            foreach (ListEditItem i in items)
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(Key(i.Value)) + "\"" + (i == s ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(i.Text) + "</option>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            Dx.Client(writer, ClientInstanceName, ClientID, "GetValue:function(){return e.selectedIndex<0?null:e.value;},GetText:function(){return e.selectedIndex<0?'':e.options[e.selectedIndex].text;},SetValue:function(v){e.value=v;}");
        }
    }

    // A text box holding a date in EditFormatString; Value is a DateTime or null.
    public class ASPxDateEdit : WebControl, IPostBackDataHandler
    {
        public ASPxDateEdit() : base(HtmlTextWriterTag.Input)
        {
        }

        public string ClientInstanceName { get; set; }

        public string EditFormatString { get { return (string)ViewState["f"] ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; } set { ViewState["f"] = value; } }

        public DateTime MinDate { get { return (DateTime?)ViewState["min"] ?? DateTime.MinValue; } set { ViewState["min"] = value; } }

        public DateTime MaxDate { get { return (DateTime?)ViewState["max"] ?? DateTime.MaxValue; } set { ViewState["max"] = value; } }

        // A DateTime, or null; "" or null empties it.
        public object Value { get { return ViewState["v"]; } set { ViewState["v"] = value == null || "".Equals(value) ? null : (object)Convert.ToDateTime(value); } }

        public DateTime Date { get { return Value == null ? DateTime.MinValue : (DateTime)Value; } set { Value = value; } }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            DateTime d;
            if (posted == null)
                return false;
            if (DateTime.TryParseExact(posted.Trim(), EditFormatString, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) || DateTime.TryParse(posted, out d))
                Value = d < MinDate ? MinDate : d > MaxDate ? MaxDate : d;
            else
                Value = null;
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptBlock(typeof(ASPxDateEdit), "dxDate",
                "function dxDate(t,f){var k=f.match(/d+|M+|y+/g)||[],p=t.match(/\\d+|[A-Za-z]+/g)||[],d=1,m=0,y=1900,i,v;" +
                "if(!t)return null;for(i=0;i<k.length&&i<p.length;i++){v=p[i];switch(k[i].charAt(0)){case 'd':d=+v;break;" +
                "case 'M':m=isNaN(v)?'janfebmaraprmayjunjulaugsepoctnovdec'.indexOf(v.substr(0,3).toLowerCase())/3:v-1;break;" +
                "default:y=v.length<3?2000+(+v):+v;}}var r=new Date(y,m,d);return isNaN(r)||m<0?null:r;}", true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Value == null ? "" : Date.ToString(EditFormatString));
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            Dx.Client(writer, ClientInstanceName, ClientID, "GetText:function(){return e.value;},GetValue:function(){return dxDate(e.value," + HttpUtility.JavaScriptStringEncode(EditFormatString, true) + ");},SetEnabled:function(b){e.disabled=!b;}");
        }
    }

    // A text box whose Value is its Text.
    public class ASPxTextBox : TextBox
    {
        public string ClientInstanceName { get; set; }

        public object Value { get { return Text; } set { Text = value == null ? "" : value.ToString(); } }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            Dx.Client(writer, ClientInstanceName, ClientID, "GetValue:function(){return e.value;},GetText:function(){return e.value;},SetValue:function(v){e.value=v==null?'':v;}");
        }
    }
}
