/*
 * Drives the department tree and the employee pages through a Browser the way a user would, then
 * checks the HTML the server sends back. Each test logs in and creates its own departments and
 * employees with unique names, so tests can share one database. Tree loads department.aspx. Node
 * reads a node's index path from its onclick and its id from its href, and that index is posted
 * back as tvDept_sel to select the node. The add and modify buttons answer with a ShowModal
 * script, and Modal follows it through showModal.aspx to the page inside its iframe.
 */
using System.Text.RegularExpressions;

namespace Health.Tests;

/// <summary>Departments and employees: frm_dept_person (department.aspx | person_grid.aspx), department_edit,
/// person_edit, the department picker and the Excel export.</summary>
public class DeptPersonTests
{
    /// <summary>
    /// Counter shared by every Uniq call in this class; Interlocked keeps each increment distinct
    /// if calls overlap.
    /// </summary>
    static int n;
    /// <summary>
    /// The counter keeps names distinct within a run, and six hex characters of a fresh Guid keep
    /// them distinct across runs, where the counter starts again at 1; Uniq("部") gives "部1"
    /// followed by those six characters.
    /// </summary>
    static string Uniq(string s) => s + Interlocked.Increment(ref n) + Guid.NewGuid().ToString("N")[..6];

    static Page Tree(Browser b) => b.Get("aspx/dangan/department.aspx");

    /// <summary>The tree node of a department: its index path, its id, its anchor.</summary>
    static (string index, string id, AngleSharp.Dom.IElement a) Node(Page tree, string name)
    {
        // Matches the anchor whose whole text equals the name and takes the first such match. A
        // missing department gives three nulls, so callers can assert that it is gone by checking
        // .a.
        var a = tree.Doc.QuerySelectorAll("#tvDept a").FirstOrDefault(x => x.TextContent == name);
        if (a == null) return (null, null, null);
        // The onclick ends in a quoted index such as '0.2'), and the pattern keeps the digits and
        // dots before the closing "')". The href carries deptid=, whose digits are the department
        // id.
        return (Regex.Match(a.GetAttribute("onclick"), @"'([\d.]+)'\)").Groups[1].Value,
                Regex.Match(a.GetAttribute("href"), @"deptid=(\d+)").Groups[1].Value, a);
    }

    /// <summary>Follows ShowModal('...') of a page as common.js does: showModal.aspx, then the page in its frame.</summary>
    static Page Modal(Browser b, Page from)
    {
        // Only the first ShowModal in the page is followed; on failure the assertion prints the
        // page text, so the server's own message shows up in the test output.
        var m = Regex.Match(from.Html, @"ShowModal\('([^']+)'\)");
        Assert.True(m.Success, "no modal window opened:\n" + from.Text);
        // The ShowModal URL is relative to the page that posted, and the iframe src is relative to
        // showModal.aspx, so each is resolved against its own page.
        var frame = b.Get(m.Groups[1].Value, from.Url);
        return b.Get(frame.Doc.QuerySelector("iframe").GetAttribute("src"), frame.Url);
    }

    /// <summary>Adds a department through department.aspx (under the selected one) and department_edit; returns its id.</summary>
    static string AddDept(Browser b, string name, string parent = null)
    {
        var tree = Tree(b);
        // With no parent, no tvDept_sel is posted, so nothing is selected and the department is
        // added at the top level.
        var edit = Modal(b, b.Post(tree, "btnAdd", parent == null ? null : new() { ["tvDept_sel"] = Node(tree, parent).index }));
        Assert.Contains("保存成功", b.Post(edit, "btnsave", new() { ["tbDeptName"] = name }).Html);
        // The new id appears only in the rebuilt tree, so the tree is loaded again after the save.
        return Node(Tree(b), name).id;
    }

    /// <summary>
    /// An empty id opens the form for a new employee; deptname is escaped because it may hold
    /// non-ASCII text or markup.
    /// </summary>
    static Page PersonForm(Browser b, string id, string deptid = "", string deptname = "") =>
        b.Get($"aspx/dangan/person_edit.aspx?id={id}&deptid={deptid}&deptname={Uri.EscapeDataString(deptname)}");

    /// <summary>
    /// The default blood value names the radio button rb_wd; callers pass rb_a, rb_o or rb_b to
    /// pick a blood type.
    /// </summary>
    static string AddPerson(Browser b, string deptid, string name, string blood = "rb_wd")
    {
        string uid = Uniq("p");
        var saved = b.Post(PersonForm(b, "", deptid), "btn_save", new() { ["tb_user_id"] = uid, ["tb_user_name"] = name, ["blood"] = blood });
        Assert.Contains("保存成功", saved.Html);
        return uid;
    }

