/*
 * Drives the system pages for roles, base types and entries, registration, and backup and restore
 * through a Browser logged in with its default account. Names are made unique by Unique. Most
 * steps post a form and check either the alert script in the returned HTML or the rows of a grid.
 * BackupTests is placed in a collection with parallelization disabled, because the restore brings
 * the database back to the backup, which also removes anything added after it.
 */
using System.Text.RegularExpressions;

namespace Health.Tests;

public class SystemTests
{
    /// <summary>
    /// Shared by every Unique call; Interlocked keeps the numbers distinct across parallel tests.
    /// </summary>
    static int counter;
    /// <summary>
    /// The counter plus six hex characters of a new Guid keeps names apart from earlier runs
    /// against the same database.
    /// </summary>
    static string Unique(string prefix) => prefix + Interlocked.Increment(ref counter) + Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Type names go into query strings escaped, since they hold non-ASCII text.
    /// </summary>
    static string Esc(string s) => Uri.EscapeDataString(s);

    static (Browser, Page) Open(string path)
    {
        var (b, _) = Browser.Login();
        return (b, b.Get(path));
    }

    /// <summary>
    /// Skips the header row and returns the trimmed text of cell col in each row, or null for a row
    /// that has fewer cells.
    /// </summary>
    static string[] Names(Page p, string grid, int col = 1) =>
        p.Doc.QuerySelectorAll("#" + grid + " tr").Skip(1).Select(r => r.Children.ElementAtOrDefault(col)?.TextContent.Trim()).ToArray();

    /// <summary>Adds an entry through baseinfo_modify and returns its id, read from its row in baseinfo.aspx.</summary>
    static string AddEntry(Browser b, string type, string name, string desc = "")
    {
        var p = b.Get("aspx/sys/baseinfo_modify.aspx?typeid=" + Esc(type));
        p = b.Post(p, "bnt_Save", new() { ["tb_info_name"] = name, ["tb_info_desc"] = desc });
        Assert.Contains("alert('保存成功!')", p.Html);
        var list = b.Get("aspx/sys/baseinfo.aspx?typeId=" + Esc(type));
        // Single fails when the name is in no row or in more than one.
        var row = list.Doc.QuerySelectorAll("#gdv tr").Single(r => r.Children[1].TextContent == name);
        // The id is the number passed with 'hd' in the row's onclick handler.
        return Regex.Match(row.GetAttribute("onclick"), @"'hd','(\d+)'").Groups[1].Value;
    }

    [Fact]
    public void RoleMembersAreAddedAndRemoved()
    {
        var (b, _) = Browser.Login();
        string role = Unique("角色"), desc = Unique("说明");
        // A role is an entry of the base type "角色类型", which the role tree lists.
        string id = AddEntry(b, "角色类型", role, desc);

        var list = b.Get("aspx/sys/rolelist.aspx?type=user");
        var link = list.Doc.QuerySelectorAll("#tvMenu a").Single(a => a.TextContent == role);
        Assert.Equal("user", link.GetAttribute("target"));
        // The description is carried in a title attribute inside the link's markup.
        Assert.Contains("title='" + desc + "'", link.InnerHtml);
        var p = b.Get(link.GetAttribute("href"), list.Url);
        Assert.Contains("roleusers.aspx?id=" + id, p.Url.ToString());
        Assert.Equal(role, p["lblGroupName"].TextContent);
        // A name passed in the query string is shown as text, so the markup characters come back
        // literally.
        Assert.Equal("<B超>组", b.Get("aspx/sys/roleusers.aspx?id=" + id + "&name=" + Esc("<B超>组"))["lblGroupName"].TextContent);
        Assert.Empty(Names(p, "gv_groupuser"));

        p = b.Post(p, "btnQuery", new() { ["dropListChoosing"] = "p.user_id", ["txtChoosing"] = "admin" });
        Assert.Contains("admin", Names(p, "gv_otheruser"));
        // Sorting by name marks the header with an arrow.
        p = b.Post(p, "gv_otheruser", new() { ["__EVENTARGUMENT"] = "Sort$user_name" });
        Assert.Matches("姓名[▲▼]", p["gv_otheruser"].TextContent);
        // An empty selection is refused with an alert.
        p = b.Post(p, "btnAdd", new() { ["tbhSelectID"] = "" });
        Assert.Contains("alert('请选择人员!')", p.Html);

        p = b.Post(p, "btnAdd", new() { ["tbhSelectID"] = "admin" });
        Assert.Contains("alert('操作成功!')", p.Html);
        Assert.Equal(new[] { "admin" }, Names(p, "gv_groupuser"));
        // A member moves from the other-users grid to the group grid, and deleting moves him back.
        Assert.DoesNotContain("admin", Names(p, "gv_otheruser"));

        p = b.Post(p, "btnDelete", new() { ["hdnRecentKey"] = "" });
        Assert.Contains("alert('请选择人员!')", p.Html);
        p = b.Post(p, "btnDelete", new() { ["hdnRecentKey"] = "admin" });
        Assert.Contains("alert('删除成功!')", p.Html);
        Assert.Empty(Names(p, "gv_groupuser"));
        Assert.Contains("admin", Names(p, "gv_otheruser"));
    }

