/*
 * Checks the customer and group settings page, the company general page and its duplicate-code
 * refusal. Each test drives the site through Site and reads results back from the returned HTML
 * and the database. Cf signs in, opens the settings page and posts the grid back with the picked
 * customer and group in hidden fields, so each settings test starts from a grid filled for that
 * pair. Contact reads one SQL expression for the contact with a given short name.
 */
using Xunit;

public class ContactTests
{
    static Site Cf(string customer, string group)
    {
        var site = Site.SignedIn();
        site.Get("management/CfSettings.aspx");
        // The grid is posted back as its own target, so the rows it renders depend on both hidden
        // values.
        site.Post(new() { ["txtCustomer_hidden"] = customer, ["txtGroup_hidden"] = group }, target: "CFSettingsrid", argument: "CB|show");
        return site;
    }

    static object Contact(string code, string sql) => Site.Scalar("select " + sql + " from dbo.tbl_master_contact where cnt_shortName=@p0", code);

    [Fact]
    public void CfSettingsOpensWithCompanySegmentAndLists()
    {
        var site = Site.SignedIn(segment: "3");
        site.Get("management/CfSettings.aspx");
        Assert.Contains("<option value=\"3\" selected", site.Html);
        Assert.Contains("<option value=\"COR0000001\" selected", site.Html);
        Assert.Contains("|CL0000001", site.Get("management/ListHandler.ashx?list=ShowClientFORMarginStocks&param=Clients&q=raj"));
        site.Get("management/ListHandler.ashx?list=ShowClientFORMarginStocks&param=Group~Family&q=");
        Assert.Contains("Sharma Family [SHF]|1", site.Html);
        Assert.DoesNotContain("North", site.Html);
    }

    [Theory]
    [InlineData("CL0000001", "2", "30 Sep 2026", "31 Dec 2026")]
    [InlineData("", "2", "31 Dec 2026", "30 Sep 2026")]
    [InlineData("", "", "", "Apr 2026")]
    public void CfSettingsShowCustomerElseGroup(string customer, string group, string shown, string hidden)
    {
        // The first two cases pass the same group, and the dates that swap between them show that
        // a given customer wins over the group. In the last case the empty shown text always
        // matches, leaving only the absence check.
        var site = Cf(customer, group);
        Assert.Contains(shown, site.Html);
        Assert.DoesNotContain(hidden, site.Html);
    }

    [Fact]
    public void CfSettingDeletes()
    {
        var site = Cf("", "1");
        Assert.Contains("D|4", site.Html);
        // The delete argument carries the row id after the bar; the grid is checked again and the
        // table row must be gone too.
        site.Post(new(), target: "CFSettingsrid", argument: "D|4");
        Assert.DoesNotContain("D|4", site.Html);
        Assert.Null(Site.Scalar("select 1 from dbo.Config_ScripMain where ScripMain_ID=4"));
    }

    [Fact]
    public void CompanyAddsAndOpens()
    {
        var site = Site.SignedIn();
        site.Get("management/ConsumerComp_general.aspx?id=ADD");
        Assert.DoesNotContain("Bank Details", site.Html);
        site.Post(new() { ["txtFirstName"] = "Kotak Credit", ["txtCode"] = "KOTCR", ["DateOfIncoorporation"] = "15-06-1999" }, button: "btnSave");
        // One scalar checks three columns at once: the next internal id, the contact type, and the
        // incorporation date that was entered day-first and is read back as a date.
        Assert.Equal("CF0000002CF1999-06-15", Contact("KOTCR", "cnt_internalId||cnt_contactType||cnt_DOB::date"));
        // After the save, the page moves to its edit view keyed by the new row's id.
        Assert.EndsWith("?id=" + Contact("KOTCR", "cnt_id"), site.Url);
        Assert.Contains("value=\"Kotak Credit\"", site.Html);
    }

    [Fact]
    public void CompanyShowsAndUpdates()
    {
        var site = Site.SignedIn();
        site.Get("management/ConsumerComp_general.aspx?id=7");
        Assert.Contains("Bank Details", site.Html);
        Assert.Contains("selected=\"selected\" value=\"2\">Dormant", site.Html);
        site.Post(new() { ["cmbContactStatus"] = "3", ["txtReferedBy"] = "Amit Mehta" }, button: "btnSave");
        // The date is not among the changes but is resent as rendered, so it must come back
        // unchanged.
        Assert.Equal("3Amit Mehta1987-03-25", Contact("BAJFIN", "cnt_contactStatus||cnt_referedBy||cnt_DOB::date"));
    }

    [Theory]
    [InlineData("BAJFIN")]
    [InlineData("bajfin")]
    public void CompanyCodeInUseIsRefused(string code)
    {
        var site = Site.SignedIn();
        site.Get("management/ConsumerComp_general.aspx?id=ADD");
        site.Post(new() { ["txtFirstName"] = "Other", ["txtCode"] = code }, button: "btnSave");
        Assert.Contains("alert('Code Already Exists !')", site.Html);
        // Whatever the case of the code, the count stays at the one existing row, so no row named
        // Other was added.
        Assert.Equal(1L, Site.Scalar("select count(*) from dbo.tbl_master_contact where cnt_firstName='Other' or upper(cnt_shortName)='BAJFIN'"));
    }
}
