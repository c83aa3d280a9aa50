/*
 * Shows the signed-in user's own details and a paged, sortable list of that user's check records
 * from t_check_info. On the first load it fills the check-type list, reads the user id from
 * per.Userid and fills the detail boxes. It also applies an optional checktype query value and
 * sorts by CHECK_DATE descending. DataGridDataBind is the single path that rebuilds the list: it
 * reads the date and type filters, queries, sorts by the column and direction kept in view state,
 * and hands paging to Pager1. The query button, type change, sort and pager events all end there,
 * while page size and page index live in session.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;



namespace health.aspx
{
    /// <summary>
    /// person_query_grid 的摘要说明。
    /// </summary>
    public class person_query_grid : pagebase
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.LinkButton Linkbutton1;
        protected System.Web.UI.WebControls.LinkButton btnRePwd;
        protected System.Web.UI.WebControls.LinkButton btnReLogin;
        protected System.Web.UI.WebControls.Label Label14;
        protected System.Web.UI.WebControls.TextBox tb_per_id;
        protected System.Web.UI.WebControls.Label Label15;
        protected System.Web.UI.WebControls.TextBox tb_per_name;
        protected System.Web.UI.WebControls.Label Label16;
        protected System.Web.UI.WebControls.TextBox tb_sex;
        protected System.Web.UI.WebControls.Label Label6;
        protected System.Web.UI.WebControls.TextBox tb_birth_date;
        protected System.Web.UI.WebControls.Label Label7;
        protected System.Web.UI.WebControls.TextBox tb_dept;
        protected System.Web.UI.WebControls.Label Label8;
        protected System.Web.UI.WebControls.TextBox tb_duty;
        protected System.Web.UI.WebControls.Label Label9;
        protected System.Web.UI.WebControls.TextBox tb_mate;
        protected System.Web.UI.WebControls.Label Label10;
        protected System.Web.UI.WebControls.TextBox tb_blood;
        protected System.Web.UI.WebControls.Label Label11;
        protected System.Web.UI.WebControls.TextBox tb_health;
        protected System.Web.UI.WebControls.Label Label12;
        protected System.Web.UI.WebControls.TextBox tb_cure;
        protected System.Web.UI.WebControls.Label Label13;
        protected System.Web.UI.WebControls.TextBox tb_memo;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.HtmlControls.HtmlInputText txtsdate;
        protected System.Web.UI.WebControls.Label Label3;
        protected System.Web.UI.HtmlControls.HtmlInputText txtedate;
        protected System.Web.UI.WebControls.DropDownList ddl_check_type;
        protected System.Web.UI.WebControls.Button btn_query;
        protected System.Web.UI.WebControls.GridView gdv;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
        protected health.modules.Pager Pager1;
        int CurrentPage;
        csqlcon con = new csqlcon();
        private string sql = "";


        #region 页面参数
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
                this.ViewState["id"] = value;
            }
        }
        public string msg = null;//提示信息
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
        public string date1
        {
            get
            {
                object b = this.ViewState["date1"];
                if (b == null) return "";
                else return (string)b;
            }
            set
            {
                this.ViewState["date1"] = value;
            }
        }
        public string date2
        {
            get
            {
                object b = this.ViewState["date2"];
                if (b == null) return "";
                else return (string)b;
            }
            set
            {
                this.ViewState["date2"] = value;
            }
        }

        public string checktype
        {
            get
            {
                object result = this.ViewState["checktype"];
                if (result == null) return "";
                else return (string)result;
            }
            set
            {
                this.ViewState["checktype"] = value;
            }
        }

        public string tj
        {
            get
            {
                object result = this.ViewState["tj"];
                if (result == null) return "";
                else return (string)result;
            }
            set
            {
                this.ViewState["tj"] = value;
            }
        }
        public string txtvalue
        {
            get
            {
                object result = this.ViewState["txtvalue"];
                if (result == null) return "";
                else return (string)result;
            }
            set
            {
                this.ViewState["txtvalue"] = value;
            }
        }
        public string rolelist
        {
            get
            {
                object result = this.ViewState["rolelist"];
                if (result == null) return "";
                else return (string)result;
            }
            set
            {
                this.ViewState["rolelist"] = value;
            }
        }


        //每页显示行数
        public string rownum
        {
            get
            {
                // Rows per page, kept in session as a string with default "10". It must parse as
                // an integer wherever DataGridDataBind and the pager handler use it.
                object obj = Session["page"];
                if (obj == null) return "10";
                else return (string)obj;
            }
            set
            {
                Session["page"] = value;
            }
        }
        public int currentPage
        {
            get
            {
                // One-based page index kept in session, default 1. The row numbering in
                // gdv_RowDataBound relies on it starting at 1.
                object obj = Session["CurrentPageIndex"];
                if (obj == null) return 1;
                else return (int)obj;
            }
            set
            {
                Session["CurrentPageIndex"] = value;
            }
        }
        #endregion

        #region 页面载入
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Attached on every request, postbacks included, because event handler wiring is not
            // kept between requests.
            Pager1.NavigationClick += new System.EventHandler(this.Pager1_NavigationClick);
            // The pager's add, delete and modify buttons are hidden, so the list here is
            // read-only.
            Pager1.btn_add.Visible = false;
            Pager1.btn_del.Visible = false;
            Pager1.btn_modify.Visible = false;
            if (!IsPostBack)
            {
                rolelist = get_role_list();
                ini_type();
                userid = per.Userid.ToString();
                showinfo(userid);
                checktype = Request.Params["checktype"];
                if (checktype != "" && checktype != null)
                {
                    // Setting SelectedValue on a bound list throws if checktype is not among the
                    // loaded types, which is why ini_type has to run first.
                    ddl_check_type.SelectedValue = checktype;
                }
                // Initial sort. gdv_Sorting also compares against this key to decide whether to
                // flip the direction.
                ViewState["SortOrder"] = "CHECK_DATE";
                ViewState["OrderDire"] = "Desc";
                DataGridDataBind();
            }
        }
        #endregion

        public void ini_type()
        {
            string sqlstr = "select distinct type  from t_info ";
            DataView dv = con.getdataview(sqlstr, "a");
            ddl_check_type.DataSource = dv;
            ddl_check_type.DataTextField = "type";
            ddl_check_type.DataValueField = "type";
            ddl_check_type.DataBind();
            // The empty-valued first item means all types, and DataGridDataBind skips the type
            // condition when the value is empty.
            ddl_check_type.Items.Insert(0, new ListItem("=选择检查种类=", ""));
           
        }

        private static string SqlText(string value)
        {
            if (value == null) return null;
            return value.Replace("'", "''");
        }

        #region 显示个人基本信息
        /// <summary>
        /// Id, name, sex and department come from per. The remaining fields are read from
        /// t_system_user for perid.
        /// </summary>
        private void showinfo(string perid)
        {
            tb_per_id.Text = per.Userid.ToString();
            tb_per_name.Text = per.Username.ToString();
            tb_sex.Text = per.Sex.ToString();
            tb_dept.Text = per.Deptname;
            sql = "select * from t_system_user where user_id='" + SqlText(perid) + "'";
            SqlDataReader drtop = con.getdatareader(sql);
            if (drtop.Read())
            {
                tb_blood.Text = drtop["blood"].ToString();
                // birth_date is shown as the default DateTime string, which includes a time part.
                tb_birth_date.Text = drtop["birth_date"].ToString();
                tb_duty.Text = drtop["work_type"].ToString();
                tb_cure.Text = drtop["cure"].ToString();
                tb_health.Text = drtop["health"].ToString();
                tb_mate.Text = drtop["mate"].ToString();
                tb_memo.Text = drtop["memo"].ToString();
            }

            drtop.Close();
            con.sqlcon.Close();
        }
        #endregion

        #region 检查结果列表展现
        private void DataGridDataBind()
        {
            string sqlstr;
            string sqlstrtemp = "";
            string sdate = txtsdate.Value;
            string edate = txtedate.Value;

            //组合查询语句
            //检查日期
            if (sdate != "" && edate != "")
            {
                sqlstrtemp = sqlstrtemp + " and i.check_date between convert(datetime,'" + SqlText(sdate) + "') and  convert(datetime,'" + SqlText(edate) + "') ";
            }
            string check_type = ddl_check_type.SelectedValue;
            if (check_type != "" && check_type != null) sqlstrtemp = sqlstrtemp + " and i.check_type = '" + SqlText(check_type) + "'";

            // Always limited to the stored userid and joined to t_system_user for user_name, with
            // the optional conditions appended.
            sqlstr = " select i.*,u.user_name from t_check_info i,t_system_user u where i.user_id=u.user_id and  i.user_id='" + SqlText(userid) + "' " + sqlstrtemp;

            DataView dv = new DataView();
            try
            {
                dv = con.getdataview(sqlstr, "a");
            }
            catch
            {
                // Any query failure shows a no-data message and leaves the grid as it was.
                ShowMessage("没有相关数据!");
                return;
            }
            // The sort text is column plus direction, e.g. "CHECK_DATE Desc". DataView reads ASC
            // and DESC in any letter case.
            dv.Sort = (string)ViewState["SortOrder"] + " " + (string)ViewState["OrderDire"];
            Pager1.RecordCount = dv.Count;

            #region 每页导航
            Pager1.PageSize = int.Parse(rownum);
            Pager1.CurrentPageIndex = currentPage;
            Pager1.SetPageGridView(gdv);
            #endregion

            gdv.DataSource = dv;
            // Set before DataBind so that gdv_RowDataBound can read each row's id key.
            gdv.DataKeyNames = new string[] { "id" };
            gdv.DataBind();
       }
        #endregion
        #region 每页显示行改变
        private void Pager1_NavigationClick(object sender, System.EventArgs e)
        {
            // Both values come from the pager's own lists and are stored in session first, so
            // later binds keep them.
            rownum = Pager1.listRowNum.SelectedValue;
            currentPage = int.Parse(Pager1.ddl_page.SelectedValue);
            Pager1.PageSize = int.Parse(rownum);
            Pager1.CurrentPageIndex = currentPage;
            DataGridDataBind();
        }
        #endregion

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
        #region 查询
        /// <summary>
        /// Rebinds with the current filters. The page index stays as stored in session.
        /// </summary>
        protected void Button1_Click(object sender, System.EventArgs e)
        {
            DataGridDataBind();
        }
        #endregion


        #region 重新登录
        protected void btnReLogin_Click(object sender, System.EventArgs e)
        {
            // Abandoning the session also drops the stored page size and page index.
            Session.Abandon();
            Response.Redirect("../../default.aspx");
        }
        #endregion
        #region 检查结果显示列表
        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Row numbers continue across pages. On page 3 with 10 rows per page, the first
                // row gets 0+1+(3-1)*10 = 21.
                int rowNumber = e.Row.RowIndex + 1 + (Pager1.CurrentPageIndex - 1) * Pager1.PageSize; //计算实际行号
                e.Row.Cells[0].Text = rowNumber.ToString();       //显示行号

                // The row's id key goes to client script. One click passes it to OnRowClick with
                // the grid and hidden field names, and a double-click passes it with
                // person_query_edit.aspx to OnRowClickRefresh.
                String strKeyValue = gdv.DataKeys[e.Row.RowIndex].Value.ToString();
                e.Row.Attributes.Add("onclick", "OnRowClick('gdv','hd','" + strKeyValue + "')");
                String strUrl = "dangan/person_query_edit.aspx";
                e.Row.Attributes.Add("ondblclick", "OnRowClickRefresh('" + strUrl + "','" + strKeyValue + "')");

                DataRowView rowview = (DataRowView)e.Row.DataItem;
                // RESULT is cut to 15 characters plus "..." and then HTML-encoded, so any markup
                // in the text appears as plain text.
                e.Row.Cells[5].Text =HttpUtility.HtmlEncode(SubStr(rowview["RESULT"].ToString(),15));
            }
        }

        /// <summary>
        /// Returns the string unchanged when it has at most nLeng characters; otherwise returns its
        /// first nLeng characters plus "...". For example, 20 characters with nLeng 15 give 18. A
        /// null sString throws.
        /// </summary>
        public string SubStr(string sString, int nLeng)
        {
            if (sString.Length <= nLeng)
            {
                return sString;
            }
            string sNewStr = sString.Substring(0, nLeng);
            sNewStr += "...";
            return sNewStr;
        }
        #endregion

        #region 排序
        protected void gdv_Sorting(object sender, GridViewSortEventArgs e)
        {
            string sortOrder = e.SortExpression;
            // Clicking the current sort column flips the direction. Clicking a new column keeps
            // the current direction.
            if (this.ViewState["SortOrder"].ToString() == sortOrder)
            {
                if ((string)ViewState["OrderDire"] == "Desc")
                    ViewState["OrderDire"] = "ASC"; // Asc
                else
                    ViewState["OrderDire"] = "Desc";
            }
            else
            {
                this.ViewState["SortOrder"] = e.SortExpression;
            }
            // 改变列标题的图标
            foreach (DataControlField field in this.gdv.Columns)
            {

                // Arrows are stripped from every header first, so only the sorted column shows ▼
                // for descending or ▲ for ascending.
                field.HeaderText = field.HeaderText.Replace("▼", string.Empty).Replace("▲", string.Empty);
                if (field.SortExpression == e.SortExpression)
                {
                    if (this.ViewState["OrderDire"].ToString() == "Desc")
                        field.HeaderText = field.HeaderText + "▼";
                    else
                        field.HeaderText = field.HeaderText + "▲";
                }
            }
            DataGridDataBind();
        }
        #endregion
        /// <summary>
        /// Rebinds with the dates and type currently in the form.
        /// </summary>
        protected void ddl_check_type_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DataGridDataBind();
        }

    }
}
