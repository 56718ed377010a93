/*
 * Imports an uploaded file into the database through the sp_Import_NsdlACA stored procedure. The
 * click handler saves the upload under a GUID name in the SaveCSV folder and copies it to a second
 * GUID name under SaveCSVsql. It also sets the FileName, uid and cur_datetime fields, which
 * ImportFile then reads, so these assignments must come before the call. The procedure gets the
 * path of the copy, and both files are deleted once ImportFile returns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

public partial class management_frmImportNsdlACA : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    SqlConnection con;
    string strCon;
    SqlCommand cmd;
    string FilePath;
    string FileName;
    string UploadPath;
    string path;
    string uid;
    string cur_datetime;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string url = System.Web.HttpContext.Current.Request.Url.ToString();
            // On the first request the page URL is passed to Call_CheckPageaccessebility.
            oDBEngine.Call_CheckPageaccessebility(url);
        }

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a user id in session the client SignOff script is queued; the height script is
        // queued on every load.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

    }

    DBEngine oDBEngine = new DBEngine(string.Empty);
    protected void btnImport_Click(object sender, EventArgs e)
    {
        // Without a session user the click does nothing, not even a status message.
        if (Session["userid"] == null) return;
        if (FileUpload1.HasFile)
        {
            FilePath = Path.GetFullPath(FileUpload1.PostedFile.FileName);
            FileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
            // Guid.NewGuid gives each upload its own name, so requests running at the same time
            // don't overwrite one another's files.
            UploadPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid());
            FileUpload1.PostedFile.SaveAs(UploadPath);

            path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], Guid.NewGuid().ToString());

            System.IO.File.Copy(UploadPath, path, true);
            uid = Session["userid"].ToString();
            // The timestamp comes from the web server clock as a culture-formatted string and is
            // sent as a varchar parameter.
            cur_datetime = DateTime.Now.ToString();
            ImportFile(path);

            if(File.Exists(path))
            {
                File.Delete(path);
            }
            if (File.Exists(UploadPath))
            {
                File.Delete(UploadPath);
            }

            
        }

        else
        {
            lblImportStatus.Text = "Please select a file to import...";
        }
    }

    protected void ImportFile(string filePath)
    {
        // Uses the crmConnectionString connection string, not the DBConnectionDefault app setting
        // used by the other pages.
        strCon = ConfigurationManager.ConnectionStrings["crmConnectionString"].ToString();
        con = new SqlConnection(strCon);
        cmd = new SqlCommand();
        cmd.Connection = con;
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.CommandText = "sp_Import_NsdlACA";
        cmd.Parameters.Add("@file_path", SqlDbType.VarChar);
        cmd.Parameters.Add("@userid", SqlDbType.VarChar);
        cmd.Parameters.Add("@create_modify_datetime", SqlDbType.VarChar);
        cmd.Parameters.Add("@version", SqlDbType.VarChar);
        cmd.Parameters["@file_path"].Value = filePath;
        cmd.Parameters["@userid"].Value = uid;
        cmd.Parameters["@create_modify_datetime"].Value = cur_datetime;
        cmd.Parameters["@version"].Value = "E-DPM";

        try
        {
            con.Open();
            // A CommandTimeout of 0 lets the procedure run without a time limit.
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
            lblImportStatus.Text = "File " + FileName + " has been imported successfully.";
        }
        catch (Exception ex)
        {
            // A failure shows the exception message in the same status label; the command and
            // connection are disposed afterwards in either case.
            lblImportStatus.Text = ex.Message;
        }
        cmd.Dispose();
        con.Close();
        con.Dispose();
    }
}
