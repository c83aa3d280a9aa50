/*
 * Edit form for one t_system_user row. It opens in new mode when the id query parameter is empty
 * and loads an existing user otherwise. The first request stores the mode, the numeric id and the
 * department in view state so they survive the save postback. Saving validates the fields, builds
 * an insert or an update, and on success sets msg to a script that shows the account and closes
 * the window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx.sys
{
	public class person_edit : pagebase
	{
		private  csqlcon con=new csqlcon();
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
	    protected System.Web.UI.WebControls.Button bnt_Save;
		protected System.Web.UI.WebControls.Button bnt_Col;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtUserid;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox txtUserName;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.RadioButton rbtNan;
		protected System.Web.UI.WebControls.RadioButton rbtNv;
		protected System.Web.UI.WebControls.Label lblpwd;
		protected System.Web.UI.WebControls.TextBox txtPwd;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtQRpwd;
		public string sql,msg;

		/// <summary>
		/// Row id of the user being edited, kept in view state; it is "0" in new mode and empty
		/// until the first load sets it.
		/// </summary>
		public string id
		{
			get
			{
				object o=ViewState["id"];
				if(o==null)
					return(string.Empty);
				return((string)o);
			}
			set{ViewState["id"]=value;}
		}

		public bool isnew
		{
			get
			{
				object o=ViewState["isnew"];
				if(o==null)
					return(false);
				return((bool)o);
			}
			set{ViewState["isnew"]=value;}
		}
		
		public string deptid
		{
			get
			{
				object o=ViewState["deptid"];
				if(o==null)
					return(string.Empty);
				return((string)o);
			}
			set{ViewState["deptid"]=value;}
		}

		public string deptname
		{
			get
			{
				object o=ViewState["deptname"];
				if(o==null)
					return(string.Empty);
				return((string)o);
			}
			set{ViewState["deptname"]=value;}
		}

		private static string SqlText(string value)
		{
			if (value == null)
				return null;
			return value.Replace("'", "''");
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				
                // The id parameter must be present, even if empty, because ToString is called on
                // it before the empty check.
                string id1=this.Page.Request.QueryString["id"].ToString();
				deptname=Request.Params["deptname"];
				deptid=Request.Params["deptid"];


				if (id1 == "" || id1== null)
				{
					isnew=true;
					id="0";
					lblpwd.Text="用户密码";
				}
				else
				{
				
					isnew=false;
					int numericId;
					// Only a whole number reaches the SQL in showinfo and the update; a
					// non-numeric value such as 12a becomes "0".
					id=int.TryParse(id1, out numericId) ? numericId.ToString() : "0";
					lblpwd.Text="修改密码";
					showinfo();
				}
			}
		}

		/// <summary>
		/// Loads the first row for the stored id into the form, so the query must return a row; the
		/// password is never loaded. A sex other than 男 or 女 leaves both radio buttons unchecked,
		/// and saving then refuses until one is picked.
		/// </summary>
		public void showinfo()
		{
             lblpwd.Text="修改密码";
			sql="select * from t_system_user where id="+id;
			System.Data.DataTable dt;
			dt =con.getdatatable(sql,"t_user");
            this.txtUserid.Text =dt.Rows[0]["user_id"].ToString();
			this.txtUserName.Text=dt.Rows[0]["user_name"].ToString();
			
			rbtNan.Checked=(dt.Rows[0]["sex"].ToString()=="男"?true:false);
			rbtNv.Checked=(dt.Rows[0]["sex"].ToString()=="女"?true:false);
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

		protected void bnt_Save_Click(object sender, System.EventArgs e)
		{

			if(this.txtUserid.Text.Trim()=="")
			{
				ShowMessage("请输入员工编号!");
				return;
			}
			if(!rbtNan.Checked && ! rbtNv.Checked )
			{
				ShowMessage("请选择性别!");
				return;
			}
			string sex="男";
            string pwd="";
			if(rbtNan.Checked)
				sex="男";
			if(rbtNv.Checked)
				sex="女";			

			// The confirmation is compared only when a password was typed; a blank password skips
			// the check.
			if(txtPwd.Text.Trim()!="" && txtPwd.Text.Trim() != txtQRpwd.Text.Trim())
			{
				this.msg="window.alert('确认密码不正确！')";
				return;
			}
			pwd=txtPwd.Text.Trim();
			if(isnew)
			{
				// A new user is refused when the user_id already exists. The new row takes its
				// department id from view state.
				sql="select * from t_system_user where user_id='"+SqlText(txtUserid.Text)+"'";
				System.Data.DataTable dt;
				dt =con.getdatatable(sql,"a");
				if(dt.Rows.Count>0)
				{
					ShowMessage("该工号已存在!");
					return;
				}
				sql="insert into t_system_user(user_id,user_name,sex,password,dept_id)values ('"
					+SqlText(txtUserid.Text)+"','"+SqlText(txtUserName.Text)+"','"+sex+"','"+SqlText(pwd)+"','"+SqlText(deptid)+"')";
				
			}
			else
			{
				// The password column is written only when a password was typed, so a blank field
				// keeps the stored one: with pwd "" the password fragment is left out entirely.
				sql="Update t_system_user set user_id='"+SqlText(txtUserid.Text)+"',user_name='"+SqlText(txtUserName.Text)+"'"
					+",sex='"+sex+"'"+(pwd!=""?",password='"+SqlText(pwd)+"'":"")+" where id="+id;
				
				
			}
			
			try
			{
				con.executesql(sql);
				string str;
				// A blank password is reported as <空> in the success message.
				if(txtPwd.Text.Trim()!="")
					str=txtPwd.Text.Trim();
				else
					str="<空>";
				this.msg="window.alert('保存成功！帐号是："+txtUserid.Text+" 密码是:"+str+"');window.close();";
				
			}
			catch(Exception)
			{
				ShowMessage("保存出错!");
			}
		}

		protected void bnt_Col_Click(object sender, System.EventArgs e)
		{
		}
	}
}
