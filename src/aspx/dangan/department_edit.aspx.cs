/*
 * Adds or edits one row of t_system_department. With action=add, the id in the query string names
 * the parent, whose name and id prefill the parent fields. Otherwise id names the department being
 * edited, and its name and parent are loaded. The id and the add/edit mode are kept in ViewState,
 * and btnsave_Click writes an insert or an update built from the form.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx.dangan
{
	/// <summary>
	/// department_edit 的摘要说明。
	/// </summary>
	public class department_edit : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btnsave;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox tbDeptName;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox tb_updept;
		protected System.Web.UI.WebControls.Button btn_dept;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd_dept_id;
		public string msg;
		private string sql;

		csqlcon con=new csqlcon();

		public string deptid
		{
			get
			{
				// A missing id is stored as null and read back as an empty string.
				object o=ViewState["DEPTID"];
				if (o==null) return String.Empty;
				return (string)o;
			}
			set
			{
				ViewState["DEPTID"]=value;
			}
		}
		public string parentid
		{
			get
			{
				object o=ViewState["parentid"];
				if (o==null) return String.Empty;
				return (string)o;
			}
			set
			{
				ViewState["parentid"]=value;
			}
		}
		public bool isnew
		{
			get
			{
				object o=ViewState["IsNew"];
				// Defaults to add mode when nothing has been stored.
				if (o==null) return true;
				return (bool)o;
			}
			set
			{
				ViewState["IsNew"]=value;
			}
		}

		private static string SqlEscape(string value)
		{
			// Doubles single quotes so the value stays inside a quoted SQL literal: it's becomes
			// it''s, and null passes through.
			return value==null ? null : value.Replace("'","''");
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				deptid=Page.Request.QueryString["id"];
				if (Page.Request.QueryString["action"]=="add") 
				{
					isnew=true;
					
					// If no row matches, the parent fields are cleared and the new department goes
					// in at top level.
					SqlDataReader sdr = con.getdatareader("select * from t_system_department where id='"+SqlEscape(deptid)+"'");
					if (sdr.Read())
					{
						tb_updept.Text=sdr["dept_name"].ToString();
						hd_dept_id.Value=sdr["id"].ToString();
					}
					else
					{
						tb_updept.Text="";
						hd_dept_id.Value="";
					}
					sdr.Close();
					// The reader and con.sqlcon are closed after each lookup, before another query
					// runs on con.
					con.sqlcon.Close();
				}
				else 
				{
					isnew=false;
					// The subquery fetches the parent's name. A top-level row has no matching
					// parent, so parent_name comes back empty.
					sql="select a.id,a.dept_name,a.parent_id,(select dept_name from t_system_department  where id=a.parent_id) parent_name,sort_id from t_system_department a where a.id='"+SqlEscape(deptid)+"'";
					SqlDataReader sdr = con.getdatareader(sql);
					if (sdr.Read())
					{
						tbDeptName.Text=sdr["dept_name"].ToString();
						tb_updept.Text=sdr["parent_name"].ToString();
						hd_dept_id.Value=sdr["parent_id"].ToString();
					}
					sdr.Close();
					con.sqlcon.Close();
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

		protected void btnsave_Click(object sender, System.EventArgs e)
		{
			string deptname=tbDeptName.Text;
			string parent_id=hd_dept_id.Value;
			SqlDataReader sdr;
			// An empty parent becomes 0, the value this page stores for top-level departments.
			if (parent_id=="" || parent_id==null) parent_id="0";
			if (isnew)
			{
				// The duplicate-name check runs only for new rows; an edit is written without it.
				sdr = con.getdatareader("select id from t_system_department where dept_name='"+SqlEscape(deptname)+"'");
				if (sdr.Read()) 
				{
					ShowMessage("该部门已存在!");
					sdr.Close();
					con.sqlcon.Close();
					return;
				}
				sdr.Close();
				con.sqlcon.Close();
				sql="insert into t_system_department(parent_id,dept_name) values('"+SqlEscape(parent_id)+"','"+SqlEscape(deptname)+"')";
			}
			else
			{
				sql="update t_system_department set dept_name='"+SqlEscape(deptname)+"',parent_id='"+SqlEscape(parent_id)+"' where id='"+SqlEscape(deptid)+"'";
			}
			try
			{
				con.executesql(sql);
				JavaScript_msg("alert('保存成功!');window.close();");
			}
			catch
			{
				msg="alert('保存失败!')";
			}
		}
	}
}
