/*
 * Edits one employee record in t_system_user, either creating a new row or updating an existing
 * one. Page_Load picks the mode from the id query parameter and keeps it in view state through
 * isnew and id, together with the department passed in the query; in edit mode show fills the form
 * from the database. btn_save_Click validates the form and builds SQL text from SqlText-escaped
 * values. It then either inserts after a duplicate check or updates the row keyed by the stored
 * id, and afterwards keeps the page in edit mode on the saved user_id. btn_continue_Click clears
 * the form for a new record in the same department.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace health.aspx
{
	/// <summary>
	/// person_edit 的摘要说明。
	/// </summary>
	public class person_edit : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btn_continue;
		protected System.Web.UI.WebControls.Button btn_save;
		protected System.Web.UI.WebControls.Button btn_print;
		protected System.Web.UI.WebControls.Button btn_close;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.TextBox tb_user_id;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label9;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_user_name;
		protected System.Web.UI.WebControls.Label lblPro_Type;
		protected System.Web.UI.WebControls.RadioButton rb_man;
		protected System.Web.UI.WebControls.RadioButton rb_woman;
		protected System.Web.UI.WebControls.Label Label17;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_birth_date;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox tb_dept;
		protected System.Web.UI.WebControls.Button btn_dept;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd_dept;
		protected System.Web.UI.WebControls.Label lblPro_Term;
		protected System.Web.UI.WebControls.TextBox tb_work_type;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_job_date;
		protected System.Web.UI.WebControls.Label lblPro_Id_old;
		protected System.Web.UI.WebControls.RadioButton rb_a;
		protected System.Web.UI.WebControls.RadioButton rb_b;
		protected System.Web.UI.WebControls.RadioButton rb_o;
		protected System.Web.UI.WebControls.RadioButton rb_ab;
        protected System.Web.UI.WebControls.RadioButton rb_wd;
        protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_mate;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox tb_password;
		protected System.Web.UI.WebControls.Button btn_pwd;
		protected System.Web.UI.WebControls.Label lblPro_Name;
		protected System.Web.UI.WebControls.TextBox tb_health;
		protected System.Web.UI.WebControls.Label lblOwneR_name;
		protected System.Web.UI.WebControls.TextBox tb_cure;
		protected System.Web.UI.WebControls.Label Label13;
        protected System.Web.UI.WebControls.TextBox tb_memo;
		csqlcon con = new csqlcon();        

        #region 页面变量
		/// <summary>
		/// user_id of the record being edited, or "" for a new one. The update's WHERE clause uses
		/// it, so it keeps the old value until a save succeeds, even if the user_id box has been
		/// changed.
		/// </summary>
		public string id
		{
			get
			{
				object obj = this.ViewState["id"];
				if (obj == null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["id"] =value;
			}

		}

		/// <summary>
		/// True while the form holds an unsaved record. Reads as false when view state lacks the
		/// key.
		/// </summary>
		public bool isnew
		{
			get
			{
				object obj = this.ViewState["isnew"];
				if (obj == null) return false;
				else return (bool)obj;
			}
			set
			{
				this.ViewState["isnew"] =value;
			}

		}
		public string userid
		{
			get
			{
				object b = this.ViewState["userid"];
				if (b == null) return "";
				else return (string)b;
			}
			set
			{
				this.ViewState["userid"] = value;
			}
		}
		/// <summary>
		/// Department from the query string, reused by btn_continue_Click to prefill each further
		/// new record.
		/// </summary>
		public string deptid
		{
			get
			{
				object obj = this.ViewState["deptid"];
				if (obj == null) return string.Empty;
				else return (string)obj;
			}
			set
			{
				this.ViewState["deptid"] = value;
			}
		}

		public string deptname
		{
			get
			{
				object obj = this.ViewState["deptname"];
				if (obj == null) return string.Empty;
				else return (string)obj;
			}
			set
			{
				this.ViewState["deptname"] = value;
			}
		}
        
		public string fname;
		public string pfname;
		public string url;
		protected System.Web.UI.HtmlControls.HtmlInputText Text1;
		protected System.Web.UI.HtmlControls.HtmlInputText Text2;
		protected System.Web.UI.WebControls.DropDownList Dropdownlist1;
		protected System.Web.UI.WebControls.DropDownList Dropdownlist2;
		protected System.Web.UI.HtmlControls.HtmlInputText Text3;
		protected System.Web.UI.WebControls.RadioButton Radiobutton1;
		protected System.Web.UI.WebControls.RadioButton Radiobutton2;
		protected System.Web.UI.WebControls.RadioButton Radiobutton3;
		protected System.Web.UI.WebControls.RadioButton Radiobutton4;
		protected System.Web.UI.WebControls.TextBox Textbox1;
        #endregion


        #region 加载页面
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                // Only idtemp comes from the query string. deptname and deptid use Request.Params,
                // which also searches form, cookie and server variables.
                string idtemp = this.Page.Request.QueryString["id"];
                deptname = Request.Params["deptname"];
                deptid = Request.Params["deptid"];
                // A missing or empty id means create. The department box and hidden field are
                // prefilled from the query values, and hd_dept is what a save actually reads.
                if (idtemp == "" || idtemp == null)
                {
                    isnew = true;
                    id = "";
                    tb_dept.Text = deptname;
                    hd_dept.Value = deptid;
                }
                else
                {
                    isnew = false;
                    id = idtemp;
                    show(idtemp);
                }
                btn_print.Attributes.Add("onclick", "document.execCommand('Print');");                
            }
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null value is returned as null.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null) return null;
            return value.Replace("'", "''");
        }

        private void show(string id)
        {
            // The left join keeps the user even when dept_id matches no department; in that case
            // dept_name reads as an empty string.
            SqlDataReader dr = con.getdatareader("select u.*,d.dept_name,password from t_system_user u left join t_system_department d on u.dept_id=d.id where u.user_id='" + SqlText(id) + "'");
            // Without a matching row the form stays as rendered, but id still holds the requested
            // value.
            if (dr.Read())
            {
                tb_user_id.Text = dr["user_id"].ToString();
                tb_user_name.Value = dr["user_name"].ToString();
                // Any sex value other than 男 checks the woman button.
                if (dr["sex"].ToString() == "男")
                    rb_man.Checked = true;
                else
                    rb_woman.Checked = true;
                // ToString of DBNull is empty, so a null date shows as blank. Otherwise the value
                // is cast to DateTime and shown as yyyy-MM-dd.
                tb_birth_date.Value = (dr["birth_date"].ToString() != null && dr["birth_date"].ToString() != "") ? ((DateTime)dr["birth_date"]).ToString("yyyy-MM-dd") : "";
                tb_job_date.Value = (dr["job_date"].ToString() != null && dr["job_date"].ToString() != "") ? ((DateTime)dr["job_date"]).ToString("yyyy-MM-dd") : "";
                tb_work_type.Text = dr["work_type"].ToString();
                tb_dept.Text = dr["dept_name"].ToString();
                hd_dept.Value = dr["dept_id"].ToString();
                // Each blood button is checked only on an exact match. A value outside these five
                // leaves the buttons as they were.
                if (dr["blood"].ToString() == "未定")
                    rb_wd.Checked = true;
                if (dr["blood"].ToString() == "A")
                    rb_a.Checked = true;
                if (dr["blood"].ToString() == "B")
                    rb_b.Checked = true;
                if (dr["blood"].ToString() == "O")
                    rb_o.Checked = true;
                if (dr["blood"].ToString() == "AB")
                    rb_ab.Checked = true;

                tb_mate.Value = dr["mate"].ToString();
                tb_health.Text = dr["health"].ToString();
                tb_cure.Text = dr["cure"].ToString();
                
                tb_memo.Text = dr["memo"].ToString();
                // Written as a value attribute because a TextBox in password mode does not render
                // its Text, but it does render this attribute.
                tb_password.Attributes.Add("value", dr["password"].ToString());
            }

            dr.Close();
            con.sqlcon.Close();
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

		#region 保存
		protected void btn_save_Click(object sender, System.EventArgs e)
        {
            //判断编号、姓名不能为空
            string sqlstr = "";
            // Validation stops at the first empty required field, checked in order: employee
            // number, name, then department.
            string user_id = tb_user_id.Text;
            if (user_id == "" || user_id == null)
            {
                ShowMessage("员工编号不能为空!");
                return;
            }

            string user_name = tb_user_name.Value;
            if (user_name == "" || user_name == null)
            {
                ShowMessage("员工姓名不能为空!");
                return;
            }

            string sex;
            if (rb_man.Checked) sex = "男";
            else sex = "女";

            string birth_date;
            // An empty date becomes the bare SQL word null and a filled one a quoted literal, so
            // either can follow "set @birthdate=".
            if (tb_birth_date.Value == "") birth_date = "null";
            else birth_date = "'" + SqlText(tb_birth_date.Value) + "'";
            
            string work_type = tb_work_type.Text;

            string dept_id = hd_dept.Value;
            if (dept_id == "" || dept_id == null)
            {
                ShowMessage("部门不能为空!");
                return;
            }
            int dept_number;
            // dept_id is placed unquoted in the SQL, so it has to parse as an integer before any
            // statement is built.
            if (!int.TryParse(dept_id, out dept_number))
            {
                ShowMessage("保存失败!");
                return;
            }

            string job_date;
            if (tb_job_date.Value == "") job_date = "null";
            else job_date = "'" + SqlText(tb_job_date.Value) + "'";
            
            // The checks run in order and the last checked button wins. With none checked, blood
            // stays empty.
            string blood = "";
            if (rb_a.Checked) blood = "A";
            if (rb_b.Checked) blood = "B";
            if (rb_o.Checked) blood = "O";
            if (rb_ab.Checked) blood = "AB";
            if (rb_wd.Checked) blood = "未定";



            string mate = tb_mate.Value;
            string health = tb_health.Text;
            string cure = tb_cure.Text;
            string memo = tb_memo.Text;
            string password = tb_password.Text;



            if (isnew)
            {

                // Looks up the new user_id before inserting. A hit stops with a message and saves
                // nothing.
                SqlDataReader dr = con.getdatareader("select user_id from t_system_user where user_id='" + SqlText(user_id) + "'");
                if (dr.Read())
                {
                    ShowMessage("员工编号已存在！");
                    dr.Close();
                    con.sqlcon.Close();
                    return;
                }
                else
                {
                    dr.Close();
                    con.sqlcon.Close();
                    // The batch declares two datetime variables, assigns them the date literal or
                    // null so SQL Server converts the text, then inserts. For example, an empty
                    // birth date gives "set @birthdate=null".
                    sqlstr = "declare @birthdate datetime,@job_date datetime "
                        + " set @birthdate=" + birth_date + " set @job_date=" + job_date
                        + " begin "
                        + " insert into t_system_user(user_id,user_name,sex,birth_date,work_type,dept_id,blood, mate,health,cure,memo,job_date,password)"
                        + " values('" + SqlText(user_id) + "','" + SqlText(user_name) + "','"
                        + sex + "',@birthdate,'" + SqlText(work_type) + "'," + dept_id + ",'"
                        + blood + "','" + SqlText(mate) + "','" + SqlText(health) + "','" + SqlText(cure) + "','" + SqlText(memo) + "',@job_date,'" + SqlText(password)
                        + "') end";
                    try
                    {
                        con.executesql(sqlstr);
                        ShowMessage("保存成功!");
                        // After a successful insert the page switches to edit mode on the new
                        // user_id, so a second save updates instead of inserting again.
                        isnew = false;
                        id = user_id;
                    }
                    catch (Exception ex)
                    {
                        // Only this branch appends the exception message to the failure text.
                        ShowMessage("保存失败!"+ex.Message);
                    }                    
                }
            }
            else
            {
                // Updates the row found by the stored id and may change its user_id to the value
                // in the box.
                sqlstr = "declare @birthdate datetime,@job_date datetime"
                    + " set @birthdate=" + birth_date + " set @job_date=" + job_date
                    + " begin update t_system_user set user_id='" + SqlText(user_id) + "', user_name='" + SqlText(user_name) + "',sex='"
                    + sex + "',birth_date=@birthdate,work_type= '" + SqlText(work_type) + "',dept_id=" + dept_id + ",blood='"
                    + blood + "',mate='" + SqlText(mate) + "',health='" + SqlText(health) + "',cure='" + SqlText(cure) + "',memo='" + SqlText(memo) + "',job_date=@job_date,password='" + SqlText(password)
                    + "' where user_id='" + SqlText(id) + "' end";
                try
                {
                    con.executesql(sqlstr);
                    ShowMessage("保存成功!");
                    // id follows the saved user_id, so the next update still finds the row after a
                    // key change.
                    id = user_id;
                }
                catch
                {
                    ShowMessage("保存失败!");
                }
            }
        }
        #endregion
        #region 继续
        protected void btn_continue_Click(object sender, System.EventArgs e)
        {
            // Starts a new record without reloading the page. Mode and id are reset, the
            // department is restored from the query values, and every field is cleared, with man
            // and 未定 selected.
            isnew = true;
            id = "";
            tb_dept.Text = deptname;
            hd_dept.Value = deptid;
            tb_user_id.Text = "";
            tb_user_name.Value = "";
            rb_man.Checked = true;
            tb_birth_date.Value = "";
            tb_job_date.Value = "";
            tb_work_type.Text = "";
            rb_wd.Checked = true;
            tb_mate.Value = "";
            tb_health.Text = "";
            tb_cure.Text = "";
            tb_memo.Text = "";
            tb_password.Text = "";
        }
        #endregion

        #region 明文显示密码
        protected void btn_pwd_Click(object sender, System.EventArgs e)
        {
            // Switching the box to single-line mode makes it render its text, so the password is
            // shown in plain view on the next response.
            tb_password.TextMode = TextBoxMode.SingleLine;
        }
        #endregion
    }
}
