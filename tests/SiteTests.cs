namespace Health.Tests;

public class SiteTests
{
    [Fact]
    public void ContentPageIsServedWithItsImage()
    {
        var b = new Browser();
        var page = b.Get("frame/content.aspx");
        var src = page["Image1"].GetAttribute("src");
        var img = b.Raw(src, page.Url);
        Assert.True(img.IsSuccessStatusCode);
        Assert.StartsWith("image/", img.Content.Headers.ContentType.MediaType);
    }
}
