// Stand-in for the DevExpress web controls, written from this project's callers (page code and markup):
// callback arguments, the callback panel, the page control and the data-deleting arguments.
// A DevExpress "callback" is an ordinary postback here: __doPostBack(UniqueID, argument).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : EventArgs
    {
    }

    internal static class Dx
    {
        // Makes window[name] a client object with those members.
        internal static void Client(HtmlTextWriter w, string name, string members)
        {
            if (!string.IsNullOrEmpty(name))
                w.Write("<script type=\"text/javascript\">window['" + name + "']={" + members + "};</script>");
        }

        // The postback call of a control with the JavaScript expression arg as its argument.
        internal static string Post(Control c, string arg)
        {
            return c.Page.ClientScript.GetPostBackEventReference(c, "@@").Replace("'@@'", arg);
        }

        internal static Control Find(Control c, string id)
        {
            return c.NamingContainer.FindControl(id) ?? c.Page.FindControl(id);
        }

        // Selects from the data source control with that id.
        internal static DataTable Select(Control c, string id)
        {
            DataTable t = null;
            ((IDataSource)Find(c, id)).GetView("").Select(DataSourceSelectArguments.Empty, r => t = (r as DataView)?.ToTable());
            return t;
        }

        // A value as the text a <select> option or a row key carries ("" for null).
        internal static string Key(object v)
        {
            return Convert.ToString(v, CultureInfo.InvariantCulture);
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

        public event EventHandler<CallbackEventArgsBase> Callback;

        public void RaisePostBackEvent(string eventArgument)
        {
            Callback?.Invoke(this, new CallbackEventArgsBase());
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            Dx.Client(writer, ClientInstanceName, "PerformCallback:function(a){" + Dx.Post(this, "a") + "}");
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

    public class TabPageCollection : List<TabPage>
    {
        public TabPage FindByName(string name)
        {
            return Find(p => p.Name == name);
        }
    }

    // Tabs whose strip switches the visible tab pages in the browser; hidden tabs are not rendered.
    public class ASPxPageControl : Panel
    {
        public TabPageCollection TabPages
        {
            get
            {
                TabPageCollection pages = new TabPageCollection();
                pages.AddRange(Controls.OfType<TabPage>());
                return pages;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"dxtcStrip\">");
            List<TabPage> shown = TabPages.FindAll(p => p.Visible);
            for (int n = 0; n < shown.Count; n++)
            {
                shown[n].Attributes["data-dxtab"] = "1";
                if (n > 0)
                    shown[n].Style["display"] = "none";
                writer.Write("<a href=\"#\" style=\"margin-right:12px\" onclick=\"var t=this.parentNode.parentNode.querySelectorAll('div[data-dxtab]');for(var i=0;i<t.length;i++)t[i].style.display=i==" + n + "?'':'none';return false;\">" + HttpUtility.HtmlEncode(shown[n].Text ?? shown[n].Name) + "</a>");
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
        public OrderedDictionary Keys { get; } = new OrderedDictionary();
    }
}
