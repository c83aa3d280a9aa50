/*
 * Runs a filtered query over employees and, when a check type is chosen, over their check records
 * joined to those employees. Column choices are rendered as HTML checkbox strings (rows2 from my,
 * rows from MyBind) whose ids are column expressions. The chosen list comes back in hd_ck and
 * drives the SELECT list, while ck drives the checked state. DataGridDataBind assembles and runs
 * the SQL, applies any stored sort, binds the grid through Pager1 with page size and page number
 * taken from Session, and caches the result per user for twenty minutes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Management;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace health.aspx
{
	/// <summary>
	/// jkcx 的摘要说明。
	/// </summary>
	public class jkcx : health.pagebase
	{
		protected HtmlForm Form1;
		protected Label Label6;
		protected Label Label3;
		protected DropDownList ddl_dept;
		protected Label Label2;
		protected HtmlInputText tb_check_date;
		protected Label Label5;
		protected HtmlInputText tb_check_date_to;
		protected Label Label11;
		protected DropDownList ddl_field1;
		protected Label Label12;
		protected DropDownList ddl_tj1;
		protected Label Label13;
		protected TextBox tb_value1;
		protected Label Label4;
		protected DropDownList ddl_pro_property;
		protected DropDownList ddl_pro_property_old;
		protected Label Label9;
		protected DropDownList ddl_tj;
		protected Label Label10;
		protected TextBox tb_value;
		protected Label Label7;
		protected Panel Panel1;
		protected HtmlInputButton btnsearch;
		protected HtmlInputButton btn_all;
		protected Button btnreset;
		protected Button btnout;
		protected GridView gdv;
		protected HtmlInputHidden hd_ck;
		protected HtmlInputHidden ck;
		protected Label Label1;
		protected CheckBox cb_user_id;
		protected CheckBox cb_user_name;
		protected CheckBox cb_sex;
		protected CheckBox cb_work_type;
		protected CheckBox cb_birth_date;
		protected CheckBox cb_dept;
		protected CheckBox cb_factory_dte;
		protected CheckBox cb_blood;
		protected CheckBox cb_health;
		protected health.modules.Pager Pager1;
		public string url;
		
		public string msg="";
		public string rows="";
        public string rows2 = "";
        public string swhl = "";
		public string str="";
        public string str2 = "";
        /// <summary>
        /// Kept in ViewState, so it survives postbacks of this page only; returns an empty string
        /// when unset.
        /// </summary>
        public string id
        {//对ID进行储存
            get
            {
                object b = ViewState["id"];
                if (b == null) return ""; return (String)b;
            }
            set { ViewState["id"] = value; }
        }
		public string seltxt="";
		public string seltxt2="";
		public string chk="";
        /// <summary>
        /// Page size stored as a string in Session key "page", default "10"; being session state it
        /// persists across requests and is shared with any page using that key.
        /// </summary>
        public string rownum
        {
            get
            {
                object h = Session["page"];
                if (h == null)
                    return "10";
                else return (string)h;
            }
            set { Session["page"] = value; }
        }
        public int currentPage
        {
            get
            {
                object h = Session["CurrentPageIndex"];
                if (h == null)
                    return 1;
                else
                    return (int)h;
            }
            set { Session["CurrentPageIndex"] = value; }
        }

		csqlcon con=new csqlcon();
		protected string sql;

		protected void Page_Load(object sender, System.EventArgs e)  
		{
            // Handlers are not kept between requests, so the pager's navigation event is wired on
            // every load.
            Pager1.NavigationClick += new EventHandler(Pager1_NavigationClick);//添加点击按钮事件
            Pager1.btn_modify.Visible = false;
            Pager1.btn_add.Visible = false;
            Pager1.btn_del.Visible = false;
			if(!IsPostBack)
			{
                init_pro_property();
                init_dept();
                // Overridden whenever DataGridDataBind runs, since it sets the page size from
                // rownum (10 by default).
                Pager1.PageSize = 5; 
			}
         	// Runs on every request before postback event handlers, so the employee checkbox row
         	// is always rebuilt with checked states from ck.
         	my();
            Session["title"] = "员工体检信息";

		}

		
		protected string[] check;
		/// <summary>
		/// Returns the attribute text marking a checkbox checked when id is in the comma-separated
		/// ck value. Example: with ck "u.sex,p.result", "u.sex" gives checked='checked' and
		/// "u.blood" gives ""; an empty ck gives a single space.
		/// </summary>
		public string checkset(string id)
		{
			chk=ck.Value;
			int a,f;
			if(chk!="")
			{
				check=chk.Split(',');
				a=0;
				for(f=0;f<check.Length;f++)
				{
					if(check[f]==id)a=1;
				}
				if(a!=0)return "checked='checked'";
					else return "";
			}
			else return " ";
		}

        private void Pager1_NavigationClick(object sender, EventArgs e)
        {//翻页按钮一定事件
            // The pager's choices go into Session first, so this bind and later requests use them.
            rownum = Pager1.listRowNum.SelectedValue;
            currentPage = int.Parse(Pager1.ddl_page.SelectedValue);
            Pager1.PageSize = int.Parse(rownum);
            Pager1.CurrentPageIndex = currentPage;
            DataGridDataBind();
        }


        private void init_pro_property()
        {
            sql = "select distinct type from t_info";
            DataView dv = con.getdataview(sql, "a");
            ddl_pro_property.DataSource = dv;
            ddl_pro_property.DataTextField = "type";
            ddl_pro_property.DataValueField = "type";
            ddl_pro_property.DataBind();
            ddl_pro_property.Items.Insert(0, new ListItem("", ""));
        }
        private void init_pro_property_old()
        {
            if (ddl_pro_property.SelectedValue != "")
            {
                string str=ddl_pro_property.SelectedValue.ToString();
                sql = "select * from t_info where type='" + str.Replace("'", "''") + "'";
                DataView dv = con.getdataview(sql, "b");
                // AddNew adds an empty row to the view, and it is bound along with the items.
                dv.AddNew();
                ddl_pro_property_old.DataSource = dv;
                ddl_pro_property_old.DataTextField = "item_name";
                // Item values are column names placed directly into the filter built by
                // DataGridDataBind; the first entry stands for the conclusion column p.result.
                ddl_pro_property_old.DataValueField = "item";
                ddl_pro_property_old.DataBind();
                ddl_pro_property_old.Items.Insert(0, new ListItem("体检结论", "p.result"));
            }
        }
        private void init_dept()
        {
            sql = "select * from T_SYSTEM_DEPARTMENT order by ID";
            DataView dv = con.getdataview(sql, "a");
            ddl_dept.DataSource = dv;
            ddl_dept.DataTextField = "dept_name";
            ddl_dept.DataValueField = "id";
            ddl_dept.DataBind();
            ddl_dept.Items.Insert(0, new ListItem("", ""));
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
		
		public void my()//备选字段
		{
			// Checkbox ids are the column expressions collected into hd_ck; the row is left open
			// so MyBind's check-field cells can continue it.
			rows2+="<TR><TD><input id='u.user_id' type='checkbox' name='员工工号' "+checkset("u.user_id")+" /><label for='cb_user_id'>员工工号</label></TD><TD><input id='u.user_name' type='checkbox' name='员工姓名'  "+checkset("u.user_name")+" /><label for='cb_user_name'>员工姓名</label></TD><TD><input id='u.sex' type='checkbox' name='性别'  "+checkset("u.sex")+"  /><label for='cb_sex'>性别</label></TD><TD><input id='u.work_type' type='checkbox' name='工作岗位'  "+checkset("u.work_type")+" /><label for='cb_work_type'>工作岗位</label></TD><TD><input id='u.birth_date' type='checkbox' name='出生日期'  "+checkset("u.birth_date")+" /><label for='cb_birth_date'>出生日期</label></TD><TD><input id='u.dept_id' type='checkbox' name='部门' "+checkset("u.dept_id")+"  /><label for='cb_dept'>部门</label></TD><TD><input id='u.job_date' type='checkbox' name='工作日期'  "+checkset("u.job_date")+" /><label for='cb_job_dte'>工作日期</label></TD></TR><TR><TD><input id='u.blood' type='checkbox' name='血型'  "+checkset("u.blood")+" /><label for='cb_blood'>血型</label></TD><TD><input id='u.health' type='checkbox' name='健康情况'  "+checkset("u.health")+" /><label for='cb_health'>健康情况</label></TD>";
			
			if(ddl_pro_property.SelectedValue=="")rows2+="</TR>";
		}
        

        /// <summary>
        /// Renders the fixed check fields, then every item of the selected type as checkboxes, nine
        /// per table row.
        /// </summary>
        public void MyBind()//体检结论字段
        {
            if (ddl_pro_property.SelectedValue != "")
            {
                string strtype = ddl_pro_property.SelectedValue.ToString();
                sql = "select * from t_info where type='" + strtype.Replace("'", "''") + "'";
                DataView dv = con.getdataview(sql, "b");
                int count = dv.Count;
                int trcount;
                // Rows needed for nine items per row, rounded up: 20 items give 3 rows, the last
                // holding 2 items and 7 empty cells.
                if (count % 9 == 0) trcount = (count / 9);
                else trcount = (count / 9) + 1;
                // The same query is read again as a stream; the view above only supplies the
                // count.
                SqlDataReader dr = con.getdatareader(sql);

                str += "<TD><input id='p.check_date' type='checkbox' name='体检日期'  " + checkset("p.check_date") + " /><label for='cb_check_date'>体检日期</label></TD><TD><input id='p.report_date' type='checkbox' name='报告日期'  " + checkset("p.report_date") + " /><label for='cb_report_date'>报告日期</label></TD><TD><input id='p.DOCTOR' type='checkbox' name='送检医生'  " + checkset("p.DOCTOR") + " /><label for='cb_dctor'>送检医生</label></TD><TD><input id='p.result' type='checkbox' name='结论'  " + checkset("p.result") + " /><label for='cb_result'>结论</label></TD></TR>";

                for (int i = 0; i < trcount; i++)
                {
                    str += "<TR>";
                    for (int j = 0; j < 9; j++)
                    {
                        if (dr.Read())
                        {
                            field = dr["item"].ToString();
                            name = dr["item_name"].ToString();
                            str += "<TD><input id='" + field + "' type='checkbox' name='" + name + "'  " + checkset(field) + " /><label for='cb_CONTR_NAME'>" + name + "</label></TD>";
                        }
                        else
                        {
                            str += "<TD></TD>";
                        }
                    }
                    str += "</TR>";
                }
                rows = str;
                dr.Close();
                con.sqlcon.Close();
            }
            else
            {
                // With no check type the item selection is cleared.
                ddl_pro_property_old.SelectedValue = "";
            }
        }
        public string field;
        public string name;
        protected void ddl_pro_property_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refills the item list for the new type and re-renders its checkboxes; the comparison
            // value is cleared because it belonged to the old item.
            init_pro_property_old();
            MyBind();
            tb_value.Text = "";
        }

        public void DataGridDataBind()
        {
            MyBind();
            string tj="";
            string strcase = "";
            if (ddl_dept.SelectedValue != "")
            {
                // Matches the chosen department and its direct child departments, one level down
                // only.
                tj += " and (u.dept_id='" + ddl_dept.SelectedValue.Replace("'", "''") + "' or u.dept_id in (select id from t_system_department where parent_id='" + ddl_dept.SelectedValue.Replace("'", "''") + "'))";
            }
            if (ddl_field1.SelectedValue != "")
            {
                if (ddl_tj1.SelectedValue != "like")
                {
                    if (tb_value1.Text != "")
                    {
                        // The field and operator values go into the SQL as they are; only the
                        // typed value is quoted.
                        tj += " and " + ddl_field1.SelectedValue + ddl_tj1.SelectedValue + "'" + tb_value1.Text.Replace("'", "''") + "'";

                    }
                }
                else
                {
                    if (tb_value1.Text != "")
                    {
                        tj += " and " + ddl_field1.SelectedValue + " like '%" + tb_value1.Text.Replace("'", "''") + "%'";

                    }
                }
            }
            // The start bound compares full timestamps as style-121 text, so a bare date starts at
            // midnight.
            if (tb_check_date.Value != "") tj += "and convert(varchar,check_date,121)>=convert(varchar,'" + tb_check_date.Value.Replace("'", "''") + "',121)";
            // The end bound compares only the ten-character date part, so a check at any time on
            // the end day is included.
            if (tb_check_date_to.Value != "") tj += "and convert(varchar(10),check_date,121)<=convert(varchar,'" + tb_check_date_to.Value.Replace("'", "''") + "',121)";
            

            

            if (ddl_pro_property.SelectedValue != "")
            {
                tj += " and p.check_type='" + ddl_pro_property.SelectedValue.Replace("'", "''") + "'";
                        if (ddl_tj.SelectedValue != "like")
                        {
                            if (tb_value.Text != "")
                            {
                                try
                                {
                                    // A value that parses as a number gives a float comparison
                                    // limited to rows whose item is numeric, with null as 0; e.g.
                                    // "5.6" compares as float, while text that fails to parse
                                    // falls to the catch and compares as varchar.
                                    double dbl = Convert.ToDouble(tb_value.Text);
                                    tj += " and isnumeric(" + ddl_pro_property_old.SelectedValue + ")=1  and convert(float,isnull(" + ddl_pro_property_old.SelectedValue + ",0)) " + ddl_tj.SelectedValue + "convert(float,'" + tb_value.Text.Replace("'", "''") + "')";

                                }
                                catch
                                {
                                    tj += " and convert(varchar," + ddl_pro_property_old.SelectedValue + ") " + ddl_tj.SelectedValue + "convert(varchar,'" + tb_value.Text.Replace("'", "''") + "')";
                                }
                            }
                        }
                        else
                        {
                            if (tb_value.Text != "")
                            {
                            tj += " and " + ddl_pro_property_old.SelectedValue + " like '%" + tb_value.Text.Replace("'", "''") + "%'";
                            }
                        }
                
            }

            
            
            // Only entries shaped "column as alias" for the listed employee fields, check fields
            // or r-numbered items are kept; e.g. "u.sex as 性别" passes because \w matches Chinese
            // letters, and anything else is dropped.
            foreach (string col in hd_ck.Value.Split(','))
            {
                // 只取页面列出的字段: 员工字段、体检字段和检查项目 r1…
                if (System.Text.RegularExpressions.Regex.IsMatch(col, @"^(u\.(user_id|user_name|sex|work_type|birth_date|dept_id|job_date|blood|health)|p\.(check_date|report_date|DOCTOR|result)|r\d+) as \w+$"))
                    strcase += "," + col;
            }
            // Without a check type there is one row per employee; otherwise one row per check
            // joined to its employee. Session["not"] records which mode produced the result.
            if (ddl_pro_property.SelectedValue == "")
            {
                // 2>1 is always true, so every appended clause can begin with and.
                sql = "select u.id as 序号 " + strcase + " from t_system_user u where 2>1 " + tj+" order by u.id desc";
                Session["not"] = "u";
            }
            else
            { 
                sql = "select p.id as 序号" + strcase + "  from  t_check_info p, t_system_user u  where p.user_ID=u.user_ID " + tj + " order by p.CHECK_DATE,CHECK_TYPE desc";
                Session["not"] = "c";
            }

            DataView dv = new DataView();
            try
            {
                dv = con.getdataview(sql, "a");
            }
            catch
            {
                // On a failing query the grid keeps its previous contents.
                ShowMessage("查询出错，请重试！");
                return;
            }
            // A stored sort column is applied only if this result contains it, since the selected
            // columns can change between searches.
            if (this.ViewState["SortOrder"] != null && dv.Table.Columns.Contains((string)this.ViewState["SortOrder"]))
                dv.Sort = (string)this.ViewState["SortOrder"] + " " + (string)this.ViewState["OrderDire"];

            Pager1.RecordCount = dv.Count;//绑定记录总数
            Pager1.PageSize = int.Parse(rownum);//绑定每页记录总数
            Pager1.CurrentPageIndex = currentPage;//绑定当前页
            Pager1.SetPageGridView(gdv);//绑定gdv的总页数

            gdv.DataSource = dv;
            gdv.DataKeyNames = new string[] { "序号" };
            gdv.DataBind();

            //将数据表dv插入到数据缓存中，缓存20分钟
            Context.Cache.Insert(per.Userid, dv, null, DateTime.Now.AddMinutes(20), TimeSpan.Zero);

        }

        protected void btnsearch_ServerClick(object sender, System.EventArgs e)
        {
            btnout.Enabled = true;
            gdv.Visible = true;
            Pager1.Visible = true;
            DataGridDataBind();
        }

        private void grd_ItemDataBound(object sender, DataGridItemEventArgs e)
        {

        }

        protected void btnout_Click(object sender, System.EventArgs e)
        {
            string tit = "";
            if (ddl_dept.SelectedValue != "")
            {

                // Looks up the department name for the export title; Rows[0] expects the selected
                // id to exist.
                string strcase = "select dept_name from t_system_department where id='" + ddl_dept.SelectedValue.Replace("'", "''") + "'";
                DataTable dt = con.getdatatable(strcase, "a");
                tit = dt.Rows[0]["dept_name"].ToString();
            }

            if (ddl_pro_property.SelectedValue != "")
            {
                if (ddl_dept.SelectedValue != "")
                {
                    // The title combines department, check type and table kind; true ends the
                    // current response after redirecting.
                    Response.Redirect("../ExpExcel.aspx?Tit=" + tit + "员工" + ddl_pro_property.SelectedValue + "体检信息表", true);
                }
                else Response.Redirect("../ExpExcel.aspx?Tit=员工" + ddl_pro_property.SelectedValue + "体检信息表", true);
            }
            else
            {
                if (ddl_dept.SelectedValue != "")
                    Response.Redirect("../ExpExcel.aspx?Tit=" + tit + "员工信息表", true);
                else Response.Redirect("../ExpExcel.aspx?Tit=员工信息表", true);
            }



        }
        protected void btnreset_Click(object sender, EventArgs e)
        {
            // Filters and grid are cleared, but column choices in hd_ck and paging in Session are
            // kept.
            btnout.Enabled = false;
            ddl_dept.SelectedValue = "";
            ddl_field1.SelectedValue = "";
            ddl_pro_property.SelectedValue = "";
            ddl_pro_property_old.SelectedValue = "";
            tb_check_date.Value = "";
            tb_check_date_to.Value = "";
            tb_value1.Text = "";
            tb_value.Text = "";
            gdv.Visible = false;
            Pager1.Visible = false;
        }
        protected void ddl_field1_SelectedIndexChanged(object sender, EventArgs e)
        {
            tb_value1.Text = "";
            MyBind();
        }
        protected void ddl_pro_property_old_SelectedIndexChanged(object sender, EventArgs e)
        {
        }


        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Display number across pages: page 3, 10 per page and row index 4 give 4 + 1 + 20
                // = 25. It replaces the id shown in the first cell; the id stays available through
                // DataKeys.
                int rowIndex = e.Row.RowIndex + 1 + ((Pager1.CurrentPageIndex - 1) * Pager1.PageSize);//得到每一行的序号
                e.Row.Cells[0].Text = rowIndex.ToString();

                string Keys = gdv.DataKeys[e.Row.RowIndex].Value.ToString();

                // Click selects the row by its id in client script; double-click opens the edit
                // page for that id.
                e.Row.Attributes.Add("onclick", "OnRowClick('gdv','hd','" + Keys + "')");
                string sUrl = "dangan/jkcx_edit.aspx";
                e.Row.Attributes.Add("ondblclick", "OnRowClickRefresh('" + sUrl + "','" + Keys + "')");
            }
        }

        protected void tb_value1_TextChanged(object sender, EventArgs e)
        {

        }

        protected void gdv_Sorting(object sender, GridViewSortEventArgs e)
        {
            string sortExpression = e.SortExpression;
            // Clicking the current sort column flips the direction, while a new column keeps the
            // previous direction. Example: a first click leaves the direction unset, which sorts
            // ascending; a second click on the same column sets Desc.
            if (Convert.ToString(this.ViewState["SortOrder"]) == sortExpression)
            {
                if ((string)this.ViewState["OrderDire"] == "Desc")
                {
                    this.ViewState["OrderDire"] = "ASC";
                }
                else
                {
                    this.ViewState["OrderDire"] = "Desc";
                }
            }
            else
            {
                this.ViewState["SortOrder"] = e.SortExpression;
            }
            foreach (DataControlField field in gdv.Columns)
            {
                // Arrows are stripped from every header before the sorted one gets its own, so at
                // most one header shows an arrow.
                field.HeaderText = field.HeaderText.Replace("▼", string.Empty).Replace("▲", string.Empty);
                if (field.SortExpression == e.SortExpression)
                {
                    if (Convert.ToString(this.ViewState["OrderDire"]) == "Desc")
                    {
                        field.HeaderText = field.HeaderText + "▼";
                    }
                    else
                    {
                        field.HeaderText = field.HeaderText + "▲";
                    }
                }
            }
            DataGridDataBind();

        }
		
		 

	}
}
