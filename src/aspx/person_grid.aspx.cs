/*
 * Lists the employees of one department and of every department below it in a GridView. It offers
 * a single-column filter, column sorting, paging through a Pager control, and add, modify and
 * delete commands raised by that Pager. The filter field, filter text and department live in
 * ViewState, while page size and page index live in Session and carry over to other pages in the
 * same session. Every change ends in DataGridDataBind. That method builds the WHERE text, gathers
 * department ids through the recursive allid, runs the query and applies the ViewState sort. It
 * then feeds the Pager and the grid, and caches the view under the user id for 20 minutes.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Caching;

namespace health.aspx
{
	/// <summary>
	/// person_grid 的摘要说明。
	/// </summary>
	public class person_grid : pagebase 
	{
		#region 页面控件
		protected health.modules.Pager Pager1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lb;
		protected System.Web.UI.WebControls.DropDownList ddl_tj;
		protected System.Web.UI.WebControls.TextBox tb_value;
		protected System.Web.UI.WebControls.Button bntQuery;
		protected System.Web.UI.WebControls.Button btn_out;
		protected System.Web.UI.WebControls.Button btn_imp;
		protected System.Web.UI.WebControls.GridView gdv;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		protected System.Web.UI.HtmlControls.HtmlInputHidden tbhSelectID;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd_deptid;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd_deptname;
		#endregion

		# region 变量
		private csqlcon con=new csqlcon(); 
		public string url;
		public System.Data.DataView dv;
		public string swhere="";
		public string tj
		{
			get
			{
				object obj=this.ViewState["tj"];
				if(obj==null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["tj"]=value;
			}
		}

		public string txtvalue
		{
			get
			{
				object obj=this.ViewState["txtvalue"];
				if(obj==null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["txtvalue"]=value;
			}
		}

		public string id
		{
			get
			{
				object obj=this.ViewState["id"];
				if(obj==null) return "";
				else return (string)obj;
			}
			set
			{
				this.ViewState["id"]=value;
			}
		}

		/// <summary>
		/// Kept as a string and parsed each time it is applied to Pager1.PageSize; the default is
		/// 10 rows when nothing has been chosen.
		/// </summary>
		public string rownum
		{
			get
			{
				object obj=this.Session["page"];
				if(obj==null) return "10";
				else return (string)obj;
			}
			set
			{
				this.Session["page"]=value;
			}
		}
		public int currentPage
		{
			get
			{
				object obj=Session["CurrentPageIndex"];
				if(obj==null) return 1;
				else return (int)obj;
			}
			set
			{
				Session["CurrentPageIndex"]=value;
			}
		}
		/// <summary>
		/// "-1" is used when no valid deptid arrived, and it goes into the dept_id in (...) list as
		/// is.
		/// </summary>
		public string deptid
		{
			get
			{
				object obj=this.ViewState["deptid"];
				if(obj==null) return "-1";
				else return (string)obj;
			}
			set
			{
				this.ViewState["deptid"]=value;
			}
		}
		public string deptname
		{
			get
			{
				object obj=this.ViewState["deptname"];
				if(obj==null) return String.Empty;
				else return (string)obj;
			}
			set
			{
				this.ViewState["deptname"]=value;
			}
		}
		#endregion

		# region 变量2
		/// <summary>
		/// Comma list of department ids built by allid. Each request gets a new page instance, so
		/// it starts empty.
		/// </summary>
		public string sid="";
		#endregion

		# region 页面首次加载
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Pager1.NavigationClick += new System.EventHandler(this.Pager1_NavigationClick);
			if(!IsPostBack)
			{
				int deptno;
				// The department is taken from the query string only when it parses as an int,
				// since it is later placed unquoted into the SQL list. deptname is accepted along
				// with it and HTML-encoded before display.
				if(Request.Params["deptid"]!=null && Request.Params["deptid"].ToString()!="" && int.TryParse(Request.Params["deptid"], out deptno))
				{
					deptid=Request.Params["deptid"]; 
					deptname=Request.Params["deptname"]; 
					hd_deptid.Value=deptid;
					hd_deptname.Value=deptname;
				}
				lb.Text=Server.HtmlEncode(deptname);
				tj=Request.Params["tj"];
				txtvalue=Request.Params["value"];

                // The filter text is shown again only when some came in, and the field is selected
                // only if the dropdown offers it.
                if (txtvalue != "" && txtvalue != null)
                {
                    tb_value.Text = txtvalue;
                    if (ddl_tj.Items.FindByValue(tj) != null) ddl_tj.SelectedValue = tj;
                }
				// The initial sort must be set here because gdv_Sorting reads both keys without a
				// null check. The first query sorts by "ID Desc".
				this.ViewState["SortOrder"]="ID";
				this.ViewState["OrderDire"]="Desc";
				DataGridDataBind();
			}
            Session["title"] = "员工信息";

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

		# region 页面操作事件
		protected void bntQuery_Click(object sender, System.EventArgs e)
		{
			tj=ddl_tj.SelectedValue; 
			txtvalue= tb_value.Text; 
			DataGridDataBind();

		}

		private void Pager1_NavigationClick(object sender, System.EventArgs e)
		{
			if(Pager1.msg=="add")
			{
				// The inner page's parameters are joined with ~ rather than &, so the outer query
				// string sees a single url value. Nothing is saved here.
				url="../showModal.aspx?url=dangan/person_edit.aspx?id=~deptid="+deptid+"~deptname="+deptname;
			}
			else if(Pager1.msg=="del")
			{
				// The hidden field holds the checked rows' ids as a comma list. The grid is
				// rebound and the field cleared whether or not anything was deleted.
				string str=tbhSelectID.Value;
				if(str =="")
					ShowMessage("请选择一条记录!");
				else
					this.delrecord(str);
				DataGridDataBind();
				tbhSelectID.Value="";
			}
			else if(Pager1.msg=="modify")
			{
				string str=hd.Value;
				if(str=="")
				{
                    ShowMessage("请选择一条记录!");
				}
				else
				{
					url="../showModal.aspx?url=dangan/person_edit.aspx?id="+str+"~deptid="+deptid;
					hd.Value="";
				}
			}	
			else
			{
				// Any other Pager command is treated as paging. Page size and index are saved to
				// Session first, so that DataGridDataBind reads them back.
				rownum=Pager1.listRowNum.SelectedValue;
				currentPage=int.Parse(Pager1.ddl_page.SelectedValue);
				Pager1.PageSize=int.Parse(rownum);
				Pager1.CurrentPageIndex=currentPage;
				this.DataGridDataBind();
			}
		}


		/// <summary>
		/// Prepares a comma-separated id list for an IN clause. Numeric parts stay bare,
		/// already-quoted parts are unescaped then re-escaped, and other parts are quoted with
		/// their quotes doubled. Example: "3, 'a''b', x'y" becomes "3,'a''b','x''y'", and an empty
		/// part becomes ''.
		/// </summary>
		private static string FormatIdList(string str)
		{
			string[] parts=str.Split(',');
			for(int i=0;i<parts.Length;i++)
			{
				string p=parts[i].Trim();
				long n;
				if(p.Length>=2 && p.StartsWith("'") && p.EndsWith("'"))
					p="'"+p.Substring(1,p.Length-2).Replace("''","'").Replace("'","''")+"'";
				else if(!long.TryParse(p,out n))
					p="'"+p.Replace("'","''")+"'";
				parts[i]=p;
			}
			return string.Join(",",parts);
		}

		private void delrecord(string str)
		{
			str=FormatIdList(str);
			// Both deletes run inside one transaction. An error after either delete rolls back and
			// returns. The admin user is excluded from the t_system_user delete.
			string strupdate=" begin tran delete from t_system_user where user_id<>'admin' and user_id in ("+str+") " +
				" if(@@ERROR<>0) begin rollback tran return end " +
				" delete from t_check_info where user_id in ("+str+") " +
                " if(@@ERROR<>0) begin rollback tran return end commit tran ";
			try
			{
				con.executesql(strupdate);
                ShowMessage("删除成功!");
			}
			catch
			{
                ShowMessage("删除失败!");
				
			}
		}
		#endregion

		# region
		private void DataGridDataBind()
		{
		    // A filter applies only when text is present and tj is a value the dropdown offers,
		    // which limits the column name placed into the SQL. Department filters by name through
		    // a subquery, and the two date fields are matched as text in SQL Server style 121.
		    // Blood type needs an exact match, and other fields use LIKE.
		    if (txtvalue == "" || txtvalue == null || tj == null || ddl_tj.Items.FindByValue(tj) == null)  this.swhere = "";
		    else
		    {
		        string value = txtvalue.Replace("'", "''");
		        if (tj == "dept")
		            swhere = " and dept_id in (select id from t_system_department where dept_name like '%" + value +
		                     "%')";
		        else if (tj == "birth_date")
		            this.swhere = " and convert(varchar," + tj + ",121) like '%" + value + "%'";
		        else if (tj == "factory_date")
		            this.swhere = " and convert(varchar," + tj + ",121) like '%" + value + "%'";
		        else if (tj == "blood")
		           swhere=" and blood='"+value+"' ";
		        else this.swhere = " and " + tj + " like '%" + value + "%'";
		    }

		    // allid adds descendants depth first, and then the department itself is appended. If 1
		    // has children 2 and 3, and 2 has child 4, sid becomes "2,4,3,1".
		    allid(deptid);
			if(sid=="")
			{
				sid=deptid;
			}
			else
			{
				sid=sid+","+deptid;
			}
			string sql;
			sql=" select id,user_id 员工工号,user_name 员工姓名,sex 性别,birth_date 出生日期,work_type 职务,(select dept_name from t_system_department where id=dept_id) 部门,job_date 工作时间,blood 血型,health 健康状况,password 密码 from t_system_user where "+
                " user_id<>'admin' and dept_id in ("+sid+") "+swhere;
			DataView dv=new DataView(); 
			try
			{
				dv= con.getdataview(sql,"a");
			}
			catch
			{
                ShowMessage("查询出错，请重试！");
				return;
			}
			
			dv.Sort =ViewState["SortOrder"]+" "+ViewState["OrderDire"];

            // The error path above returns before this point, leaving the Pager and grid as they
            // were.
            Pager1.RecordCount = dv.Count;
            Pager1.PageSize = int.Parse(rownum);
            Pager1.CurrentPageIndex = currentPage;
			
			Pager1.SetPageGridView(gdv);
			gdv.DataSource = dv;
			gdv.DataKeyNames=new string[]{"id"};
			gdv.DataBind();
            // Absolute expiry after 20 minutes, with no sliding window.
            this.Context.Cache.Insert(per.Userid, dv, null, System.DateTime.Now.AddMinutes(20), TimeSpan.Zero);
		}

		protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				// The second cell's text is passed as the row id to the client click and
				// double-click handlers.
				string id=e.Row.Cells[1].Text;
                e.Row.Attributes.Add("onclick", "chkSelected();OnRowClick('gdv','hd','" + id + "')");
				string url="dangan/person_edit.aspx";
				e.Row.Attributes.Add("ondblclick","OnRowClickRefresh('"+url+"','"+id+"')");
				DataRowView dv=(DataRowView) e.Row.DataItem;
				// Cell 9 is replaced by the health status, cut to 15 characters and HTML-encoded.
				e.Row.Cells[9].Text=Server.HtmlEncode(SubStr(dv["健康状况"].ToString(),15));
			}
		}

		/// <summary>
		/// Cuts to nLeng characters and appends "...", so "abcdef" with 4 gives "abcd...". Strings
		/// of nLeng characters or fewer are returned unchanged.
		/// </summary>
		public string SubStr(string sString,int nLeng)
		{
			if (sString.Length>nLeng)
			{
				string sNewStr=sString.Substring(0, nLeng);
				sNewStr=sNewStr + "...";
				return sNewStr;
			}
			else
				return sString;
		}      

		protected void gdv_Sorting(object sender, GridViewSortEventArgs e)
		{
			string sortby=e.SortExpression;
			// Clicking the current sort column flips between Desc and ASC, while a different
			// column keeps the current direction. Arrows are stripped from every header and then
			// added back to the clicked column only.
			if (this.ViewState["SortOrder"].ToString()==sortby )
			{
				if((string)ViewState["OrderDire"]=="Desc")
					ViewState["OrderDire"]="ASC"; 
				else ViewState["OrderDire"]="Desc";
			}
			else
			{
				this.ViewState["SortOrder"]=e.SortExpression; 
			}
						
			foreach(DataControlField dc in gdv.Columns)
			{
				dc.HeaderText=dc.HeaderText.Replace("▼",string.Empty).Replace("▲",string.Empty);
				if( dc.SortExpression==e.SortExpression)
				{
					if( this.ViewState["OrderDire"].ToString()=="Desc")
						dc.HeaderText=dc.HeaderText+"▼";
					else
						dc.HeaderText=dc.HeaderText+"▲";
				}
			}

			DataGridDataBind();
		}
		/// <summary>
		/// Recurses through t_system_department by parent_id. Each child id is appended to sid
		/// before the method descends into that child.
		/// </summary>
		private void allid(string id)
		{
			string sql="select * from t_system_department where parent_id='"+id.Replace("'","''")+"'";
			DataSet ds = con.getdataset(sql);
			for(int i=0;i<ds.Tables[0].Rows.Count;i++)
			{
				string sd= ds.Tables[0].Rows[i]["id"].ToString();
				if(sid=="")
				{
					sid=sd;
				}
				else
				{
					sid=sid+","+sd;
				}
				allid(sd);
			}	
			}

		#endregion

		/// <summary>
		/// The true argument ends the current response after the redirect.
		/// </summary>
		protected void btn_out_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("../ExpExcel.aspx?Tit=人员健康信息",true);
		}

		/// <summary>
		/// Only rebinds the grid with the current filter and sort.
		/// </summary>
		protected void btn_imp_Click(object sender, System.EventArgs e)
		{
			DataGridDataBind();
		}

    }
}
