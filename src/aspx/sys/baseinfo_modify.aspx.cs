/*
 * Add or edit form for one t_system_baseinfo entry. Page_Load picks new or edit mode from the id
 * query parameter, may preset and lock the type from typeid, and calls showinfo to fill the fields
 * from any row with that id. Saving requires a type and a name. For a new entry it refuses a name
 * that already exists within the same type, inserts the row, reads back the identity and switches
 * to edit mode. For an existing entry it updates the row by id. isnew and id are kept in ViewState
 * so the mode carries across postbacks.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace health.aspx.sys
{
    public class baseinfo_modify : pagebase
    {
        csqlcon con = new csqlcon();

        #region 获取或设置viewstate变量值

        //是否保存
        public bool isnew
        {
            // Defaults to true when ViewState holds no value.
            get
            {
                object str = this.ViewState["isnew"];
                if (str == null)
                    return true;
                else
                    return (bool)str;
            }
            set
            {
                this.ViewState["isnew"] = value;
            }
        }

        public string deptid
        {
            get
            {
                object str = this.ViewState["deptid"];
                if (str == null)
                    return string.Empty;
                else
                    return (string)str;
            }
            set
            {
                this.ViewState["deptid"] = value;
            }
        }

        public string id
        {
            get
            {
                object str = this.ViewState["id"];
                if (str == null)
                    return string.Empty;
                else
                    return (string)str;
            }
            set
            {
                this.ViewState["id"] = value;
            }
        }
        #endregion

        public string msg;
        public string sql;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Button bnt_Col;
        protected System.Web.UI.WebControls.Button bnt_Save;
        protected System.Web.UI.WebControls.Button bnt_return;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label Label5;
        protected System.Web.UI.WebControls.TextBox tb_info_type;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.WebControls.Label Label6;
        protected System.Web.UI.WebControls.TextBox tb_info_name;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.TextBox tb_info_desc;
        protected System.Web.UI.WebControls.Label lbl_info_code;
        protected System.Web.UI.WebControls.TextBox tb_info_code;
        protected System.Web.UI.WebControls.Label Label3;
        protected System.Web.UI.WebControls.TextBox tb_sort_id;
        protected System.Web.UI.WebControls.CheckBox ck_if_valid;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                if ((Request.QueryString["id"] == null) || (Request.QueryString["id"].ToString() == ""))
                {
                    // A missing or empty id means a new entry, recorded as id "0"; showinfo still
                    // looks up id '0' and leaves the fields empty when no row matches.
                    id = "0";
                    isnew = true;
                }
                else
                {
                    id = Request.QueryString["id"].ToString();
                    isnew = false;
                }

                // Request.Params also covers form fields and cookies, not only the query string.
                if ((Request.Params["typeid"] != null) && (Request.Params["typeid"].ToString() != ""))
                {
                    tb_info_type.Text = Request.Params["typeid"].ToString();
                    tb_info_type.Enabled = false;
                }

                showinfo();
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


        /// <summary>
        /// 显示修改信息
        /// </summary>
        public void showinfo()
        {
            //加载显示信息
            string sql = "select * from t_system_baseinfo where id='" + id.Replace("'", "''") + "'";

            System.Data.SqlClient.SqlDataReader dr = con.getdatareader(sql);

            if (dr.Read())
            {
                // A found row always locks the type box, whether or not typeid was given.
                tb_info_type.Enabled = false;
                tb_info_type.Text = dr["info_type"].ToString();
                tb_info_name.Text = dr["info_name"].ToString();
                tb_info_desc.Text = dr["info_desc"].ToString();
                tb_info_code.Text = dr["info_code"].ToString();
                tb_sort_id.Text = dr["sort_id"].ToString();
                // Only the stored value "1" checks the box; any other value leaves it unchecked.
                ck_if_valid.Checked = dr["if_valid"].ToString() == "1" ? true : false;
            }

            // Closes the reader and the shared connection so the next query through con starts
            // clean.
            dr.Close();
            con.sqlcon.Close();


        }


        //保存
        protected void bnt_Save_Click(object sender, System.EventArgs e)
        {
            //信息类型
            string info_type = tb_info_type.Text.Trim().Replace("'", "''");

            // An empty type stops the save before any database access.
            if (info_type == "" || info_type == null)
            {
                ShowMessage("请输入信息类型!");
                return;
            }

            //信息值
            string temp = tb_info_name.Text.Trim().Replace("'", "''");

            if (temp == "" || temp == null)
            {
                ShowMessage("请输入信息值!");
                return;
            }

            //描述
            string info_desc = tb_info_desc.Text.Replace("'", "''");

            //扩展代码
            string info_code = tb_info_code.Text.Replace("'", "''");

            //排序号
            string sort_id = tb_sort_id.Text.Replace("'", "''");

            //是否有效
            string if_valid = ck_if_valid.Checked ? "1" : "0";


            // The duplicate check runs only for new entries; updates rename without checking.
            if (isnew == true)
            {
                //如果已存在,提示不能保存
                string sqlcheck = "select * from t_system_baseinfo where info_name='" + temp +"'" + 
                    " and info_type='" + info_type + "'";

                System.Data.SqlClient.SqlDataReader dr = con.getdatareader(sqlcheck);

                if (dr.Read())
                {
                    ShowMessage("该名称已存在！");
                    dr.Close();
                    con.sqlcon.Close();
                }
                else
                {
                    dr.Close();
                    con.sqlcon.Close();
                    sql = "insert into t_system_baseinfo(info_type,info_name,info_desc,sort_id,info_code,if_valid) values " +
                                                     "('" + info_type + "','" + temp + "','" + info_desc + "','"+ sort_id + "','" + info_code + 
                                                     "','" + if_valid + "')";

                    try
                    {
                        // The insert and "select @@IDENTITY id" run as one batch through
                        // getdatatable, so row 0 carries the new key; the next save then updates
                        // this row.
                        id = con.getdatatable(sql + " select @@IDENTITY id", "a").Rows[0]["id"].ToString();
                        ShowMessage("保存成功!");
                        // Later saves update the new entry by its id.
                        isnew = false;
                    }
                    catch (Exception myex)
                    {
                        // The exception text is appended to the failure message.
                        ShowMessage("保存失败!" + myex.Message);
                    }
                }
            }
            else
            {
                // Updates all six editable columns of the row whose id is held in ViewState.
                sql = "update t_system_baseinfo set info_type='" + info_type + "',info_name='" + temp +
                    "',info_desc='" + info_desc + "',sort_id='" + sort_id + "',info_code='"+ info_code + 
                    "',if_valid='" + if_valid + "' where id='" + id.Replace("'", "''") + "'";

                try
                {
                    con.executesql(sql);
                    ShowMessage("保存成功!");
                }
                catch
                {
                    // Update failures show a message without details.
                    ShowMessage("保存失败!");
                }
            }
        }

    }
}
