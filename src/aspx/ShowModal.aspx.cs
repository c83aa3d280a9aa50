/*
 * Reads the target url from the query string and a title from session into public fields for the
 * markup.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx
{
	/// <summary>
	/// ShowModal 的摘要说明。
	/// </summary>
	public class ShowModal :pagebase
	{
		public string url;
		public string title;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			url=Request.QueryString["url"] ?? string.Empty;
			// Tildes become ampersands, so url=a.aspx?x=1~y=2 yields a.aspx?x=1&y=2 and the inner
			// query arrives as one query value.
			url=url.Replace("~","&");
			if (Session["title"]!=null)
				title=Session["title"].ToString();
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
