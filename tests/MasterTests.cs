/*
 * Covers the dividend rates list, the rate change page and the remarks grid. Rates signs in and
 * opens the list. Grid actions are posted as a __doPostBack target and argument, where the part
 * before the bar names the action and the part after holds a row id when one is needed. Results
 * are read from the re-rendered HTML and from the tables.
 */
using System.Text.RegularExpressions;
using Xunit;

public class MasterTests
{
    static Site Rates()
    {
        var site = Site.SignedIn();
        site.Get("management/DividendRatesMaster.aspx");
        return site;
    }

    [Fact]
    public void RatesListNewestFirst()
    {
        var html = Rates().Html;
        // Whitespace is flattened to spaces because the dots in the pattern do not match line
        // breaks. The dates must then appear newest first.
        Assert.Matches("01 Dec 2026<.*HDFC Bank Ltd \\[ HDFCBANK \\]<.*19.5.*20 Nov 2026.*15 Oct 2026", Regex.Replace(html, "\\s", " "));
    }

    [Fact]
    public void RatesFilterAndClear()
    {
        var site = Rates();
        // CB|s is posted before the filter value; CB|All afterwards clears the filter, so the
        // hidden rows return.
        site.Post(new(), target: "grid", argument: "CB|s");
        site.Post(new() { ["grid_F2"] = "infy" }, target: "grid", argument: "F|");
        Assert.Contains("Infosys", site.Html);
        Assert.DoesNotContain("HDFC", site.Html);
        site.Post(new(), target: "grid", argument: "CB|All");
        Assert.Contains("HDFC", site.Html);
    }

    [Fact]
    public void J13a_RateChangesAndTheListShowsIt()
    {
        var site = Rates();
        site.Get("management/DividendRates_Change.aspx?id=5");
        Assert.Contains(">Reliance Industries Ltd<", site.Html);
        // A non-numeric rate with no ex-date is refused with a message on the change page.
        site.Post(new() { ["txtRate"] = "x" }, button: "btnSave");
        Assert.Contains("Please enter the ex-date and a numeric rate.", site.Html);
        // The ex-date is entered day-first. After the save, the list shows it with the month name
        // next to the stock and the new rate.
        site.Post(new() { ["dtExDate"] = "10-07-2026", ["txtRate"] = "4.25" }, button: "btnSave");
        Assert.Matches("10 Jul 2026</td><td>Reliance Industries Ltd \\[ RELIANCE \\]</td><td>4.25", site.Html);
    }

    [Fact]
    public void RateDeletes()
    {
        var site = Rates();
        site.Post(new(), target: "grid", argument: "D|4");
        Assert.DoesNotContain("TATASTEEL", site.Html);
        Assert.Null(Site.Scalar("select 1 from dbo.Trans_DividendRates where DividendRates_ID=4"));
    }

    [Theory]
    [InlineData("1", "application/pdf", "%PDF")]
    [InlineData("2", "application/vnd.ms-excel", "<td>01 Dec 2026</td>")]
    [InlineData("3", "application/rtf", "{\\rtf")]
    [InlineData("4", "text/csv", "01 Dec 2026,HDFC")]
    public void RatesExport(string value, string type, string text)
    {
        var site = Rates();
        // The dropdown is the postback target, and each value picks a reply type whose body must
        // hold a marker of that format.
        site.Post(new() { ["cmbExport"] = value }, target: "cmbExport");
        Assert.Equal(type, site.Last.Content.Headers.ContentType.MediaType);
        Assert.Contains(text, site.Html);
    }

    [Fact]
    public void RemarksListAddEditDelete()
    {
        var site = Site.SignedIn();
        site.Get("management/ConsumerComp_general.aspx?id=7");
        site.Get("management/Employee_Remarks.aspx");
        // The company page opened just before is what gives the remarks page its contact header;
        // without it the header stays empty, as the next test shows.
        site.Post(new(), target: "GridRemarks", argument: "N|");
        Assert.Contains("BAJAJ FINANCE   [BAJFIN]", site.Html);
        Assert.Contains("Call back about", site.Html);
        Assert.Matches("GridRemarks_E0\"[^>]*>\\s*<option[^>]*>None<", site.Html);
        site.Post(new() { ["GridRemarks_E0"] = "3", ["GridRemarks_E1"] = "Met at branch" }, target: "GridRemarks", argument: "I|");
        site.Post(new(), target: "GridRemarks", argument: "E|1");
        site.Post(new() { ["GridRemarks_E0"] = "2", ["GridRemarks_E1"] = "KYC verified" }, target: "GridRemarks", argument: "U|1");
        site.Post(new(), target: "GridRemarks", argument: "D|2");
        // Row 1 now holds the update, row 2 is gone and the inserted row survives, so the
        // aggregate of category and text pairs in id order reads "2KYC verified,3Met at branch".
        Assert.Equal("2KYC verified,3Met at branch", Site.Scalar("select string_agg(cat_id||rem_remarks, ',' order by rem_id) from dbo.tbl_trans_remarks where rem_contactId='CF0000001'"));
        Assert.Contains(">Met at branch<", site.Html);
    }

    [Fact]
    public void RemarksWithoutContactHaveNoHeader()
    {
        var site = Site.SignedIn();
        site.Get("management/Employee_Remarks.aspx");
        Assert.Contains("<span id=\"lblHeader\"></span>", site.Html);
    }
}
