/*
 * Lets the logged-in user change their stored password. Page_Load runs before either button
 * handler on every request and sets sflag from the flag parameter, so the save handler sees the
 * current request's value when it decides whether to redirect. The save handler reads the user's
 * t_system_user row by per.Userid, then checks the old password and the repeated new one before
 * updating the row. The clear handler only empties the three boxes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace health.aspx
{
	/// <summary>
	/// ChangePassword 的摘要说明。
	/// </summary>
	public class changepassword : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button Button2;
		public string msg;
		private string sflag;
		private csqlcon con=new csqlcon();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			string rowurl=this.Page.Request.RawUrl;

			// Matches only when flag is the first query parameter, e.g.
			// "/changepassword.aspx?flag=1"; RawUrl starts with the path, so the index is above
			// zero.
			if (rowurl.IndexOf("?flag")>0)
			{
				sflag=this.Page.Request.Params["flag"].ToString();
				if(sflag=="1")
				{
					msg="alert('初次使用请修改密码!')";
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

		protected void Button1_Click(object sender, System.EventArgs e)
		{
			//得到输入信息
			string old=TextBox1.Text;
			string New=TextBox2.Text;
			string reNew=TextBox3.Text;


			//查询用户帐户是否正确，密码是否正确
			string sql="select * from t_system_user where user_id='"+this.per.Userid.ToString()+"'";
			// Rows[0] requires a row for this user id; with none, the indexer throws before any
			// message is shown.
			System.Data.DataTable dt=con.getdatatable(sql, "a");
			if (old!=dt.Rows[0]["PASSWORD"].ToString())
			{
				ShowMessage("旧密码输入错误!");
			}
			else if (New!=reNew)
			{
				ShowMessage("重复输入密码必须一致!");
			}
			else
			{
				//修改密码 
				sql="update t_system_user set password='"+New.Replace("'","''")+"',flag='2'  where user_ID='"+this.per.Userid.ToString()+"' and password='"+old.Replace("'","''")+"'";
				// The WHERE clause repeats the old password, so the row changes only if it still
				// holds that value; flag becomes '2' in the same statement.
				try
				{
					con.executesql(sql);
					ShowMessage("修改成功!");
				}
				catch
				{
					ShowMessage("修改失败!");
				}	
				//跳转
				if(sflag=="1")
				{
					this.Page.Response.Redirect("./person_query_grid.aspx");
				}
			}
		}

		protected void Button2_Click(object sender, System.EventArgs e)
		{
			TextBox1.Text="";
			TextBox2.Text="";
			TextBox3.Text="";
		}
		
		/// <summary>
		/// Returns the lowercase hex MD5 of str: all 32 characters for code 32, the middle 16
		/// (characters 8 to 23) for code 16, and 32 zeros for any other code.
		/// </summary>
		public string md5(string str,int code)
		{
			if (code==16)
			{
				return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str,"MD5").ToLower().Substring(8,16); 
			}
			else if (code==32)
			{
				return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str,"MD5").ToLower(); 
			}
			return "00000000000000000000000000000000";
		} 


	}
}
