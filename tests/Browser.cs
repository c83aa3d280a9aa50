/*
 * Drives the web app over HTTP the way a browser would, for the tests. Each Browser owns one
 * HttpClient with a cookie container and redirects turned on, so a login session carries through
 * every later call on that instance. Get and Post both go through Send, which parses the response
 * with AngleSharp into a Page and fails the test on a non-success status. Post rebuilds the first
 * form's fields from the parsed Page, so hidden fields go back with each post-back; callers should
 * therefore post the Page they last received.
 */
using System.Net;
using System.Text;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;

namespace Health.Tests;

/// <summary>A page as the browser got it.</summary>
public sealed class Page
{
    public Uri Url;
    public string Html;
    public IDocument Doc;
    public IElement this[string id] => Doc.GetElementById(id);
    public string Text => Doc.Body?.TextContent ?? Html;
}

/// <summary>One browser with its cookies: GET, and post-backs carrying the form's fields.</summary>
public sealed class Browser
{
    /// <summary>
    /// Relative paths resolve against this URI, so it needs its trailing slash for "aspx/..." to
    /// land below /health/; the HEALTH_URL environment variable replaces the default.
    /// </summary>
    public static readonly Uri Root = new(Environment.GetEnvironmentVariable("HEALTH_URL") ?? "http://127.0.0.1:8080/health/");
    readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });

    /// <summary>
    /// The path resolves against from when it is given, such as a Page's Url, and otherwise against
    /// Root.
    /// </summary>
    public Page Get(string path, Uri from = null) => Send(new HttpRequestMessage(HttpMethod.Get, new Uri(from ?? Root, path)));

    /// <summary>Logs in through default.aspx and returns the page it lands on.</summary>
    public static (Browser, Page) Login(string user = "admin", string password = "admin")
    {
        var b = new Browser();
        // The login page is fetched first so that the post carries that form's own fields.
        var p = b.Get("default.aspx");
        return (b, b.Post(p, "btn_ok", new() { ["tb_user"] = user, ["tb_password"] = password }));
    }

    /// <summary>Posts the page's first form back: its fields as the browser would send them, changed by
    /// <paramref name="fields"/>, with <paramref name="button"/> as the clicked submit button, or as the
    /// __EVENTTARGET of an auto-postback control when it names no button.</summary>
    public Page Post(Page page, string button, Dictionary<string, string> fields = null, (string name, string file, byte[] data)? upload = null)
    {
        var form = (IHtmlFormElement)page.Doc.Forms[0];
        var values = new List<KeyValuePair<string, string>>();
        foreach (var e in form.Elements)
        {
            string name = e.GetAttribute("name");
            if (string.IsNullOrEmpty(name)) continue;
            switch (e)
            {
                // Buttons, file inputs and unchecked boxes or radios are left out, as a browser
                // leaves them out of a submission.
                case IHtmlInputElement i when i.Type is "submit" or "button" or "image" or "file" || (i.Type is "checkbox" or "radio" && !i.IsChecked):
                    break;
                case IHtmlInputElement i: values.Add(new(name, i.Value)); break;
                case IHtmlTextAreaElement t: values.Add(new(name, t.Value)); break;
                case IHtmlSelectElement s:
                    // A select with no selected option sends its first option, as browsers do; an
                    // empty select sends nothing.
                    var opt = s.Options.FirstOrDefault(o => o.IsSelected) ?? s.Options.FirstOrDefault();
                    if (opt != null) values.Add(new(name, opt.Value));
                    break;
            }
        }
        fields ??= new();
        // The button is looked up by id first and then by name attribute; a null button means no
        // control triggered the post.
        IElement btn = button == null ? null : page.Doc.GetElementById(button) ?? form.Elements.FirstOrDefault(e => e.GetAttribute("name") == button);
        // A link button without a name gives its target from the href's __doPostBack('target'
        // call; when neither yields a name, the passed string is used as is, as with "gdv" or
        // "Pager1_listRowNum".
        string btnName = btn?.GetAttribute("name")
            ?? System.Text.RegularExpressions.Regex.Match(btn?.GetAttribute("href") ?? "", @"__doPostBack\('([^']*)'").Groups[1].Value;
        if (btnName == "") btnName = button;
        // A plain submit input sends name=value. Anything wired to __doPostBack, or any control
        // that is not such an input, sets __EVENTTARGET instead.
        if (btn is IHtmlInputElement { Type: "submit" or "image" or "button" } && btn.GetAttribute("onclick")?.Contains("__doPostBack") != true)
            fields[btnName] = btn.GetAttribute("value") ?? "";
        else if (button != null)
            fields["__EVENTTARGET"] = btnName;
        foreach (var kv in fields)
        {
            // A key that matches an element id is replaced by that element's name, so callers can
            // pass ids. A null value only removes the field, which is how CheckTests.Form drops
            // disabled controls.
            string key = page.Doc.GetElementById(kv.Key)?.GetAttribute("name") ?? kv.Key;
            values.RemoveAll(v => v.Key == key);
            if (kv.Value != null) values.Add(new(key, kv.Value));
        }
        HttpContent content;
        // An upload switches the body to multipart, and the file part's field name is resolved
        // from an id in the same way as the other keys.
        if (upload is { } u)
        {
            var m = new MultipartFormDataContent();
            foreach (var v in values) m.Add(new StringContent(v.Value, Encoding.UTF8), v.Key);
            m.Add(new ByteArrayContent(u.data), page.Doc.GetElementById(u.name)?.GetAttribute("name") ?? u.name, u.file);
            content = m;
        }
        else content = new FormUrlEncodedContent(values);
        // A form without an action posts back to the page's own URL.
        var action = new Uri(page.Url, form.GetAttribute("action") ?? page.Url.ToString());
        return Send(new HttpRequestMessage(HttpMethod.Post, action) { Content = content });
    }

    public Page Send(HttpRequestMessage req)
    {
        var res = http.Send(req);
        string html = res.Content.ReadAsStringAsync().Result;
        // The Url is the request URI the handler ended on after redirects, so later relative paths
        // resolve against the page actually shown.
        var page = new Page { Url = res.RequestMessage.RequestUri, Html = html, Doc = new HtmlParser().ParseDocument(html) };
        // The assertion comes after parsing so that a failure message includes the status, the URL
        // and the whole response body.
        Assert.True(res.IsSuccessStatusCode, $"{(int)res.StatusCode} at {page.Url}\n{html}");
        return page;
    }

    /// <summary>
    /// Returns the response unchecked and unparsed, with no status assertion.
    /// </summary>
    public HttpResponseMessage Raw(string path, Uri from = null) => http.GetAsync(new Uri(from ?? Root, path)).Result;
}
