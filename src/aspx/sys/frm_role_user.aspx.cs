/*
 * Page with no behavior of its own: Page_Load is empty and InitializeComponent wires no handlers,
 * so only the base Page lifecycle and the markup run.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls;

namespace health.aspx.sys
{
	/// <summary>
	/// frm_role_user 的摘要说明。
	/// </summary>
	public class frm_role_user : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
		}
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{
		}
	}
}