    /// <summary>
    /// The list needs a deptname in the query string, so a fixed placeholder "x" is sent.
    /// </summary>
    static Page List(Browser b, string deptid) => b.Get("aspx/dangan/person_grid.aspx?deptid=" + deptid + "&deptname=x");
    /// <summary>
    /// The first grid row is the header, and the third cell of each data row holds the employee's
    /// name.
    /// </summary>
    static string[] Names(Page list) => list.Doc.QuerySelectorAll("#gdv tr").Skip(1).Select(r => r.Children[2].TextContent).ToArray();

    [Fact]
    public void TreeNestsDepartmentsAndListsTheEmployeesOfASubtree()
    {
        var (b, _) = Browser.Login();
        string top = Uniq("部"), sub = Uniq("部");
        string topId = AddDept(b, top), subId = AddDept(b, sub, top);
        string p1 = Uniq("甲"), p2 = Uniq("乙");
        AddPerson(b, topId, p1); AddPerson(b, subId, p2);

        var (_, _, a) = Node(Tree(b), sub);
        // Going up two parents and back one sibling must reach the element that holds the parent's
        // anchor, which is how the test checks that sub is nested under top.
        Assert.Equal(top, a.ParentElement.ParentElement.PreviousElementSibling.QuerySelector("a").TextContent);
        // Tree links open in the frame named person.
        Assert.Equal("person", a.GetAttribute("target"));

        // The href is resolved against the tree's URL. Sub's list shows only its own employee,
        // while top's list also covers its subtree, so the comparison ignores order.
        var list = b.Get(a.GetAttribute("href"), Tree(b).Url);
        Assert.Equal(new[] { p2 }, Names(list));
        Assert.Equal(new[] { p1, p2 }.OrderBy(x => x), Names(List(b, topId)).OrderBy(x => x));
    }

    [Fact]
    public void DepartmentsAreAddedModifiedAndDeletedWithTheirEmployees()
    {
        var (b, _) = Browser.Login();
        string top = Uniq("部"), sub = Uniq("部"), moved = Uniq("部");
        AddDept(b, top);
        string subId = AddDept(b, sub, top);
        string uid = AddPerson(b, subId, Uniq("丙"));

        // a name that exists is refused
        var edit = Modal(b, b.Post(Tree(b), "btnAdd"));
        // Saving a new department under a name that already exists must fail with the duplicate
        // message.
        Assert.Contains("该部门已存在", b.Post(edit, "btnsave", new() { ["tbDeptName"] = top }).Html);

        // modify: the form shows the name and the parent; a cleared parent moves it to the top
        var tree = Tree(b);
        edit = Modal(b, b.Post(tree, "btnModify", new() { ["tvDept_sel"] = Node(tree, sub).index }));
        Assert.Equal(sub, edit["tbDeptName"].GetAttribute("value"));
        Assert.Equal(top, edit["tb_updept"].GetAttribute("value"));
        // Posting an empty hd_dept_id clears the parent, so the renamed department moves to the
        // top level; its index then has no dot.
        Assert.Contains("保存成功", b.Post(edit, "btnsave", new() { ["tbDeptName"] = moved, ["hd_dept_id"] = "" }).Html);
        tree = Tree(b);
        Assert.Null(Node(tree, sub).a);
        Assert.DoesNotContain(".", Node(tree, moved).index);

        // modify and delete need a selection; delete takes the sub-departments and their employees
        Assert.Contains("请选择一个部门", b.Post(tree, "btnModify").Html);
        Assert.Contains("请选择一个部门", b.Post(tree, "btnDelete").Html);
        string child = Uniq("部");
        AddDept(b, child, moved);
        tree = Tree(b);
        // Deleting moved must also remove the child department added under it and the employee
        // saved in the original sub.
        Assert.Contains("删除成功", b.Post(tree, "btnDelete", new() { ["tvDept_sel"] = Node(tree, moved).index }).Html);
        tree = Tree(b);
        Assert.Null(Node(tree, moved).a);
        Assert.Null(Node(tree, child).a);
        // The deleted employee's form comes back with no number; a missing value attribute counts
        // as empty.
        Assert.Equal("", PersonForm(b, uid)["tb_user_id"].GetAttribute("value") ?? "");
    }

