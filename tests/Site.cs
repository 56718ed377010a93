/*
 * Drives the web site over HTTP and reaches its database directly. Each Site owns one HttpClient
 * with its own cookie jar, so a sign-in lasts only for that instance. Get and Post keep the
 * response in Last, its final address in Url and its text in Html. Post and Callback rebuild the
 * form from Html, so each step acts on the page the previous step left. The first Site created
 * reloads the database from the SQL files once per run, and Scalar and Execute run parameterised
 * SQL through one shared data source.
 */
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Drives the running site as a browser does: keeps cookies, reads a page's form fields and posts them back.
public class Site
{
    /// <summary>
    /// Both settings can be overridden through environment variables and otherwise fall back to a
    /// local site and database.
    /// </summary>
    public static string Root = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
    public static string PgConn = Environment.GetEnvironmentVariable("PG_CONN") ?? "Host=127.0.0.1;Port=5432;Database=backoffice;Username=backoffice;Password=backoffice";

    /// <summary>
    /// Redirects are followed, so after a redirecting post, Url names the page landed on.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(Root), Timeout = TimeSpan.FromMinutes(3) };
    public string Html = "";
    public string Url = "";
    /// <summary>
    /// Kept so tests can read reply headers such as content type and disposition.
    /// </summary>
    public HttpResponseMessage Last;

    /// <summary>
    /// Signs in as the admin user unless told otherwise; a null segment means a single sign-in with
    /// no segment picked.
    /// </summary>
    public static Site SignedIn(string user = "admin", string password = "admin123", string segment = null)
    {
        var site = new Site();
        site.SignIn(user, password, segment);
        return site;
    }

    public void SignIn(string user, string password, string segment = null)
    {
        Get("Login.aspx");
        var fields = new Dictionary<string, string> { ["txtUserName"] = user, ["txtPassword"] = password };
        Post(fields, button: "btnLogin");
        // the segments are listed once the user is known: a browser user picks one and signs in again
        if (segment != null) Post(new Dictionary<string, string> { ["txtPassword"] = password, ["ddlSegment"] = segment }, button: "btnLogin");
    }

    // The seed as db/ holds it, loaded anew once a test run.
    static readonly Lazy<bool> seeded = new Lazy<bool>(() =>
    {
        // Four levels up from the test binaries to the db folder.
        var db = Path.Combine(AppContext.BaseDirectory, "../../../../db");
        // Dropping the schema with cascade clears whatever an earlier run left. The files are then
        // run in name order, so a later script can use what an earlier one created.
        Execute("drop schema if exists dbo cascade");
        foreach (var file in Directory.GetFiles(db, "*.sql").OrderBy(f => f)) Execute(File.ReadAllText(file));
        return true;
    });

    public Site()
    {
        // Reading the lazy value forces the seed before the first request, and Lazy runs it once
        // for all instances.
        _ = seeded.Value;
    }

    public string Get(string url)
    {
        // .Result blocks on the async call, so every step finishes before the next one starts.
        Last = http.GetAsync(url).Result;
        return Read();
    }

    string Read()
    {
        // The request message is the last one after redirects, so Url shows where the page ended
        // up.
        Url = Last.RequestMessage.RequestUri.ToString();
        Html = Last.Content.ReadAsStringAsync().Result;
        return Html;
    }

    /// <summary>
    /// Reads the body as bytes, for binary replies such as zips.
    /// </summary>
    public byte[] Bytes => Last.Content.ReadAsByteArrayAsync().Result;

