/*
 * Shows t_system_department as a tree for picking one department and returns the choice to the
 * opening window through script text in msg. The tree is built only on the first request,
 * recursively from parent id 0. A node click queues a server selection event that records the
 * node's text and id. The OK or cancel button then writes script that sets window.returnValue and
 * closes the window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx.sys
{
	/// <summary>
	/// department_tree 的摘要说明。
	/// </summary>
	public class department_tree : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button btn_cancel;
		protected System.Web.UI.WebControls.Button Button2;
		protected Microsoft.Web.UI.WebControls.TreeView tvDepart;
		/// <summary>
		/// These are plain fields set only by tvDepart_SelectedIndexChange, so they hold values
		/// only in the request where that event ran.
		/// </summary>
		public string deptid;//一次选中的部门
		public string deptname;
		public string msg="";
		private csqlcon con=new csqlcon();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(!Page.IsPostBack)
			{
				tvDepart.Nodes.Clear();
				BuildTree(0,null);//从根节点开始 0

			}
			// Set on every request. On a node click, the script queues the clicked node index as
			// an onselectedindexchange event for the next postback.
			tvDepart.Attributes["onclick"]="javascript: if(this.clickedNodeIndex != null)this.queueEvent('onselectedindexchange', '' + ',' + this.clickedNodeIndex)";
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
			this.tvDepart.SelectedIndexChange += new Microsoft.Web.UI.WebControls.SelectEventHandler(this.tvDepart_SelectedIndexChange);

		}
		#endregion
		/// <summary>
		/// Adds each department whose parent_id equals intFather, ordered by sort_id, then recurses
		/// with that row's ID. The whole table is queried on every call, so there is one query per
		/// node plus one for the top level. int.Parse needs ID to be integer text.
		/// </summary>
		private void BuildTree(int intFather,Microsoft.Web.UI.WebControls.TreeNode pNode)
		{
			string sFilter="parent_id = " + intFather.ToString();
			string sSorter="sort_id";
			string sTable="select * from t_system_department";
			DataSet Ds=con.getdataset(sTable);
			DataRow[] rows=Ds.Tables[0].Select(sFilter,sSorter);
			foreach(DataRow row in rows)
			{
				Microsoft.Web.UI.WebControls.TreeNode tNode=new Microsoft.Web.UI.WebControls.TreeNode();
				tNode.Text=row["dept_Name"].ToString();
				tNode.NodeData=row["ID"].ToString();

				if(pNode==null)//加到根节点上
				{
					tvDepart.Nodes.Add(tNode);
					tNode.Expanded=true;//展开第一层
				}
				else//加到父节点上
				{
					pNode.Nodes.Add(tNode);
					tNode.Expanded=false;//这层不展开
				}
				BuildTree(int.Parse(row["ID"].ToString()),tNode);
			}
		}

		private void tvDepart_SelectedIndexChange(object sender, Microsoft.Web.UI.WebControls.TreeViewSelectEventArgs e)
		{
			deptname=tvDepart.GetNodeFromIndex(tvDepart.SelectedNodeIndex).Text;//得到TreeNode对象
			deptid=tvDepart.GetNodeFromIndex(tvDepart.SelectedNodeIndex).NodeData;
		
		}

		protected void Button1_Click(object sender, System.EventArgs e)
		{
			
			// If no selection event ran in this request, both fields are null. Concatenating null
			// gives an empty ID, and JavaScriptStringEncode gives an empty Name.
			msg="var ret = new Object();ret.ID='"+deptid+"';ret.Name='"+HttpUtility.JavaScriptStringEncode(deptname)+"'; window.returnValue =ret;window.close();";
		}

		protected void btn_cancel_Click(object sender, System.EventArgs e)
		{
			msg="var ret = new Object();ret.ID='';ret.Name=''; window.returnValue =ret;window.close();";
		}
	}
}
