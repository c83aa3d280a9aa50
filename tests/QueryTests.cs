/*
 * Builds one shared set of departments, employees and check records through the site's own edit
 * pages. It then drives the health query, statistics, employee self-service and password pages
 * against that data with a logged-in Browser. xUnit creates QueryData once for the class as a
 * class fixture and passes it to QueryTests through the constructor. Each test logs in again,
 * mostly as the fixture's administrator. Counts and sorted values in the assertions are traced
 * from the exact records the fixture adds, so any change to the fixture changes those
 * expectations.
 */
using System.Text.RegularExpressions;

namespace Health.Tests;

/// <summary>Employees and check records for the query pages, made once through the site's own pages:
/// a check type with a numeric and a text item, a department with a sub-department, four employees, and an
/// administrator of its own (ExpExcel reads the list cached under the user's id).</summary>
public sealed class QueryData
{
    /// <summary>
    /// Shared by every Uniq call; Interlocked keeps the numbers distinct when test classes run in
    /// parallel.
    /// </summary>
    static int n;
    /// <summary>
    /// Appends the next counter value and five hex characters of a new Guid, for example "部"
    /// becomes something like "部3a1b2c", so names and ids do not collide with rows left in the
    /// database by earlier runs.
    /// </summary>
    public static string Uniq(string s) => s + Interlocked.Increment(ref n) + Guid.NewGuid().ToString("N")[..5];

    /// <summary>
    /// Type is also the value later selected in ddl_check_type and ddl_pro_property, and it is
    /// unique, so a query on it returns only the fixture's records.
    /// </summary>
    public readonly string Type = Uniq("检"), Dept = Uniq("部"), Sub = Uniq("部");
    /// <summary>
    /// Tests find N1 and N2 with a "like" search on the name minus its first character, which still
    /// matches only through the unique suffix.
    /// </summary>
    public readonly string N1 = Uniq("甲"), N2 = Uniq("乙"), N3 = Uniq("丙");
    /// <summary>
    /// Filled by the constructor; E1 to E4 and Admin are the generated login ids that AddPerson
    /// returns.
    /// </summary>
    public string DeptId, E1, E2, E3, E4, Admin;

    public QueryData()
    {
        var (b, _) = Browser.Login();
        // Adds two items to the check type; the tests expect the item with sort 1 to appear as
        // field r1 (the numeric one) and the item with sort 2 as r2 (the text one).
        foreach (var (item, sort) in new[] { ("白细胞", "1"), ("复查", "2") })
            Assert.Contains("增加成功", b.Post(b.Get("aspx/sys/fieldinfo_edit.aspx?typeid=" + Uri.EscapeDataString(Type)), "Button1",
                new() { ["tb_item_name"] = item, ["tb_sort_id"] = sort }).Html);
        // The root department's id is read from the query page's department list by its display
        // name.
        string root = DeptIdOf(b, "本单位");
        // An empty parent makes Dept top-level; Sub is created under it.
        DeptId = AddDept(b, Dept, "");
        string subId = AddDept(b, Sub, DeptId);
        // E1 sits in the sub-department and E2 in Dept, while E3 and E4 sit at the root, so a
        // query on DeptId must return E1 and E2, which shows that sub-departments are included.
        E1 = AddPerson(b, subId, N1, "rb_man", "rb_a", "p1");
        E2 = AddPerson(b, DeptId, N2, "rb_woman", "rb_b", "p2");
        E3 = AddPerson(b, root, N3, "rb_man", "rb_a", "p3");
        // E4, with password "old", is used only by the change-password test, so its name is not
        // kept.
        E4 = AddPerson(b, root, Uniq("丁"), "rb_man", "rb_o", "old");
        Admin = AddPerson(b, root, Uniq("管"), "rb_man", "rb_o", "pa");
        var roles = b.Get("aspx/sys/rolelist.aspx?type=user");
        // Finds the administrator role's link in the role tree by its text and resolves its href
        // against the role list's URL.
        var members = b.Get(roles.Doc.QuerySelectorAll("#tvMenu a").First(a => a.TextContent == "系统管理员").GetAttribute("href"), roles.Url);
        Assert.Contains("操作成功", b.Post(members, "btnAdd", new() { ["tbhSelectID"] = Admin }).Html);
        // The six r1 values for E1, one per year.
        string[] r1 = { "3.5", "4.5", "5.5", "6.5", "6.8", "7.5" };
        // E1 gets checks on May 1 from 2019 to 2024; only i == 4, the 2023 record with r1 6.8,
        // gets "偏高" as r2.
        for (int i = 0; i < 6; i++) AddCheck(b, E1, $"{2019 + i}-05-01", r1[i], i == 4 ? "偏高" : "正常");
        // E2's two records and E3's one bring the type to nine records in all, which the paging
        // test counts.
        AddCheck(b, E2, "2023-06-01", "5.2", "正常");
        AddCheck(b, E2, "2024-06-01", "3.0", "偏低");
        // E3's r2 holds an apostrophe so the record page can be checked for showing the value
        // exactly as stored.
        AddCheck(b, E3, "2024-07-01", "8", "5'10");
    }

