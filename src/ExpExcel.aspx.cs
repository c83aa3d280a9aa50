/*
 * Serves a cached DataView as an Excel download: on first load the grid is bound to whatever
 * DataView is cached under per.Userid, and the response headers make the browser save the rendered
 * page as ExpExcel.xls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health
{
	/// <summary>
	/// ExpExcel 的摘要说明。
	/// </summary>
	public class ExpExcel : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lblTit;
		protected System.Web.UI.WebControls.DataGrid dg;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
				// Tit is HTML-encoded before it becomes the heading.
				lblTit.Text=Server.HtmlEncode(Request.Params["Tit"]);

				try
				{
					if (BindData()==0)
					{
						ShowMessage("数据不存在,可能需要重新查询！");
						return;
					}
				}
				catch
				{
					// Also reached when the cached object is not a DataView and the cast throws.
					ShowMessage("出现异常,确认是否操作正确或重新查询！");
					return;
				}
				// The headers are set only after a successful bind, so the error messages render
				// as a normal page.
				Response.ContentType="application/vnd.ms-excel";
				Response.AddHeader("Content-Disposition", "attachment; filename=ExpExcel.xls");
			}
		}
		private int BindData()
		{	
			if (Cache[per.Userid]!=null)
			{
				DataView list=(DataView)Cache[per.Userid];
				dg.Visible=true;
				dg.DataSource=list;
				dg.DataBind();
				return(1);
			}
			else
			{
				return(0);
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
	}
}
