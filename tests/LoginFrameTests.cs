/*
 * Covers login, the frame set, the menu, the modal wrapper and pages opened without a session, and
 * TrialTests covers the trial period. Most tests use Browser. LoginRedirect instead posts the
 * login form with an HttpClient that does not follow redirects, so the 302 target can be read, and
 * it returns that client with its cookie container so later requests run as the same user.
 * TrialTests rewrites t_system_info directly over SqlClient and restores the original row in
 * finally. Its collection keeps it from running at the same time as the restore test.
 */
using System.Net;
using System.Text.RegularExpressions;
using AngleSharp.Html.Dom;

namespace Health.Tests;

public class LoginFrameTests
{
    // Posts the login form without following the redirect:
    // returns where it sends the browser, and a client that holds the session.
    static (string, HttpClient) LoginRedirect(string user, string password)
    {
        var page = new Browser().Get("default.aspx");
        var form = (IHtmlFormElement)page.Doc.Forms[0];
        // The form's hidden inputs are copied so the server accepts the post as a postback of its
        // own page.
        var fields = form.Elements.OfType<IHtmlInputElement>().Where(i => i.Type == "hidden")
            .Select(i => new KeyValuePair<string, string>(i.Name, i.Value)).ToList();
        fields.Add(new("tb_user", user));
        fields.Add(new("tb_password", password));
        // The button's name and value must be posted, or the server does not know which button was
        // clicked.
        fields.Add(new("btn_ok", page["btn_ok"].GetAttribute("value")));
        var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
        var res = http.PostAsync(new Uri(page.Url, form.GetAttribute("action")), new FormUrlEncodedContent(fields)).Result;
        Assert.Equal(HttpStatusCode.Found, res.StatusCode);
        // Location may be relative, so it is resolved against the page URL before its path and
        // query are taken.
        return (new Uri(page.Url, res.Headers.Location).PathAndQuery, http);
    }

    [Fact]
    public void LoginSendsEachUserToHisPage()
    {
        var (_, frame) = Browser.Login();
        Assert.EndsWith("/health/frame/main.aspx", frame.Url.AbsolutePath);
        // Each user lands on a different page: 1001 on the query grid, and 1002 on the password
        // change page with flag=1.
        Assert.Equal("/health/aspx/dangan/person_query_grid.aspx", LoginRedirect("1001", "1001").Item1);
        Assert.Equal("/health/aspx/dangan/changepassword.aspx?flag=1", LoginRedirect("1002", "1002").Item1);
    }

    [Fact]
    public void LoginAlertsOnEmptyUserAndWrongPassword()
    {
        var b = new Browser();
        var p = b.Post(b.Get("default.aspx"), "btn_ok", new() { ["tb_user"] = "", ["tb_password"] = "" });
        Assert.Contains("alert('请输入用户名!')", p.Html);
        p = b.Post(b.Get("default.aspx"), "btn_ok", new() { ["tb_user"] = "admin", ["tb_password"] = "wrong" });
        Assert.Contains("alert('用户名或密码错误!')", p.Html);
        Assert.EndsWith("default.aspx", p.Url.AbsolutePath);
    }

    [Fact]
    public void AdminFrameShowsGreetingMenuNavigationAndTrialDays()
    {
        var (b, frame) = Browser.Login();
        // Looks up a frame by its name attribute and returns its src, which is relative to the
        // frame page.
        string Src(string name) => frame.Doc.QuerySelector($"frame[name={name}]").GetAttribute("src");

        var title = b.Get(Src("title"), frame.Url);
        Assert.Matches(@"欢迎您，\S+ 先生！", title.Text);

        var list = b.Get(Src("list"), frame.Url);
        var link = list.Doc.QuerySelectorAll("a[target=main]").First();
        Assert.Contains("?menuId=", link.GetAttribute("href"));
        // The onclick holds ShowSession("title,detail"). The first group is greedy, so it takes
        // everything up to the last comma.
        var m = Regex.Match(link.GetAttribute("onclick"), @"ShowSession\(""(.+),(.+)""\)");
        Assert.True(m.Success);
        Assert.Contains(m.Groups[1].Value, list.Text);
        Assert.Equal(m.Groups[2].Value, link.TextContent);

        var nav = b.Get($"navigation.aspx?sTitle={Uri.EscapeDataString(m.Groups[1].Value)}&sDetail={Uri.EscapeDataString(m.Groups[2].Value)}");
        // The label starts with a space and joins title and detail with "->"; the second request
        // shows markup comes back as literal text.
        Assert.Equal($" {m.Groups[1].Value}->{m.Groups[2].Value}", nav["Label2"].TextContent);
        nav = b.Get($"navigation.aspx?sTitle={Uri.EscapeDataString("<B超>")}&sDetail={Uri.EscapeDataString("<I>期")}");
        Assert.Equal(" <B超>-><I>期", nav["Label2"].TextContent);

        var bottom = b.Get(Src("bottom"), frame.Url);
        var days = int.Parse(Regex.Match(bottom["lbl"].TextContent, @"试用期还剩 (\d+) 天").Groups[1].Value);
        // Either 59 or 60 is accepted, which allows for a day boundary between setup and this
        // check.
        Assert.InRange(days, 59, 60);

        var content = b.Get(Src("main"), frame.Url);
        var img = b.Raw(content["Image1"].GetAttribute("src"), content.Url);
        Assert.StartsWith("image/", img.Content.Headers.ContentType.MediaType);
    }