    /// <summary>
    /// Returns the node's value path from its onclick, for example "0.3"; posting it as tvBase
    /// selects that node.
    /// </summary>
    static string NodeIndex(Page p, string text)
    {
        var a = p.Doc.QuerySelectorAll("#tvBase a").Single(x => x.TextContent == text);
        return Regex.Match(a.GetAttribute("onclick"), @"'tvBase','([\d.]+)'").Groups[1].Value;
    }

    [Fact]
    public void BaseTypesAreAddedRenamedAndDeleted()
    {
        var (b, p) = Open("aspx/sys/info_type.aspx");
        string type = Unique("类型"), renamed = Unique("改名");
        p = b.Post(p, "btn_add", new() { ["tb_info_type"] = type });
        Assert.Contains("alert('保存成功!')", p.Html);
        var link = p.Doc.QuerySelectorAll("#tvBase a").Single(a => a.TextContent == type);
        Assert.Equal("baseinfo", link.GetAttribute("target"));
        // The link carries the type name unescaped.
        Assert.Equal("baseinfo.aspx?typeId=" + type, link.GetAttribute("href"));
        Assert.Empty(Names(b.Get("aspx/sys/baseinfo.aspx?typeId=" + Esc(type)), "gdv"));
        p = b.Post(p, "btn_add", new() { ["tb_info_type"] = type });
        // Adding the same type a second time is refused.
        Assert.Contains("alert('该类型已经存在!')", p.Html);
        // Renaming needs a selected node; an empty tvBase gives the alert.
        Assert.Contains("alert('请选择一个类型!')", b.Post(p, "btn_save", new() { ["tvBase"] = "", ["tb_info_type"] = renamed }).Html);

        p = b.Post(p, "btn_save", new() { ["tvBase"] = NodeIndex(p, type), ["tb_info_type"] = renamed });
        Assert.Contains("alert('修改成功!')", p.Html);
        p = b.Get("aspx/sys/info_type.aspx");
        // After renaming, the old name is gone from a freshly loaded tree.
        Assert.DoesNotContain(p.Doc.QuerySelectorAll("#tvBase a"), a => a.TextContent == type);

        p = b.Post(p, "btnDelete", new() { ["tvBase"] = NodeIndex(p, renamed) });
        Assert.Contains("alert('删除成功!')", p.Html);
        p = b.Get("aspx/sys/info_type.aspx");
        Assert.DoesNotContain(p.Doc.QuerySelectorAll("#tvBase a"), a => a.TextContent == renamed);

        string role = NodeIndex(p, "角色类型");
        p = b.Post(p, "btn_save", new() { ["tvBase"] = role, ["tb_info_type"] = renamed });
        // The built-in role type cannot be renamed or deleted, and it stays in the tree exactly
        // once.
        Assert.Contains("alert('该类型由系统定义，不能修改!')", p.Html);
        p = b.Post(p, "btnDelete", new() { ["tvBase"] = role });
        Assert.Contains("alert('该类型由系统定义，不能删除!')", p.Html);
        Assert.Single(b.Get("aspx/sys/info_type.aspx").Doc.QuerySelectorAll("#tvBase a"), a => a.TextContent == "角色类型");
    }

