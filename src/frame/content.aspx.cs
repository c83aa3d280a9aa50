/*
 * Page_Load is empty, so no server code changes form1 or Image1 on any request.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.frame
{
	/// <summary>
	/// content 的摘要说明。
	/// </summary>
	public class content : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Image Image1;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
		}
		
	}
}
