/*
 * Serves the login page and puts a gate in front of it: either a serial tied to this machine or a
 * 60-day trial. On the first GET, Page_Load reads the first row of t_system_info and keeps custom,
 * sn and the decrypted start date in ViewState. The login postback therefore sees these values
 * without reading the table again. Submit1_ServerClick first runs the serial or trial check, which
 * ends the response on failure. It then checks the user and password with a parameterized query,
 * loads the user's role codes, stores a perinfo in Session["per"] and redirects by role and flag.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Management;
using health.modules;
using System.Net.Sockets   ;
using System.Security.Cryptography ;

namespace health
{
	/// <summary>
	/// _default 的摘要说明。
	/// </summary>
	public class _default : System.Web.UI.Page
	{
		#region 页面控件
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Image Image2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_user;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.HtmlControls.HtmlInputPassword tb_password;
		protected System.Web.UI.WebControls.Label lbmsg;
		protected System.Web.UI.WebControls.Button btn_ok;
		protected System.Web.UI.WebControls.Button btn_cancel;
		protected System.Web.UI.WebControls.Label lb_copy;

		/// <summary>
		/// DesDecrypt and DesEncrypt both use this key, for the serial and for the stored start
		/// date. Changing it means the values already in t_system_info no longer decrypt to what
		/// the checks expect.
		/// </summary>
		private const string deskey="YOUR_KEY";
		private csqlcon con=new csqlcon();
		private perinfo per=new perinfo();
		private DES des=new DES();
		public string msg="";


		/// <summary>
		/// These ViewState-backed values return an empty string when absent. An empty p_sn selects
		/// the trial path in Submit1_ServerClick, and an empty p_start selects its first-use
		/// branch.
		/// </summary>
		public string p_custom    
		{
			get
			{
				object obj=this.ViewState["custom"];
				if(obj==null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["custom"]=value;
			}
		}

		public string p_sn    
		{
			get
			{
				object obj=this.ViewState["sn"];
				if(obj==null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["sn"]=value;
			}
		}

		public string p_num    
		{
			get
			{
				object obj=this.ViewState["num"];
				if(obj==null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["num"]=value;
			}
		}

		/// <summary>
		/// Holds the trial start as plain yyyy-MM-dd text once decrypted; only the database copy is
		/// encrypted.
		/// </summary>
		public string p_start    
		{
			get
			{
				object obj=this.ViewState["start"];
				if(obj==null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["start"]=value;
			}
		}
		#endregion

		# region 页面首次加载
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(!this.Page.IsPostBack)
			{
				// Only the first row is used. An empty table ends the request with the
				// trial-expired message before the form is shown.
				string sel="select * from t_system_info ";
				DataTable dtc=con.getdatatable(sel,"a");
				if(dtc.Rows.Count>0)
				{
					p_custom=dtc.Rows[0]["custom"].ToString();
					p_sn=dtc.Rows[0]["sn"].ToString().Trim();
					p_start=dtc.Rows[0]["start"].ToString ();
					p_start=des.DesDecrypt(p_start,deskey);
				}
				else
				{
					Response.Write("试用到期!");
					Response.End();
				}
				this.tb_user.Value="";
				this.tb_password.Value="";
			}
            // Set on every request, postbacks included, because it sits outside the first-load
            // block.
            Session["title"] = "职工健康档案管理系统";
		}

		#region 由组件设计器生成的代码
		protected override void OnInit(EventArgs e)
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
		#endregion

		#region 得到网卡MAC地址
		/// <summary>
		/// Asks WMI for Win32_NetworkAdapterConfiguration instances and takes the MacAddress of the
		/// first one whose IPEnabled is true. The colons are then removed, so colon-separated hex
		/// pairs become one run of hex digits. With several enabled adapters, the one chosen
		/// depends on the order WMI returns them in.
		/// </summary>
		public string getmac()   
		{
			//创建ManagementClass对象实例
			string macstr=null ;
			ManagementClass mymc = new ManagementClass("Win32_NetworkAdapterConfiguration");

			//得到网卡列集
			ManagementObjectCollection moc = mymc.GetInstances();
			foreach(ManagementObject mo in moc)
			{
				if ((bool)mo["IPEnabled"] == true)
				{
					macstr=mo["MacAddress"].ToString() ;
					mo.Dispose();
					break;
				}
			}

			mymc.Dispose();
			moc.Dispose();
			macstr=macstr.Replace(":","");
            return macstr;
		}
		#endregion

		/// <summary>
		/// The serial must decrypt with deskey to exactly the string getmac returns. A serial that
		/// fails to decrypt, or decrypts to anything else, writes the unauthorized message and ends
		/// the response, so the login code never runs.
		/// </summary>
		private void verify(string sn)
		{
			string macstr=getmac() ;
			string newsn=sn;
			try
			{
				newsn=des.DesDecrypt(newsn,deskey);
			}
			catch
			{
				newsn="";
				Response.Write("非授权软件!");
				Response.End();
			}

			if(macstr.Trim()!=newsn)
			{
				Response.Write("非授权软件!");
				Response.End();
			}
		}

		protected void Submit1_ServerClick(object sender, System.EventArgs e)
		{
			// A stored serial takes precedence; the trial clock is consulted only when sn is
			// empty.
			if(p_sn!="")
			{
				verify(p_sn);
			}
			else
			{
				string sti="";
				string StartDate="";

                StartDate = DateTime.Now.ToString("yyyy-MM-dd");
                StartDate = des.DesEncrypt(StartDate, deskey);
				// On first use, the encrypted current date is written to every row of
				// t_system_info, since the update has no where clause. p_start then holds the
				// plain date for this page.
				if(p_start=="")
				{
					sti="update t_system_info set start='"+StartDate+"' ";
					con.executesql(sti);
					p_start=DateTime.Now.ToString("yyyy-MM-dd");
				}
				else
				{
					DateTime  date1 = DateTime.Now.Date;  
					try
					{
						date1=System.Convert.ToDateTime(p_start);
					}
					catch
					{
						Response.Write("试用到期!");
						Response.End();
					}

					DateTime dNow=DateTime.Now.Date ;

					// ts.Days counts whole days. A start 60 days ago passes, while 61 days ends
					// the request. A future start gives a negative count and is rejected too, as
					// is a start that fails to parse.
					TimeSpan ts=(dNow-date1) ;
					int days=ts.Days;
					if(days>60 || days<0)
					{
						Response.Write("试用到期!");
						Response.End();
					}
				}
			}
			
			string strSqlCheck="";
			string uid=tb_user.Value;
			// A user name containing a quote or a double dash returns without setting msg, so the
			// page simply redisplays.
			if(uid.IndexOf("'")>=0 || uid.IndexOf("--")>=0)
			{
				return ;
			}
			string pwd=tb_password.Value;
			if(uid=="")
			{
                msg = "alert('请输入用户名!')";
			}
			else
			{
				string flag="";
				string sStr="select id,user_id,user_name,sex,password,flag,(select dept_name from t_system_department where dept_id=id) deptname,dept_id from t_system_user where user_ID=@uid and password=@pwd";
				SqlCommand cmd=new SqlCommand(sStr,con.sqlcon);
				cmd.Parameters.Add("@uid",SqlDbType.VarChar,50).Value=uid;
				cmd.Parameters.Add("@pwd",SqlDbType.VarChar,50).Value=pwd;
				// This connection is closed in the finally block whatever the outcome, before con
				// is used again for the role query.
				con.sqlcon.Open();
				SqlDataReader dataReader=cmd.ExecuteReader();
				try
				{
					if(dataReader.Read()) 
					{
						per.Sex=dataReader["sex"].ToString();
						per.Username=dataReader["user_name"].ToString();
						per.Userid=uid;
						per.Deptname=dataReader["deptname"].ToString();
						per.Deptid=dataReader["dept_id"].ToString();
						flag=dataReader["flag"].ToString();
						per.Sn=p_sn;
						per.Start=p_start;
						// The false argument makes the forms-authentication cookie for uid
						// non-persistent.
						System.Web.Security.FormsAuthentication.RedirectFromLoginPage(uid,false);
					}
					else 
					{
                        msg = "alert('用户名或密码错误!')";
						return ;
					}
				}
				catch
				{
					// Any exception while reading the row is reported as a wrong user name or
					// password.
					msg="alert('用户名或密码错误!')";
					return;
				}
				finally
				{
					dataReader.Close();
					con.sqlcon.Close();
				}

				//获得用户角色
				System.Collections.ArrayList rolelst=new ArrayList (); 
				// Each role of the user maps through role_id to a t_system_baseinfo row, and that
				// row's info_code is collected. A user with no roles gets an empty list and takes
				// the non-system branch below.
				strSqlCheck="select r.user_id,b.info_code  from t_system_role_user r,t_system_baseinfo b where r.role_id=b.id and r.user_id='"+uid+"'";
				SqlDataReader dataReader2=con.getdatareader(strSqlCheck);
				try
				{
					while (dataReader2.Read())
					{
						rolelst.Add(dataReader2["info_code"].ToString () ) ;
					}
					per.Rolelst=rolelst;
				}
				catch
				{
					// The reader is closed in both paths because it is not wrapped in a finally
					// block.
					dataReader2.Close() ;
					con.sqlcon.Close() ;
					msg="alert('读取用户角色失败!')";
					return;
				}
				dataReader2.Close() ;
				con.sqlcon.Close() ;

                Session["per"] = per;
				// The "system" role goes to the main frame. Other users with flag "1" go to the
				// change-password page with flag=1, and everyone else goes to the person query
				// grid.
				if(rolelst.Contains("system"))
					this.Page.Response.Redirect("./frame/main.aspx");
				else
				{
					if(flag=="1")
					{
						this.Page.Response.Redirect("./aspx/dangan/changepassword.aspx?flag=1");
					}
					else
						this.Page.Response.Redirect("./aspx/dangan/person_query_grid.aspx");
				}
			}
		}

		/// <summary>
		/// Clears only the two input values; ViewState is left as it was.
		/// </summary>
		protected void Reset1_ServerClick(object sender, System.EventArgs e)
		{
			tb_user.Value="";
			tb_password.Value="";

		}
	}
}
