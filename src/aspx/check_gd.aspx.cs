/*
 * Lists one user's records from T_CHECK_INFO in a sortable, paged grid with an optional column
 * filter, and turns pager commands into add, modify and delete actions. The user id, filter column
 * and filter value are kept in ViewState, while page size and page index are kept in Session.
 * Page_Load binds once on the first request. After that, querying, sorting, paging and deleting
 * each change that state and call DataGridDataBind, which rebuilds the SQL, sorts the DataView and
 * hands it to the pager and grid.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace health.aspx
{
	/// <summary>
	/// check_gd 的摘要说明。
	/// </summary>
	public class check_gd : pagebase
	{
        protected health.modules.Pager Pager1;
		public string url;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DropDownList ddl_tj;
		protected System.Web.UI.WebControls.TextBox tb_value;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.GridView gdv;
		/// <summary>
		/// Holds the selected record id. The row onclick script receives this field's name 'hd',
		/// and the delete and modify branches read the value and then clear it.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd_userid;
        public string swhere = "";
		public string swhere1 = "";
		public string usid
		{
			get  
			{
				object obj=this.ViewState["usid"]; 
				if (obj==null) 
					return ""; 
				else 
					return (string)obj;  
			}
			set  {this.ViewState["usid"] =value; }
		}
		public string tj
		{
			get  
			{
				object obj=this.ViewState["tj"]; 
				if (obj==null) 
					return ""; 
				else 
					return (string)obj;  
			}
			set  {this.ViewState["tj"] =value; }
		}
		public string txtvalue
		{
			get  
			{
				object obj=this.ViewState["txtvalue"]; 
				if (obj==null) 
					return ""; 
				else 
					return (string)obj;  
			}
			set  {this.ViewState["txtvalue"] =value; }
		}
		public string id
		{
			get  
			{
				object obj=this.ViewState["id"]; 
				if (obj==null) 
					return ""; 
				else 
					return (string)obj;  
			}
			set  {this.ViewState["id"] =value; }
		}
		/// <summary>
		/// Page size as text under Session["page"], defaulting to "10". Any non-string value stored
		/// under that key makes the getter's cast throw.
		/// </summary>
		public string rownum
		{
			get  
			{
				object obj=Session["page"];
				if (obj==null) 
					return "10"; 
				else 
					return (string)obj;  
			}
			set  {Session["page"] =value; }
		}
		public int currentPage
		{
			get  
			{
				object obj=Session["CurrentPageIndex"]; 
				if (obj==null) 
					return 1; 
				else 
					return (int)obj;  
			}
			set  {Session["CurrentPageIndex"] =value; }
		}

		private csqlcon con=new csqlcon();
		
		/// <summary>
		/// The pager handler is attached on every request because handlers added in code are not
		/// kept between postbacks.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			Pager1.NavigationClick+=new EventHandler(Pager1_NavigationClick);
			// A non-empty USERID replaces the stored user id on every request, postbacks included,
			// and is copied into hd_userid.
			if(Request.QueryString["USERID"]!=null && Request.QueryString["USERID"].ToString()!="")				
			{
				usid=Request.QueryString["USERID"].ToString();
				hd_userid.Value=usid;
			}
			if(!IsPostBack)
			{
				// With no user, only a prompt is written, and Response.End stops the request
				// before any grid is bound.
				if(usid=="")
				{
					string msg="<font size=4><strong><center>请从左边列表选择人员</font>";
					this.Page.Response.Write(msg);
					this.Page.Response.End();
				}
				else
				{
					tj=Request.Params["tj"];
					txtvalue=Request.Params["value"];
					if(txtvalue!="" && txtvalue!=null)
					{
						tb_value.Text=txtvalue;
						if(ddl_tj.Items.FindByValue(tj)!=null) ddl_tj.SelectedValue=tj;
					}
					this.ViewState["SortOrder"]="ID";
					this.ViewState["OrderDire"]="Desc";
					this.DataGridDataBind();
				}
			}
			Session["title"]="员工信息";
		}

		#region 分页控件事件
		/// <summary>
		/// Dispatches on Pager1.msg. Add and modify only build url for the edit dialog, del deletes
		/// the selected row and rebinds, and any other value is taken as a page size or page number
		/// change.
		/// </summary>
		private void Pager1_NavigationClick(object sender,EventArgs e)
		{
			if(Pager1.msg=="add")
			{
					// Parameters of the inner address are separated by '~'. For add the id is
					// empty, e.g. id=~userid=42 for user 42.
					url="../showModal.aspx?url=dangan/check_edit.aspx?id=~userid="+usid;
			}
			else if(Pager1.msg=="del")
			{
				string id=hd.Value;
				if(id=="")
					ShowMessage("请选择一条记录!");
				else
				{
					delrecord(id);
				}
				DataGridDataBind();
				hd.Value="";
			}
			else if(Pager1.msg=="modify")
			{
				string id=hd.Value;
				if(id=="")
				{
					ShowMessage("请选择一条记录!");
				}
				else
				{
					url="../showModal.aspx?url=dangan/check_edit.aspx?id="+id+"~userid="+usid;
				}

				hd.Value="";
			}
			else
			{
				// Size and index are saved to Session first because DataGridDataBind reads them
				// back through rownum and currentPage.
				rownum=Pager1.listRowNum.SelectedValue;
				currentPage=int.Parse(Pager1.ddl_page.SelectedValue);
				Pager1.PageSize=int.Parse(rownum);
				Pager1.CurrentPageIndex=currentPage;
				DataGridDataBind();
			}
		}
		#endregion
	
		#region 删除记录
		/// <summary>
		/// Single quotes are doubled inside the quoted id literal. Any exception becomes a failure
		/// message instead of propagating.
		/// </summary>
		private void delrecord(string str)
		{

            string sql1 = " delete from t_check_info where id='" + str.Replace("'", "''") + "' ";
			try
			{
				con.executesql(sql1);
				ShowMessage("删除成功!");
			}
			catch
			{
				ShowMessage("删除失败!");
			}

		}
		#endregion

		#region 页面数据绑定
		private void DataGridDataBind()
		{	
            // The filter applies only when a value exists and tj is one of the dropdown's item
            // values, which bounds the column name concatenated below.
            if (txtvalue == "" || txtvalue == null || ddl_tj.Items.FindByValue(tj) == null)
            {
                swhere = " ";
            }
            else
            {
                if (tj == "check_date")
                {
                    // Style 121 renders the date as yyyy-mm-dd hh:mi:ss.mmm, so part of a date can
                    // match as a substring.
                    swhere = " and convert(varchar," + tj + ",121) like '%" + txtvalue.Replace("'", "''") + "%'";
                }
                else
                {
                    swhere = " and " + tj + " like '%" + txtvalue.Replace("'", "''") + "%'";
                }
            }
			// 2>1 is always true, so each optional fragment can begin with ' and'. USER_NAME and
			// SEX come from correlated subqueries and are null when no T_SYSTEM_USER row matches.
			string sqlstr=" SELECT ID,USER_ID,(select USER_NAME from T_SYSTEM_USER where USER_ID=i.USER_ID) USER_NAME,(SELECT SEX FROM T_SYSTEM_USER WHERE USER_ID=I.USER_ID) SEX,CHECK_DATE,CHECK_TYPE,RESULT FROM T_CHECK_INFO i WHERE 2>1 "+swhere+" and USER_ID='"+usid.Replace("'","''")+"'";
            DataView dv = null;
			try
			{
				dv=con.getdataview(sqlstr,"a");
				
			}
			catch
			{
				ShowMessage("查询错误!");
			
				return;
			}
			string sortstr=(string)(this.ViewState["SortOrder"])+" "+(string)(this.ViewState["OrderDire"]);
			dv.Sort=sortstr;
			
			Pager1.RecordCount=dv.Count;
			Pager1.PageSize=int.Parse(rownum);
			Pager1.CurrentPageIndex=currentPage;
			Pager1.SetPageGridView(gdv);
			gdv.DataSource =dv;
			gdv.DataKeyNames=new string[]{"id"};
			gdv.DataBind();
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

		/// <summary>
		/// Column and text are saved before the empty check. An empty search shows a prompt without
		/// rebinding, but the next sort or page change rebinds with no filter.
		/// </summary>
		protected void bntQuery_Click(object sender, System.EventArgs e)
		{
			tj=ddl_tj.SelectedValue;
			txtvalue=tb_value.Text;
			if(tb_value.Text=="")
			{
				ShowMessage("请输入条件!");
			}
			else
			DataGridDataBind();
		}
		#region 排序功能
		/// <summary>
		/// Clicking the current sort column flips between Desc and ASC. A different column keeps
		/// the current direction, so from ID Desc the new column also sorts Desc.
		/// </summary>
		protected void gdv_Sorting(object sender, GridViewSortEventArgs e)
		{
			string sortExpression=e.SortExpression;
			if(this.ViewState["SortOrder"].ToString()==sortExpression)
			{
				if((string)this.ViewState["OrderDire"]=="Desc")
					this.ViewState["OrderDire"]="ASC";
				else
					this.ViewState["OrderDire"]="Desc";
			}
			else
			{
				this.ViewState["SortOrder"]=e.SortExpression;
			}
			                      
			//清除所有的头部排序标志
			foreach(DataControlField field in this.gdv.Columns)
			{
				field.HeaderText=field.HeaderText.Replace("▼",string.Empty).Replace("▲",string.Empty);   
				if(field.SortExpression==e.SortExpression)
				{
					if(this.ViewState["OrderDire"].ToString()=="Desc")
						field.HeaderText=field.HeaderText+"▼";
					else
						field.HeaderText=field.HeaderText+"▲";
				}
			}
			this.DataGridDataBind();
		}
		#endregion

		protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if(e.Row.RowType ==DataControlRowType.DataRow)
			{
				//序列号显示        
				int j=e.Row.RowIndex +1+(Pager1.CurrentPageIndex-1)*(Pager1.PageSize);
				e.Row.Cells[0].Text=j.ToString();
				string str=gdv.DataKeys[e.Row.RowIndex].Value.ToString();
				e.Row.Attributes.Add("onclick","OnRowClick('gdv','hd','"+str+"')");
				string spage="dangan/check_edit.aspx";
				
								e.Row.Attributes.Add("ondblclick","OnRowClickRefresh('"+spage+"','"+str+"')");
				System.Data.DataRowView dr=(System.Data.DataRowView)e.Row.DataItem;
					
				// RESULT is cut to 15 characters plus "..." and encoded after cutting, so an HTML
				// entity is never split.
				e.Row.Cells[6].Text=HttpUtility.HtmlEncode(this.SubStr(dr["RESULT"].ToString(),15));	
			}
		}
		/// <summary>
		/// Text longer than nLeng keeps its first nLeng characters plus "...", so 20 characters
		/// with nLeng 15 give 18. A null text throws.
		/// </summary>
		public string SubStr(string sString,int nLeng)
		{
			if (sString.Length>nLeng)
			{
				string ssource=sString.Substring(0,nLeng);
				ssource+="...";
				return ssource;
			}
			else
			{
				return sString;
			}
		}
		
	}
}
