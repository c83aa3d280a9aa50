// 公用脚本：表格选行、模式窗口、菜单与导航栏。

// 标记所点的行，并把它的主键写入隐藏域
function OnRowClick(grid, hidden, key) {
    var tb = document.getElementById(grid);
    var row = window.event ? window.event.currentTarget : null;
    if (tb) for (var i = 0; i < tb.rows.length; i++) tb.rows[i].style.backgroundColor = '';
    if (row && row.style) row.style.backgroundColor = '#C6E2FF';
    var h = document.getElementById(hidden) || document.getElementsByName(hidden)[0];
    if (h) h.value = key;
}

// 在模式窗口中打开 page?id=key，关闭后刷新列表
function OnRowClickRefresh(page, key) {
    ShowModal('../showModal.aspx?url=' + page + '?id=' + key);
}

// 标记所点的行，并在旁边的框架中打开 url
function OnTRClick(grid, hidden, key, url) {
    OnRowClick(grid, hidden, key);
    for (var i = 0; i < parent.frames.length; i++)
        if (parent.frames[i] != window) { parent.frames[i].location = url; break; }
}

// 把勾选的记录的主键以逗号连接写入 tbhSelectID
function chkSelected() {
    var ids = [], boxes = document.getElementsByTagName('input');
    for (var i = 0; i < boxes.length; i++)
        if (boxes[i].type == 'checkbox' && boxes[i].checked && boxes[i].value != 'on') ids.push(boxes[i].value);
    var h = document.getElementById('tbhSelectID');
    if (h) h.value = ids.join(',');
}

// 打开模式窗口；关闭时以它的 returnValue 调用 done，没有 done 时刷新本页
function ShowModal(url, done, width, height) {
    var w = window.open(url, '_blank', 'width=' + (width || 720) + ',height=' + (height || 520) + ',resizable=yes,scrollbars=yes');
    window.modalReturn = function (v) { w.__ret = v; window.__ret = v; };
    var timer = setInterval(function () {
        if (!w || w.closed) {
            clearInterval(timer);
            if (done) done(window.__ret); else window.location.href = window.location.href;
            window.__ret = undefined;
        }
    }, 300);
    return w;
}

// 模式窗口中的页面：window.close() 先把 returnValue 交给打开它的窗口，再关闭整个窗口
if (window.top.opener) {
    var topClose = window.top.close; // window.close is the window's own property, not Window.prototype's
    window.close = function () {
        var op = window.top.opener;
        try { if (op.modalReturn) op.modalReturn(window.returnValue); } catch (e) { }
        window.top.open('', '_self');
        topClose.call(window.top);
    };
}

// 打印按钮：document.execCommand('Print')
(function () {
    var exec = document.execCommand;
    document.execCommand = function (cmd) {
        if (String(cmd).toLowerCase() == 'print') { window.print(); return true; }
        return exec.apply(document, arguments);
    };
})();

// 停用的下拉框：Mono 只写 class="aspNetDisabled"，不写 disabled
document.addEventListener('DOMContentLoaded', function () {
    var s = document.getElementsByTagName('select');
    for (var i = 0; i < s.length; i++) if (/\baspNetDisabled\b/.test(s[i].className)) s[i].disabled = true;
});

// 折叠或展开菜单组
function menu(n) {
    var m = document.getElementById('submenu_' + n);
    if (m) m.style.display = m.style.display == 'none' ? 'block' : 'none';
}

// 导航栏显示“组->项”
function ShowSession(s) {
    var p = String(s).split(',');
    var nav = null, f = window.top.frames; // frames['navigation'] 会取到浏览器的 window.navigation
    for (var i = 0; i < f.length; i++) if (f[i].name == 'navigation') nav = f[i];
    if (nav) nav.location = 'navigation.aspx?sTitle=' + encodeURIComponent(p[0]) + '&sDetail=' + encodeURIComponent(p[1] || '');
}
