/*
 * Exercises the custodial trade modification page per segment and checks the grid rows, the
 * alertstatus codes and the trades' custodial flags in the database. Open signs in under a segment
 * and loads the page. Show then presses the show button with optional filter fields. Flags reads
 * back the flags of chosen orders, so button presses can be checked against the table.
 */
using System.Text.RegularExpressions;
using Xunit;

public class CustodialTests
{
    static Site Open(string segment)
    {
        var s = Site.SignedIn(segment: segment);
        s.Get("management/CustodialTradeModification.aspx");
        return s;
    }

    static Site Show(string segment, Dictionary<string, string> changes = null)
    {
        var s = Open(segment);
        s.Post(changes ?? new(), button: "btnShow");
        return s;
    }

    /// <summary>
    /// The orders arrive as one comma-separated string split by string_to_array. The flags are
    /// joined with no separator in order-number order, so the result has one character per matched
    /// order, e.g. "YY" for two flagged orders.
    /// </summary>
    static string Flags(string orders) => (string)Site.Scalar("select string_agg(ExchangeTrades_CustodialFlag, '' order by ExchangeTrades_OrderNumber) from dbo.Trans_ExchangeTrades where ExchangeTrades_OrderNumber = any(string_to_array(@p0, ','))", orders);

    /// <summary>
    /// Counts grid rows by their checkbox name; the escaped dollar and closing quote keep the match
    /// to names ending in $chkSelect.
    /// </summary>
    static int Rows(Site s) => Regex.Matches(s.Html, @"\$chkSelect""").Count;

    [Fact]
    public void J7_ShowListsTheSettlementDaysTrades()
    {
        var s = Show("1");
        Assert.Equal(20, Rows(s));
        Assert.Contains("<td>Rajesh Kumar Sharma</td><td>Reliance Industries Ltd</td><td>O1001</td><td>T5001</td>", s.Html);
        // A market price range of 2000 to 3000 narrows the twenty rows to two.
        Assert.Equal(2, Rows(Show("1", new() { ["txtmktpricefrom"] = "2000", ["txtmktpriceto"] = "3000" })));
    }

    [Fact]
    public void ShowAlertsNoTradesOrProcessedTrades()
    {
        // A price range matching no trade and segment 3 each answer with their own status code.
        Assert.Contains("alertstatus('2');", Show("1", new() { ["txtmktpricefrom"] = "1", ["txtmktpriceto"] = "2" }).Html);
        Assert.Contains("alertstatus('3');", Show("3").Html);
    }

    [Fact]
    public void J8_ExcelHoldsCompanyDateAndTrades()
    {
        var s = Open("1");
        s.Post(new(), button: "btnexcelopen");
        Assert.Equal("application/vnd.ms-excel", s.Last.Content.Headers.ContentType.MediaType);
        Assert.Equal("attachment", s.Last.Content.Headers.ContentDisposition.DispositionType);
        Assert.Contains("Sunrise Securities Ltd", s.Html);
        Assert.Contains("Custodial Flag Change  For Date 11-Dec-2026", s.Html);
        // The mso-number-format text style keeps the spreadsheet from turning the amount into a
        // number, so the thousands separator survives.
        Assert.Contains("<td style=\"mso-number-format:'\\@'\">2,450.50</td>", s.Html);
    }

    [Fact]
    public void J9_GenerateAndChangeAllToggleEveryTradeOfToday()
    {
        var s = Open("2");
        // Generate sets both of today's trades to Y, and change-all then flips each one, so the
        // second press undoes the first.
        s.Post(new(), button: "btngeneratetrade");
        Assert.Contains("alertstatus('1');", s.Html);
        Assert.Equal("YY", Flags("O3001,O3002"));
        s.Post(new(), button: "btnChangeAll");
        Assert.Equal("NN", Flags("O3001,O3002"));
    }

    [Fact]
    public void J10_ChangeSelectedTogglesCheckedRowsOnly()
    {
        var s = Show("1");
        s.Post(new(), button: "btnChangeSelected");
        Assert.Contains("alert('Please Check Atleast One!');", s.Html);
        // The first press had nothing checked and only alerted. This one checks the row named
        // ctl02 alone, so the two orders end as N and Y.
        s.Post(new() { ["grdtradechange$ctl02$chkSelect"] = "on" }, button: "btnChangeSelected1");
        Assert.Contains("alertstatus('1');", s.Html);
        Assert.Equal("NY", Flags("O1002,O1004"));
    }

    [Fact]
    public void J11_PickedOrdersFilterTheTrades()
    {
        var s = Open("1");
        // The argument lists picked orders as id;text pairs separated by commas, and the reply
        // quotes each id.
        var picked = s.Callback("OrdernoCriteria~O1003;O1003,O1005;O1005");
        Assert.Equal("OrdernoCriteria~'O1003','O1005'", picked);
        // Substring(16) drops the 16-character "OrdernoCriteria~" prefix, leaving the quoted list
        // for the hidden field.
        s.Post(new() { ["o"] = "rdbSelectedOrder", ["HiddenField_OrdernoCriteria"] = picked.Substring(16) }, button: "btnShow");
        Assert.Equal(2, Rows(s));
        Assert.Contains("<td>O1005</td>", s.Html);
    }

    [Fact]
    public void J12_CancelAlerts()
    {
        var s = Open("1");
        s.Post(new(), button: "btnCancel");
        Assert.Contains("alertstatus('5');", s.Html);
    }
}
