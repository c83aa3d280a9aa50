/*
 * Runs the check-type, check-item and check-record pages end to end through Browser. Each test
 * logs in anew and creates its own types, items and employees, with names made distinct by Unique.
 * The helpers read the server-rendered grids: Rows keeps data rows by their onclick, Key pulls the
 * record key out of that onclick, and Grid reads each item's code, hidden id and editable name and
 * sort cells. Form mimics what a browser omits by mapping disabled fields to null, which
 * Browser.Post then removes. The assertions match the pages' Chinese messages verbatim.
 */
using System.Text.RegularExpressions;
using AngleSharp.Dom;

namespace Health.Tests;

/// <summary>Check item definitions (sys/typeinfo, fieldinfo, fieldinfo_edit) and check records
/// (dangan/person_gd, check_gd, check_edit).</summary>
public class CheckTests
{
    /// <summary>
    /// The prefix is followed by the first six hex digits of a new GUID, e.g. "T" gives something
    /// like "T3f9a1c".
    /// </summary>
    static string Unique(string p) => p + Guid.NewGuid().ToString("N")[..6];

    static Browser Login() => Browser.Login().Item1;

    /// <summary>The fields a browser leaves out: the disabled ones.</summary>
    static Dictionary<string, string> Form(Page p, Dictionary<string, string> f = null)
    {
        f ??= new();
        // Disabled controls map to null so that Browser.Post drops them, as browsers do. A key the
        // caller already set keeps its value, because existing keys are skipped.
        foreach (var e in p.Doc.QuerySelectorAll("[disabled]"))
            if (e.Id != null && !f.ContainsKey(e.Id)) f[e.Id] = null;
        return f;
    }

    /// <summary>
    /// The tree link's onclick ends in a quoted dotted index followed by "')"; that index is what
    /// gets posted as tvBase to select the node.
    /// </summary>
    static string TreeIndex(Page p, string name) =>
        Regex.Match(p["tvBase"].QuerySelectorAll("a").First(a => a.TextContent == name).GetAttribute("onclick"), @"'([\d.]+)'\)").Groups[1].Value;

    static string NewType(Browser b)
    {
        string type = Unique("T");
        var p = b.Post(b.Get("aspx/sys/typeinfo.aspx"), "btn_add", new() { ["tb_info_type"] = type });
        Assert.Contains("增加成功", p.Html);
        return type;
    }

    static Page AddItem(Browser b, string type, string name, string sort) =>
        b.Post(b.Get("aspx/sys/fieldinfo_edit.aspx?id=&typeid=" + Uri.EscapeDataString(type)), "Button1",
            new() { ["tb_item_name"] = name, ["tb_sort_id"] = sort });

    static Page Items(Browser b, string type) => b.Get("aspx/sys/fieldinfo.aspx?typeId=" + Uri.EscapeDataString(type));

    /// <summary>
    /// Header rows have no td cells and no onclick, so only clickable data rows are kept.
    /// </summary>
    static List<IElement> Rows(Page p) => p.Doc.QuerySelectorAll("#gdv tr").Where(r => r.QuerySelector("td") != null && r.GetAttribute("onclick") != null).ToList();

    /// <summary>
    /// Takes the last quoted argument of the row's onclick, the one just before the closing "')".
    /// </summary>
    static string Key(IElement row) => Regex.Match(row.GetAttribute("onclick"), @"'([^']*)'\)$").Groups[1].Value;

    /// <summary>item -> (id, item_name, sort_id) as fieldinfo's grid shows them.</summary>
    static List<(string item, string id, string name, string sort)> Grid(Page p) => Rows(p).Select(r =>
        (r.Children[1].TextContent.Trim(), r.QuerySelector("input[type=hidden]").GetAttribute("value"),
         r.Children[2].QuerySelector("input[type=text]").GetAttribute("value") ?? "", r.Children[3].QuerySelector("input").GetAttribute("value") ?? "")).ToList();