    [Fact]
    public async Task MenuHoldsOnlyTheItemsTheUserHasRightsTo()
    {
        // 1001's role has no rights; a right of his own gives him 系统管理 -> 修改密码 alone.
        var (_, http) = LoginRedirect("1001", "1001");
        var html = await http.GetStringAsync(new Uri(Browser.Root, "list.aspx"));
        // Menu entries are anchors with target='main', and exactly one must remain.
        Assert.Equal(new[] { "修改密码" }, Regex.Matches(html, @"target='main'[^>]*>([^<]+)</a>").Select(m => m.Groups[1].Value));
        Assert.Contains("系统管理", html);
        Assert.DoesNotContain("档案管理", html);
    }

    [Fact]
    public void ModalPageShowsTheGivenPageUnderTheSessionTitle()
    {
        var (b, _) = Browser.Login();
        // showModal.aspx turns each ~ in url back into & for the iframe src.
        var p = b.Get("aspx/showModal.aspx?url=dangan/person_edit.aspx?id=5~flag=1");
        Assert.Equal("dangan/person_edit.aspx?id=5&flag=1", p.Doc.QuerySelector("iframe").GetAttribute("src"));
        Assert.Equal("职工健康档案管理系统", p.Doc.Title);
    }

    [Fact]
    public void PagesWithoutSessionSendTheWindowToLogin()
    {
        var b = new Browser();
        foreach (var page in new[] { "list.aspx", "bottom.aspx", "frame/title.aspx" })
            Assert.Contains("window.top.location ='/health/default.aspx'", b.Get(page).Html);
        var alone = b.Raw("aspx/dangan/person_query_grid.aspx").Content;
        // The page served without a session must declare utf-8 so its Chinese message reads
        // correctly.
        Assert.Equal("utf-8", alone.Headers.ContentType.CharSet, ignoreCase: true);
        Assert.Contains("您长时间没有操作本系统", alone.ReadAsStringAsync().Result);
    }
}

/// <summary>Changes the trial's row behind the site, so it runs alone with the restore test.</summary>
[Collection("restore")]
public class TrialTests
{
    /// <summary>
    /// Opens a new connection for each call; the port comes from HEALTH_SQL_PORT and defaults to
    /// 14330. ExecuteScalar returns the first column of the first row.
    /// </summary>
    static object Sql(string sql, params (string, object)[] args)
    {
        using var c = new System.Data.SqlClient.SqlConnection("Data Source=127.0.0.1," +
            (Environment.GetEnvironmentVariable("HEALTH_SQL_PORT") ?? "14330") + ";Initial Catalog=health;User ID=sa;Password=health");
        c.Open();
        var cmd = new System.Data.SqlClient.SqlCommand(sql, c);
        foreach (var (n, v) in args) cmd.Parameters.AddWithValue(n, v);
        return cmd.ExecuteScalar();
    }

    [Fact]
    public void LoginIsRefusedWhenTheTrialIsOverOrItsRowIsGone()
    {
        Browser.Login();
        // The encrypted start value is kept so finally can put it back.
        var start = (string)Sql("select start from t_system_info");
        try
        {
            // A start 61 days back is past the trial and login must be refused, while 60 days back
            // must still let the user reach the frame set.
            Sql("update t_system_info set start=@s", ("@s", new health.DES().DesEncrypt(DateTime.Now.AddDays(-61).ToString("yyyy-MM-dd"), "YOUR_KEY")));
            Assert.StartsWith("试用到期!", Browser.Login().Item2.Html);
            Sql("update t_system_info set start=@s", ("@s", new health.DES().DesEncrypt(DateTime.Now.AddDays(-60).ToString("yyyy-MM-dd"), "YOUR_KEY")));
            Assert.Contains("frame", Browser.Login().Item2.Url.AbsolutePath);
            // With the row deleted, even the login page answers with the trial-over message.
            Sql("delete from t_system_info");
            Assert.StartsWith("试用到期!", new Browser().Get("default.aspx").Html);
        }
        finally
        {
            // The row is rebuilt rather than updated because the test may have deleted it; custom
            // and sn are written empty.
            Sql("delete from t_system_info");
            Sql("insert into t_system_info(custom, sn, start) values('', '', @s)", ("@s", start));
        }
    }
}
