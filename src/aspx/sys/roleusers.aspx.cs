/*
 * Manages the members of one role, whose id and name come from the request. gv_groupuser lists
 * users in t_system_role_user for the role; gv_otheruser lists all other users. Each grid has its
 * own Pager. Both grids share one filter, one sort column and direction in ViewState, and one page
 * size and page number in Session. Add and delete take comma-separated keys from hidden inputs,
 * change t_system_role_user, and then rebind both grids.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx.sys
{
	public class roleusers : pagebase
	{
		protected health.modules.Pager Pager2;
		protected health.modules.Pager Pager1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label lblGroupName;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnRecentKey;
		protected System.Web.UI.WebControls.DropDownList dropListChosen;
		protected System.Web.UI.WebControls.TextBox txtChosen;
		protected System.Web.UI.WebControls.Button btnSearch;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.GridView gv_groupuser;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnOtherKey;
		protected System.Web.UI.WebControls.DropDownList dropListChoosing;
		protected System.Web.UI.WebControls.TextBox txtChoosing;
		protected System.Web.UI.WebControls.Button btnQuery;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.GridView gv_otheruser;
		protected System.Web.UI.HtmlControls.HtmlInputHidden tbhSelectID;

		csqlcon con=new csqlcon();

		/// <summary>
		/// Returns "-1" when unset; a missing id parameter stores null, so this reads "-1" as well.
		/// </summary>
		public string id
		{
			get 
			{
				Object o=ViewState["id"];
				if(o==null) return "-1";
				return (string)o;
			}
			set 
			{
				ViewState["id"]=value;
			}
		}
		public string name
		{
			get 
			{
				Object o=ViewState["name"];
				if(o==null) return "";
				return (string)o;
			}
			set 
			{
				ViewState["name"]=value;
			}
		}

		/// <summary>
		/// A column name placed unquoted into the WHERE clause built by BindData1 and BindData2.
		/// </summary>
		public string dropValue
		{
			get 
			{
				Object o=ViewState["dropValue"];
				if(o==null) return "";
				return (string)o;
			}
			set 
			{
				ViewState["dropValue"]=value;
			}
		}
		public string txtConVal
		{
			get 
			{
				Object o=ViewState["txtConVal"];
				if(o==null) return "";
				return (string)o;
			}
			set 
			{
				ViewState["txtConVal"]=value;
			}
		}
		/// <summary>
		/// Kept in Session, defaulting to 5 rows, so the page size persists across requests in the
		/// same session.
		/// </summary>
		public string rownum
		{
			get 
			{
				Object o=Session["rownum"];
				if(o==null) return "5";
				return (string)o;
			}
			set 
			{
				Session["rownum"]=value;
			}
		}
		public int currentPage
		{
			get 
			{
				Object o=Session["currentPage"];
				if(o==null) return 1;
				return (int)o;
			}
			set 
			{
				Session["currentPage"]=value;
			}
		}
		/// <summary>
		/// Pager event handlers are attached on every request, because ASP.NET does not keep event
		/// subscriptions across postbacks.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			this.Pager1.NavigationClick +=new EventHandler(Pager1_NavigationClick);
			this.Pager2.NavigationClick +=new EventHandler(Pager2_NavigationClick);
			this.Pager1.btn_add.Visible=false;
			this.Pager1.btn_del.Visible=false;
			this.Pager1.btn_modify.Visible=false;
			this.Pager1.lb_num.Visible=false;

			this.Pager2.btn_add.Visible=false;
			this.Pager2.btn_del.Visible=false;
			this.Pager2.btn_modify.Visible=false;
			this.Pager2.lb_num.Visible=false;

			if(!this.IsPostBack)
			{

				id=this.Page.Request.Params["id"];	
				name=this.Page.Request.Params["name"];
				// With no role chosen, a prompt is written and Response.End stops the page.
				if(id=="-1")
				{
					string str="<font size=2 Font-Bold=True><strong><center>请从左边列表选择角色</font>";
					this.Page.Response.Write(str);
					this.Page.Response.End();
				}
				else
				{
					// These sort keys must exist before any bind or sort handler reads them.
					this.ViewState["SortOrder"]="id";
					this.ViewState["OrderDire"]="Desc";
					lblGroupName.Text=Server.HtmlEncode(name);
					BindData1();
					BindData2();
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion

		private void Pager1_NavigationClick(object sender, EventArgs e)
		{
			// The Session values set here are also used by BindData2, although only grid 1 is
			// rebound now.
			rownum=this.Pager1.listRowNum.SelectedValue;
			currentPage=int.Parse(this.Pager1.ddl_page.SelectedValue);
			this.Pager1.PageSize=int.Parse(rownum);
			this.Pager1.CurrentPageIndex=currentPage;
			BindData1();
		}
		private void Pager2_NavigationClick(object sender, EventArgs e)
		{
			rownum=this.Pager2.listRowNum.SelectedValue;
			currentPage=int.Parse(this.Pager2.ddl_page.SelectedValue);
			this.Pager2.PageSize=int.Parse(rownum);
			this.Pager2.CurrentPageIndex=currentPage;
			BindData2();
		}
		/// <summary>
		/// Lists the role's members. For example, dropValue "user_name" with txtConVal "li" appends
		/// " and user_name like '%li%'". The view is then sorted from ViewState, for example "id
		/// Desc", and handed to the pager and grid.
		/// </summary>
		private void BindData1()
		{

			string sql;
			if(txtConVal=="" || txtConVal==null)
			{
				condition="";
			}
			else
			{
				condition=" and "+dropValue+" like '%"+txtConVal.Replace("'","''")+"%'";
			}
			sql="select p.id,p.user_id,p.user_name,p.dept_id,p.work_type,d.dept_name  from t_system_user p,t_system_department d where p.dept_id=d.id and p.user_id in (select user_id from t_system_role_user where role_id='"+id.Replace("'","''")+"') "+condition;
			
			DataView dv=new DataView();
			try
			{
				 dv = con.getdataview(sql, "a");
			}
			catch
			{
				ShowMessage("查询出错，请重试！");
				return;
			}
			string viewsort=(string)ViewState["SortOrder"]+" "+
				(string)ViewState["OrderDire"];
			// DataView sorting is done in memory after the query returns.
			dv.Sort=viewsort;	
			
			
			Pager1.RecordCount=dv.Count;
			Pager1.PageSize=int.Parse(rownum);
			Pager1.CurrentPageIndex=currentPage;
			Pager1.SetPageGridView(gv_groupuser);
			gv_groupuser.DataSource=dv;
			gv_groupuser.DataKeyNames=new string[]{"id"};
			gv_groupuser.DataBind();
		}
		/// <summary>
		/// Same as BindData1, except NOT IN selects the users outside the role.
		/// </summary>
		private void BindData2()
		{

			string sql;
			if(txtConVal=="" || txtConVal==null)
			{
				condition="";
			}
			else
			{
				condition=" and "+dropValue+" like '%"+txtConVal.Replace("'","''")+"%'";
			}
			sql="select p.id,p.user_id,p.user_name,p.dept_id,p.work_type,d.dept_name  from t_system_user p,t_system_department d where p.dept_id=d.id and p.user_id not in (select user_id from t_system_role_user where role_id='"+id.Replace("'","''")+"') "+condition;
			
			DataView dv=new DataView();
			try
			{
				dv = con.getdataview(sql, "a");
			}
			catch
			{
				ShowMessage("查询出错，请重试！");
				return;
			}
			string viewsort=(string)ViewState["SortOrder"]+" "+
				(string)ViewState["OrderDire"];
			dv.Sort=viewsort;	
			
			Pager2.RecordCount=dv.Count;
			Pager2.PageSize=int.Parse(rownum);
			Pager2.CurrentPageIndex=currentPage;
			Pager2.SetPageGridView(gv_otheruser);
			gv_otheruser.DataSource=dv;
			gv_otheruser.DataKeyNames=new string[]{"id"};
			gv_otheruser.DataBind();

		}

		/// <summary>
		/// Entries that are empty after trimming are skipped. Each remaining key goes through
		/// quoteKey, so "a,,b" becomes 'a','b' inside the IN list.
		/// </summary>
		protected void btnDelete_Click(object sender, System.EventArgs e)
		{
			string sql=" ";
			string _userkeys=hdnRecentKey.Value;
			string[] _arrayUserKeys=_userkeys.Split(',');

			if(_userkeys=="")
			{
				ShowMessage("请选择人员!");
			}
			else
			{
			
				string _keyList="";
				for(int i=0;i<_arrayUserKeys.Length;i++)
				{
					if(_arrayUserKeys[i].Trim()=="") continue;
					if(_keyList!="") _keyList+=",";
					_keyList+=quoteKey(_arrayUserKeys[i]);
				}
				sql="delete from t_system_role_user where role_id='"+id.Replace("'","''")+"' and user_id in ("+_keyList+") ";
				 try
				 {
					 con.executesql(sql);
					 ShowMessage("删除成功!");
				 }
				 catch
				 {
					 ShowMessage("删除失败!");
				 }
				 finally
				 {
					 // The connection is closed in finally, so it is released whether or not the
					 // delete succeeds.
					 con.sqlcon.Close();
				 }
				// Both grids are rebound, because removed users move from the member list to the
				// other list.
				BindData1();
				BindData2();
			}
		}

		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Builds one T-SQL begin...end batch with an insert per key, so all inserts are sent
			// in a single executesql call.
			string sql="begin ";
			string _userkeys=tbhSelectID.Value;
			string[] _arrayUserKeys=_userkeys.Split(',');
				
			if(_userkeys=="")
			{
				ShowMessage("请选择人员!");
			}
			else
			{

				for(int i=0;i<_arrayUserKeys.Length;i++)
				{
					if(_arrayUserKeys[i].Trim()=="") continue;
					sql= sql+" insert into t_system_role_user(role_id,user_id) values('"+id.Replace("'","''")+"',"+quoteKey(_arrayUserKeys[i])+") ";
				}
				try
				{
					con.executesql(sql +" end ");
					ShowMessage("操作成功!");
				}
				catch
				{
					ShowMessage("操作失败!");
					// On failure it returns without rebinding, so both grids keep their old
					// contents.
					return;
				}
				BindData1();
				BindData2();
			}
		}

		protected void btnSearch_Click(object sender, System.EventArgs e)
		{
			// The filter fields are shared, so a filter set here also applies to gv_otheruser the
			// next time it binds.
			dropValue=dropListChosen.SelectedValue;
			txtConVal=txtChosen.Text;
			BindData1();
		}
		protected void btnQuery_Click(object sender, System.EventArgs e)
		{
			dropValue=dropListChoosing.SelectedValue;
			txtConVal=txtChoosing.Text;
			BindData2();
		}

		private string condition="";

		/// <summary>
		/// Trims the key and strips one pair of surrounding single quotes, then doubles inner
		/// quotes and wraps the result. For example, " 'ab' " gives 'ab', and o'k gives 'o''k'.
		/// </summary>
		private static string quoteKey(string key)
		{
			string k=key.Trim();
			if(k.Length>=2 && k.StartsWith("'") && k.EndsWith("'"))
				k=k.Substring(1,k.Length-2);
			return "'"+k.Replace("'","''")+"'";
		}

		/// <summary>
		/// Clicking the current sort column flips Desc and ASC; a new column keeps the current
		/// direction. Arrows are stripped from every header and added back on the sorted column
		/// only.
		/// </summary>
		protected void gv_groupuser_Sorting(object sender, GridViewSortEventArgs e)
		{
			string SortOrder=e.SortExpression;

			if(this.ViewState["SortOrder"].ToString()==SortOrder)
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
			
			foreach(DataControlField Column in gv_groupuser.Columns)
			{
				Column.HeaderText=Column.HeaderText.Replace("▼",
					string.Empty).Replace("▲",string.Empty);
				if(Column.SortExpression==e.SortExpression)
				{
					if(this.ViewState["OrderDire"].ToString()=="Desc")
						Column.HeaderText=Column.HeaderText+"▼";
					else
						Column.HeaderText=Column.HeaderText+"▲";
				}
				
			}
			BindData1();
		}

		/// <summary>
		/// Shares SortOrder and OrderDire with gv_groupuser, so sorting this grid also changes the
		/// other grid's order on its next bind.
		/// </summary>
		protected void gv_otheruser_Sorting(object sender, GridViewSortEventArgs e)
		{
			string SortOrder=e.SortExpression;

			if(this.ViewState["SortOrder"].ToString()==SortOrder)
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
			
			foreach(DataControlField Column in gv_otheruser.Columns)
			{
				Column.HeaderText=Column.HeaderText.Replace("▼",
					string.Empty).Replace("▲",string.Empty);
				if(Column.SortExpression==e.SortExpression)
				{
					if(this.ViewState["OrderDire"].ToString()=="Desc")
						Column.HeaderText=Column.HeaderText+"▼";
					else
						Column.HeaderText=Column.HeaderText+"▲";
				}
				
			}
			BindData2();
		}
	}
}