    [Fact]
    public void TypesAreAddedRenamedAndDeletedInTheTree()
    {
        var b = Login();
        string type = NewType(b), renamed = Unique("R");
        var p = b.Get("aspx/sys/typeinfo.aspx");
        // Each type's tree link opens its items list in the fieldinfo frame, with the type name as
        // typeId.
        Assert.Equal("fieldinfo.aspx?typeId=" + type, p["tvBase"].QuerySelectorAll("a").First(a => a.TextContent == type).GetAttribute("href"));
        Assert.Equal("fieldinfo", p["tvBase"].QuerySelector("a").GetAttribute("target"));

        // A second type with the same name is refused.
        Assert.Contains("该类型已经存在", b.Post(p, "btn_add", new() { ["tb_info_type"] = type }).Html);

        // Renaming needs the node selected; that is done by posting its tree index as tvBase.
        p = b.Post(p, "btn_save", new() { ["tvBase"] = TreeIndex(p, type), ["tb_info_type"] = renamed });
        Assert.Contains("修改成功", p.Html);
        p = b.Get("aspx/sys/typeinfo.aspx");
        Assert.DoesNotContain(type, p["tvBase"].TextContent);
        Assert.Contains(renamed, p["tvBase"].TextContent);
        // The renamed type lists exactly one item, r1, which exists without any AddItem call and
        // survives the rename.
        Assert.Equal("r1", Grid(Items(b, renamed)).Single().item);

        // Both delete and save refuse to act when no tree node is posted.
        Assert.Contains("请选择一个类型", b.Post(p, "btnDelete").Html);
        Assert.Contains("请选择一个类型", b.Post(p, "btn_save", new() { ["tb_info_type"] = renamed }).Html);
        Assert.Contains("删除成功", b.Post(p, "btnDelete", new() { ["tvBase"] = TreeIndex(p, renamed) }).Html);
        Assert.DoesNotContain(renamed, b.Get("aspx/sys/typeinfo.aspx")["tvBase"].TextContent);
        // Deleting the type also leaves its items list empty.
        Assert.Empty(Rows(Items(b, renamed)));
    }

    [Fact]
    public void ItemEditorNumbersNewItemsWithinTheTypeAndModifiesThem()
    {
        var b = Login();
        string type = NewType(b);
        Assert.Contains("增加成功", AddItem(b, type, "身高", "2").Html);
        Assert.Contains("增加成功", AddItem(b, type, "体重", "1").Html);
        var grid = Grid(Items(b, type));
        // Item codes follow the order of adding: r1 comes with the type, then r2 (身高) and r3 (体重).
        // The grid lists r1 first and then the others by sort number, so r3 (sort 1) comes before
        // r2 (sort 2).
        Assert.Equal(new[] { "r1", "r3", "r2" }, grid.Select(g => g.item));
        Assert.Equal(("体重", "1"), (grid[1].name, grid[1].sort));

        var p = b.Get("aspx/sys/fieldinfo_edit.aspx?id=" + grid[2].id);
        Assert.Equal("身高", p["tb_item_name"].GetAttribute("value"));
        Assert.Contains("修改成功", b.Post(p, "Button1", new() { ["tb_item_name"] = "身长", ["tb_sort_id"] = "5" }).Html);
        Assert.Equal(("身长", "5"), Grid(Items(b, type)).Where(g => g.item == "r2").Select(g => (g.name, g.sort)).Single());

        // Neither invalid add creates a row, so the count below stays at r1 plus the two added
        // items.
        Assert.Contains("请输入项目名称", AddItem(b, type, "", "1").Html);
        p = b.Get("aspx/sys/fieldinfo_edit.aspx?id=&typeid=");
        Assert.Contains("请输入检查类型", b.Post(p, "Button1", new() { ["tb_item_name"] = "x" }).Html);
        Assert.Equal(3, Rows(Items(b, type)).Count);
    }

