/*
 * When per.Sn is null or empty, shows in lbl how many of 60 days remain, counted from per.Start to
 * today.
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
	/// bottom 的摘要说明。
	/// </summary>
	public class bottom : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbl;
		protected System.Web.UI.WebControls.Label Label1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(per.Sn==null||per.Sn=="")
			{
				DateTime d=Convert.ToDateTime(per.Start);
				DateTime dt=DateTime.Now.Date;
				TimeSpan n=dt-d;
				int days=n.Days;
				// Example: a per.Start ten days before today gives days = 10 and a displayed count
				// of 60-10 = 50; TimeSpan.Days counts whole days only.
				this.lbl.Text="试用期还剩 "+Convert.ToString(60-days)+" 天,请注册正式版!";}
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
