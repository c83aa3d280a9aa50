/*
 * User control that shows a location trail built from the sTitle and sDetail query values in
 * lblLocation, HTML-encoding both; on postbacks nothing is recomputed.
 */
namespace health.modules
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		NaviGateTitle 的摘要说明。
	/// </summary>
	public class NaviGateTitle : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label lblLocation;
		public string strTitle;
		public string strDetail;
	

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(!this.Page.IsPostBack && Request.QueryString["sTitle"] != "")
			{
				this.ViewState.Add("strTitle" , Request.QueryString["sTitle"]);
				this.ViewState.Add("strDetail" , Request.QueryString["sDetail"]);
				strTitle = Request.QueryString["sTitle"];
				strDetail = Request.QueryString["sDetail"];
				// sTitle=A&sDetail=B gives " A->B"; with only sTitle it is " A".
				lblLocation.Text = strTitle != null ? 
					" " + Server.HtmlEncode(strTitle) + ((strDetail != null) ? "->" + Server.HtmlEncode(strDetail) :string.Empty):string.Empty; 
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    

		 
		}
		#endregion

	
	}
}
