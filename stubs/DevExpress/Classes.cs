// Stand-in for the DevExpress web controls, written from this project's callers (page code and markup):
// callback arguments, the callback panel, the page control and the data-deleting arguments.
// A DevExpress "callback" is an ordinary postback here: __doPostBack(UniqueID, argument).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
    }

    public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);

    // Helpers shared by the controls: client objects, postback references, data sources.
    internal static class Dx
    {
        // Writes a script that makes window[name] a client object; e is the control's element.
        internal static void Client(HtmlTextWriter w, string name, string id, string members)
        {
            if (!string.IsNullOrEmpty(name))
                w.Write("<script type=\"text/javascript\">(function(e){window['" + name + "']={" + members + "};})(document.getElementById('" + id + "'));</script>");
        }

        // The postback call of a control with the JavaScript expression arg as its argument.
        internal static string Post(Control c, string arg)
        {
            return c.Page.ClientScript.GetPostBackEventReference(c, "@@").Replace("'@@'", arg);
        }

        internal static Control Find(Control c, string id)
        {
            return (c.NamingContainer != null ? c.NamingContainer.FindControl(id) : null) ?? c.Page.FindControl(id);
        }

        // Selects from the data source control with that id and returns the rows as a table.
        internal static DataTable Select(Control c, string id)
        {
            IEnumerable rows = null;
            View(c, id).Select(DataSourceSelectArguments.Empty, r => rows = r);
            return Table(rows);
        }

        internal static DataSourceView View(Control c, string id)
        {
            return ((IDataSource)Find(c, id)).GetView("");
        }

        internal static DataTable Table(object src)
        {
            return src is DataView ? ((DataView)src).ToTable() : src as DataTable;
        }
    }
}

namespace DevExpress.Web.ASPxCallbackPanel
{
    using DevExpress.Web.ASPxClasses;

    // A panel whose client PerformCallback(arg) posts back and raises Callback.
    public class ASPxCallbackPanel : Panel, IPostBackEventHandler
    {
        public string ClientInstanceName { get; set; }

        public event CallbackEventHandlerBase Callback;

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Callback != null)
                Callback(this, new CallbackEventArgsBase(eventArgument));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            Dx.Client(writer, ClientInstanceName, ClientID, "PerformCallback:function(a){" + Dx.Post(this, "a") + "}");
        }
    }
}

namespace DevExpress.Web.ASPxTabControl
{
    // One tab of an ASPxPageControl; its children are any controls.
    public class TabPage : Panel
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    public class TabPageCollection
    {
        private readonly Control owner;

        internal TabPageCollection(Control owner)
        {
            this.owner = owner;
        }

        public TabPage FindByName(string name)
        {
            foreach (Control c in owner.Controls)
            {
                TabPage p = c as TabPage;
                if (p != null && p.Name == name)
                    return p;
            }
            return null;
        }
    }

    // Tabs whose strip switches the visible tab pages in the browser; hidden tabs are not rendered.
    public class ASPxPageControl : Panel
    {
        public TabPageCollection TabPages { get { return new TabPageCollection(this); } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"dxtcStrip\">");
            int n = 0;
            foreach (Control c in Controls)
            {
                TabPage p = c as TabPage;
                if (p != null && p.Visible)
                {
                    p.Attributes["data-dxtab"] = "1";
                    if (n > 0)
                        p.Style["display"] = "none";
                    writer.Write("<a href=\"#\" style=\"margin-right:12px\" onclick=\"var t=this.parentNode.parentNode.querySelectorAll('div[data-dxtab]');for(var i=0;i<t.length;i++)t[i].style.display=i==" + n + "?'':'none';return false;\">" + HttpUtility.HtmlEncode(p.Text ?? p.Name) + "</a>");
                    n++;
                }
            }
            writer.Write("</div>");
            base.RenderContents(writer);
        }
    }
}

namespace DevExpress.Web.Data
{
    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        private readonly OrderedDictionary keys = new OrderedDictionary();

        public OrderedDictionary Keys { get { return keys; } }
    }

    public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);
}