    [Fact]
    public void PickerReturnsTheChosenDepartment()
    {
        var (b, _) = Browser.Login();
        // The apostrophe forces the picker to escape the name inside its quoted script.
        string name = Uniq("O'部");
        string id = AddDept(b, name);
        var picker = b.Get("aspx/sys/department_tree.aspx");
        var a = picker.Doc.QuerySelectorAll("#tvDepart a").First(x => x.TextContent == name);
        // The picker uses its own tree, tvDepart, and Button1, but the onclick index is read the
        // same way Node reads it.
        var done = b.Post(picker, "Button1", new() { ["tvDepart_sel"] = Regex.Match(a.GetAttribute("onclick"), @"'([\d.]+)'\)").Groups[1].Value });
        // The name group accepts backslash escapes inside the quotes, and Regex.Unescape turns an
        // escaped \' back into ', so the name can be compared to the one that was saved.
        var ret = Regex.Match(done.Html, @"ret\.ID='(\d*)';ret\.Name='((?:[^'\\]|\\.)*)';");
        Assert.Equal((id, name), (ret.Groups[1].Value, Regex.Unescape(ret.Groups[2].Value)));
        // Cancel must return an empty id and an empty name.
        Assert.Contains("ret.ID='';ret.Name=''", b.Post(picker, "btn_cancel").Html);
    }

