/*
 * Lists every user except 'admin' in a sortable, paged grid, with an optional filter on one chosen
 * column or on department name. On first load the filter is taken from the tj and value request
 * parameters; after that the query button sets it. The filter and sort settings live in ViewState,
 * while page size and page index live in Session under the same keys the upload page uses, so the
 * two pages share paging settings within a session. DataGridDataBind runs the query again on every
 * bind and hands the result to the Pager control and the grid. Clicking a row calls the client
 * OnTRClick script with a check_gd.aspx URL for that user.
 */
namespace health.aspx
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class person_gd : pagebase
    {
        /// <summary>
        /// Rebuilt on every DataGridDataBind call as an extra " and ..." clause appended to the
        /// base query; an empty string means no filter.
        /// </summary>
        public string swhere = "";
        csqlcon con = new csqlcon();

        protected HtmlForm Form1;
        protected DropDownList ddl_tj;
        protected TextBox tb_value;
        protected Button bntQuery;
        protected GridView gdv;
        protected HtmlInputHidden hd;
        protected modules.Pager Pager1;

        #region 获取或设置viewstate变量值

        /// <summary>
        /// Name of the column to filter on, as chosen in ddl_tj, or the special value "dept"; it is
        /// kept in ViewState so that paging and sorting postbacks repeat the last query, and it
        /// reads as "" when never set.
        /// </summary>
        public string tj
        {
            get 
            { 
                object str = this.ViewState["tj"];
                if (str == null)
                    return "";
                else
                    return (string)str;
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
                object str = this.ViewState["txtvalue"];
                if (str == null)
                    return "";
                else
                    return (string)str;
            }
            set
            {
                this.ViewState["txtvalue"] = value;
            }
        }

        public string id
        {
            get
            {
                object str = this.ViewState["id"];
                if (str == null)
                    return "";
                else
                    return (string)str;
            }
            set
            {
                this.ViewState["id"] = value;
            }
        }

        /// <summary>
        /// Page size, stored as a string in Session under "page" and defaulting to "10"; both
        /// Pager1_NavigationClick and DataGridDataBind pass it to int.Parse, so it must hold
        /// digits.
        /// </summary>
        public string rownum
        {
            get 
            { 
                object str = Session["page"];
                if (str == null)
                    return "10";
                else
                    return (string)str;
            }
            set
            {
                Session["page"] = value;
            }
        }

        /// <summary>
        /// One-based page index kept in Session as a boxed int, which is why the getter casts with
        /// (int); it defaults to 1.
        /// </summary>
        public int currentPage
        {
            get
            {
                object str = Session["CurrentPageIndex"];
                if (str == null)
                    return 1;
                else
                    return (int)str;
            }
            set
            {
                Session["CurrentPageIndex"] = value;
            }
        }
        #endregion

        
        public string url;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Attached on every request, not only the first, because event wiring is not carried
            // across postbacks.
            Pager1.NavigationClick += new EventHandler(this.Pager1_NavigationClick);

            if (!IsPostBack)
            {
                //获得上个页面传递的值，赋给页面变量
                tj = Request.Params["tj"];
                txtvalue = Request.Params["value"];

                // The dropdown is set only when a value arrived and tj matches one of its items;
                // an unmatched tj still reaches DataGridDataBind, which ignores it unless it is
                // "dept".
                if (txtvalue != "" && txtvalue != null)
                {
                    tb_value.Text = txtvalue;
                    if (ddl_tj.Items.FindByValue(tj) != null) ddl_tj.SelectedValue = tj;
                }

                // Initial sort is ID ascending; DataGridDataBind reads both keys, so they must be
                // set before the first bind.
                this.ViewState["SortOrder"] = "ID";
                this.ViewState["OrderDire"] = "asc";

                DataGridDataBind();
            }

            Session["title"] = "员工信息";
            // These Pager buttons are hidden again on every request, postbacks included.
            Pager1.btnFirstPage.Visible = false;
            Pager1.btnLastPage.Visible = false;
            Pager1.btn_add.Visible = false;
            Pager1.listRowNum.Visible = false;
            Pager1.btn_del.Visible = false;
            Pager1.btn_modify.Visible = false;
            Pager1.lb_num.Visible = false;
        }

        private void Pager1_NavigationClick(object sender, System.EventArgs e)
        {
            //定义每页显示记录数
            rownum = Pager1.listRowNum.SelectedValue;
            // The page dropdown's value is parsed as an int, so a non-numeric value throws here.
            currentPage = int.Parse(Pager1.ddl_page.SelectedValue);
            Pager1.PageSize = int.Parse(rownum);
            Pager1.CurrentPageIndex = currentPage;

            DataGridDataBind();
        }

        /// <summary>
        /// 查询数据库，对datagrid进行数据绑定
        /// </summary>
        private void DataGridDataBind()
        {
            // 装载SQL语句
            string sql;

            // An empty search text clears the filter whatever column tj names.
            if (txtvalue == "" || txtvalue == null)
                swhere = "";
            else
            {
                // "dept" matches on department name through a subquery; any other column name is
                // used only when it is a value in ddl_tj, which keeps the name within the
                // dropdown's list. For example, tj "user_name" with text O'Li gives " and
                // user_name like '%O''Li%'", because single quotes are doubled.
                if (tj == "dept")
                    swhere = " and dept_id in (select id from t_system_department where dept_name like '%" + txtvalue.Replace("'", "''") + "%')";
                else if (ddl_tj.Items.FindByValue(tj) != null)
                    swhere = " and " + tj + " like '%" + txtvalue.Replace("'", "''") + "%'";
                else
                    swhere = "";
            }

            // DEPT is filled by a correlated subquery on the user's DEPT_ID.
            sql = " select ID,USER_ID,USER_NAME,(select DEPT_NAME from T_SYSTEM_DEPARTMENT WHERE ID=DEPT_ID) DEPT " +
                            " from t_system_user where user_id<>'admin' " + swhere;

            

            DataView dv = new DataView();
            try
            {
                // On a query error the method shows a message and returns early, so the grid keeps
                // whatever it showed before.
                dv = con.getdataview(sql, "a"); // 返回 DateView 数据以绑定 Grid 控件
            }
            catch
            {
                ShowMessage("查询出错，请重试！");
                return;
            }

            // Sorting is done in memory on the DataView, not in SQL; for example "ID asc" or
            // "USER_NAME Desc".
            string sortstr = (string)this.ViewState["SortOrder"] + " " + (string)this.ViewState["OrderDire"];

            dv.Sort = sortstr;

            // The Pager gets the total row count, page size and index before SetPageGridView is
            // handed the grid.
            Pager1.RecordCount = dv.Count;
            Pager1.PageSize = int.Parse(rownum);
            Pager1.CurrentPageIndex = currentPage;
            Pager1.SetPageGridView(gdv);
            
            gdv.DataSource = dv;
            // Keying rows by user_id lets gdv_RowDataBound read each row's user id from DataKeys.
            gdv.DataKeyNames = new string[] { "user_id" };
            gdv.DataBind();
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

        private void grdSQ_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
        }

        protected void bntQuery_Click(object sender, EventArgs e)
        {
            // Copying the controls into ViewState makes later paging and sorting postbacks reuse
            // this search.
            tj = ddl_tj.SelectedValue;
            txtvalue = tb_value.Text;

            DataGridDataBind();
        }

        protected void gdv_Sorting(object sender, GridViewSortEventArgs e)
        {
            string sortExpression = e.SortExpression;

            // Clicking the column already sorted on toggles between "Desc" and "ASC"; clicking
            // another column keeps the current direction. Example: from "ID asc", clicking ID
            // gives "ID Desc"; clicking USER_NAME next gives "USER_NAME Desc".
            if (this.ViewState["SortOrder"].ToString() == sortExpression)
            {
                if ((string)this.ViewState["OrderDire"] == "Desc")
                    this.ViewState["OrderDire"] = "ASC";
                else
                    this.ViewState["OrderDire"] = "Desc";
            }
            else
            {
                this.ViewState["SortOrder"] = e.SortExpression;
            }

            foreach (DataControlField dccol in gdv.Columns)
            {
                // Arrows are stripped from every header before one is added to the sorted column,
                // so at most one header shows an arrow.
                dccol.HeaderText = dccol.HeaderText.Replace("▼", string.Empty).Replace("▲", string.Empty);

                if (dccol.SortExpression == e.SortExpression)
                {
                    if (this.ViewState["OrderDire"].ToString() == "Desc")
                        dccol.HeaderText += "▼";
                    else
                        dccol.HeaderText += "▲";
                }
            }

            DataGridDataBind();
        }

        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Reads the user_id data key for the row and puts it into the check_gd.aspx URL
                // used by the click script.
                string id = gdv.DataKeys[e.Row.RowIndex].Value.ToString();
                e.Row.Attributes.Add("onclick", "OnTRClick('gdv','hd','','check_gd.aspx?FromPage=frm_check_person.aspx&USERID=" + id + "')");
                
            }
        }
    }
}
