/*
 * Shows one check record, chosen by the id query parameter, as a printable form. showresult first
 * reads the record joined to its user and fills the header labels only when the record belongs to
 * the logged-in user. It then loads the record row and calls iniform with the record's check type.
 * iniform reads the template items for that type and builds HTML table rows, two items per row,
 * each showing the item name and the record's value for that item's column. The finished markup is
 * stored in ViewState through the rows property.
 */
namespace health.aspx
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class person_query_edit : pagebase
    {
        /// <summary>
        /// 存放待查询人的工号,日期,类型
        /// </summary>
        public static string s_user_id, s_check_date, s_type;

        #region 获取或设置viewstate变量值

        /// <summary>
        /// Holds the generated table-row HTML; the getter has no default, so it expects iniform to
        /// have stored a value for this page state first.
        /// </summary>
        public string rows {
            get{
                return ViewState["rows"].ToString ();
            }
            set{
                ViewState["rows"] = value;
            }
        }

        public string id
        {
            get
            {
                return  ViewState["id"].ToString();
            }
            set
            {
                ViewState["id"] = value;
            }
        }

        #endregion

        csqlcon con = new csqlcon();

        protected HtmlForm Form1;
        protected Button btn_print;
        protected Button btn_close;
        protected Label Label6;
        protected Label lb_user_id;
        protected Label Label4;
        protected Label lb_user_name;
        protected Label Label3;
        protected Label lb_check_type;
        protected Label Label1;
        protected Label lb_check_date;
        protected Label Label2;
        protected Label lb_doctor;
        protected Label Label9;
        protected Label lb_report_date;
        protected Label Label10;
        protected TextBox tb_result;


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The id query parameter is required here: ToString is called on it directly.
                id = Request.QueryString["id"].ToString();

                showresult();

                // 打印预览
                btn_print.Attributes.Add("onclick", "document.execCommand('Print');");
            }
        }

        /// <summary>
        /// 检验结果
        /// </summary>
        private void showresult()
        {
            string sql;

            // 声明程序变量
            string user_id = "", check_date = "", check_type = "";

            // Joins the record to t_system_user to get the user name; quotes in the id are
            // doubled.
            sql = "select i.*,u.user_name from t_check_info i,t_system_user u where i.user_id=u.user_id and i.id='" + id.Replace("'", "''") + "'";
            SqlDataReader dr = con.getdatareader(sql);

            // 只显示本人的体检记录
            if (dr.Read() && string.Equals(dr["user_id"].ToString(), per.Userid, StringComparison.OrdinalIgnoreCase))
            {
                user_id = dr["user_id"].ToString();
                check_date = dr["check_date"].ToString();
                check_type = dr["check_type"].ToString();
                lb_user_id.Text = user_id;
                lb_user_name.Text = dr["user_name"].ToString();
                lb_check_date.Text = check_date;
                lb_check_type.Text = check_type;
                tb_result.Text = dr["result"].ToString();
                lb_doctor.Text = dr["doctor"].ToString();
                lb_report_date.Text = dr["report_date"].ToString();
            }

            // The reader and con's connection are closed before the next query, which goes through
            // the same csqlcon object.
            dr.Close();
            con.sqlcon.Close();

            // 显示体检信息
            sql = "select * from t_check_info where id='" + id.Replace("'", "''") + "'";
            // This row is loaded without the owner check; iniform reads only its first row, by
            // item column name.
            DataTable dtable = con.getdatatable(sql, "a");

            iniform(check_type, dtable);

        }


        /// <summary>
        /// 根据模板构造检查结果列表
        /// </summary>
        /// <param name="type">模版类型</param>
        /// <param name="dtable">模板结果集</param>
        private void iniform(string type, DataTable dtable)
        {
            // 根据检查类型检索检查项目
            string sql = "select * from t_info where type='" + type.Replace("'", "''") + "'";
            DataTable dtb = con.getdatatable(sql, "b");
            // Rows needed is half the item count, rounded up: 5 items give 3 table rows, the last
            // with an empty second half.
            int rowcount = dtb.Rows.Count;

            //  以两个检查项目为一行显示
            int trcount;
            if (rowcount % 2 == 0) trcount = rowcount / 2;
            else trcount = rowcount / 2 + 1;

            // 定义声明SqlDataReader对象
            SqlDataReader sqldr = con.getdatareader(sql);

            // 定义得到行列变量
            string table_tr = "";
            
            for (int i = 0; i < trcount; i++)
            {
                try
                {
                    if (sqldr.Read())
                    {
                        string item_i = sqldr["item"].ToString();
                        string mark_i = sqldr["item_name"].ToString();
                        // Each item's "item" value names a column of t_check_info, and that column
                        // in the record row supplies the displayed value.
                        string value_i = dtable.Rows[0][item_i].ToString();

                        // Starts a row with the first item of the pair; every text value goes
                        // through encode before it enters the markup.
                        table_tr = table_tr + "<TR height='25'><TD class='sys_grid_cell_label' style=\"width: 20%;\" height='25'>&nbsp;&nbsp;" + encode(mark_i) + "</TD><TD class='sys_grid_cell' style=\"width:'30%';\" height='25'><INPUT class='sys_editbox' id='" + encode(item_i) + "' style=\"width:'100%';\" type='text' name='tb' runat='server' value='" + encode(value_i) + "'></TD>";
                    }

                    if (sqldr.Read())
                    {
                        string item_i = sqldr["item"].ToString();
                        string mark_i = sqldr["item_name"].ToString();
                        string value_i = dtable.Rows[0][item_i].ToString();

                        table_tr = table_tr + "<TD class='sys_grid_cell_label' style=\"width:20%;\" >&nbsp;&nbsp;" + encode(mark_i) + "</TD><TD class='sys_grid_cell' width='30%'><INPUT class='sys_editbox' id='" + encode(item_i) + "' style=\"width:'100%';\" type='text' name='tb' runat='server' value='" + encode(value_i) + "' ></TD></TR>";
                    }
                    else
                    { 
                        // When the item count is odd, blank cells close the last row.
                        table_tr = table_tr + "<TD class='sys_grid_cell_label' style=\"width:20%;\" ></TD><TD class='sys_grid_cell' style=\"width:'30%';\"></TD></TR>";
                    }
                }
                catch
                {
                    // On an error the reader and connection are closed and a message is shown.
                    sqldr.Close();
                    con.sqlcon.Close();
                    ShowMessage("查询出错，请重试！");
                }
            }

            // The accumulated markup is saved even when it is empty, for example when the template
            // has no items.
            this.rows = table_tr;
            sqldr.Close();
            con.sqlcon.Close();
        }

        private static string encode(string s)
        {
            // HtmlEncode plus replacing apostrophes with &#39; keeps values inside the
            // single-quoted attributes used above; O'Li becomes O&#39;Li.
            return HttpUtility.HtmlEncode(s).Replace("'", "&#39;");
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
