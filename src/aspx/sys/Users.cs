/*
 * Lists all rows of t_system_user in dgrdUsers, paged by Pager1, and makes each row open a
 * per-user page in the parent's rightFrame when clicked. Page_Load subscribes to pager navigation,
 * hides the pager's editing and row-count controls, then binds the grid on every request,
 * postbacks included. Navigation rebinds through BindData, and ItemDataBound adds each row's click
 * script and sequence number.
 */
namespace health.aspx.sys
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	//<summary> 用户管理模块类。</summary>
	public class Users : System.Web.UI.Page
	{
		/// <summary>Pager1 的控件。</summary>
		/// <remarks>自动生成的字段。要进行修改，请将字段声明从设计器文件移到代码隐藏文件。</remarks>
		protected health.modules.Pager Pager1;
		/// <summary>Form1 的控件。</summary>
		/// <remarks>自动生成的字段。要进行修改，请将字段声明从设计器文件移到代码隐藏文件。</remarks>
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>dgrdUsers 的控件。</summary>
		/// <remarks>自动生成的字段。要进行修改，请将字段声明从设计器文件移到代码隐藏文件。</remarks>
		protected System.Web.UI.WebControls.DataGrid dgrdUsers;
		/// <summary>hdnItemIndex 的控件。</summary>
		/// <remarks>自动生成的字段。要进行修改，请将字段声明从设计器文件移到代码隐藏文件。</remarks>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnItemIndex;
		/// <summary>hdnEditMode 的控件。</summary>
		/// <remarks>自动生成的字段。要进行修改，请将字段声明从设计器文件移到代码隐藏文件。</remarks>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnEditMode;

		/// <summary>
		/// Data access object for this page instance; BindData reads the user table through it.
		/// </summary>
		csqlcon con = new csqlcon();
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			//<summary> 注册导航事件 </summary>
			Pager1.NavigationClick+=new System.EventHandler(Pager1_NavigationClick);

			//<summary> 将导航控制面板上多余的控件隐藏 </summary>
			Pager1.btn_add.Visible=false;
			Pager1.btn_del.Visible=false;
			Pager1.btn_modify.Visible=false;
			Pager1.listRowNum.Visible=false;

			Pager1.lb_num.Visible=false;
			Pager1.btn_Cancel.Visible=false;
			Pager1.btn_Save.Visible=false;

			// Runs on postbacks too, so the grid is refilled before any navigation handler rebinds
			// it again.
			BindData();
		}

		#region 装载数据
		/// <summary>
		/// 装载数据
		/// </summary>
		private void BindData()
		{
			//创建DataTable
			DataTable dtbl= con.getdatatable("select * from t_system_user","a"); 
			//DataTable的记录数传给页码类的记录总数
			Pager1.RecordCount=dtbl.Rows.Count;     
			//页码类，取得网格的总页数，设置记录选择列表
			Pager1.SetPageGrid(dgrdUsers);
			//设置DataGrid关键字段：用户ID
			dgrdUsers.DataKeyField="user_id";
			//填充数据源
			dgrdUsers.DataSource=dtbl;
			// DataKeyField must be set before this call, because binding fills DataKeys, which
			// dgrdUsers_ItemDataBound reads for each row.
			dgrdUsers.DataBind();
		}
		#endregion
	
		#region 页码类命令
		/// <summary>
		/// 页码类的导航
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Pager1_NavigationClick(object sender, System.EventArgs e)
		{
			// Rebinds so the grid shows the page Pager1 has just switched to.
			BindData();
		}
		#endregion

		#region Web Form 设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so the ItemDataBound handler is
			// attached before Page_Load binds.
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.dgrdUsers.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgrdUsers_ItemDataBound);

		}
		#endregion


		#region  datagrid ItemDataBound
		/// <summary>
		/// 数据绑定事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dgrdUsers_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// ItemIndex is -1 for header, footer and pager items, so only data rows get a click
			// script and a number; for example, ItemIndex 0 gets the value "1".
			if(e.Item.ItemType!= ListItemType.Header && e.Item.ItemIndex>=0)
			{
				// Only an exact FromPage of "Frm_UserRight.aspx" targets UserRight.aspx; any other
				// value, or none, targets UserMenu.aspx.
				if (this.Page.Request.QueryString["FromPage"] == "Frm_UserRight.aspx")
					e.Item.Attributes.Add("onclick","OnTRClick('dgrdUsers','hdnItemIndex','',"+"parent.frames.rightFrame,'UserRight.aspx?FromPage=Frm_UserRight.aspx&USERID="+dgrdUsers.DataKeys[e.Item.ItemIndex].ToString()+"')");
				else
					e.Item.Attributes.Add("onclick","OnTRClick('dgrdUsers','hdnItemIndex','',"+"parent.frames.rightFrame,'UserMenu.aspx?FromPage=Frm_UserRight.aspx&USERID="+dgrdUsers.DataKeys[e.Item.ItemIndex].ToString()+"')");
				//顺序号
				((HtmlInputHidden)e.Item.Cells[0].Controls[1]).Value = (e.Item.ItemIndex + 1).ToString(); 
			}
		}
		#endregion
	}
}
