using Xunit;

public class StartTests
{
    [Fact]
    public void SignInSetsSegmentAndListsPages()
    {
        var site = Site.SignedIn(segment: "3");
        Assert.Contains("Administrator (BSE-CM)", site.Html);
        Assert.Equal(11, site.Html.Split("href=\"management/").Length - 1);
    }

    [Theory]
    [InlineData(null, null, "CfSettings.aspx")]
    [InlineData("clerk", "clerk123", "DividendRatesMaster.aspx")]
    [InlineData("admin", "admin12", "frm_insurancecommissionslab.aspx?SlabType=P")]
    public void PageGoesBackToSignIn(string user, string password, string page)
    {
        var site = new Site();
        if (user != null) site.SignIn(user, password);
        site.Get("management/" + page);
        Assert.EndsWith("/Login.aspx", site.Url);
    }
}
