/*
 * Builds menu HTML for the current user into strHtml, with a greeting name and title in s_name and
 * s_sex. Page_Load takes the user id from per, calls getRole, then createhtml. Any exception from
 * createhtml leaves strHtml empty and sets an alert script in msg. createhtml gathers the menu ids
 * the user may query from role rights and user rights. It then emits, for each top-level menu, a
 * titled block listing its permitted children that have a URL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health
{
	/// <summary>
	/// list 的摘要说明。
	/// </summary>
	public class list : pagebase
	{

		public string strHtml="";
		public string msg="";
		public string s_sex="";
		public string s_name="";
		public string menuId="";

	
		/// <summary>
		/// Numbers the emitted blocks. Each title's menu(n) call and its submenu_n id use the
		/// current value before it is incremented.
		/// </summary>
		public int num=0;
	
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		private csqlcon con=new csqlcon();
        public string userid = "";
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
            userid = per.Userid;
            // An empty user id builds nothing, leaving strHtml empty.
            if (userid != null && userid != "")
            {
                getRole(userid);
                try
                {
                    createhtml();
                }
                catch
                {
                    msg = "alert('菜单加载失败!')";
                }
            }
		}
        private void createhtml()
        {
            string stemp = "";
            string allhtml = "", f;
            string strhtml = "";
            string strsql;
            DataSet ds;
            string username = per.Username;
            if (username != null && username != "")
            {
                s_sex = per.Sex;
                s_name = username;
                // Any value other than 男 gets 女士, an empty one included. This happens only when a
                // user name exists.
                if (s_sex == "男")
                {
                    s_sex = "先生";
                }
                else
                {
                    s_sex = "女士";
                }
            }
            strsql = "select * from t_system_menu where farther_id=0 ";
            ds = con.getdataset(strsql);
            string roleid = rose_id;
            // rose_id is placed inside IN (...) as it stands, so it must already be a
            // comma-separated list of SQL values. The literal '' keeps the list valid when there
            // is none.
            if (roleid == "" || roleid == null)
            {
                roleid = "''";
            }
            string sqlStr = "select menu_id from t_system_role_right where role_id in (" + roleid + ") and if_query=1";
            DataSet ds2 = con.getdataset(sqlStr);
            int i=0;
            for(i=0;i<ds2.Tables[0].Rows.Count;i++)
            {
                // Ids from both queries each get a trailing comma, and a duplicate id does no harm
                // inside the IN list.
                menuId = menuId + ds2.Tables[0].Rows[i]["menu_id"].ToString() + ",";
            }
            string sqlStr2 = "select menu_id from t_system_user_right where user_id='" + userid.Replace("'", "''") + "' and if_query=1";
            DataSet ds3 = con.getdataset(sqlStr2);
            for (i = 0; i < ds3.Tables[0].Rows.Count; i++)
            {
                menuId = menuId + ds3.Tables[0].Rows[i]["menu_id"].ToString() + ",";
            }
            // For example, "3,5,7," becomes "3,5,7".
            if (menuId != "")
                menuId = menuId.Substring(0, menuId.LastIndexOf(','));//将最后一个逗号去掉
            else
                menuId = "0";//没有权限时不显示任何菜单
            for (i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                stemp = ds.Tables[0].Rows[i]["menu_name"].ToString();
                f = ds.Tables[0].Rows[i]["id"].ToString();
                // One query runs per top-level menu. Its children must be both in menuId and under
                // that parent.
                strsql = "select * from t_system_menu where id in (" + menuId + ") and farther_id=" + f + " ";
                DataSet ds1 = con.getdataset(strsql);
                strhtml = "";
                // A menu with no permitted children emits nothing and does not advance num. A
                // block whose children all lack a URL still shows its title over an empty list.
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    allhtml = allhtml + "<table width='164' border='0' cellspacing='0' cellpadding='0'><tr><td width='2'></td><td width='161'><table width='161' border='0' cellspacing='0' cellpadding='0'><tr><td width='161' height='28' background='../Image/titlelift.jpg' onclick=menu(" + num + ") style='CURSOR:hand'><table width='161' border='0' cellspacing='0' cellpadding='0'><tr><td colspan='2' height='5'></td></tr><tr><td width='25'></td><td width='136' class='Menu_Title'>&nbsp;&nbsp;" + stemp + "</td></tr></table></td></tr>";
                    strhtml = "<tr><td height='68' bgcolor='#E0ECFC' id='submenu_" + (num) + "' style='DISPLAY: block;'><table width='90%' align='center'> ";
                    num++;
                    for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
                    {
                        string strurl = ds1.Tables[0].Rows[j]["url"].ToString();
                        string strMenu = ds1.Tables[0].Rows[j]["MENU_NAME"].ToString();
                        string s_ID = ds1.Tables[0].Rows[j]["id"].ToString();
                        if (strurl != "" && strurl != null)
                        {
                            // Children of 应用系统 open in a new window without menuId. All others
                            // open in the main frame with ?menuId appended, e.g.
                            // page.aspx?menuId=12.
                            if (stemp == "应用系统")
                            {
								strhtml = strhtml + "<tr><td height='22'>&nbsp;&nbsp;&nbsp;&nbsp;<img src='../Image/icon.gif' width='8' height='9'>&nbsp;<a href="+ strurl+"" +
						        " target='_blank' onclick=ShowSession(\""+stemp+","+strMenu+"\") >"+strMenu+"</a></td></tr>";
                            }
                            else
                            {
                                strhtml = strhtml + "<tr><td height='22'>&nbsp;&nbsp;&nbsp;&nbsp;<img src='../Image/icon.gif' width='8' height='9'>&nbsp;<a href=" + strurl + "?menuId="+s_ID+" target='main' " +
								"onclick=ShowSession(\"" + stemp + "," + strMenu + "\") >" + strMenu + "</a></td></tr>";
                            }
                        }
                    }
                    strhtml = strhtml + " </table></td></tr></table></td></tr></table>";
                }
                allhtml = allhtml + strhtml;
            }
           
            strHtml = allhtml;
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
