// Stand-in for the IE Web Controls TreeView (Microsoft.Web.UI.WebControls), which no package
// registry serves: only the members the program calls. The nodes are kept in view state; a click on
// a node marks it in the browser, stores its index path in a hidden field and follows its
// NavigateUrl into Target; the next post-back raises SelectedIndexChange before the button's click.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Web.UI.WebControls
{
    public delegate void SelectEventHandler(object sender, TreeViewSelectEventArgs e);

    public class TreeViewSelectEventArgs : EventArgs
    {
        public string OldNode, NewNode;
        public TreeViewSelectEventArgs(string oldNode, string newNode) { OldNode = oldNode; NewNode = newNode; }
    }

    public class TreeNode
    {
        public string Text = "", NodeData = "", NavigateUrl = "", ImageUrl = "";
        public bool Expanded;
        internal TreeNode Parent;
        internal TreeNodeCollection Owner;
        public TreeNodeCollection Nodes;
        public TreeNode() { Nodes = new TreeNodeCollection(this); }

        /// <summary>Index path from the root, e.g. "0.2".</summary>
        public string GetNodeIndex()
        {
            string i = Owner == null ? "0" : Owner.IndexOf(this).ToString();
            return Parent == null ? i : Parent.GetNodeIndex() + "." + i;
        }

        internal object Save()
        {
            var kids = new ArrayList();
            foreach (TreeNode n in Nodes) kids.Add(n.Save());
            return new object[] { Text, NodeData, NavigateUrl, ImageUrl, Expanded, kids };
        }

        internal static TreeNode Load(object state)
        {
            var a = (object[])state;
            var n = new TreeNode { Text = (string)a[0], NodeData = (string)a[1], NavigateUrl = (string)a[2], ImageUrl = (string)a[3], Expanded = (bool)a[4] };
            foreach (object k in (ArrayList)a[5]) n.Nodes.Add(Load(k));
            return n;
        }
    }

    public class TreeNodeCollection : IEnumerable
    {
        readonly ArrayList list = new ArrayList();
        readonly TreeNode parent;
        internal TreeNodeCollection(TreeNode parent) { this.parent = parent; }
        public int Count { get { return list.Count; } }
        public TreeNode this[int i] { get { return (TreeNode)list[i]; } }
        public void Add(TreeNode node) { node.Parent = parent; node.Owner = this; list.Add(node); }
        public void Clear() { list.Clear(); }
        public int IndexOf(TreeNode node) { return list.IndexOf(node); }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public class TreeView : WebControl, IPostBackDataHandler
    {
        public TreeNodeCollection Nodes = new TreeNodeCollection(null);
        public event SelectEventHandler SelectedIndexChange;
        string oldIndex;

        public TreeView() : base(HtmlTextWriterTag.Div) { }

        public string Target
        {
            get { return (string)ViewState["Target"] ?? ""; }
            set { ViewState["Target"] = value; }
        }

        public string SelectedNodeIndex
        {
            get { return (string)ViewState["SelectedNodeIndex"] ?? ""; }
            set { ViewState["SelectedNodeIndex"] = value; }
        }

        public TreeNode GetNodeFromIndex(string index)
        {
            TreeNodeCollection nodes = Nodes;
            TreeNode node = null;
            foreach (string part in index.Split('.'))
            {
                int i = int.Parse(part);
                if (i >= nodes.Count) return null;
                node = nodes[i];
                nodes = node.Nodes;
            }
            return node;
        }

        protected override object SaveViewState()
        {
            var nodes = new ArrayList();
            foreach (TreeNode n in Nodes) nodes.Add(n.Save());
            return new Pair(base.SaveViewState(), nodes);
        }

        protected override void LoadViewState(object state)
        {
            var p = (Pair)state;
            base.LoadViewState(p.First);
            Nodes.Clear();
            foreach (object n in (ArrayList)p.Second) Nodes.Add(TreeNode.Load(n));
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string value = postCollection[postDataKey];
            if (value == null || value == SelectedNodeIndex) return false;
            oldIndex = SelectedNodeIndex;
            SelectedNodeIndex = value;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChange != null) SelectedIndexChange(this, new TreeViewSelectEventArgs(oldIndex, SelectedNodeIndex));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptBlock(typeof(TreeView), "tree",
                "<style>.tv a{color:#000;text-decoration:none;padding:1px 3px} .tv a.sel{background:#316ac5;color:#fff} .tv span.tg{cursor:pointer;display:inline-block;width:12px;font-family:monospace}</style>" +
                "<script type='text/javascript'>function tvSelect(a,id,idx){var as=document.getElementById(id).getElementsByTagName('a');for(var i=0;i<as.length;i++)as[i].className='';a.className='sel';document.getElementById(id+'_sel').value=idx;}" +
                "function tvToggle(s){var d=s.parentNode.nextSibling;var open=d.style.display=='none';d.style.display=open?'':'none';s.innerHTML=open?'-':'+';}</script>");
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "tv");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type='hidden' id='" + ClientID + "_sel' name='" + UniqueID + "' value='" + HttpUtility.HtmlAttributeEncode(SelectedNodeIndex) + "' />");
            var sb = new StringBuilder();
            RenderNodes(sb, Nodes);
            writer.Write(sb.ToString());
        }

        void RenderNodes(StringBuilder sb, TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                string idx = n.GetNodeIndex();
                bool open = n.Expanded;
                sb.Append("<div>");
                // Expanding or collapsing only changes the display in the browser, and Expanded is
                // never posted back. The next render therefore shows the server's Expanded values,
                // whereas the IE Web Controls TreeView keeps expand state across post-backs and
                // raises Expand and Collapse events.
                if (n.Nodes.Count > 0) sb.Append("<span class='tg' onclick='tvToggle(this)'>" + (open ? "-" : "+") + "</span>");
                else sb.Append("<span class='tg'></span>");
                if (n.ImageUrl != "") sb.Append("<img src='" + HttpUtility.HtmlAttributeEncode(ResolveUrl(n.ImageUrl)) + "' alt='' /> ");
                string href = n.NavigateUrl == "" ? "javascript:void(0)" : n.NavigateUrl;
                sb.Append("<a href='" + HttpUtility.HtmlAttributeEncode(href) + "'");
                if (n.NavigateUrl != "" && Target != "") sb.Append(" target='" + HttpUtility.HtmlAttributeEncode(Target) + "'");
                if (idx == SelectedNodeIndex) sb.Append(" class='sel'");
                sb.Append(" onclick=\"tvSelect(this,'" + ClientID + "','" + idx + "')\">" + n.Text + "</a></div>");
                sb.Append("<div style='margin-left:16px" + (open ? "" : ";display:none") + "'>");
                RenderNodes(sb, n.Nodes);
                sb.Append("</div>");
            }
        }
    }
}
