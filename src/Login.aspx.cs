/*
 * Signs a user in. btnLogin_Click checks the login and password against the user table and fills
 * the segment list for the user's company. It then stores the user, company, segment, current
 * settlement and financial year in the session, which other pages read, for example the
 * page-access check.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

public partial class LoginPage : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The links are shown only for a session that is already signed in.
            pnlLinks.Visible = Session["userid"] != null;
        }
    }

    private static DataTable Query(string sql, params object[] nameValues)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
            }
            new SqlDataAdapter(cmd).Fill(dt);
        }
        return dt;
    }

    // right user and password: the segments of the user's company are listed (the one posted, else the
    // user's last segment, chosen) and the session keys are set for the chosen segment
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        // The posted segment is read before the list is cleared, because clearing loses the
        // selection.
        string posted = ddlSegment.SelectedValue;
        // Clearing first means a failed attempt leaves the session signed out and the links
        // hidden.
        Session.Clear();
        pnlLinks.Visible = false;
        ddlSegment.Items.Clear();
        DataTable users = Query("select user_id, user_name, user_company, user_lastsegment, user_branchHierarchy from tbl_master_user where user_loginId = @Login and user_password = @Password", "@Login", txtUserName.Text.Trim(), "@Password", txtPassword.Text);
        if (users.Rows.Count == 0)
        {
            lblMessage.Text = "Invalid user or password";
            return;
        }
        DataRow user = users.Rows[0];
        string company = Convert.ToString(user["user_company"]);
        DataTable segments = Query("select e.exch_internalId, s.seg_name, s.seg_id from tbl_master_companyExchange e join tbl_master_exchange x on x.exh_cntId = e.exch_exchId join tbl_master_segment s on s.seg_name = x.exh_shortName + '-' + e.exch_segmentId where e.exch_compId = @Company order by s.seg_name", "@Company", company);
        // The first segment is the default when nothing matches; the index is -1 only when the
        // company has no segments.
        int chosen = segments.Rows.Count > 0 ? 0 : -1;
        bool found = false;
        for (int i = 0; i < segments.Rows.Count; i++)
        {
            DataRow segment = segments.Rows[i];
            ddlSegment.Items.Add(new ListItem(Convert.ToString(segment["seg_name"]), Convert.ToString(segment["exch_internalId"])));
            // A posted segment wins wherever it stands in the list. The user's last segment is
            // taken only at its first match and only while nothing has matched yet. With A (the
            // last segment) listed before B (the posted one), B is chosen.
            if (Convert.ToString(segment["exch_internalId"]) == posted || (!found && Convert.ToString(segment["seg_id"]) == Convert.ToString(user["user_lastsegment"])))
            {
                chosen = i;
                found = true;
            }
        }
        if (chosen < 0)
        {
            lblMessage.Text = "No segment for the user's company";
            return;
        }
        ddlSegment.SelectedIndex = chosen;
        string segId = Convert.ToString(segments.Rows[chosen]["seg_id"]);

        Session["userid"] = Convert.ToString(user["user_id"]);
        Session["LastCompany"] = company;
        Session["userbranchHierarchy"] = Convert.ToString(user["user_branchHierarchy"]);
        // UserSegID holds the exchange row id, while ExchangeSegmentID and userlastsegment hold
        // seg_id.
        Session["UserSegID"] = ddlSegment.SelectedValue;
        Session["ExchangeSegmentID"] = segId;
        Session["userlastsegment"] = segId;

        // current settlement of the segment: the one whose start..end holds today, else the latest
        DataTable sett = Query("select top 1 settlements_Number, settlements_TypeSuffix, Settlements_StartDateTime, Settlements_FundsPayin from Master_Settlements where Settlements_ExchangeSegmentID = @Segment order by case when cast(getdate() as date) between cast(Settlements_StartDateTime as date) and cast(Settlements_EndDateTime as date) then 0 else 1 end, Settlements_StartDateTime desc", "@Segment", Convert.ToInt32(segId));
        if (sett.Rows.Count > 0)
        {
            // The settlement number and suffix are trimmed and joined: "123 " and "N" give "123N".
            Session["LastSettNo"] = Convert.ToString(sett.Rows[0]["settlements_Number"]).Trim() + Convert.ToString(sett.Rows[0]["settlements_TypeSuffix"]).Trim();
            // The start date and the funds pay-in date are kept as one comma-joined string.
            Session["StartdateFundsPayindate"] = Convert.ToString(sett.Rows[0]["Settlements_StartDateTime"]) + "," + Convert.ToString(sett.Rows[0]["Settlements_FundsPayin"]);
        }

        // financial year holding today, else the latest
        DataTable year = Query("select top 1 FinYear_Name, FinYear_EndDate from Master_FinYear order by case when cast(getdate() as date) between FinYear_StartDate and FinYear_EndDate then 0 else 1 end, FinYear_StartDate desc");
        if (year.Rows.Count > 0)
        {
            Session["LastFinYear"] = Convert.ToString(year.Rows[0]["FinYear_Name"]).Trim();
            Session["FinYearEnd"] = Convert.ToString(year.Rows[0]["FinYear_EndDate"]);
        }

        lblMessage.Text = "";
        // The name and segment text are HTML-encoded before they go into the label.
        lblUser.Text = Server.HtmlEncode(Convert.ToString(user["user_name"]) + " (" + ddlSegment.SelectedItem.Text + ")");
        pnlLinks.Visible = true;
    }
}
