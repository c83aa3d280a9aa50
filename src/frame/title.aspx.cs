/*
 * Fills the greeting fields from the logged-in user: with a non-empty user name, s_name gets the
 * name and s_sex becomes "先生" when per.Sex is "男" and "女士" for any other value; otherwise both
 * stay empty.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace health.frame
{
	public class title : pagebase
	{
		protected System.Web.UI.WebControls.Label Label1;
		
		public string s_sex="";
		public string s_name="";

		protected void Page_Load(object sender, System.EventArgs e)
		{
			string s = per.Username;
			if (s!=null && s!="")
			{
				s_sex = per.Sex;
				s_name=s;
				if (s_sex=="男")
				{
					s_sex="先生";

				}
				else
				{
					s_sex="女士";
				}

			}

		}
	}
}
