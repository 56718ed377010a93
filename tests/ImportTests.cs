/*
 * Checks the two file imports: depository holdings and closing rates. Each file is posted as
 * multipart through Site. Results are read from the page, the tables and the debug file the server
 * writes. Nsdl opens the import page and presses import with the file, or with no file when the
 * name is null.
 */
using System.Text;
using Xunit;

public class ImportTests
{
    static Site Nsdl(string name, string text)
    {
        var s = Site.SignedIn();
        s.Get("management/frmImportNsdlACA.aspx");
        s.Post(new(), button: "btnImport", file: name == null ? null : ("FileUpload1", name, Encoding.ASCII.GetBytes(text)));
        return s;
    }

    [Fact]
    public void J24_ImportsTheNsdlFile()
    {
        var s = Nsdl("aca.csv", "IN300095,90000001,INE002A01018,100\r\nIN300095,90000002,INE009A01021,25.5\r\n");
        Assert.Contains("File aca.csv has been imported successfully.", s.Html);
        // Quantities 100 and 25.5 sum to 125.5; the client-id pattern and the create user limit
        // the sum to this test's rows.
        Assert.Equal(125.5m, Site.Scalar("select sum(NsdlACA_Quantity) from dbo.Trans_NsdlACA where NsdlACA_ClientID like '9000000_' and NsdlACA_CreateUser = '1'"));
    }

    [Fact]
    public void NsdlImportShowsWhyNothingWasImported()
    {
        Assert.Contains("\"lblImportStatus\">Please select a file to import...<", Nsdl(null, null).Html);
        Assert.Contains("\"lblImportStatus\">Invalid record at line 2: expected DPID,ClientID,ISIN,Quantity.", Nsdl("bad.csv", "IN300095,90000003,INE002A01018,1\nIN300095,90000004,bad,1\n").Html);
        Assert.Equal(0L, Site.Scalar("select count(*) from dbo.Trans_NsdlACA where NsdlACA_ClientID = '90000003'"));
    }

    [Fact]
    public void J25_ImportsClosingRatesAndListsUnknownProducts()
    {
        var s = Site.SignedIn(segment: "5");
        s.Get("management/frm_OBRETIXClosingRates.aspx");
        // One second is taken off, so a debug file written within the same second as the start
        // still passes the time filter.
        var started = DateTime.Now.AddSeconds(-1);
        // Product names match regardless of case, so lowercase gold imports as product 401, while
        // COPPER, unmatched, is listed back; hence one rate imported.
        s.Post(new(), button: "BtnSave", file: ("OFDSelectFile", "rates.csv", Encoding.ASCII.GetBytes("Date,Symbol,ClosingRate\n2026-12-11,gold,78650.25\n2026-12-11,COPPER,812.5\n")));
        Assert.Contains("alert('1 closing rates imported.');", s.Html);
        Assert.Contains("<td>COPPER</td><td>812.5</td>", s.Html);
        Assert.Equal(78650.25m, Site.Scalar("select ClosingRates_Rate from dbo.Trans_ClosingRates where ClosingRates_ProductID = 401 and ClosingRates_ModifyUser = '1'"));
        // Single fails unless exactly one file in the debug folder was written since the start.
        var debug = new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, "../../../../src/ExportFiles/ServerDebugging")).GetFiles().Single(f => f.LastWriteTime >= started);
        Assert.StartsWith("exec Import_OBRETIXClosingRates @Module='OBRETIXClosingRates', @FilePath='", File.ReadAllText(debug.FullName));
        // Month 13 makes the database reject the date, and its error text reaches the alert.
        s.Post(new(), button: "BtnSave", file: ("OFDSelectFile", "rates.csv", Encoding.ASCII.GetBytes("2026-13-40,GOLD,1\n")));
        Assert.Contains("alert('date/time field value out of range", s.Html);
    }
}
