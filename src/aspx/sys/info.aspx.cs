/*
 * Keeps the set of info_type values stored in t_database and shows each one as a root node of the
 * tree view. On the first request the tree is cleared and rebuilt from the distinct values. Add,
 * delete and modify post back, change the table using the text box and the selected node's text,
 * and leave the outcome in msg as a script snippet. Delete and modify reload the page on success
 * so the first-request path rebuilds the tree, while add appends and selects its node directly.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls;
using TreeNode = Microsoft.Web.UI.WebControls.TreeNode;

namespace health.aspx.sys
{
	public class baseinfo : pagebase
	{
		private csqlcon con = new csqlcon();
		/// <summary>
		/// Client script text, such as an alert call, that the button handlers set to report the
		/// outcome.
		/// </summary>
		public string msg;
		public string sid = "";
		public string url;
		
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btn_add;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Button btn_save;
		protected System.Web.UI.WebControls.Label lbl_base_type;
		protected System.Web.UI.WebControls.TextBox tb_info_type;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;
		protected Microsoft.Web.UI.WebControls.TreeView tvBase;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if( !this.Page.IsPostBack )
			{
				tvBase.Nodes.Clear();
				BuildTree0();

				// Returning false from the confirm dialog cancels the delete postback in the
				// browser.
				btnDelete.Attributes.Add("onClick", "javascript:return confirm('确定要删除吗？');");
			}
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
		/// example a'b becomes a''b, and null is returned unchanged.
		/// </summary>
		private static string SqlText(string value)
		{
			if (value == null)
				return null;
			return value.Replace("'", "''");
		}

		/// <summary>
		/// Adds a node named name at the root when pNode is null, or under pNode otherwise. It then
		/// adds one expanded child per query row, taking the text from menu_name and linking to
		/// fieldinfo.aspx with the row's info_type as typeId.
		/// </summary>
		private void BuildTree(string name, TreeNode pNode)
		{

			TreeNode node = new TreeNode();
			node.Text = name;
			node.NodeData = name;

			if( pNode == null )
				tvBase.Nodes.Add(node);
			else
				pNode.Nodes.Add(node);

			node.Expanded = true;

			string sql = "select distinct info_type from t_system_baseinfo ";
			DataSet ds;
						 
			ds = con.getdataset(sql);
			DataRow[] masterRows = ds.Tables[0].Select();
			foreach( DataRow masterRow in masterRows )
			{
				string strNodeValue = masterRow["info_type"].ToString();

				TreeNode tmpNode = new TreeNode();
				tmpNode.Text = masterRow["menu_name"].ToString();
				tmpNode.NodeData = strNodeValue;
				node.Nodes.Add(tmpNode);

				tmpNode.Expanded = true;
				tmpNode.NavigateUrl = "fieldinfo.aspx?typeId=" + strNodeValue;
			}	
		}
		#region 取得数据类型
		/// <summary>
		/// Creates one expanded root node per distinct info_type, using the value as the text, the
		/// node data and the typeId in the info.aspx link; an empty table leaves the tree empty.
		/// </summary>
		private void BuildTree0()
		{
			string strNodeValue;
			string sql = "select distinct info_type from t_database ";
			DataSet ds;
						 
			ds = con.getdataset(sql);
			DataRow[] masterRows = ds.Tables[0].Select();
			TreeNode tmpNode;
			foreach( DataRow masterRow in masterRows )
			{
				strNodeValue = masterRow["info_type"].ToString();

				tmpNode = new TreeNode();
				tmpNode.Text = strNodeValue;
				tmpNode.NodeData = strNodeValue;
				tvBase.Nodes.Add(tmpNode);

				tmpNode.Expanded = true;
				tmpNode.NavigateUrl = "info.aspx?typeId=" + strNodeValue;
			}
		}
		#endregion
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

		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			string strText = tb_info_type.Text.Trim();
			// An empty or all-space entry ends the handler without any message.
			if( strText.Length == 0 )
				return;
			string sql = "select * from t_database where info_type='" + SqlText(strText) + "'";
			DataTable dt;
			dt =con.getdatatable(sql,"a");
			if(dt.Rows.Count>0)
			{
				msg="alert('该类型已经存在!')";
				return;
			}
			
			sql = " insert into t_database(info_type) " +
				"values('" + SqlText(strText) + "')";
			try
			{
				con.executesql(sql);
				msg="alert('保存成功！')";
			}
			catch
			{
				msg="alert('保存失败！')";
				// Returning here keeps the tree from gaining a node for a row that was not saved.
				return;
			}

			TreeNode tmpNode = new TreeNode();
			tmpNode.Text = strText;
			tmpNode.NodeData = strText;
			tmpNode.NavigateUrl = "info.aspx?typeId=" + strText;
			tvBase.Nodes.Add(tmpNode);
			// The node is added before GetNodeIndex is read, because its index comes from its
			// place in the tree.
			tvBase.SelectedNodeIndex = tmpNode.GetNodeIndex();
		}
		/// <summary>
		/// Deletes by the id column rather than by name, with the id quoted as a string literal.
		/// </summary>
		private void sqlDeleteID(string id)
		{
			string sql = "delete t_database  where id='" + SqlText(id) + "'";
				 
			con.executesql(sql);
		}
		protected void btnDelete_Click(object sender, System.EventArgs e)
		{
			// An empty SelectedNodeIndex means no node is selected.
			if(tvBase.SelectedNodeIndex==string.Empty)
			{
				msg="alert('请选择一个类型！')";
				return;
			}
			string sql;
            // The node text is the key, so every row with that info_type is removed.
            string name = tvBase.GetNodeFromIndex(tvBase.SelectedNodeIndex).Text;
			sql = "delete from t_database where info_type ='" + SqlText(name) + "'";
			try
			{
				con.executesql(sql);
				// The plain reload rebuilds the tree without the deleted type and points the frame
				// named info back at info.aspx.
				msg="alert('删除成功！'); window.location=window.location.href;parent.frames.info.location='info.aspx'";
			}
			catch
			{
				msg="alert('删除失败！')";
			}
		}

		protected void btnModify_Click(object sender, System.EventArgs e)
		{
			if(tvBase.SelectedNodeIndex==string.Empty)
			{
				msg="alert('请选择一个类型！')";
				return;
			}
			string name = tvBase.GetNodeFromIndex(tvBase.SelectedNodeIndex).Text;
			string strText = tb_info_type.Text.Trim();
			if( strText.Length == 0 )
				return;
				
			try
			{
				// Renames every row holding the old type to the trimmed new text; an empty new
				// text has already returned without a message.
				string sql="update t_database set info_type='"+SqlText(strText)+"' where info_type ='"+SqlText(name)+"'";
				con.executesql(sql);
				msg="alert('修改成功！');window.location=window.location.href;";
			}
			catch
			{
				msg="alert('修改失败！')";
			}
		}
	}
}
