/*
 * Lists insurance commission slabs for the slab type given in the query string in a DevExpress
 * grid, and lets users filter, delete and export them. Page_Load rebuilds the grid's SQL data
 * source on every request, stores the slab type in session on the first request, and picks the
 * header label from that session value. Grid callbacks carry a short command string: it can show
 * the filter row, clear the filter, or delete one slab. After a delete, the neighbouring slabs of
 * the same code and type are stretched to cover the freed amount band or term range. The export
 * dropdown streams the grid through the exporter in the chosen format.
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
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.Web.ASPxEditors;
using System.Web.SessionState;
using DevExpress.Web.ASPxClasses;


public partial class management_frm_insurancecommissionslab : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Every database read, delete and update on this page goes through this engine, built from the
    /// DBConnectionDefault connection setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    Converter Oconverter = new Converter();
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs only on the first request for the page, not on postbacks or
        // callbacks.
        if (!IsPostBack)
        {
            string PagePhysicalName = System.Web.HttpContext.Current.Request.Url.ToString();
            this.oDBEngine.Call_CheckPageaccessebility(PagePhysicalName);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no userid in session, a startup script calling SignOff is registered, but the rest
        // of the load still runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        // The select is reassigned on every request so callbacks can rebind. It maps type codes B
        // and R and the mode letters to display text, and joins min and max PPT into one "min-max"
        // string. The aliases min and max match the column names formatted in
        // BrokerageSlabGrid_DataBound, and the company and plan names come from subqueries.
        BrokerageSlabDataSource.SelectCommand = "SELECT [InsCommissionSlab_ID],[InsCommissionSlab_Code],case InsCommissionSlab_Type when 'B' then 'Base Commission' when 'R' then 'Renewal Commission' else 'N/A' end as  InsCommissionSlab_Type,cast(InsCommissionSlab_MinPPT as varchar)+'-'+ cast(InsCommissionSlab_MaxPPT as varchar) as PPT, InsCommissionSlab_MinAmount as min,InsCommissionSlab_MaxAmount as max,[InsCommissionSlab_Rate],[InsCommissionSlab_FixedAmount],InsCommissionSlab_Notes,InsCommissionSlab_ORC,(select insu_nameofCompany from tbl_master_insurername where insu_internalid=InsCommissionSlab_Company) as Company,(select prds_description  from tbl_master_products where prds_internalid=InsCommissionSlab_Scheme)as PlanName,(case when InsCommissionSlab_Mode='M' then 'Monthly' when InsCommissionSlab_Mode='Q' then 'Quaterly' when InsCommissionSlab_Mode='H' then 'Half-Yearly' when InsCommissionSlab_Mode='Y' then 'Yearly' when InsCommissionSlab_Mode='A' then 'Any' when InsCommissionSlab_Mode='S' then 'Single' end ) as Mode   from Master_InsCommissionSlab  where InsCommissionSlab_SlabType=@SlabType order by InsCommissionSlab_Code,InsCommissionSlab_Type,InsCommissionSlab_MinPPT,InsCommissionSlab_MinAmount,InsCommissionSlab_MaxAmount ";
        // Clearing first means the data source holds exactly one SlabType parameter, whatever was
        // added before.
        BrokerageSlabDataSource.SelectParameters.Clear();
        // A request without SlabType in the query string throws here, because ToString is called
        // on a null value.
        BrokerageSlabDataSource.SelectParameters.Add("SlabType", Request.QueryString["SlabType"].ToString());
        BrokerageSlabGrid.DataBind();

        // Session SlabType is written only on the first request, so postbacks keep using the
        // stored value for the header.
        if (!IsPostBack)
            Session["SlabType"] = Request.QueryString["SlabType"].ToString();

        // Any slab type other than "P", including a missing one, shows "Receivable".
        if (Convert.ToString(Session["SlabType"]) == "P")
            lblHeader.Text = "Payble";
        else
            lblHeader.Text = "Receivable";
    }
    /// <summary>
    /// Callback parameter protocol: "s" shows the filter row, "All" clears the filter, and anything
    /// else clears sorting. A value of the form "Delete~&lt;id&gt;" then deletes that slab. The
    /// grid is rebound at the end in every case.
    /// </summary>
    protected void BrokerageSlabGrid_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters == "s")
            BrokerageSlabGrid.Settings.ShowFilterRow = true;
        else if (e.Parameters == "All")
            BrokerageSlabGrid.FilterExpression = string.Empty;
        else
        {
            BrokerageSlabGrid.ClearSort();
            if (e.Parameters.Split('~')[0] == "Delete")
            {
                string SlabID = e.Parameters.Split('~')[1];
                long SlabNumber;
                // Only an integer id reaches the SQL text; for example, "12a" or an empty id
                // becomes "0".
                SlabID = long.TryParse(SlabID.Trim(), out SlabNumber) ? SlabNumber.ToString() : "0";
                string MinPPT = "", MaxPPT = "", Type = "", Code = "", MaxAmount = "";

                // If the id matches no row, all five values stay empty strings and are inserted as
                // empty literals into the neighbour queries below.
                DataTable BrokerageSlab = oDBEngine.GetDataTable(" Master_InsCommissionSlab ", " InsCommissionSlab_Code,InsCommissionSlab_Type,InsCommissionSlab_MinPPT,InsCommissionSlab_MaxPPT,InsCommissionSlab_MaxAmount ", " InsCommissionSlab_ID=" + SlabID);
                if (BrokerageSlab.Rows.Count > 0)
                {
                    MinPPT = BrokerageSlab.Rows[0]["InsCommissionSlab_MinPPT"].ToString();
                    MaxPPT = BrokerageSlab.Rows[0]["InsCommissionSlab_MaxPPT"].ToString();
                    // Single quotes are doubled because these values are placed inside quoted SQL
                    // literals.
                    Type = BrokerageSlab.Rows[0]["InsCommissionSlab_Type"].ToString().Replace("'", "''");
                    Code = BrokerageSlab.Rows[0]["InsCommissionSlab_Code"].ToString().Replace("'", "''");
                    MaxAmount = BrokerageSlab.Rows[0]["InsCommissionSlab_MaxAmount"].ToString();
                }
                // Find the nearest lower amount band: the slab with the highest MaxAmount below
                // the deleted one, with the same code, type and exact term range. The next query
                // finds the nearest higher band the same way, ordered ascending.
                DataTable dt1 = oDBEngine.GetDataTable(" Master_InsCommissionSlab ", " top 1 InsCommissionSlab_ID,InsCommissionSlab_MaxAmount ", " InsCommissionSlab_MaxAmount< cast('" + MaxAmount + "' as money) and InsCommissionSlab_Code='" + Code.Trim() + "' and InsCommissionSlab_Type='" + Type.Trim() + "' and InsCommissionSlab_MinPPT=cast('" + MinPPT.Trim() + "' as tinyint) and InsCommissionSlab_MaxPPT=cast('" + MaxPPT.Trim() + "' as tinyint) ", " InsCommissionSlab_MaxAmount Desc ");
                DataTable dt2 = oDBEngine.GetDataTable(" Master_InsCommissionSlab ", " top 1 InsCommissionSlab_ID,InsCommissionSlab_MaxAmount ", " InsCommissionSlab_MaxAmount> cast('" + MaxAmount + "' as money) and InsCommissionSlab_Code='" + Code.Trim() + "' and InsCommissionSlab_Type='" + Type.Trim() + "' and InsCommissionSlab_MinPPT=cast('" + MinPPT.Trim() + "' as tinyint) and InsCommissionSlab_MaxPPT=cast('" + MaxPPT.Trim() + "' as tinyint) ", " InsCommissionSlab_MaxAmount ");
                // The four branches depend on whether a lower and a higher amount band exist. Each
                // branch deletes first, and it adjusts a neighbour only when the delete reports at
                // least one affected row.
                if (dt1.Rows.Count > 0 && dt2.Rows.Count > 0)
                {
                    int delrow = oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + SlabID);
                    if (delrow > 0)
                    {
                        // Worked example: if the lower band ends at 5000.00, the higher band's
                        // MinAmount becomes 5000.01, so it now begins right after the lower band.
                        decimal MinAmount = Convert.ToDecimal(dt1.Rows[0]["InsCommissionSlab_MaxAmount"].ToString()) + Convert.ToDecimal("0.01");
                        oDBEngine.SetFieldValue(" Master_InsCommissionSlab ", " InsCommissionSlab_MinAmount='" + MinAmount + "' ", " InsCommissionSlab_ID=" + dt2.Rows[0]["InsCommissionSlab_ID"]);
                    }
                }
                else if ((dt1.Rows.Count < 1) && (dt2.Rows.Count > 0))
                {
                    int delrow = oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + SlabID);
                    if (delrow > 0)
                        oDBEngine.SetFieldValue(" Master_InsCommissionSlab ", " InsCommissionSlab_MinAmount='0.01' ", " InsCommissionSlab_ID=" + dt2.Rows[0]["InsCommissionSlab_ID"]);
                }
                else if ((dt1.Rows.Count > 0) && (dt2.Rows.Count < 1))
                {
                    int delrow = oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + SlabID);
                    if (delrow > 0)
                        oDBEngine.SetFieldValue(" Master_InsCommissionSlab ", " InsCommissionSlab_MaxAmount='999999999999' ", " InsCommissionSlab_ID=" + dt1.Rows[0]["InsCommissionSlab_ID"]);
                }
                else if ((dt1.Rows.Count < 1) && (dt2.Rows.Count < 1))
                {
                    DataTable dt1_new = oDBEngine.GetDataTable(" Master_InsCommissionSlab ", " top 1 InsCommissionSlab_ID,InsCommissionSlab_MaxPPT,InsCommissionSlab_MinPPT ", "  InsCommissionSlab_Code='" + Code.Trim() + "' and InsCommissionSlab_Type='" + Type.Trim() + "' and InsCommissionSlab_MaxPPT<cast('" + MaxPPT.Trim() + "' as tinyint) ", " InsCommissionSlab_MaxPPT Desc ");
                    DataTable dt2_new = oDBEngine.GetDataTable(" Master_InsCommissionSlab ", " top 1 InsCommissionSlab_ID,InsCommissionSlab_MaxPPT,InsCommissionSlab_MinPPT ", " InsCommissionSlab_Code='" + Code.Trim() + "' and InsCommissionSlab_Type='" + Type.Trim() + "' and InsCommissionSlab_MaxPPT>cast('" + MaxPPT.Trim() + "' as tinyint) ", " InsCommissionSlab_MinPPT ");
                    if (dt1_new.Rows.Count > 0 && dt2_new.Rows.Count > 0)
                    {
                        int delrow = oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + SlabID);
                        if (delrow > 0)
                        {
                            // Worked example: if the previous range ends at MaxPPT 10, the next
                            // range's MinPPT becomes 11. The update matches on code, type and
                            // MinPPT, so every amount band in that range changes.
                            int MinPPTs = int.Parse(dt1_new.Rows[0]["InsCommissionSlab_MaxPPT"].ToString()) + 1;
                            oDBEngine.SetFieldValue(" Master_InsCommissionSlab ", " InsCommissionSlab_MinPPT='" + MinPPTs.ToString() + "' ", " InsCommissionSlab_Code='" + Code.Trim() + "' and InsCommissionSlab_Type='" + Type.Trim() + "' and InsCommissionSlab_MinPPT='" + dt2_new.Rows[0]["InsCommissionSlab_MinPPT"] + "'");
                        }
                    }
                    else if ((dt1_new.Rows.Count < 1) && (dt2_new.Rows.Count > 0))
                    {
                        // With no lower range, every row of the next range gets MinPPT 1.
                        int delrow = oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + SlabID);
                        if (delrow > 0)
                            oDBEngine.SetFieldValue(" Master_InsCommissionSlab ", " InsCommissionSlab_MinPPT='1' ", " InsCommissionSlab_Code='" + Code.Trim() + "' and InsCommissionSlab_Type='" + Type.Trim() + "' and InsCommissionSlab_MinPPT='" + dt2_new.Rows[0]["InsCommissionSlab_MinPPT"] + "'");
                    }
                    else if ((dt1_new.Rows.Count > 0) && (dt2_new.Rows.Count < 1))
                    {
                        // With no higher range, every row of the previous range gets MaxPPT 100.
                        int delrow = oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + SlabID);
                        if (delrow > 0)
                            oDBEngine.SetFieldValue(" Master_InsCommissionSlab ", " InsCommissionSlab_MaxPPT='100' ", " InsCommissionSlab_Code='" + Code.Trim() + "' and InsCommissionSlab_Type='" + Type.Trim() + "' and InsCommissionSlab_MinPPT='" + dt1_new.Rows[0]["InsCommissionSlab_MinPPT"] + "'");
                    }
                    else if ((dt1_new.Rows.Count < 1) && (dt2_new.Rows.Count < 1))
                    {
                        int delrow = oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + SlabID);
                    }
                }
            }
        }
        // Rebinding after every callback, including filter commands, sends the refreshed rows back
        // to the client.
        BrokerageSlabGrid.DataBind();
    }
    protected void BrokerageSlabGrid_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {
        // Sets the custom client property cpEND to "2" on every grid render and callback.
        e.Properties["cpEND"] = "2";
    }
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The dropdown value is parsed as an int: 1 gives PDF, 2 XLS, 3 RTF and 4 CSV. Any other
        // number writes nothing, and a non-numeric value throws.
        int FileFormat = int.Parse(cmbExport.SelectedItem.Value.ToString());

        switch (FileFormat)
        {
            case 1:
                exporter.WritePdfToResponse();
                break;
            case 2:
                exporter.WriteXlsToResponse();
                break;
            case 3:
                exporter.WriteRtfToResponse();
                break;
            case 4:
                exporter.WriteCsvToResponse();
                break;
        }
    }
    protected void BrokerageSlabGrid_DataBound(object sender, EventArgs e)
    {
        // Display formats are set only on the first request. Each column lookup uses "as", so a
        // missing or non-text column gives null and the next line throws.
        if (!IsPostBack)
        {
            ASPxGridView gv1 = sender as ASPxGridView;

            GridViewDataTextColumn min = gv1.Columns["min"] as GridViewDataTextColumn;
            // "{0:n2}" shows two decimals with group separators, so 1234.5 appears as 1,234.50
            // under an English culture.
            min.PropertiesTextEdit.DisplayFormatString = "{0:n2}";

            GridViewDataTextColumn max = gv1.Columns["max"] as GridViewDataTextColumn;
            max.PropertiesTextEdit.DisplayFormatString = "{0:n2}";

            GridViewDataTextColumn InsCommissionSlab_FixedAmount = gv1.Columns["InsCommissionSlab_FixedAmount"] as GridViewDataTextColumn;
            InsCommissionSlab_FixedAmount.PropertiesTextEdit.DisplayFormatString = "{0:n2}";

            GridViewDataTextColumn InsCommissionSlab_Rate = gv1.Columns["InsCommissionSlab_Rate"] as GridViewDataTextColumn;
            InsCommissionSlab_Rate.PropertiesTextEdit.DisplayFormatString = "{0:n2}";

            GridViewDataTextColumn InsCommissionSlab_ORC = gv1.Columns["InsCommissionSlab_ORC"] as GridViewDataTextColumn;
            InsCommissionSlab_ORC.PropertiesTextEdit.DisplayFormatString = "{0:n2}";
        }
    }
}
