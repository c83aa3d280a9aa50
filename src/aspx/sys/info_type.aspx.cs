/*
 * Maintains the base information types, the distinct info_type values in t_system_baseinfo. They
 * appear as a flat tree whose nodes each link to baseinfo.aspx with the type as typeId. Adding
 * inserts a row carrying only the type, deleting removes every row of that type, and modifying
 * renames all of them. The type 角色类型 cannot be deleted or renamed. Results are reported through
 * msg as alert script.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls   ;
using TreeNode = Microsoft.Web.UI.WebControls.TreeNode;

namespace health.aspx.sys
{
	/// <summary>
	/// info_type 的摘要说明。
	/// </summary>
	public class info_type : pagebase
	{
		#region 页面控件
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btn_add;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Button btn_save;
		protected System.Web.UI.WebControls.Label lbl_base_type;
		protected System.Web.UI.WebControls.TextBox tb_info_type;
		protected Microsoft.Web.UI.WebControls.TreeView tvBase;
		#endregion
		#region 变量
		private csqlcon con=new csqlcon();
		public string msg;
		public string sid="";
		public string url;
		#endregion

		# region 页面首次加载
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				this.tvBase.Nodes.Clear();
				this.BuildTree0();
				// Client-side confirmation before the delete postback; returning false cancels it.
				this.btnDelete.Attributes.Add("onClick","javascript:return confirm('操作会同时删除子类型和此基础类型,且不可恢复。确定要删除吗？');");
			}	
		}

		private void BuildTree0()
		{
			string sql="select distinct info_type from t_system_baseinfo order by info_type";
			DataSet ds=con.getdataset(sql);
			// Each distinct type becomes a top-level node, and no child nodes are built.
			DataRow[] rowBase=ds.Tables[0].Select();
			foreach (DataRow rd in rowBase)			
			{
				string infoType=rd["info_type"].ToString();
				TreeNode node = new TreeNode();
				node.Text = infoType;
				node.NodeData =infoType;				
				tvBase.Nodes.Add(node);
				node.Expanded=true; 
				node.NavigateUrl="baseinfo.aspx?typeId="+infoType;
			}

		}
		#region 由组件设计器生成的代码
		protected override void OnInit(EventArgs e)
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
		#endregion


		# region 页面操作事件
		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
            string strInfoType = tb_info_type.Text.Trim();
            // A blank name returns silently, and an existing name is refused before the insert.
            if (strInfoType.Length == 0) return;
            //判断添加的基础类型是否已经存在
            string strSql = "select * from t_system_baseinfo where info_type='" + strInfoType.Replace("'", "''") + "'";
            DataTable dt = con.getdatatable(strSql, "a");
            if (dt.Rows.Count > 0)
            {
                msg = "alert('该类型已经存在!')";
                return;
            }

			strSql= " insert into t_system_baseinfo(info_type) values('"+strInfoType.Replace("'","''") +"')";  
			try
			{
				con.executesql(strSql);
				msg="alert('保存成功!')";
			}
			catch
			{
				msg="alert('保存失败!')";
				return;
			}		

			// The new node is added and selected in place rather than the tree being rebuilt from
			// the database.
			TreeNode nd = new TreeNode();	
			nd.Text=strInfoType;
			nd.NodeData = strInfoType; 
			nd.NavigateUrl="baseinfo.aspx?typeId="+strInfoType;
			tvBase.Nodes.Add(nd);
			tvBase.SelectedNodeIndex=nd.GetNodeIndex();
		}

		protected void btnDelete_Click(object sender, System.EventArgs e)
		{
			// SelectedNodeIndex is an empty string when no node is selected.
			if(tvBase.SelectedNodeIndex==String.Empty)
			{
				msg="alert('请选择一个类型!')";
				return;
			}
			string type= tvBase.GetNodeFromIndex(tvBase.SelectedNodeIndex).Text; 
			if(type=="角色类型") {ShowMessage("该类型由系统定义，不能删除!");return;}				
			try
			{
				// Removes all rows of this info_type. The reload in msg refreshes the tree and
				// sends the parent's baseinfo frame back to baseinfo.aspx.
				con.executesql("delete from t_system_baseinfo where info_type ='"+type.Replace("'","''")+"'");
				msg="alert('删除成功!'); window.location=window.location.href;parent.frames.baseinfo.location='baseinfo.aspx'";
			}
			catch
			{
				msg="alert('删除失败!')";
			}
		}

		protected void btnModify_Click(object sender, System.EventArgs e)
		{
			if(tvBase.SelectedNodeIndex==String.Empty)
			{
				msg="alert('请选择一个类型!')";
				return;
			}
			string oldType= tvBase.GetNodeFromIndex(tvBase.SelectedNodeIndex).Text;
            string newType = tb_info_type.Text.Trim();
			if(oldType=="角色类型") {ShowMessage("该类型由系统定义，不能修改!");return;}	
            if (newType.Length == 0) return;
            try
			{
				// Renames every row of the old type in one update. The reload in msg then shows
				// the new name.
				con.executesql("update t_system_baseinfo set info_type='"+newType.Replace("'","''")+"' where info_type ='"+oldType.Replace("'","''")+"'");
				msg="alert('修改成功!');window.location=window.location.href;";
			}
			catch
			{
				msg="alert('修改失败!')";
			}
		}
		#endregion
		
	}
}
