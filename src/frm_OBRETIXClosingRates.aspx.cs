    /*
     * Imports closing rates from an uploaded file through the Import_OBRETIXClosingRates procedure
     * and reports the outcome. The upload is saved under SaveCSV with a GUID name and copied under
     * SaveCSVsql, and the copy's path is handed to the procedure. The finally block deletes both
     * files whether or not the call succeeds. The procedure's first result table supplies the text
     * of an alert, and the rows of its second table are shown in GvMissingProducts. When a global
     * debug setting is on, the procedure call is also written to a text file.
     */
    using System;
    using System.Data;
    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.IO;

    public partial class management_frm_OBRETIXClosingRates : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        private string FilePath = "";
        DBEngine oDBEngine = new DBEngine(string.Empty);
        /// <summary>
        /// Both helpers are created on each click in BtnSave_Click.
        /// </summary>
        GenericStoreProcedure oGenericStoreProcedure;
        GenericMethod oGenericMethod;
        protected void Page_PreInit(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string url = System.Web.HttpContext.Current.Request.Url.ToString();
                oDBEngine.Call_CheckPageaccessebility(url);
            }

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (HttpContext.Current.Session["userid"] == null)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            }
            // PageLoad is a client script queued on every request, postbacks included.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");
        }
        protected void BtnSave_Click(object sender, EventArgs e)
        {
            string UploadPath = string.Empty;
            string path = string.Empty;
            oGenericMethod = new GenericMethod();
            oGenericStoreProcedure = new GenericStoreProcedure();

            try
            {
                // With no file the method returns at once, but the finally block still runs while
                // both paths are still empty.
                if (!OFDSelectFile.HasFile) return;
                UploadPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid());
                OFDSelectFile.PostedFile.SaveAs(UploadPath);

                path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], Guid.NewGuid().ToString());
                string[] strsql = new string[3];

                System.IO.File.Copy(UploadPath, path, true);
                if (OFDSelectFile.HasFile)
                {
                    oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
                    oGenericStoreProcedure = new GenericStoreProcedure();
                    oGenericMethod = new GenericMethod();

                    if (Session["userid"] != null)
                    {
                        // Each parameter is a pipe-separated string of name, numeric type code,
                        // size, value and parameter kind, with the type and kind cast from
                        // GenericStoreProcedure enums, so strsql[0] reads Module|<String
                        // code>|100|OBRETIXClosingRates|<Normal code>.
                        strsql[0] = "Module|" + (int)GenericStoreProcedure.ParamDBType.String + "|100|OBRETIXClosingRates|" + (int)GenericStoreProcedure.ParamType.Normal;
                        strsql[1] = "FilePath|" + (int)GenericStoreProcedure.ParamDBType.String + "|250|" + path.Trim() + "|" + (int)GenericStoreProcedure.ParamType.Normal;
                        // Session["userid"] is read only after the check above; with no user the
                        // procedure is not called and only the temporary files are removed.
                        strsql[2] = "ModifyUser|" + (int)GenericStoreProcedure.ParamDBType.String + "|50|" + Session["userid"].ToString() + "|" + (int)GenericStoreProcedure.ParamType.Normal;

                        DataSet ds = oGenericStoreProcedure.Procedure_DataSet(strsql, "Import_OBRETIXClosingRates");
                        // The result set is kept in ViewState, so it travels with the page to
                        // later postbacks.
                        ViewState["dataset"] = ds;

                        /********** Debugging Mode Start *********/
                        if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                        {
                            // Debug output is written only when GetGlobalSettingsValue returns 1
                            // for the user's segment id joined with "~GS_DEBUGSTATE"; the file
                            // name carries a 14-digit timestamp from oDBEngine.GetDate, so
                            // repeated runs keep separate files.
                            string dateTime = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                            string strFilePath = "../ExportFiles/ServerDebugging/Import_OBRETIXClosingRates" + dateTime + ".txt";
                            // PrepareExecuteSpContent builds the call text from the same strsql
                            // array that was just executed.
                            oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(strsql, "Import_OBRETIXClosingRates"), strFilePath, false);
                        }
                        /********** Debugging Mode End *********/

                        if (ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // The first cell of the first table becomes the alert text.
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + ds.Tables[0].Rows[0][0].ToString() + "');</script>");
                            }
                            if (ds.Tables[1].Rows.Count > 0)
                            {
                                // The rows of the second table are bound to the grid, and
                                // HideShowGrid('1') is queued for the client.
                                GvMissingProducts.DataSource = ds.Tables[1];
                                GvMissingProducts.DataBind();
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // JavaScriptStringEncode escapes quotes and line breaks in the message so the
                // alert literal stays valid.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
            }
            finally
            {
                // Runs after success, failure or the early return and removes each temporary copy
                // that exists.
                if (File.Exists(UploadPath))
                {
                    File.Delete(UploadPath);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
    }
