/*
 * Maintains the list of check types, which exist only as distinct type values of t_info rows, and
 * shows them as tree nodes linking to fieldinfo.aspx with the type name in typeId. Adding a type
 * inserts one placeholder row. Renaming updates every row of the type, and deleting removes all of
 * them. Results are reported through msg as alert script text, some of which also reloads the
 * page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace health.aspx.sys
{
	public class typeinfo : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btn_add;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Button btn_save;
		protected System.Web.UI.WebControls.Label lbl_base_type;
		protected System.Web.UI.WebControls.TextBox tb_info_type;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;
		protected Microsoft.Web.UI.WebControls.TreeView tvBase;
		public string sid="";
		/// <summary>
		/// Alert script text set by the button handlers; stays null when no handler has set it.
		/// </summary>
		public string msg;
		public string url;
		csqlcon con=new csqlcon();

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted SQL literal; null stays null.
		/// </summary>
		private static string sqlstr(string s)
		{
			if(s==null)
				return s;
			return s.Replace("'","''");
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The tree is built only on the first request.
			if (!this.Page.IsPostBack)
			{
				tvBase.Nodes.Clear();
				BuildTree0();
				// Delete first asks the browser for confirmation; cancelling returns false and
				// stops the postback.
				btnDelete.Attributes.Add("onClick","javascript:return confirm('确定要删除吗？');");
			}
		}

		private void BuildTree(string name,Microsoft.Web.UI.WebControls.TreeNode pNode)
		{
			string sql,name2;
			Microsoft.Web.UI.WebControls.TreeNode node = new Microsoft.Web.UI.WebControls.TreeNode();
			node.Text=name;
			node.NodeData=name;
			if(pNode==null)
				tvBase.Nodes.Add(node);
			else
				pNode.Nodes.Add(node);
			node.Expanded=true;

			sql="select distinct info_type from t_system_baseinfo ";
			DataSet ds=con.getdataset(sql);
			DataRow[] drs;
			drs=ds.Tables[0].Select();
			foreach(DataRow dr in drs)
			{
				name2=dr["info_type"].ToString();
				Microsoft.Web.UI.WebControls.TreeNode node2 = new Microsoft.Web.UI.WebControls.TreeNode();
				node2.Text=dr["menu_name"].ToString();
				node2.NodeData=name2;
				node.Nodes.Add(node2);
				node2.Expanded=true;
				node2.NavigateUrl="fieldinfo.aspx?typeId="+HttpUtility.UrlEncode(name2);
			}
		}


		/// <summary>
		/// Adds one root node per distinct type; text and data are both the type name, and the name
		/// is URL-encoded into the fieldinfo link.
		/// </summary>
		private void BuildTree0()
		{
			string sql,name2;
			sql="select distinct type from t_info ";
			DataSet ds=con.getdataset(sql);
			DataRow[] drs;
			drs=ds.Tables[0].Select();
			foreach(DataRow dr in drs)
			{
				name2=dr["type"].ToString();
				Microsoft.Web.UI.WebControls.TreeNode node2 = new Microsoft.Web.UI.WebControls.TreeNode();
				node2.Text=name2;
				node2.NodeData=name2;
				tvBase.Nodes.Add(node2);
				node2.Expanded=true;
				node2.NavigateUrl="fieldinfo.aspx?typeId="+HttpUtility.UrlEncode(name2);
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
		
		/// <summary>
		/// 增加按钮处理
		/// </summary>
		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			// An empty or whitespace-only name is ignored without a message.
			string name=tb_info_type.Text.Trim();
			string sql;
			if(name.Length==0)
				return;
			//-------------check 名字重名---------------
			sql="select * from t_info where type='"+sqlstr(name)+"'";
			DataTable dt0=con.getdatatable(sql,"a");
			if(dt0.Rows.Count>0)
			{
				msg="alert('该类型已经存在!')";
				return;
			}
			//-------------end check--------------------

			sql=" insert into t_info(type,item) values('"+sqlstr(name)+"','r1')";
			try
			{
				con.executesql(sql);
				msg="alert('增加成功!')";
			}
			catch
			{
				msg="alert('增加失败!')";
				return;
			}
			// The new node is added and selected without rebuilding the tree.
			Microsoft.Web.UI.WebControls.TreeNode node = new Microsoft.Web.UI.WebControls.TreeNode();
			node.Text=name;
			node.NodeData=name;
			node.NavigateUrl="fieldinfo.aspx?typeId="+HttpUtility.UrlEncode(name);
			tvBase.Nodes.Add(node);
			tvBase.SelectedNodeIndex = node.GetNodeIndex();              
		}

		private void sqlDeleteID(string id)
		{
			string sqls;

			sqls="delete t_info where id='"+sqlstr(id)+"'";

			con.executesql(sqls);			
		}
		#region 删除处理		
		protected void btnDelete_Click(object sender, System.EventArgs e)
		{
			// An empty SelectedNodeIndex means no node is selected.
			if(tvBase.SelectedNodeIndex == string.Empty)
			{
				msg="alert('请选择一个类型!')";
				return;
			}
			string name =tvBase.GetNodeFromIndex(tvBase.SelectedNodeIndex).Text;
			try
			{
				// Removes every t_info row of that type. On success the script reloads this page
				// and points the fieldinfo frame back to fieldinfo.aspx.
				con.executesql("delete from t_info where type ='"+sqlstr(name)+"'");
				msg="alert('删除成功!'); window.location=window.location.href;" +
					"parent.frames.fieldinfo.location='fieldinfo.aspx'";
			}
			catch
			{
				msg="alert('删除失败!')";
			}
			return;
		}
		#endregion

		#region 修改处理

		/// <summary>
		/// Renames the selected type to the text box value across all its rows; an empty new name
		/// does nothing. On success the page reloads so the tree shows the new name.
		/// </summary>
		protected void btnModify_Click(object sender, System.EventArgs e)
		{
			if(tvBase.SelectedNodeIndex == string.Empty)
			{
				msg="alert('请选择一个类型!')";
				return;
			}
			string name_before=tvBase.GetNodeFromIndex(tvBase.SelectedNodeIndex).Text;
			string name_after=tb_info_type.Text.Trim();
			if(name_after.Length==0)
				return;
			try
			{
				con.executesql("update t_info set type='"+sqlstr(name_after)+"' where type ='"+sqlstr(name_before)+"'");
				msg="alert('修改成功！');window.location=window.location.href;";
			}
			catch
			{
				msg="alert('修改失败！')";
			}
		}
		#endregion
	}
}
