/*
 * Builds .xls workbooks in memory with NPOI, posts them to the check-data upload page and the
 * employee import page, and compares the alert text the server writes back. OpenUpload logs in,
 * opens upload.aspx and downloads the template for the seeded check type. The template's
 * tab-separated header sets the column count that every generated row follows. Row fills the seven
 * fixed columns and then one value per item column, so a sheet built from the header and Row
 * matches the template unless a test widens it on purpose.
 */
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;

namespace Health.Tests;

/// <summary>Excel import: check data through aspx/dangan/upload.aspx (template, import, file list) and
/// employees through aspx/dangan/imp_person_grid.aspx; the .xls inputs are made here with NPOI.</summary>
public class ImportTests
{
    static int counter;
    /// <summary>
    /// Joins the prefix, the process id modulo 10000, a shared counter and four hex characters of a
    /// Guid, for example "imp1234_1_" plus four characters.
    /// </summary>
    static string Unique(string prefix) => prefix + Environment.ProcessId % 10000 + "_" + Interlocked.Increment(ref counter) + "_" + Guid.NewGuid().ToString("N")[..4];

    /// <summary>An .xls (BIFF8) file whose sheet holds the rows as text cells.</summary>
    static byte[] Xls(string sheet, params string[][] rows)
    {
        var wb = new HSSFWorkbook();
        var sh = wb.CreateSheet(sheet);
        for (int i = 0; i < rows.Length; i++)
        {
            var r = sh.CreateRow(i);
            for (int j = 0; j < rows[i].Length; j++)
                if (rows[i][j] != "") r.CreateCell(j).SetCellValue(rows[i][j]);
        }
        var ms = new MemoryStream();
        wb.Write(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Returns the argument of the first alert('...') in the page, or "" when the page has none.
    /// </summary>
    static string Alert(Page p) => Regex.Match(p.Html, @"alert\('([^']*)'\)").Groups[1].Value;

    /// <summary>The logged-in upload page, the seeded check type and the header of its template.</summary>
    static (Browser, Page, string type, string[] header) OpenUpload()
    {
        var (b, _) = Browser.Login();
        var p = b.Get("aspx/dangan/upload.aspx");
        const string type = "常规体检";
        var template = b.Post(p, "btn_download", new() { ["ddl_type"] = type });
        // The template body is one tab-separated line with a trailing tab, which is trimmed so no
        // empty column is added at the end.
        return (b, p, type, template.Html.TrimEnd('\t').Split('\t'));
    }

    static string[] Row(string[] header, string userId, string date, params string[] items)
    {
        // The fixed columns are the user id, a name, the check date, an empty check-type column,
        // the same date as the report date, a doctor and a conclusion.
        var row = new List<string> { userId, "某人", date, "", date, "张医生", "正常" };
        // Item columns start at index 7 and take the given items in order; any column left over
        // gets "1". With an 11-column header and no items, the row ends in four "1" cells.
        for (int i = 7; i < header.Length; i++) row.Add(i - 7 < items.Length ? items[i - 7] : "1");
        return row.ToArray();
    }

    /// <summary>
    /// Turns a zero-based column index into Excel letters: 0 gives A, 25 gives Z, and 26 gives AA
    /// (26/26−1=0 gives A, then 26%26=0 gives A).
    /// </summary>
    static string ColumnLetter(int n) => n < 26 ? ((char)('A' + n)).ToString() : ColumnLetter(n / 26 - 1) + (char)('A' + n % 26);

    [Fact]
    public void TemplateHasTheFixedColumnsThenTheTypesItems()
    {
        var (_, _, _, header) = OpenUpload();
        Assert.Equal(new[] { "工号(必输)", "姓名", "体检日期(必输)", "检查种类(必输)", "报告日期", "送检医生", "结论" }, header.Take(7));
        Assert.Equal(new[] { "血压", "心率", "血糖", "胸部X线" }, header.Skip(7));
    }

    [Fact]
    public void UploadImportsEachRowAndNamesTheFailedOnes()
    {
        var (b, p, type, header) = OpenUpload();
        string user = Unique("imp");
        // The middle row has an impossible date, so the alert reports 2 rows saved and 1 failed at
        // data row 2.
        var xls = Xls("Sheet1", header, Row(header, user, "2024-03-01"), Row(header, user, "2024-13-45"), Row(header, user, "2024-03-03"));
        var done = b.Post(p, "btn_upload", new() { ["ddl_type"] = type }, ("fileup", "checks.xls", xls));
        Assert.Equal("数据成功上传2条,有1条失败！分别在第,2行,请整理出失败的数据重新导入！", Alert(done));
        // The employee's check records list the two imported checks.
        var checks = b.Get("aspx/dangan/check_gd.aspx?USERID=" + user).Doc.QuerySelectorAll("#gdv tr").Skip(1);
        // In check_gd.aspx the fifth and sixth cells hold the check date and the type; the rows
        // are ordered before comparing.
        Assert.Equal(new[] { "2024-03-01 " + type, "2024-03-03 " + type }, checks.Select(r => r.Children[4].TextContent + " " + r.Children[5].TextContent).Order());
    }

    [Fact]
    public void UploadReadsOnlyTheRangeGivenByColumnAndRow()
    {
        var (b, p, type, header) = OpenUpload();
        // A note column right of the template and a row below the range stay out of the import.
        string[][] wide = [[.. header, "备注"], [.. Row(header, Unique("rng"), "2024-04-01"), "x"], [.. Row(header, "", "2024-04-02"), "y"]];
        var xls = Xls("Sheet1", wide);
        // tb_ls sets the last column to the template's last column letter, and tb_hs "2" stops
        // reading after the header and the first data row, so only one row is imported.
        var done = b.Post(p, "btn_upload", new() { ["ddl_type"] = type, ["tb_ls"] = ColumnLetter(header.Length - 1), ["tb_hs"] = "2" }, ("fileup", "range.xls", xls));
        Assert.Equal("数据成功上传1条,成功率为100%！", Alert(done));
        // Without the range, the extra note column makes the column counts differ, and the alert
        // reports both counts.
        done = b.Post(p, "btn_upload", new() { ["ddl_type"] = type }, ("fileup", "range.xls", xls));
        Assert.StartsWith("模板列数为: " + header.Length + " ,上传表列数为: " + (header.Length + 1), Alert(done));
    }

    [Fact]
    public async Task UploadedFileIsListedDownloadedAndDeleted()
    {
        var (b, p, type, header) = OpenUpload();
        string name = Unique("list") + ".xls";
        var xls = Xls("Sheet1", header);
        p = b.Post(p, "btn_upload", new() { ["ddl_type"] = type }, ("fileup", name, xls));
        // The list is set to 50 rows per page, then the pages are walked through Pager1_ddl_page
        // until a link ending in the uploaded name turns up.
        p = b.Post(p, "Pager1_listRowNum", new() { ["Pager1_listRowNum"] = "50" });
        var link = p["gdv"].QuerySelectorAll("a").FirstOrDefault(a => a.TextContent.EndsWith(name));
        for (int page = 2; link == null && page <= p["Pager1_ddl_page"].QuerySelectorAll("option").Length; page++)
        {
            p = b.Post(p, "Pager1_ddl_page", new() { ["Pager1_ddl_page"] = page.ToString() });
            link = p["gdv"].QuerySelectorAll("a").FirstOrDefault(a => a.TextContent.EndsWith(name));
        }
        Assert.NotNull(link);
        // The listed name only has to end with the uploaded name, so the exact saved name is read
        // from the link.
        string saved = link.TextContent;

        var file = b.Raw(link.GetAttribute("href"), p.Url);
        Assert.Equal(xls, await file.Content.ReadAsByteArrayAsync());
        // The download must return the same bytes, and its escaped attachment filename must equal
        // the listed name.
        Assert.Equal(saved, Uri.UnescapeDataString(file.Content.Headers.ContentDisposition.FileName));

        p = b.Post(p, "Pager1_btn_del", new() { ["hd"] = saved });
        Assert.DoesNotContain(saved, p["gdv"]?.TextContent ?? "");
        // After deletion the file must be gone from the list, and its link must no longer return a
        // success status.
        Assert.False(b.Raw(link.GetAttribute("href"), p.Url).IsSuccessStatusCode);
    }

    [Fact]
    public void UploadAnswersWhatItCannotTake()
    {
        var (b, p, type, header) = OpenUpload();
        var good = Xls("Sheet1", header, Row(header, Unique("bad"), "2024-05-01"));
        // Each missing or wrong input has its own alert: no type when downloading, no type when
        // uploading, no file, and an extension other than xls.
        Assert.Equal("请选择模板!", Alert(b.Post(p, "btn_download", new() { ["ddl_type"] = "" })));
        Assert.Equal("先选择模版类型!", Alert(b.Post(p, "btn_upload", new() { ["ddl_type"] = "" }, ("fileup", "a.xls", good))));
        Assert.Equal("请选择上传文件!", Alert(b.Post(p, "btn_upload", new() { ["ddl_type"] = type })));
        Assert.Equal("上传文件扩展名必须是xls!", Alert(b.Post(p, "btn_upload", new() { ["ddl_type"] = type }, ("fileup", "a.txt", good))));
        // Not an .xls inside, no sheet named Sheet1: Jet's errors give the format message.
        foreach (var xls in new[] { "工号\t姓名\n"u8.ToArray(), Xls("数据", header, Row(header, "x", "2024-05-01")) })
            Assert.Equal("上传文件格式错误，请检查Excel工作表名称或有效数据区域!", Alert(b.Post(p, "btn_upload", new() { ["ddl_type"] = type }, ("fileup", "a.xls", xls))));
    }

    [Fact]
    public void PersonImportCreatesTheDepartmentAndCountsFailedRows()
    {
        var (b, _) = Browser.Login();
        var p = b.Get("aspx/dangan/imp_person_grid.aspx");
        string dept = Unique("部门"), id1 = Unique("p"), id2 = Unique("p");
        // All three people share one new department; id1 is used twice, so the second row must
        // fail.
        string[] Person(string id, string name) => [id, name, dept, "男", "1980-01-02", "工人", "2000-07-01", "A", "是", "良好", "123"];
        var xls = Xls("Sheet1", ["工号", "姓名", "部门", "性别", "出生日期", "工种", "参加工作日期", "血型", "婚否", "健康状况", "密码"],
            Person(id1, "甲" + id1), Person(id1, "乙" + id1), Person(id2, "丙" + id2));
        var done = b.Post(p, "btn_imp", null, ("fileup", "people.xls", xls));
        // The alert reports 2 imported and 1 failed at data row 2, the one that repeats id1.
        Assert.Equal("数据成功上传2条,有1条失败！分别在第,2行,请整理出失败的数据重新导入！", Alert(done));
        // The new department is in the tree, and its list shows the two imported employees.
        var tree = b.Get("aspx/dangan/department.aspx");
        var node = tree.Doc.QuerySelectorAll("#tvDept a").Single(a => a.TextContent == dept);
        var list = b.Get(node.GetAttribute("href"), tree.Url);
        // The department's list must hold the first and third people, compared in ordinal order.
        Assert.Equal(new[] { "甲" + id1, "丙" + id2 }.Order(StringComparer.Ordinal),
            list.Doc.QuerySelectorAll("#gdv tr").Skip(1).Select(r => r.Children[2].TextContent).Order(StringComparer.Ordinal));
        Assert.Equal("上传文件扩展名必须是xls!", Alert(b.Post(p, "btn_imp", null, ("fileup", "people.csv", xls))));
    }
}
