/*
 * Fills tvMenu with a fixed root node and one child per role type read from t_system_baseinfo in
 * sort_id order. The type query value is kept in ViewState and used as the tree's link target.
 * When it is user, each role node links to roleusers.aspx with the role's id and URL-encoded name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls;
using TreeNode = Microsoft.Web.UI.WebControls.TreeNode;

namespace health.aspx.sys
{
	/// <summary>
	/// rolelist 的摘要说明。
	/// </summary>
	public class rolelist : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected Microsoft.Web.UI.WebControls.TreeView tvMenu;
		public string sid="";
		public string id="";
		public string sql="";
		public string msg;
		public string url;
		csqlcon con=new csqlcon();
		public string type
		{
			get
			{
				object o=ViewState["type"];
				// A missing type reads as an empty string, which leaves the role nodes without
				// links.
				if (o==null) return "";
				return ViewState["type"].ToString();
			}
			set
			{
				ViewState["type"]=value;
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack) 
			{
				type=Request.Params["type"];
				//添加树型
				tvMenu.Nodes.Clear();
				tvMenu.Target=type;
				BuildTree("角色列表",null);
			}
		}
		#region "代码"
		private void BuildTree(string name,TreeNode pNode)
		{
			string sid;
			string sname;
			string sdes;
			TreeNode mynode=new TreeNode();
			mynode.Text=name;
			mynode.NodeData=name;
			// Page_Load calls this with a null parent, so the root goes straight into tvMenu and
			// the roles hang under it, expanded. A non-null parent would make the roles siblings
			// of the root, collapsed.
			if(pNode==null)
				tvMenu.Nodes.Add(mynode);
			else
				pNode.Nodes.Add(mynode);

			mynode.Expanded=true;

			string sql="select id,info_name,info_desc from t_system_baseinfo where info_type='角色类型' order by sort_id";
			DataSet ds=con.getdataset(sql);
			DataRow[] item=ds.Tables[0].Select();
			foreach(DataRow dr in item) 
			{
				sname=dr["info_name"].ToString();
				sdes=dr["info_desc"].ToString();

				sid=dr["id"].ToString();
				TreeNode node = new TreeNode();
				// info_desc becomes a mouseover title through markup in the node text.
				node.Text="<span onmouseover=javascript:title='"+sdes+"'>"+sname+"</span>";
				node.NodeData=sname;
				if(pNode==null) 
				{
					mynode.Nodes.Add(node);
					node.Expanded=true;
				}
				else 
				{
					pNode.Nodes.Add(node);
					node.Expanded=false;
				}
				if (type=="user")
				{
					node.NavigateUrl = "roleusers.aspx?id="+sid+"&name="+ HttpUtility.UrlEncode(sname);
				}
			}
		}
		#endregion
	}
}
