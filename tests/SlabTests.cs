/*
 * Covers the insurance commission slab page: listing by slab type, filtering, deleting with the
 * gap closed, and exporting. Slabs signs in and opens the page for one slab type. The delete test
 * posts the grid callback, then reads back the row count and one neighbour's column as text.
 */
using Xunit;

public class SlabTests
{
    static Site Slabs(string type = "P")
    {
        var site = Site.SignedIn();
        site.Get("management/frm_insurancecommissionslab.aspx?SlabType=" + type);
        return site;
    }

    [Theory]
    [InlineData("P", "Payble", "<td>50,000.00</td>", "RCV-1")]
    [InlineData("R", "Receivable", "<td>Renewal Commission</td>", "AMT-BOTH")]
    public void SlabsListByType(string type, string header, string shown, string hidden)
    {
        // Each type shows its own header and rows, while a row of the other type stays out of the
        // list.
        var html = Slabs(type).Html;
        Assert.Contains(">" + header + "</span>", html);
        Assert.Contains(shown, html);
        Assert.DoesNotContain(hidden, html);
    }

    [Fact]
    public void SlabsFilterAndClear()
    {
        var site = Slabs();
        // CB|s is posted before the filter text, and CB|All afterwards restores the unfiltered
        // list.
        site.Post(new(), target: "BrokerageSlabGrid", argument: "CB|s");
        site.Post(new() { ["BrokerageSlabGrid_F1"] = "SOLO" }, target: "BrokerageSlabGrid", argument: "F|");
        Assert.DoesNotContain("AMT-BOTH", site.Html);
        Assert.Contains("SOLO", site.Html);
        site.Post(new(), target: "BrokerageSlabGrid", argument: "CB|All");
        Assert.Contains("AMT-BOTH", site.Html);
    }

    // deleted id; the neighbour that closes the gap, its column and new value
    [Theory]
    [InlineData("2", 1, 3, "InsCommissionSlab_MinAmount", "50000.01")]
    [InlineData("4", 1, 5, "InsCommissionSlab_MinAmount", "0.01")]
    [InlineData("7", 1, 6, "InsCommissionSlab_MaxAmount", "999999999999.00")]
    [InlineData("9", 1, 10, "InsCommissionSlab_MinPPT", "6")]
    [InlineData("11", 1, 12, "InsCommissionSlab_MinPPT", "1")]
    [InlineData("14", 1, 13, "InsCommissionSlab_MaxPPT", "100")]
    [InlineData("20", 1, 21, "InsCommissionSlab_MinPPT", "11")]
    [InlineData("15", 1, 15, "InsCommissionSlab_MaxPPT", null)]
    [InlineData("1x", 0, 1, "InsCommissionSlab_MaxAmount", "50000.00")]
    public void SlabDeleteClosesGap(string id, int deleted, int other, string column, string value)
    {
        var site = Slabs();
        var count = "select count(*) from dbo.Master_InsCommissionSlab";
        var before = (long)Site.Scalar(count);
        // The delete goes through the grid callback as Delete~id. The id "1x" deletes nothing and
        // leaves slab 1 as it was. For "15" the read-back is null because the checked row is the
        // deleted one.
        site.Post(new(), target: "BrokerageSlabGrid", argument: "CB|Delete~" + id);
        Assert.Equal(before - deleted, (long)Site.Scalar(count));
        // Numeric cast to text gives one fixed form to compare. For example, deleting slab 2 moves
        // slab 3's minimum to 50000.01, one cent above slab 1's maximum of 50000.00 seen in the
        // last case.
        Assert.Equal(value, Site.Scalar("select " + column + "::numeric::text from dbo.Master_InsCommissionSlab where InsCommissionSlab_ID=@p0", other));
        // Every delete answers with the same end property, even when nothing was removed.
        Assert.Contains("cpEND:\"2\"", site.Html);
    }

    [Theory]
    [InlineData("1", "application/pdf", "(999,999,999,999.00) Tj", "(Base Commission) Tj")]
    [InlineData("2", "application/vnd.ms-excel", "<td>AMT-BOTH</td>")]
    [InlineData("3", "application/rtf", "{\\rtf")]
    [InlineData("4", "text/csv", "AMT-BOTH")]
    public void SlabsExport(string value, string type, params string[] texts)
    {
        var site = Slabs();
        site.Post(new() { ["cmbExport"] = value }, target: "cmbExport");
        Assert.Equal(type, site.Last.Content.Headers.ContentType.MediaType);
        // params lets the PDF case check two texts, each found as the operand of a Tj text
        // operator.
        foreach (var text in texts) Assert.Contains(text, site.Html);
    }
}
