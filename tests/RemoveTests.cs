/*
 * Checks the removal of expired products' P&L data. Posting the remove callback returns a zip of
 * per-branch files and deletes the segment's rows. Zip checks the reply's type and file name and
 * maps each entry's name to its text. Left counts the rows still held for a segment.
 */
using System.IO.Compression;
using Xunit;

public class RemoveTests
{
    const string Page = "management/Remove_ExpiryProductsPLData.aspx";
    /// <summary>
    /// Computed once, in the yyyyMMdd form the file names use.
    /// </summary>
    static readonly string Day = DateTime.Today.ToString("yyyyMMdd");

    static Dictionary<string, string> Zip(Site s)
    {
        Assert.Equal("application/zip", s.Last.Content.Headers.ContentType.MediaType);
        Assert.Equal($"ExpiryPL_COR0000001_{Day}.zip", s.Last.Content.Headers.ContentDisposition.FileName);
        return new ZipArchive(new MemoryStream(s.Bytes)).Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
    }

    static long Left(int segment) => (long)Site.Scalar("select count(*) from dbo.Trans_ProductsPL where ProductsPL_SegmentID = @p0", segment);

    [Fact]
    public void J18_RemovesExpiredPLOfAllBranchesAsPipeFiles()
    {
        var s = Site.SignedIn(segment: "4");
        s.Get(Page);
        s.Post(new(), target: "CbpRemove", argument: "remove");
        var files = Zip(s);
        // The keys are sorted so that the zip's entry order does not matter.
        Assert.Equal(new[] { $"ExpiryPL_AND_{Day}.txt", $"ExpiryPL_PUN_{Day}.txt" }, files.Keys.OrderBy(k => k));
        Assert.StartsWith("ClientCode|ClientName|Product|", files[$"ExpiryPL_AND_{Day}.txt"]);
        Assert.Contains("UCC005|Vikram Rao|SENSEX|", files[$"ExpiryPL_PUN_{Day}.txt"]);
        Assert.Equal(0, Left(4));
        s.Get(Page);
        s.Post(new(), target: "CbpRemove", argument: "remove");
        // With nothing left in the segment, a second remove calls NoRecordAlert instead of sending
        // a zip.
        Assert.Contains("NoRecordAlert();", s.Html);
    }

    [Fact]
    public void J19_PickedGroupLimitsTheRemovalToCommaFiles()
    {
        var s = Site.SignedIn(segment: "2");
        s.Get(Page);
        s.Post(new() { ["ddlGroup"] = "1" }, button: "btnhide");
        s.Post(new() { ["ddlgrouptype"] = "Family" }, target: "ddlgrouptype");
        // The reply holds the list query; Substring(10) drops its first ten characters before it
        // is passed to the list handler.
        var query = s.Callback("CallAjax-Group");
        Assert.Equal("Group~1", s.Callback("Group~1;Sharma Family [SHF]"));
        // With group 1 picked, only that group's rows go, as one comma-separated file. Five rows
        // stay in segment 2.
        s.Post(new() { ["g"] = "rdddlgrouptypeSelected", ["HiddenField_Group"] = "1" }, target: "CbpRemove", argument: "remove");
        var file = Assert.Single(Zip(s));
        Assert.Equal($"ExpiryPL_HO_{Day}.csv", file.Key);
        Assert.Contains("UCC002,Sunita Sharma,NIFTY,NIFTY Futures,", file.Value);
        Assert.Equal(5, Left(2));
        // Both cases of the typed text find the family, so the list search ignores case.
        foreach (var q in new[] { "Sh", "sh" })
            Assert.Equal("Sharma Family [SHF]|1\n", s.Get("management/ListHandler.ashx?q=" + q + "&query=" + Uri.EscapeDataString(query.Substring(10))));
    }
}
