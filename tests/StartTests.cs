/*
 * Checks sign-in and the pages' guards. Signing in with a segment lands on a start page that names
 * the user and segment and links the management pages. Pages send visitors back to the login page
 * without a valid sign-in, and sign them off once their session has ended.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void SignInSetsSegmentAndListsPages()
    {
        var site = Site.SignedIn(segment: "3");
        Assert.Contains("Administrator (BSE-CM)", site.Html);
        // Splitting on the link prefix gives one more piece than there are links, hence the minus
        // one; eleven links are expected.
        Assert.Equal(11, site.Html.Split("href=\"management/").Length - 1);
    }

    [Theory]
    [InlineData(null, null, "CfSettings.aspx")]
    [InlineData("clerk", "clerk123", "DividendRatesMaster.aspx")]
    [InlineData("admin", "admin12", "frm_insurancecommissionslab.aspx?SlabType=P")]
    public void PageGoesBackToSignIn(string user, string password, string page)
    {
        var site = new Site();
        // Covers no sign-in at all, the clerk user, and a wrong admin password.
        if (user != null) site.SignIn(user, password);
        site.Get("management/" + page);
        Assert.EndsWith("/Login.aspx", site.Url);
    }

    // The session has ended between opening the page and the next request: the page signs off.
    [Theory]
    [InlineData("Remove_ExpiryProductsPLData.aspx", null, null)]
    [InlineData("frm_insurancecommissionslab.aspx?SlabType=P", null, "BrokerageSlabGrid")]
    [InlineData("frmImportNsdlACA.aspx", "btnImport", null)]
    public void PageSignsOffWhenTheSessionHasEnded(string page, string button, string target)
    {
        var site = Site.SignedIn();
        site.Get("management/" + page);
        // The new Site has an empty cookie jar, so it holds a form rendered for a live session but
        // posts it without that session.
        var ended = new Site { Html = site.Html, Url = site.Url };
        if (button == null && target == null) ended.Get("management/" + page);
        else ended.Post(new(), button, target, "CB|s", ("FileUpload1", "late.csv", "IN300095,90000009,INE002A01018,1"u8.ToArray()));
        Assert.Contains("SignOff();", ended.Html);
        Assert.Equal(0L, Site.Scalar("select count(*) from dbo.Trans_NsdlACA where NsdlACA_ClientID = '90000009'"));
    }
}