    /// <summary>
    /// Takes the value of the first option whose text equals name; First throws if the department
    /// is not listed.
    /// </summary>
    public static string DeptIdOf(Browser b, string name) =>
        b.Get("aspx/dangan/jkcx.aspx").Doc.QuerySelectorAll("#ddl_dept option").First(o => o.TextContent == name).GetAttribute("value");

    /// <summary>
    /// The save response does not give the new id, so it is read back through DeptIdOf by the
    /// unique name.
    /// </summary>
    static string AddDept(Browser b, string name, string parent)
    {
        var p = b.Get("aspx/dangan/department_edit.aspx?action=add&id=" + parent);
        Assert.Contains("保存成功", b.Post(p, "btnsave", new() { ["tbDeptName"] = name }).Html);
        return DeptIdOf(b, name);
    }

    /// <summary>
    /// sex and blood are radio button names and are posted with their own name as the value; the
    /// returned uid doubles as the login id.
    /// </summary>
    static string AddPerson(Browser b, string deptId, string name, string sex, string blood, string password)
    {
        string uid = Uniq("q");
        var p = b.Get("aspx/dangan/person_edit.aspx?deptid=" + deptId + "&deptname=x");
        Assert.Contains("保存成功", b.Post(p, "btn_save", new() { ["tb_user_id"] = uid, ["tb_user_name"] = name, [sex] = sex, [blood] = blood, ["tb_password"] = password }).Html);
        return uid;
    }

    /// <summary>
    /// Posting the type dropdown first lays out the type's items. The save then sends the item
    /// values in hd, joined by ';' in item order, for example "6.8;偏高". The conclusion "结论" plus
    /// the date is checked again on the employee's record page.
    /// </summary>
    void AddCheck(Browser b, string uid, string date, string r1, string r2)
    {
        var p = b.Post(b.Get("aspx/dangan/check_edit.aspx?userid=" + uid), "ddl_check_type", new() { ["ddl_check_type"] = Type });
        Assert.Contains("增加成功", b.Post(p, "btn_save", new() { ["tb_check_date"] = date, ["hd"] = r1 + ";" + r2, ["tb_result"] = "结论" + date, ["tb_doctor"] = "王医生" }).Html);
    }
}

public class QueryTests(QueryData d) : IClassFixture<QueryData>
{
    /// <summary>
    /// Skips the header row and returns each row's trimmed cell texts; cell 0 is the row number
    /// column.
    /// </summary>
    static string[][] Grid(Page p, string id = "gdv") =>
        p.Doc.QuerySelectorAll($"#{id} tr").Skip(1).Select(r => r.Children.Select(c => c.TextContent.Trim()).ToArray()).ToArray();
    static string[] Column(Page p, int i, string id = "gdv") => Grid(p, id).Select(r => r[i]).ToArray();
    /// <summary>
    /// Returns the text of the first alert('...') in the raw HTML, or an empty string when the page
    /// has none.
    /// </summary>
    static string Alert(Page p) => Regex.Match(p.Html, @"alert\('([^']*)'\)").Groups[1].Value;

    /// <summary>Follows a row's double-click as common.js does: showModal.aspx, then the page in its frame.</summary>
    static Page Open(Browser b, Page list, int row)
    {
        // row + 1 skips the header row; the regex captures the target page and the record id from
        // the double-click handler.
        var m = Regex.Match(list.Doc.QuerySelectorAll("#gdv tr")[row + 1].GetAttribute("ondblclick"), @"OnRowClickRefresh\('([^']+)','([^']+)'\)");
        // The inner URL and its ?id= are put into showModal's query string unescaped, and the
        // whole URL is resolved against the list page's URL.
        var frame = b.Get("../showModal.aspx?url=" + m.Groups[1].Value + "?id=" + m.Groups[2].Value, list.Url);
        return b.Get(frame.Doc.QuerySelector("iframe").GetAttribute("src"), frame.Url);
    }

