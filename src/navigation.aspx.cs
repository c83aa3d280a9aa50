/*
 * On the first request, shows in Label2 a caption built from the sTitle and sDetail query values,
 * and keeps both values in ViewState.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health
{
	/// <summary>
	/// Navigation 的摘要说明。
	/// </summary>
	public class Navigation : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		csqlcon con=new csqlcon();
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		public string strTitle;
		public string strDetail;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (this.Page.IsPostBack==false)
			{
				// A missing sTitle is null, which passes this check; the label then ends up empty.
				if(Request.QueryString["sTitle"]!="")
				{
					this.ViewState["strTitle"]=Request.QueryString["sTitle"];
					this.ViewState["strDetail"]=Request.QueryString["sDetail"];
					this.strTitle=Request.QueryString["sTitle"];
					this.strDetail=Request.QueryString["sDetail"];
					// Both parts are HTML-encoded; e.g. sTitle=A and sDetail=B give " A->B", and
					// without sDetail the caption is just " A".
					Label2.Text=this.strTitle!=null ? " " + Server.HtmlEncode(this.strTitle)+(this.strDetail!=null ? "->"+Server.HtmlEncode(this.strDetail):string.Empty) : string.Empty;
				}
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