    [Fact]
    public void ItemListSearchesSortsPagesSavesAndDeletes()
    {
        var b = Login();
        string type = NewType(b);
        foreach (var (name, sort) in new[] { ("视力", "5"), ("听力", "4"), ("血压", "3"), ("心率", "2"), ("肺活量", "1") })
            AddItem(b, type, name, sort);
        var p = Items(b, type);
        Assert.Equal(type, p["lblShowMsg"].TextContent);
        // A type name with angle brackets comes back as label text, not as markup.
        Assert.Equal("<B超>", Items(b, "<B超>")["lblShowMsg"].TextContent);
        // The pager's add button answers with a script that opens the item editor in a modal, with
        // an empty id and this type.
        Assert.Contains("ShowModal('../showModal.aspx?url=sys/fieldinfo_edit.aspx?id=~typeid=" + type + "')", b.Post(p, "Pager1_btn_add").Html);

        var found = b.Post(p, "Button1", new() { ["ddl_tj"] = "item_name", ["tb_value"] = "血" });
        Assert.Equal(new[] { "血压" }, Grid(found).Select(g => g.name));

        // A GridView sort arrives as a post-back to gdv with "Sort$column" in __EVENTARGUMENT.
        var sorted = Grid(b.Post(p, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$item" }));
        Assert.Equal(new[] { "r1", "r2", "r3", "r4", "r5", "r6" }, sorted.Select(g => g.item));

        var five = b.Post(p, "Pager1_listRowNum", new() { ["Pager1_listRowNum"] = "5" });
        Assert.Equal(5, Rows(five).Count);
        var second = b.Post(five, "Pager1_btnNextPage");
        // In sort order the six rows are r1, r6 (1), r5 (2), r4 (3), r3 (4) and r2 (5), so a page
        // of five leaves only r2 on page two.
        Assert.Equal(new[] { "r2" }, Grid(second).Select(g => g.item));
        // The page size persists beyond this post-back (see the employee list test), so it is set
        // back to 10 before the whole grid is read again.
        b.Post(second, "Pager1_listRowNum", new() { ["Pager1_listRowNum"] = "10" });

        // names and sort numbers edited in the grid are saved together
        p = Items(b, type);
        var rows = Rows(p);
        string Input(IElement row, int cell) => row.Children[cell].QuerySelector("input[type=text]").GetAttribute("name");
        // rows[0] is r1 and rows[1] is r6 (sort 1). After saving, r6 keeps sort 1 and leads the
        // grid, while r1 moves to the end with sort 9.
        var f = new Dictionary<string, string> { [Input(rows[0], 2)] = "身高", [Input(rows[0], 3)] = "9", [Input(rows[1], 2)] = "肺功能" };
        Assert.Contains("更新成功", b.Post(p, "btn_save", f).Html);
        var grid = Grid(Items(b, type));
        Assert.Equal(("肺功能", "1"), (grid[0].name, grid[0].sort));
        Assert.Equal(("r1", "身高", "9"), (grid[5].item, grid[5].name, grid[5].sort));

        p = Items(b, type);
        // A non-numeric sort number is refused and nothing is stored: the first row still has sort
        // 1.
        Assert.Contains("输入错误", b.Post(p, "btn_save", new() { [Input(Rows(p)[0], 3)] = "abc" }).Html);
        Assert.Equal("1", Grid(Items(b, type))[0].sort);

        p = Items(b, type);
        Assert.Contains("请选择一条记录", b.Post(p, "Pager1_btn_del").Html);
        // Deleting takes the item's hidden id in hd; without it the page only asks for a
        // selection.
        p = b.Post(p, "Pager1_btn_del", new() { ["hd"] = grid[0].id });
        Assert.Contains("删除成功", p.Html);
        Assert.DoesNotContain("肺功能", Grid(Items(b, type)).Select(g => g.name));
    }

    /// <summary>Adds an employee of 本单位 through person_edit; returns the staff number.</summary>
    static string AddEmployee(Browser b, string name)
    {
        var dept = b.Get("aspx/dangan/department.aspx").Doc.QuerySelectorAll("#tvDept a").First(a => a.TextContent == "本单位");
        // The 本单位 link in the department tree carries its numeric deptid in its href.
        string id = Unique("e"), deptId = Regex.Match(dept.GetAttribute("href"), @"deptid=(\d+)").Groups[1].Value;
        var p = b.Get($"aspx/dangan/person_edit.aspx?id=&deptid={deptId}&deptname=x");
        Assert.Contains("保存成功", b.Post(p, "btn_save", new() { ["tb_user_id"] = id, ["tb_user_name"] = name }).Html);
        return id;
    }

    [Fact]
    public void EmployeeListSearchesPagesAndOpensTheirRecords()
    {
        var b = Login();
        Assert.Contains("person_gd.aspx", b.Get("aspx/dangan/frm_check_person.aspx").Html);
        string prefix = Unique("员工");
        var ids = Enumerable.Range(1, 6).Select(i => AddEmployee(b, prefix + i)).ToArray();
        var p = b.Get("aspx/dangan/person_gd.aspx");
        // The admin account does not appear among the employees.
        Assert.DoesNotContain(Rows(p), r => r.Children[0].TextContent == "admin");

        // the page size is shared with the records list beside it
        b.Post(b.Get("aspx/dangan/check_gd.aspx?USERID=" + ids[0]), "Pager1_listRowNum", new() { ["Pager1_listRowNum"] = "5" });
        p = b.Post(b.Get("aspx/dangan/person_gd.aspx"), "bntQuery", new() { ["ddl_tj"] = "user_name", ["tb_value"] = prefix });
        var rows = Rows(p).Concat(Rows(b.Post(p, "Pager1_btnNextPage"))).ToList();
        // Five rows on the first page and six over both pages.
        Assert.Equal(new[] { 5, 6 }, new[] { Rows(p).Count, rows.Count });
        // The rows come in the order the employees were added, prefix1 to prefix6, with the staff
        // number in column 0 and the name in column 1.
        Assert.Equal(ids, rows.Select(r => r.Children[0].TextContent));
        Assert.Equal(prefix + "1", rows[0].Children[1].TextContent);
        Assert.Contains("check_gd.aspx?FromPage=frm_check_person.aspx&USERID=" + ids[0] + "'", rows[0].GetAttribute("onclick"));
    }

    /// <summary>Opens a new check form for the employee, chooses the type and saves it with the item values.</summary>
    static Page SaveNew(Browser b, string user, string type, string date, params string[] values)
    {
        var p = b.Get("aspx/dangan/check_edit.aspx?id=&userid=" + user);
        // Choosing a type is an auto-postback that lays out the item boxes; the save then carries
        // the item values in hd, joined by ';' in box order.
        p = b.Post(p, "ddl_check_type", Form(p, new() { ["ddl_check_type"] = type }));
        return b.Post(p, "btn_save", Form(p, new() { ["tb_check_date"] = date, ["tb_doctor"] = "王医生", ["hd"] = string.Join(";", values) }));
    }

    /// <summary>
    /// Adds up to 17999 days to 1950-01-01, so the dates fall between 1950 and late 1999.
    /// </summary>
    static string RandomDate() => new DateTime(1950, 1, 1).AddDays(Random.Shared.Next(18000)).ToString("yyyy-MM-dd");

    [Fact]
    public void CheckFormLaysOutTheTypesItemsAndSavesAndUpdatesTheRecord()
    {
        var b = Login();
        string name = Unique("员工"), user = AddEmployee(b, name), type = NewType(b), date = RandomDate();
        AddItem(b, type, "甲", "3");
        AddItem(b, type, "乙", "2");

        var p = b.Get("aspx/dangan/check_edit.aspx?id=&userid=" + user);
        Assert.Equal(user, p["tb_user_id"].GetAttribute("value"));
        Assert.Contains(p["ddl_check_type"].QuerySelectorAll("option"), o => o.GetAttribute("value") == type);
        p = b.Post(p, "ddl_check_type", Form(p, new() { ["ddl_check_type"] = type }));
        var trs = p.Doc.QuerySelectorAll("tr").Where(r => r.QuerySelector("input[name=tb]") != null).ToList();
        // Boxes follow sort order, two to a table row: r1 and r3 (乙, sort 2) on the first row and
        // r2 (甲, sort 3) on the second.
        Assert.Equal(new[] { "r1", "r3" }, trs[0].QuerySelectorAll("input[name=tb]").Select(i => i.Id));
        Assert.Equal(new[] { "r2" }, trs[1].QuerySelectorAll("input[name=tb]").Select(i => i.Id));
        Assert.Contains("乙", trs[0].TextContent);

        // With hd "'';v3;v2" read in box order r1, r3, r2, '' leaves r1 empty, r3 gets v3 and r2
        // gets v2, as the assertion after the save confirms.
        Page Save(string d) => b.Post(p, "btn_save", Form(p, new() { ["tb_check_date"] = d, ["hd"] = "'';v3;v2", ["tb_doctor"] = "李医生" }));
        // what the page's gather() writes into hd from the item boxes
        static string Gather(Page q) => string.Join(";", q.Doc.GetElementsByName("tb").Select(i => i.GetAttribute("value") is null or "" ? "''" : i.GetAttribute("value")));
        Assert.Contains("检查日期不能为空", Save("").Html);
        Assert.Contains("请选择正确的日期格式", Save("2001-13-45").Html);
        // A date two days after today is rejected as out of range.
        Assert.Contains("检查日期超出范围", Save(DateTime.Today.AddDays(2).ToString("yyyy-MM-dd")).Html);
        var saved = Save(date);
        Assert.Contains("增加成功", saved.Html);
        // the page shows the record as stored; saved again with a new result, the new record is updated and keeps its items
        Assert.Equal(("", "v3", "v2"), (saved["r1"].GetAttribute("value"), saved["r3"].GetAttribute("value"), saved["r2"].GetAttribute("value")));
        // Posting the saved page again updates the record it now shows, rather than adding
        // another.
        Assert.Contains("更新成功", b.Post(saved, "btn_save", Form(saved, new() { ["hd"] = Gather(saved), ["tb_result"] = "复查" })).Html);

        // 继续添加: a blank form for the same employee
        var more = b.Post(saved, "btn_continue", Form(saved));
        Assert.Equal(user, more["tb_user_id"].GetAttribute("value"));
        // No type is chosen on the blank form, so it has no item boxes.
        Assert.Empty(more.Doc.GetElementsByName("tb"));

        var list = b.Get("aspx/dangan/check_gd.aspx?USERID=" + user);
        var row = Rows(b.Post(list, "Button1", new() { ["ddl_tj"] = "check_type", ["tb_value"] = type })).Single();
        // Column 4 holds the check date and column 6 the result.
        Assert.Equal(date, row.Children[4].TextContent.Trim());

        p = b.Get("aspx/dangan/check_edit.aspx?id=" + Key(row));
        Assert.Equal((date, "v2", "v3", "", "李医生"), (p["tb_check_date"].GetAttribute("value"), p["r2"].GetAttribute("value"), p["r3"].GetAttribute("value"), p["r1"].GetAttribute("value"), p["tb_doctor"].GetAttribute("value")));
        // The apostrophe in "5'10" is stored and shown back unchanged. In box order r1, r3, r2, w3
        // replaces r3's value.
        var updated = b.Post(p, "btn_save", Form(p, new() { ["hd"] = "5'10;w3;v2" }));
        Assert.Contains("更新成功", updated.Html);
        Assert.Contains("更新成功", b.Post(updated, "btn_save", Form(updated, new() { ["hd"] = Gather(updated), ["tb_result"] = "<B超>未见异常" })).Html);
        p = b.Get("aspx/dangan/check_edit.aspx?id=" + Key(row));
        Assert.Equal(("5'10", "v2", "w3", "<B超>未见异常"), (p["r1"].GetAttribute("value"), p["r2"].GetAttribute("value"), p["r3"].GetAttribute("value"), p["tb_result"].TextContent.Trim()));
        Assert.Equal("<B超>未见异常", Rows(b.Post(list, "Button1", new() { ["ddl_tj"] = "check_type", ["tb_value"] = type })).Single().Children[6].TextContent);

        // a form opened for no one finds the employee number for a typed name
        p = b.Get("aspx/dangan/check_edit.aspx?id=&userid=");
        // btn_user_name fills in the staff number that belongs to the typed name.
        Assert.Equal(user, b.Post(p, "btn_user_name", Form(p, new() { ["tb_user_name"] = name }))["tb_user_id"].GetAttribute("value"));
    }

    [Fact]
    public void CheckRecordsAreListedSearchedSortedAndDeleted()
    {
        var b = Login();
        string user = AddEmployee(b, Unique("员工"));
        // Without a USERID the records list asks for a person to be chosen on the left.
        Assert.Contains("请从左边列表选择人员", b.Get("aspx/dangan/check_gd.aspx").Html);

        // d2 falls 1 to 899 days after d1, so the two dates always differ and have a fixed order.
        string type = NewType(b), d1 = RandomDate(), d2 = DateTime.Parse(d1).AddDays(Random.Shared.Next(1, 900)).ToString("yyyy-MM-dd");
        Assert.Contains("增加成功", SaveNew(b, user, type, d1, "a").Html);
        Assert.Contains("增加成功", SaveNew(b, user, type, d2, "b").Html);
        var p = b.Get("aspx/dangan/check_gd.aspx?FromPage=frm_check_person.aspx&USERID=" + user);
        Assert.Equal(user, p["hd_userid"].GetAttribute("value"));

        var byDate = Rows(b.Post(p, "Button1", new() { ["ddl_tj"] = "check_date", ["tb_value"] = d1 }));
        Assert.Contains(byDate, r => r.Children[4].TextContent.Trim() == d1 && r.Children[5].TextContent == type);
        // An empty search value is refused.
        Assert.Contains("请输入条件", b.Post(p, "Button1", new() { ["tb_value"] = "" }).Html);

        p = b.Post(p, "Button1", new() { ["ddl_tj"] = "check_type", ["tb_value"] = type });
        // a new sort column keeps the direction (descending at first); the same column again flips it
        var desc = b.Post(p, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$CHECK_DATE" });
        Assert.Equal(new[] { d2, d1 }, Rows(desc).Select(r => r.Children[4].TextContent.Trim()));
        // Sorting by CHECK_DATE a second time flips the order to ascending.
        Assert.Equal(new[] { d1, d2 }, Rows(b.Post(desc, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$CHECK_DATE" })).Select(r => r.Children[4].TextContent.Trim()));

        Assert.Contains("ShowModal('../showModal.aspx?url=dangan/check_edit.aspx?id=~userid=" + user + "')", b.Post(p, "Pager1_btn_add").Html);
        string id = Key(Rows(p)[0]);
        // Modify needs the record id in hd, and its script carries that id together with the user.
        Assert.Contains("ShowModal('../showModal.aspx?url=dangan/check_edit.aspx?id=" + id + "~userid=" + user + "')", b.Post(p, "Pager1_btn_modify", new() { ["hd"] = id }).Html);
        Assert.Contains("请选择一条记录", b.Post(p, "Pager1_btn_modify").Html);

        var left = b.Post(p, "Pager1_btn_del", new() { ["hd"] = id });
        Assert.Contains("删除成功", left.Html);
        // Of the two records, only the one not deleted remains.
        Assert.Single(Rows(left));
        Assert.DoesNotContain(Rows(left), r => Key(r) == id);
    }
}
