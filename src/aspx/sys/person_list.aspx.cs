/*
 * Lists the users of a department and of all its descendant departments in a paged, sortable grid.
 * The department comes from the query string; the search column and text come from the query
 * string or the query button. All of these are kept in view state, while page size and page number
 * are kept in session. Every rebuild goes through DataGridDataBind, which gathers department ids
 * with allid, filters, sorts by the view-state sort keys and binds. Commands arrive through the
 * pager's NavigationClick with msg set to add, del or modify; any other value is a paging or
 * row-count change.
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
	public class person_list : pagebase
	{
   
       
		private csqlcon con = new csqlcon();
        protected health.modules.Pager Pager1;
		/// <summary>
		/// Address of the person_edit dialog, set by the add and modify commands.
		/// </summary>
		public string url="";
		public string msg;
		public string sql;
		public string swhere="";
		public string Pagemsg="";
    
        /// <summary>
        /// Comma-separated department ids that allid and DataGridDataBind build for the IN list; it
        /// starts empty on each request.
        /// </summary>
        public string sid = "";
        public System.Data.DataView dv;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lb;
        protected System.Web.UI.WebControls.DropDownList ddl_tj;
        protected System.Web.UI.WebControls.TextBox tb_value;
        protected System.Web.UI.WebControls.Button bntQuery;
        protected System.Web.UI.WebControls.GridView gdv;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hd_deptid;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hd_deptname;
        public string tj
        {
            get
            {
                object o = ViewState["tj"];
                if (o == null)
                    return (string.Empty);
                return (string)o;
            }
            set { ViewState["tj"] = value; }
        }
        public string txtvalue
        {
            get
            {
                object o = ViewState["txtvalue"];
                if (o == null)
                    return (string.Empty);
                return (string)o;
            }
            set { ViewState["txtvalue"] = value; }
        }


        public string id
        {
            get
            {
                object o = ViewState["id"];
                if (o == null)
                    return (string.Empty);
                return (string)o;
            }
            set { ViewState["id"] = value; }
        }

        /// <summary>
        /// Page size as text, kept in session under "page" and defaulting to "10", so it carries
        /// over to later requests in the session.
        /// </summary>
        public string rownum
        {
            get
            {
                object o = Session["page"];
                if (o == null)
                    return ("10");

                return (string)o;

            }
            set { Session["page"] = value; }
        }

        /// <summary>
        /// Page number starting at 1, kept in session so that paging survives postbacks.
        /// </summary>
        public int currentPage
        {
            get
            {
                object o = Session["CurrentPageIndex"];
                if (o == null)
                    return (1);

                return (int)o;

            }
            set { Session["CurrentPageIndex"] = value; }

        }


        /// <summary>
        /// "-1" means no department was given, and the add command refuses to open the editor in
        /// that case.
        /// </summary>
        public string deptid
        {
            get
            {
                object o = ViewState["deptid"];
                if (o == null)
                    return ("-1");
                return (string)o;
            }
            set { ViewState["deptid"] = value; }
        }

        //部门名称
        public string deptname
        {
            get
            {
                object o = ViewState["deptname"];
                if (o == null)
                    return (string.Empty);
                return (string)o;
            }
            set { ViewState["deptname"] = value; }
        }

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // Attached on every request, postbacks included, so the pager's event reaches this
            // page.
            this.Pager1.NavigationClick += new EventHandler(Pager1_NavigationClick);

            if (!this.Page.IsPostBack)
            {
               



                int deptnum;
                // A deptid that does not parse as an integer is ignored, which leaves deptid at
                // "-1".
                if (Request.Params["deptid"] != null && Request.Params["deptid"].ToString() != "" && int.TryParse(Request.Params["deptid"], out deptnum))
                {
                    this.deptid = Request.Params["deptid"];
                    this.deptname = Request.Params["deptname"];

                    hd_deptid.Value = this.deptid;
                    hd_deptname.Value = this.deptname;
                }

                this.lb.Text = Server.HtmlEncode(this.deptname);
                this.tj=Request.Params["tj"];
                this.txtvalue=Request.Params["value"];

                // Search values passed in the query string are shown again in the text box and the
                // column list.
                if ((this.txtvalue != "") && (this.txtvalue != null))
                {
                    this.tb_value.Text = this.txtvalue;
                    this.ddl_tj.SelectedValue = this.tj;
                    
                }
            

              // The first sort is by ID with a blank direction, which the data view treats as
              // ascending.
              this.ViewState["SortOrder"]="ID";
              this.ViewState["OrderDire"]=" ";
			  DataGridDataBind();	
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

       private void Pager1_NavigationClick(object sender, EventArgs e)
       {
           if (Pager1.msg == "add")
           {
              

              if (this.deptid == "-1")
              {
                  ShowMessage("请先选中一个部门!");
              }
              else
              {
                  string id = "";


                  // An empty id makes person_edit open in new mode, with this department attached.
                  url = "../showModal.aspx?url=sys/person_edit.aspx?id=" + id + "~deptid=" + this.deptid;


              }
              
             

           }
           else if (Pager1.msg == "del")
           {

           	// hd is expected to hold the id of the row clicked in the grid. It is cleared after
           	// use, so a later command needs a fresh selection.
           	string str = hd.Value;
				if (str == "")
					ShowMessage("请选择一条记录!");
				else
					delrecord(str);
				DataGridDataBind();
				hd.Value="";
           }
           else if (Pager1.msg == "modify")
           {
        Pagemsg="modify";
				string str = hd.Value;
				if (str == "")
					ShowMessage("请选择一条记录!");
				else
				{
					url="../showModal.aspx?url=sys/person_edit.aspx?id=" + str+"~deptid="+this.deptid;				 
				}
				hd.Value="";
           }
           else
           {  //改变加载行数
               // On a page or row-count change, the values are stored in session before they are
               // applied to the pager and the grid is rebound.
               rownum = Pager1.listRowNum.SelectedValue;
               currentPage = int.Parse(Pager1.ddl_page.SelectedValue);
               Pager1.PageSize = int.Parse(rownum);
               Pager1.CurrentPageIndex = currentPage;
               DataGridDataBind();
           }
          


       }


       /// <summary>
       /// Parses the id as an integer before it goes into SQL and rejects anything else. Check
       /// records are deleted first because their subquery finds the user_id through the user row,
       /// which the second statement removes; both statements skip the admin account.
       /// </summary>
       private void delrecord(string str)
       {
           int recordId;
           if (!int.TryParse(str, out recordId))
           {
               ShowMessage("删除失败!");
               return;
           }
           str = recordId.ToString();
           try
           {
               con.executesql("delete from T_CHECK_INFO where user_id=(select user_id from t_system_user where id=" + str + " and user_id<>'admin')");
               con.executesql("delete from t_system_user where id =" + str+" and user_id<>'admin'");
				
				ShowMessage("删除成功!");
			}
			catch
			{
				ShowMessage("删除失败!");
			}
       }

       private void DataGridDataBind()
       {

           string where;
           string sql;
     
           string sort;


           // The column name goes into the SQL unquoted, so a filter is added only when tj is one
           // of the dropdown's values; the search text has its single quotes doubled.
           if ((this.txtvalue == "") || (this.txtvalue == null) || this.ddl_tj.Items.FindByValue(this.tj) == null)
           {
               where = " ";
           }
           else
           {
               where = " and " + this.tj + " like '%" + this.txtvalue.Replace("'", "''") + "%'";
               
           }
           
           
           // Example: for department 3 with children 5 and 7, where 5 has child 9, allid yields
           // 5,9,7 and the selected department is appended last, giving 5,9,7,3.
           allid(this.deptid);
           if (sid == "")
           {
               sid = deptid;
           }
           else
           {
               sid += "," + deptid;
           }
           sql = "select * from t_system_user where dept_id in (" + sid + ") " + where+" order by id desc";
           
           System.Data.DataView dv;
           dv =new System.Data.DataView();
				try{
			dv= con.getdataview(sql,"a");
				}catch{
				 ShowMessage("查询出错，请重试！");

				return;
				}


				// The data view sort overrides the SQL order, for example ID Desc after a second
				// click on the ID header.
				sort=this.ViewState["SortOrder"].ToString()+" "+this.ViewState["OrderDire"].ToString();

				dv.Sort=sort;
				Pager1.RecordCount = dv.Count;
				Pager1.PageSize=int.Parse(rownum);
				Pager1.CurrentPageIndex = currentPage;
				Pager1.SetPageGridView(gdv);
				gdv.DataSource=dv;
				// These key names let gdv_RowDataBound read each row's id from DataKeys.
				gdv.DataKeyNames   =   new   string[]   {"id"};   
				gdv.DataBind();
			
         

       }


       /// <summary>
       /// Depth-first walk that appends each child of the given department to sid and then that
       /// child's own children; it relies on the department tree having no cycles.
       /// </summary>
       private void allid(string id)
       {

           string sql;
           sql = "select * from t_system_department where parent_id='" + id + "'";

           System.Data.DataSet ds;
           ds = con.getdataset(sql);
           for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
           {
               string idtemp = ds.Tables[0].Rows[i]["id"].ToString();
               if (sid == "")
               {
                   sid = idtemp;
               }
               else
               {
                   sid += "," + idtemp;
               }
               allid(idtemp);
           }

       }

       private void grdSQ_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
       {
       }

       protected void bntQuery_Click(object sender, EventArgs e)
       {
           // Stored in view state so the filter stays in force on later pager postbacks.
           this.tj = this.ddl_tj.SelectedValue;
           this.txtvalue = this.tb_value.Text;
          
           DataGridDataBind();   		
       }
       protected void ddl_tj_SelectedIndexChanged(object sender, EventArgs e)
       {

       }

       protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
       {
           if (e.Row.RowType == DataControlRowType.DataRow)
           {
               // Serial number across pages: row index 4 on page 3 with size 10 gives 4 + 1 + 20 =
               // 25.
               int i = e.Row.RowIndex + 1 + (Pager1.CurrentPageIndex - 1) * Pager1.PageSize;
               e.Row.Cells[0].Text = i.ToString();

               string id = this.gdv.DataKeys[e.Row.RowIndex].Value.ToString();
               // A click passes the grid id, the hidden field id and the row's id to the browser
               // script; a double-click passes the edit page and the id.
               e.Row.Attributes.Add("onclick", "OnRowClick('gdv','hd','" + id + "')");
               string strUrl = "sys/person_edit.aspx";
               e.Row.Attributes.Add("ondblclick", "OnRowClickRefresh('" + strUrl + "','" + id + "')");
           }
       }
       protected void gdv_Sorting(object sender, GridViewSortEventArgs e)
       {
           string sortExp = e.SortExpression;

           // Clicking the current sort column flips the direction between Desc and ASC. The blank
           // starting value counts as not Desc, so the first click gives Desc. Choosing a new
           // column keeps the current direction.
           if (this.ViewState["SortOrder"].ToString() == sortExp)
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


           //设计BoundField  显示升降序
           foreach (DataControlField dc in gdv.Columns)
           {

               // Arrows are stripped from every header, then the sorted column gets ▼ for Desc or
               // ▲ otherwise.
               dc.HeaderText = dc.HeaderText.Replace("▼", string.Empty);
               dc.HeaderText = dc.HeaderText.Replace("▲", string.Empty);

               if (dc.SortExpression == e.SortExpression)
               {
                   if (this.ViewState["OrderDire"].ToString() == "Desc")
                       dc.HeaderText += "▼";
                   else
                       dc.HeaderText += "▲";
               }
           }




           DataGridDataBind();
       }
	}
}