    /// <summary>
    /// cols lists "field label" pairs, for example "u.user_id 工号,r1 白细胞". From that, ck becomes
    /// "u.user_id,r1" and hd_ck becomes ",u.user_id as 工号,r1 as 白细胞". Labels must not contain
    /// spaces or commas, and a passed dictionary is changed in place.
    /// </summary>
    Page Search(Browser b, Page p, string cols, Dictionary<string, string> f = null)
    {
        f ??= new();
        f["ck"] = string.Join(",", cols.Split(',').Select(c => c.Split(' ')[0]));
        f["hd_ck"] = string.Concat(cols.Split(',').Select(c => "," + c.Split(' ')[0] + " as " + c.Split(' ')[1]));
        return b.Post(p, "btnsearch", f);
    }

    /// <summary>
    /// Starts from a fresh query page and posts back with the fixture's check type selected, so its
    /// items appear as column boxes and as items to compare.
    /// </summary>
    Page WithType(Browser b) => b.Post(b.Get("aspx/dangan/jkcx.aspx"), "ddl_pro_property", new() { ["ddl_pro_property"] = d.Type });

    [Fact]
    public void HealthQueryFiltersByDepartmentEmployeeFieldCheckDatesAndItems()
    {
        var (b, _) = Browser.Login(d.Admin, "pa");
        var p = b.Get("aspx/dangan/jkcx.aspx");
        // Filtering by Dept returns E1 from the sub-department and E2 from Dept.
        var r = Search(b, p, "u.user_id 员工工号,u.user_name 员工姓名", new() { ["ddl_dept"] = d.DeptId });
        // The header holds the row number column, then the labels in the order given.
        Assert.Equal(new[] { "序号", "员工工号", "员工姓名" }, r.Doc.QuerySelectorAll("#gdv th").Select(h => h.TextContent));
        Assert.Equal(new[] { d.E1, d.E2 }.Order(), Column(r, 1).Order());
        Assert.NotNull(r["u.user_id"].GetAttribute("checked"));
        Assert.Null(r["u.sex"].GetAttribute("checked"));

        // Picking the field posts back before the search so the page offers that field's
        // conditions.
        r = b.Post(r, "ddl_field1", new() { ["ddl_field1"] = "u.sex" });
        r = Search(b, r, "u.user_id 员工工号", new() { ["ddl_tj1"] = "=", ["tb_value1"] = "女" });
        // E2 is the only woman the fixture adds.
        Assert.Equal(new[] { d.E2 }, Column(r, 1));
        r = b.Post(r, "ddl_field1", new() { ["ddl_field1"] = "u.user_name" });
        r = Search(b, r, "u.user_id 员工工号", new() { ["ddl_tj1"] = "like", ["tb_value1"] = d.N1[1..] });
        Assert.Equal(new[] { d.E1 }, Column(r, 1));

        // a check type lays out its items as column boxes and as the item to compare
        p = b.Post(WithType(b), "ddl_field1", new() { ["ddl_field1"] = "u.blood" });
        Assert.NotNull(p["r1"]);
        Assert.Contains(p.Doc.QuerySelectorAll("#ddl_pro_property_old option"), o => o.GetAttribute("value") == "r1" && o.TextContent == "白细胞");
        const string cols = "u.user_id 工号,p.check_date 体检日期,r1 白细胞";
        // r1 > 6 matches E1's 6.5, 6.8 and 7.5 and E3's 8; column 3 is r1 because column 0 is the
        // row number.
        r = Search(b, p, cols, new() { ["ddl_pro_property_old"] = "r1", ["ddl_tj"] = ">", ["tb_value"] = "6" });
        Assert.Equal(new[] { "6.5", "6.8", "7.5", "8" }, Column(r, 3).Order());
        Assert.NotNull(r["r1"].GetAttribute("checked"));
        // Within Dept, r1 < 4 matches E1's 3.5 and E2's 3.0.
        r = Search(b, r, cols, new() { ["ddl_dept"] = d.DeptId, ["ddl_pro_property_old"] = "r1", ["ddl_tj"] = "<", ["tb_value"] = "4" });
        Assert.Equal(new[] { "3.0", "3.5" }, Column(r, 3).Order());
        r = Search(b, r, cols, new() { ["ddl_pro_property_old"] = "r2", ["ddl_tj"] = "=", ["tb_value"] = "偏高" });
        // Only E1's 2023 record has r2 "偏高".
        Assert.Equal(new[] { "6.8" }, Column(r, 3));
        r = Search(b, r, cols, new() { ["ddl_dept"] = "", ["tb_value"] = "", ["tb_check_date"] = "2024-01-01", ["tb_check_date_to"] = "2024-12-31" });
        // Clearing the department and value leaves the 2024 records: E1's 7.5, E2's 3.0 and E3's
        // 8.
        Assert.Equal(new[] { "3.0", "7.5", "8" }, Column(r, 3).Order());
        r = Search(b, r, cols, new() { ["tb_check_date"] = "2024-06-01", ["tb_check_date_to"] = "2024-07-01" });
        // Both bounds are inclusive: 06-01 and 07-01 are kept and E1's 05-01 is dropped.
        Assert.Equal(new[] { "3.0", "8" }, Column(r, 3).Order());
    }