    // The fields a browser would send for the page's form as it stands.
    public Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
        {
            string tag = m.Value, name = Attr(tag, "name"), type = (Attr(tag, "type") ?? "text").ToLower();
            // Buttons are left out because only the clicked one belongs in a post; files are added
            // by Post instead.
            if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
            // As in a browser, unchecked boxes and radios are not sent, and a checked one without
            // a value sends "on".
            if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(tag, @"\bchecked\b", RegexOptions.IgnoreCase)) continue;
            // Attribute text is raw HTML, so entities are decoded. A later input with the same
            // name overwrites an earlier one.
            fields[name] = WebUtility.HtmlDecode(Attr(tag, "value") ?? (type == "checkbox" || type == "radio" ? "on" : ""));
        }
        foreach (Match m in Regex.Matches(Html, @"<select\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string name = Attr(m.Groups[1].Value, "name");
            if (name == null) continue;
            var options = Regex.Matches(m.Groups[2].Value, @"<option\b[^>]*>", RegexOptions.IgnoreCase);
            // The first option marked selected wins, else the first option; a select with no
            // options adds nothing.
            var chosen = options.FirstOrDefault(o => Regex.IsMatch(o.Value, @"\bselected\b", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
            if (chosen != null) fields[name] = WebUtility.HtmlDecode(Attr(chosen.Value, "value") ?? "");
        }
        foreach (Match m in Regex.Matches(Html, @"<textarea\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string name = Attr(m.Groups[1].Value, "name");
            if (name != null) fields[name] = WebUtility.HtmlDecode(m.Groups[2].Value);
        }
        return fields;
    }

    static string Attr(string tag, string name)
    {
        // Only quoted values are found, with group 2 for double quotes and group 3 for single; an
        // unquoted or absent attribute gives null.
        var m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
        return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
    }

    // Posts the page back: changed fields, and a clicked button or a __doPostBack target and argument.
    public string Post(Dictionary<string, string> changes, string button = null, string target = null, string argument = null, (string field, string name, byte[] data)? file = null)
    {
        var fields = Fields();
        foreach (var c in changes)
        {
            // A null value removes the field from the post instead of sending it.
            if (c.Value == null) fields.Remove(c.Key); else fields[c.Key] = c.Value;
        }
        // The button is sent with the value the page renders for it, or its own name if no such
        // input or value is found.
        if (button != null) fields[button] = Attr(Regex.Match(Html, @"<input\b[^>]*name=""" + Regex.Escape(button) + @"""[^>]*>").Value, "value") ?? button;
        if (target != null)
        {
            fields["__EVENTTARGET"] = target;
            // These are the two fields a __doPostBack call fills in.
            fields["__EVENTARGUMENT"] = argument ?? "";
        }
        var action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, @"<form\b[^>]*>", RegexOptions.IgnoreCase).Value, "action") ?? "");
        // The form's action is resolved against the current page, so an empty action posts back to
        // the same address.
        var url = new Uri(new Uri(Url), action);
        HttpContent content;
        if (file != null)
        {
            // A file forces multipart encoding, with each field as its own part and the file under
            // the given field and file name.
            var multipart = new MultipartFormDataContent();
            foreach (var f in fields) multipart.Add(new StringContent(f.Value), f.Key);
            multipart.Add(new ByteArrayContent(file.Value.data), file.Value.field, file.Value.name);
            content = multipart;
        }
        else
        {
            content = new FormUrlEncodedContent(fields);
        }
        Last = http.PostAsync(url, content).Result;
        return Read();
    }

    // A client callback (CallServer) of the page: returns what the server's GetCallbackResult gave.
    public string Callback(string argument)
    {
        var fields = Fields();
        fields["__CALLBACKID"] = "__Page";
        fields["__CALLBACKPARAM"] = argument;
        // Posts to the current page rather than the form action; __CALLBACKID names the page as
        // the callback target.
        var response = http.PostAsync(new Uri(Url), new FormUrlEncodedContent(fields)).Result;
        var text = response.Content.ReadAsStringAsync().Result;
        var bar = text.IndexOf('|');
        // If the text starts with digits and a bar, that number counts the characters skipped
        // after the bar: "3|abcX" gives "X". Otherwise only the first character is dropped: "sX"
        // gives "X".
        return bar >= 0 && text.Substring(0, bar).All(char.IsDigit) ? text.Substring(bar + 1 + int.Parse(text.Substring(0, bar))) : text.Substring(1);
    }

    /// <summary>
    /// One data source serves the whole run; Command makes a fresh command from it for each call.
    /// </summary>
    static readonly NpgsqlDataSource Db = NpgsqlDataSource.Create(PgConn);

    public static object Scalar(string sql, params object[] args) => Command(sql, args).ExecuteScalar();

    public static int Execute(string sql, params object[] args) => Command(sql, args).ExecuteNonQuery();

    static NpgsqlCommand Command(string sql, object[] args)
    {
        var cmd = Db.CreateCommand(sql);
        // Arguments become p0, p1 and so on in order, matching @p0 and @p1 in the SQL.
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
        return cmd;
    }
}