    [Fact]
    public void EmployeeListSearchesSortsPagesDeletesAndExports()
    {
        var (b, _) = Browser.Login();
        string dept = Uniq("部");
        string deptId = AddDept(b, dept);
        var names = Enumerable.Range(1, 6).Select(i => "员工" + i + Uniq("")).ToArray();
        // Only the first employee gets blood type A and the rest get O, so searching blood for "A"
        // must return only names[0].
        var ids = names.Select((x, i) => AddPerson(b, deptId, x, i == 0 ? "rb_a" : "rb_o")).ToArray();
        var list = List(b, deptId);
        Assert.Equal(6, Names(list).Length);

        var found = b.Post(list, "bntQuery", new() { ["ddl_tj"] = "blood", ["tb_value"] = "A" });
        Assert.Equal(new[] { names[0] }, Names(found));
        // Searching by department name must return all six employees.
        found = b.Post(list, "bntQuery", new() { ["ddl_tj"] = "dept", ["tb_value"] = dept });
        Assert.Equal(6, Names(found).Length);

        // A grid sort postback sends "Sort$<column header>". The first sort is descending and
        // marks the header with ▼, and the same postback again sorts ascending; names are compared
        // ordinally.
        var sorted = b.Post(list, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$员工姓名" });
        Assert.Equal(names.OrderByDescending(x => x, StringComparer.Ordinal), Names(sorted));
        Assert.Contains("员工姓名▼", sorted.Text);
        sorted = b.Post(sorted, "gdv", new() { ["__EVENTARGUMENT"] = "Sort$员工姓名" });
        Assert.Equal(names.OrderBy(x => x, StringComparer.Ordinal), Names(sorted));

        // With five rows per page, six employees fill page one with 5 and leave 1 for the next
        // page.
        var page1 = b.Post(list, "Pager1_listRowNum", new() { ["Pager1_listRowNum"] = "5" });
        Assert.Equal(5, Names(page1).Length);
        Assert.Single(Names(b.Post(page1, "Pager1_btnNextPage")));

        // A department name holding markup must come back as literal label text, which shows the
        // page encodes it.
        Assert.Equal("<B超>室", b.Get($"aspx/dangan/person_grid.aspx?deptid={deptId}&deptname={Uri.EscapeDataString("<B超>室")}")["lb"].TextContent);

        var export = b.Post(list, "btn_out");
        Assert.Contains("人员健康信息", export.Text);
        // The export title from Tit is shown as literal text in lblTit.
        Assert.Equal("<B超>表", b.Get("aspx/ExpExcel.aspx?Tit=" + Uri.EscapeDataString("<B超>表"))["lblTit"].TextContent);
        Assert.Contains(names[5], export.Text);
        var xls = b.Raw("aspx/ExpExcel.aspx?Tit=x");
        Assert.Equal("application/vnd.ms-excel", xls.Content.Headers.ContentType.MediaType);
        // Some responses give Content-Disposition as a content header and others only as a raw
        // header, so both are checked.
        Assert.Contains("attachment", xls.Content.Headers.ContentDisposition?.ToString() ?? string.Join(";", xls.Headers.GetValues("Content-Disposition")));

        // The add URL uses ~ where & would go, so the whole page URL passes through ShowModal as
        // one url argument.
        Assert.Contains("dangan/person_edit.aspx?id=~deptid=" + deptId, b.Post(list, "Pager1_btn_add").Html);
        // hd carries the selected employee's id; with no hd, modify and delete ask for a
        // selection.
        Assert.Contains("dangan/person_edit.aspx?id=" + ids[1], b.Post(list, "Pager1_btn_modify", new() { ["hd"] = ids[1] }).Html);
        Assert.Contains("请选择一条记录", b.Post(list, "Pager1_btn_modify").Html);
        Assert.Contains("请选择一条记录", b.Post(list, "Pager1_btn_del").Html);

        // tbhSelectID takes comma-separated ids, so the first two employees are deleted and the
        // other four remain.
        var left = b.Post(list, "Pager1_btn_del", new() { ["tbhSelectID"] = ids[0] + "," + ids[1] });
        Assert.Contains("删除成功", left.Html);
        Assert.Equal(names.Skip(2).OrderBy(x => x), Names(left).OrderBy(x => x));
    }

    [Fact]
    public void EmployeeFormAddsModifiesContinuesAndShowsThePassword()
    {
        var (b, _) = Browser.Login();
        string dept = Uniq("部");
        string deptId = AddDept(b, dept);
        var form = PersonForm(b, "", deptId, dept);
        Assert.Equal(dept, form["tb_dept"].GetAttribute("value"));
        string uid = Uniq("p"), name = Uniq("丁");
        var saved = b.Post(form, "btn_save", new() { ["tb_user_id"] = uid, ["tb_user_name"] = name, ["tb_password"] = "pw" + uid, ["sex"] = "rb_woman", ["blood"] = "rb_b" });
        Assert.Contains("保存成功", saved.Html);
        // A second save from the saved page must update the same employee; name += "一" records the
        // new name for the checks further down.
        saved = b.Post(saved, "btn_save", new() { ["tb_user_name"] = name += "一", ["tb_password"] = "pw" + uid });
        Assert.Contains("保存成功", saved.Html);

        // Continue must clear the number for the next entry and keep the department.
        var next = b.Post(saved, "btn_continue");
        Assert.Equal("", next["tb_user_id"].GetAttribute("value") ?? "");
        Assert.Equal(dept, next["tb_dept"].GetAttribute("value"));

        var edit = PersonForm(b, uid);
        Assert.Equal(name, edit["tb_user_name"].GetAttribute("value"));
        Assert.True(edit["rb_woman"].HasAttribute("checked") && edit["rb_b"].HasAttribute("checked"));
        // The password stays masked until btn_pwd turns the field to plain text and shows the
        // stored value.
        Assert.Equal("password", edit["tb_password"].GetAttribute("type"));
        var clear = b.Post(edit, "btn_pwd");
        Assert.Equal("text", clear["tb_password"].GetAttribute("type"));
        Assert.Equal("pw" + uid, clear["tb_password"].GetAttribute("value"));

        // This posts from edit, not from clear, so the password field keeps its masked form.
        Assert.Contains("保存成功", b.Post(edit, "btn_save", new() { ["tb_user_name"] = name + "改" }).Html);
        Assert.Equal(name + "改", PersonForm(b, uid)["tb_user_name"].GetAttribute("value"));

        // after a new number is saved, the next save still updates the same employee
        string uid2 = Uniq("p");
        // After the number is changed, the saved page must keep pointing at the same employee, and
        // the next save must update that employee under uid2.
        var renumbered = b.Post(edit, "btn_save", new() { ["tb_user_id"] = uid2 });
        Assert.Contains("保存成功", b.Post(renumbered, "btn_save", new() { ["tb_user_name"] = name + "再改" }).Html);
        Assert.Equal(name + "再改", PersonForm(b, uid2)["tb_user_name"].GetAttribute("value"));
    }

    [Fact]
    public void EmployeeFormRefusesEmptyFieldsAndAnExistingNumber()
    {
        var (b, _) = Browser.Login();
        string deptId = AddDept(b, Uniq("部"));
        string uid = AddPerson(b, deptId, Uniq("戊"));
        var form = PersonForm(b, "", deptId);
        // Each post leaves out one required field: number, name, then department with hd_dept
        // cleared; the last post reuses an existing number.
        Assert.Contains("员工编号不能为空", b.Post(form, "btn_save", new() { ["tb_user_name"] = "x" }).Html);
        Assert.Contains("员工姓名不能为空", b.Post(form, "btn_save", new() { ["tb_user_id"] = Uniq("p") }).Html);
        Assert.Contains("部门不能为空", b.Post(form, "btn_save", new() { ["tb_user_id"] = Uniq("p"), ["tb_user_name"] = "x", ["hd_dept"] = "" }).Html);
        Assert.Contains("员工编号已存在", b.Post(form, "btn_save", new() { ["tb_user_id"] = uid, ["tb_user_name"] = "x" }).Html);
    }
}