    [Fact]
    public void HealthQuerySortsByTheClickedHeaderEachWayAndExportsInThatOrder()
    {
        var (b, _) = Browser.Login(d.Admin, "pa");
        // Within Dept there are eight values: E1's six and E2's two.
        var r = Search(b, WithType(b), "r1 白细胞", new() { ["ddl_dept"] = d.DeptId });
        string[] asc = { "3.0", "3.5", "4.5", "5.2", "5.5", "6.5", "6.8", "7.5" };
        // The unsorted order must differ from ascending, or the sort assertions below would prove
        // nothing.
        Assert.NotEqual(asc, Column(r, 1));
        r = b.Post(r, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$白细胞" });
        Assert.Equal(asc, Column(r, 1));
        // A second click on the same header reverses the order.
        r = b.Post(r, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$白细胞" });
        Assert.Equal(asc.Reverse(), Column(r, 1));
        var xls = b.Post(r, "btnout").Html;
        // The export follows the descending grid, so 7.5 comes before 3.0.
        Assert.True(xls.IndexOf("7.5") < xls.IndexOf("3.0"));
    }

    [Fact]
    public void HealthQueryPagesOpensTheEmployeeOrTheRecordExportsAndResets()
    {
        var (b, home) = Browser.Login(d.Admin, "pa");
        Assert.EndsWith("/frame/main.aspx", home.Url.AbsolutePath);
        var r = Search(b, WithType(b), "u.user_id 工号,r1 白细胞");
        // All nine records of the fixture's type.
        Assert.Equal(9, Grid(r).Length);
        r = b.Post(r, "Pager1$listRowNum", new() { ["Pager1$listRowNum"] = "5" });
        // Row numbers continue across pages: nine rows at five per page leave rows 6 to 9 for page
        // two.
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Column(r, 0));
        r = b.Post(r, "Pager1_btnNextPage");
        Assert.Equal(new[] { "6", "7", "8", "9" }, Column(r, 0));
        Assert.Contains("共9条", r.Text);

        var row = Grid(r)[0];
        // With a check type chosen, a row opens the check record, whose user id and r1 match
        // columns 1 and 2.
        var rec = Open(b, r, 0);
        Assert.Equal(row[1], rec["tb_user_id"].GetAttribute("value"));
        Assert.Equal(row[2], rec["r1"].GetAttribute("value"));
        Assert.Equal(d.Type, rec.Doc.QuerySelector("#ddl_check_type option[selected]").TextContent);

        // E3's record shows its value as stored, and keeps its own items through a post-back after another record was opened
        var e3 = Open(b, Search(b, b.Post(WithType(b), "ddl_field1", new() { ["ddl_field1"] = "u.user_id" }), "u.user_id 工号", new() { ["tb_value1"] = d.E3 }), 0);
        Assert.Equal("5'10", e3["r2"].GetAttribute("value"));
        // Another record is opened in the same session before e3 posts back, and e3 must still
        // show its own value.
        Open(b, r, 0);
        Assert.Equal("5'10", b.Post(e3, "btn_print")["r2"].GetAttribute("value"));

        r = b.Post(b.Get("aspx/dangan/jkcx.aspx"), "ddl_field1", new() { ["ddl_field1"] = "u.user_id" });
        r = Search(b, r, "u.user_id 工号", new() { ["tb_value1"] = d.E2 });
        var emp = Open(b, r, 0);
        Assert.Equal(d.N2, emp["tb_user_name"].GetAttribute("value"));
        // Without a check type the row opens the employee page, which has no item fields.
        Assert.Null(emp["r1"]);

        var xls = b.Post(r, "btnout");
        Assert.EndsWith("ExpExcel.aspx", xls.Url.AbsolutePath);
        Assert.Contains(d.E2, xls.Html);

        // Reset removes the grid, clears the condition and disables export; a new search still
        // works afterwards.
        r = b.Post(r, "btnreset");
        Assert.Empty(r.Doc.QuerySelectorAll("#gdv"));
        Assert.Equal("", r["tb_value1"].GetAttribute("value") ?? "");
        Assert.NotNull(r["btnout"].GetAttribute("disabled"));
        Assert.NotEmpty(Grid(Search(b, r, "u.user_id 工号")));
    }

    [Fact]
    public void StatisticsCountBloodTypesSexesAndChecksPerYear()
    {
        var (b, _) = Browser.Login(d.Admin, "pa");
        var p = b.Get("aspx/dangan/jktj.aspx");
        // There is no check type list until the statistic type asks for one.
        Assert.Null(p["ddl_pro_property"]);
        Assert.Equal("window.location='jktj.aspx';return false;", p["btnreset"].GetAttribute("onclick"));
        p = b.Post(p, "ddl_type", new() { ["ddl_type"] = "血型统计" });
        var r = b.Post(p, "btnsearch", new() { ["ddl_dept"] = d.DeptId });
        // Within Dept, E1 has blood type A and E2 has B; each grid row is joined with a space.
        Assert.Equal(new[] { "A 1", "B 1" }, Grid(r, "DataGrid2").Select(x => string.Join(" ", x)));
        Assert.Contains("A", r["ctBOOLD"].TextContent);
        Assert.Contains("group by blood", r["lblmy"].TextContent);

        p = b.Post(r, "ddl_type", new() { ["ddl_type"] = "性别统计" });
        r = b.Post(p, "btnsearch", new() { ["ddl_dept"] = d.DeptId, ["ddl_field1"] = "u.user_name", ["ddl_tj1"] = "like", ["tb_value1"] = d.N2[1..] });
        // The name filter on N2 within Dept leaves one woman.
        Assert.Contains("女  1", r["ctSEX"].TextContent);
        Assert.DoesNotContain("男", r["ctSEX"].TextContent);

        p = b.Post(r, "ddl_type", new() { ["ddl_type"] = "体检统计" });
        p = b.Post(p, "ddl_pro_property", new() { ["ddl_pro_property"] = d.Type });
        var f = new Dictionary<string, string> { ["tb_check_date"] = "2020", ["tb_check_date_to"] = "2023" };
        r = b.Post(p, "btnsearch", f);
        // Year-only bounds: E1 has one record a year, and 2023 adds E2's 2023-06-01 record, giving
        // two.
        Assert.Equal(new[] { "2020 1", "2021 1", "2022 1", "2023 2" }, Grid(r, "DataGrid2").Select(x => string.Join(" ", x)));
        Assert.Contains("2023", r["ctTJ"].TextContent);
        f["ddl_pro_property_old"] = "r1"; f["ddl_tj"] = ">"; f["tb_value"] = "5";
        // r1 > 5 drops E1's 2020 value of 4.5 and keeps both 2023 values, 6.8 and 5.2.
        Assert.Equal(new[] { "2021 1", "2022 1", "2023 2" }, Grid(b.Post(p, "btnsearch", f), "DataGrid2").Select(x => string.Join(" ", x)));
        f["ddl_tj"] = "like";
        // "like" combined with this item makes the page answer with an alert instead of a grid.
        Assert.Equal("字段值输入错误!", Alert(b.Post(p, "btnsearch", f)));
    }

    [Fact]
    public void EmployeeSeesHisDetailsAndRecordsAndLogsOut()
    {
        // An employee login lands on his own records page instead of the main frame.
        var (b, p) = Browser.Login(d.E1, "p1");
        Assert.EndsWith("/aspx/dangan/person_query_grid.aspx", p.Url.AbsolutePath);
        Assert.Equal(d.N1, p["tb_per_name"].GetAttribute("value"));
        Assert.Equal("A", p["tb_blood"].GetAttribute("value"));
        // Column 2 holds the check date, newest first by default.
        Assert.Equal(new[] { "2024-05-01", "2023-05-01", "2022-05-01", "2021-05-01", "2020-05-01", "2019-05-01" }, Column(p, 2));

        var r = b.Post(p, "btn_query", new() { ["txtsdate"] = "2020-01-01", ["txtedate"] = "2022-12-31" });
        Assert.Equal(new[] { "2022-05-01", "2021-05-01", "2020-05-01" }, Column(r, 2));
        // Choosing the type and clearing the dates shows all six of E1's records.
        r = b.Post(r, "ddl_check_type", new() { ["ddl_check_type"] = d.Type, ["txtsdate"] = "", ["txtedate"] = "" });
        Assert.Equal(6, Grid(r).Length);
        r = b.Post(r, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$CHECK_DATE" });
        // The first click on CHECK_DATE sorts ascending.
        Assert.Equal("2019-05-01", Column(r, 2)[0]);
        r = b.Post(r, "Pager1$listRowNum", new() { ["Pager1$listRowNum"] = "5" });
        r = b.Post(r, "Pager1_btnNextPage");
        // At five per page, the sixth and newest record is alone on page two.
        Assert.Equal(new[] { "2024-05-01" }, Column(r, 2));

        var rec = Open(b, r, 0);
        Assert.Equal(d.Type, rec["lb_check_type"].TextContent);
        Assert.Equal("7.5", rec["r1"].GetAttribute("value"));
        Assert.Equal("结论2024-05-01", rec["tb_result"].TextContent.Trim());

        // another employee's record is not shown to him
        var other = Browser.Login(d.E2, "p2").Item2.Doc.QuerySelectorAll("#gdv tr")[1].GetAttribute("ondblclick");
        var foreign = b.Get("aspx/dangan/person_query_edit.aspx?id=" + Regex.Match(other, @"'(\d+)'\)").Groups[1].Value);
        Assert.Equal("", foreign["lb_user_id"].TextContent);
        Assert.Null(foreign["r1"]);

        Assert.Contains("changepassword.aspx", r["btnRePwd"].GetAttribute("onclick"));
        var login = b.Post(r, "btnReLogin");
        Assert.EndsWith("/default.aspx", login.Url.AbsolutePath);
        // After logging out, the grid page asks the user to log in again.
        Assert.Contains("重新登录", b.Get("aspx/dangan/person_query_grid.aspx").Html);
    }

    [Fact]
    public void ChangePasswordChecksTheOldAndTheRepeatAndGoesOnAfterAFirstLogin()
    {
        var (b, _) = Browser.Login(d.E4, "old");
        var p = b.Get("aspx/dangan/changepassword.aspx?flag=1");
        // flag=1 makes the page greet a first login with an alert.
        Assert.Equal("初次使用请修改密码!", Alert(p));
        Assert.Contains("旧密码输入错误!", b.Post(p, "Button1", new() { ["TextBox1"] = "bad", ["TextBox2"] = "n", ["TextBox3"] = "n" }).Html);
        Assert.Contains("重复输入密码必须一致!", b.Post(p, "Button1", new() { ["TextBox1"] = "old", ["TextBox2"] = "n1", ["TextBox3"] = "n2" }).Html);
        var done = b.Post(p, "Button1", new() { ["TextBox1"] = "old", ["TextBox2"] = "new", ["TextBox3"] = "new" });
        Assert.EndsWith("/aspx/dangan/person_query_grid.aspx", done.Url.AbsolutePath);

        // The old password no longer logs in, so login stays on default.aspx.
        Assert.EndsWith("/default.aspx", Browser.Login(d.E4, "old").Item2.Url.AbsolutePath);
        var (b2, home) = Browser.Login(d.E4, "new");
        Assert.EndsWith("/aspx/dangan/person_query_grid.aspx", home.Url.AbsolutePath);
        p = b2.Get("aspx/dangan/changepassword.aspx");
        // Sets E4's password back to "old".
        Assert.Contains("修改成功!", b2.Post(p, "Button1", new() { ["TextBox1"] = "new", ["TextBox2"] = "old", ["TextBox3"] = "old" }).Html);
    }
}
