/*
 * Tests drive the unreconciled-trades page through a signed-in Site, checking trade listing per
 * segment, paging, Excel and PDF export, and terminal and branch filters. Show loads the page,
 * then posts btn_show with a chosen ddlType, and Rows counts the rendered trade rows in the
 * returned HTML.
 */
using System.Text.RegularExpressions;
using Xunit;

public class TradeTests
{
    /// <summary>
    /// The page is fetched before posting; ddlType is written into the caller's dictionary,
    /// overwriting any ddlType it already held.
    /// </summary>
    static Site Show(string segment, string type = "0", Dictionary<string, string> changes = null)
    {
        var s = Site.SignedIn(segment: segment);
        s.Get("management/UnreconsiledTrades.aspx");
        changes ??= new();
        changes["ddlType"] = type;
        s.Post(changes, button: "btn_show");
        return s;
    }

    /// <summary>
    /// Invariant culture keeps month abbreviations such as "Dec" fixed whatever the machine's
    /// culture.
    /// </summary>
    static string Today(string format) => DateTime.Today.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Only rows whose id starts with "row" are counted, so header and other rows are ignored.
    /// </summary>
    static int Rows(Site s) => Regex.Matches(s.Html, @"<tr id=""row").Count;

    [Fact]
    public void J20_ShowsTodaysUnreconciledTradesThroughTheNseProcedure()
    {
        var s = Show("2");
        Assert.Equal(1, Rows(s));
        Assert.Contains($"display('Unreconsiled Trades For :{Today("dd-MMM-yyyy")}');", s.Html);
        Assert.Contains("<td>UCC777</td><td>&nbsp;</td><td>BANKNIFTY</td><td>BANKNIFTY Futures</td><td>S</td><td>30</td><td>51,200.00</td>", s.Html);
    }

    [Fact]
    public void CommoditySegmentUsesTheCommProcedure()
    {
        Assert.Contains($"<td>Silver {Today("dd MMM yyyy")}</td>", Show("5").Html);
    }

    [Fact]
    public void ShowWithoutTradesAlertsNoRecord()
    {
        Assert.Contains("NORECORD();", Show("4").Html);
    }

    [Fact]
    public void J21_PagesThroughFifteenAPage()
    {
        var s = Show("1", "1");
        Assert.Equal(15, Rows(s));
        // Order matters because lnkNext and lnkPrev move relative to the current page; the counts
        // imply two pages, 15 rows then 5.
        foreach (var (link, rows) in new[] { ("lnkNext", 5), ("lnkPrev", 15), ("lnkLast", 5), ("lnkPrev", 15), ("lnkPage1", 15), ("lnkPage2", 5), ("lnkFirst", 15) })
        {
            s.Post(new(), target: link);
            Assert.Equal(rows, Rows(s));
        }
    }

    [Fact]
    public void J22_ExportsSettlementDayTradesAsExcelAndPdf()
    {
        var s = Show("1");
        // Posting ddlExport as the target starts the export; "E" gives Excel and "P" gives PDF.
        s.Post(new() { ["ddlExport"] = "E" }, target: "ddlExport");
        Assert.Equal("application/vnd.ms-excel", s.Last.Content.Headers.ContentType.MediaType);
        Assert.Contains("Unreconsiled Trades For [11-Dec-2026]", s.Html);
        Assert.Contains(">1,500</td><td style=\"mso-number-format:'\\@'\">1,518.0125<", s.Html);
        s = Show("1", "1");
        s.Post(new() { ["ddlExport"] = "P" }, target: "ddlExport");
        Assert.Equal("application/pdf", s.Last.Content.Headers.ContentType.MediaType);
        Assert.StartsWith("%PDF", s.Html);
        // "(text) Tj" is the PDF text-showing operator, so names are matched in the raw content.
        Assert.Contains("(Rajesh Kumar Sharma) Tj", s.Html);
        Assert.Contains("(Reliance Industries Ltd) Tj", s.Html);
    }

    [Fact]
    public void J23_GroupTypesFillAndPickedTerminalsAndBranchesFilter()
    {
        var s = Site.SignedIn(segment: "1");
        s.Get("management/UnreconsiledTrades.aspx");
        s.Post(new() { ["ddlGroup"] = "1" }, button: "btnhide");
        Assert.Contains(">Family</option>", s.Html);
        var picked = s.Callback("TerminalId~11002;11002");
        Assert.Equal("TerminalId~'11002'", picked);
        // Substring(11) drops the 11-character "TerminalId~" prefix, leaving "'11002'".
        s.Post(new() { ["ddlType"] = "1", ["te"] = "rdbterminalidSelected", ["HiddenField_TerminalId"] = picked.Substring(11) }, button: "btn_show");
        Assert.Equal(2, Rows(s));
        Assert.Contains("<td>T5003</td>", s.Html);
        Assert.Equal(1, Rows(Show("1", "1", new() { ["br"] = "rdbranchSelected", ["HiddenField_Branch"] = "3" })));
    }
}