    [Fact]
    public void BaseInfoEntriesAreAddedModifiedSearchedAndDeleted()
    {
        var (b, _) = Browser.Login();
        string type = Unique("类型"), name = Unique("名称"), other = Unique("其他"), third = Unique("再存");
        // Without typeid the page refuses to save; with it, an empty name is refused.
        var p = b.Get("aspx/sys/baseinfo_modify.aspx");
        p = b.Post(p, "bnt_Save", new() { ["tb_info_name"] = name });
        Assert.Contains("alert('请输入信息类型!')", p.Html);
        p = b.Get("aspx/sys/baseinfo_modify.aspx?typeid=" + Esc(type));
        p = b.Post(p, "bnt_Save", new() { ["tb_info_name"] = "" });
        Assert.Contains("alert('请输入信息值!')", p.Html);

        string id = AddEntry(b, type, name);
        AddEntry(b, type, other);
        // a new entry saved again on its page: the second save updates it
        p = b.Post(b.Get("aspx/sys/baseinfo_modify.aspx?typeid=" + Esc(type)), "bnt_Save", new() { ["tb_info_name"] = third });
        // The second post on the same page updates the entry, so the list later holds third plus
        // "改" but not third.
        Assert.Contains("alert('保存成功!')", b.Post(p, "bnt_Save", new() { ["tb_info_name"] = third + "改" }).Html);
        p = b.Get("aspx/sys/baseinfo_modify.aspx?typeid=" + Esc(type));
        p = b.Post(p, "bnt_Save", new() { ["tb_info_name"] = name });
        // A name already used in the type is refused.
        Assert.Contains("alert('该名称已存在！')", p.Html);

        var list = b.Get("aspx/sys/baseinfo.aspx?typeId=" + Esc(type));
        Assert.Equal(type, list["lblShowMsg"].TextContent);
        p = b.Post(list, "Pager1_btn_add");
        // The pager buttons answer with a ShowModal script whose inner URL carries the type for
        // adding, or the id from hd for modifying.
        Assert.Contains("ShowModal('../showModal.aspx?url=sys/baseinfo_modify.aspx?typeid=" + type + "')", p.Html);
        p = b.Post(list, "Pager1_btn_modify", new() { ["hd"] = id });
        Assert.Contains("ShowModal('../showModal.aspx?url=sys/baseinfo_modify.aspx?id=" + id + "')", p.Html);

        p = b.Get("aspx/sys/baseinfo_modify.aspx?id=" + id);
        Assert.Equal(name, p["tb_info_name"].GetAttribute("value"));
        // Only the description is changed; the name posts back from its field.
        p = b.Post(p, "bnt_Save", new() { ["tb_info_desc"] = "改过的描述" });
        Assert.Contains("alert('保存成功!')", p.Html);

        // Searches with name[2..], a substring that drops the first two characters.
        p = b.Post(list, "Button1", new() { ["ddl_tj"] = "info_name", ["tb_value"] = name[2..] });
        Assert.Equal(new[] { name }, Names(p, "gdv"));
        Assert.Equal("改过的描述", Names(p, "gdv", 2)[0]);

        p = b.Post(p, "Pager1_btn_del", new() { ["hd"] = id });
        Assert.Contains("alert('删除成功!')", p.Html);
        // After the delete, only the other two entries remain.
        Assert.Equal(new[] { other, third + "改" }.Order(), Names(b.Get("aspx/sys/baseinfo.aspx?typeId=" + Esc(type)), "gdv").Order());
    }

    [Fact]
    public void RegistrationShowsTheMachineCodeAndRefusesBadInput()
    {
        var (b, p) = Open("aspx/sys/notice.aspx");
        p = b.Post(p, "btn_jq");
        // The machine code is twelve hex characters.
        Assert.Matches("^[0-9A-Fa-f]{12}$", p["tb_jq"].GetAttribute("value"));

        p = b.Post(p, "btn_register", new() { ["tb_custom"] = "", ["tb_sn"] = "123" });
        Assert.Contains("alert('单位名称不能空!')", p.Html);
        p = b.Post(p, "btn_register", new() { ["tb_custom"] = "某单位", ["tb_sn"] = "" });
        Assert.Contains("alert('注册号不能空!')", p.Html);
        p = b.Post(p, "btn_register", new() { ["tb_custom"] = "某单位", ["tb_sn"] = "0123456789ABCDEF" });
        Assert.Contains("alert('注册号不正确!')", p.Html);
        // A rejected serial number is not kept on the page.
        Assert.DoesNotContain("0123456789ABCDEF", Open("aspx/sys/notice.aspx").Item2["tb_sn"].GetAttribute("value") ?? "");
    }
}

[CollectionDefinition("restore", DisableParallelization = true)]
public class RestoreCollection { }

/// <summary>Restore replaces the whole database, so it runs alone, after the parallel tests.</summary>
[Collection("restore")]
public class BackupTests
{
    [Fact]
    public void DatabaseIsBackedUpRestoredAndTheFileDeleted()
    {
        var (b, _) = Browser.Login();
        var p = b.Get("aspx/sys/backup.aspx");
        // The backup button's confirmation warns about overwriting.
        Assert.Contains("覆盖", p["backupButton"].GetAttribute("onclick"));
        string name = "t" + Guid.NewGuid().ToString("N")[..8];
        p = b.Post(p, "backupButton", new() { ["pathTextBox"] = name });
        Assert.Contains("备份成功", p["infoLabel"].TextContent);
        // The backup file is listed as the given name plus ".bak".
        Assert.Contains(name + ".bak", p["grdSQ"].TextContent);

        var types = b.Get("aspx/sys/info_type.aspx");
        b.Post(types, "btn_add", new() { ["tb_info_type"] = name });
        Assert.Contains(name, b.Get("aspx/sys/info_type.aspx")["tvBase"].TextContent);

        p = b.Post(p, "restoreButton", new() { ["pathTextBox"] = name });
        Assert.Contains("恢复成功", p["infoLabel"].TextContent);
        // A type added after the backup is gone once that backup is restored.
        Assert.DoesNotContain(name, b.Get("aspx/sys/info_type.aspx")["tvBase"].TextContent);

        p = b.Post(p, "Pager1_btn_del", new() { ["pathTextBox"] = "" });
        // Deleting with no name gives a message and leaves the list as it was.
        Assert.Contains("请选择一条记录!", p["infoLabel"].TextContent);
        p = b.Post(p, "Pager1_btn_del", new() { ["pathTextBox"] = name });
        Assert.DoesNotContain(name + ".bak", p["grdSQ"].TextContent);
    }
}
