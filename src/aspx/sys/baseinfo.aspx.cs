/*
 * Lists the t_system_baseinfo rows whose info_type equals the typeId query value read on first
 * load, with a filter on one chosen column, sorting by column header and paging through the Pager
 * control. Pager clicks arrive through NavigationClick, and Pager1.msg names the action. "add" and
 * "modify" set url to a modal page path. "del" deletes the row whose id client script left in the
 * hidden field hd. Any other value rereads the page size and page number. The type and filter live
 * in ViewState; page size and current page live in Session, so any page of the same session using
 * those keys sees them. Every refresh goes through DataGridDataBind, which queries the whole
 * filtered set and lets the GridView show one page of it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx.sys
{
	/// <summary>
	/// baseinfo_list 基础信息列表：info_type 所选类型（typeId）下的条目，增改经 baseinfo_modify。
	/// </summary>
	public class baseinfo_list : pagebase
	{

		#region 初始页面数据
		/// <summary>
		/// The single connection shared by delrecord and DataGridDataBind. Each of them closes it
		/// in its finally block, so it is never left open between calls.
		/// </summary>
		private csqlcon con=new csqlcon();
		/// <summary>
		/// Stays empty except after an add or modify click, when it holds showModal.aspx with the
		/// modify page and its typeid or id in the query string.
		/// </summary>
		public string url="";
		public string msg="";
		#endregion
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lblShowMsg;
		protected System.Web.UI.WebControls.DropDownList ddl_tj;
		protected System.Web.UI.WebControls.TextBox tb_value;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.GridView gdv;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		#region 存储变量
		/// <summary>
		/// Column name chosen in ddl_tj at the last query. It reaches the SQL text only after
		/// DataGridDataBind has found it among ddl_tj's item values.
		/// </summary>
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
					return this.ViewState["txtvalue"].ToString();  
			}
			set  {this.ViewState["txtvalue"] =value; }
		}
		public string type_id
		{
			get  
			{
				object obj=this.ViewState["type_id"]; 
				if (obj==null) 
					return ""; 
				else 
					return (string)obj;  
			}
			set  {this.ViewState["type_id"] =value; }
		}
		/// <summary>
		/// Page size as text, "10" when the session has none. It is passed through int.Parse
		/// wherever it is used, so it must hold digits.
		/// </summary>
		public string rownum
		{
			get  
			{
				object obj=Session["rownum"];
				if (obj==null) 
					return "10"; 
				else 
					return (string)obj;  
			}
			set  {Session["rownum"] =value; }
		}
		/// <summary>
		/// One-based page number kept in Session, 1 when unset; FillPages later clamps it to the
		/// real page count.
		/// </summary>
		public int currentPage
		{
			get  
			{
				object obj=Session["currentPage"]; 
				if (obj==null) 
					return 1; 
				else 
					return (int)obj;  
			}
			set  {Session["currentPage"] =value; }
		}

		protected health.modules.Pager Pager1;
		#endregion

		#region 页面加载
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Event subscriptions do not survive a request, so this runs on post-backs too;
			// without it Pager clicks would reach no handler.
			Pager1.NavigationClick+=new EventHandler(Pager1_NavigationClick);
			if (!this.Page.IsPostBack)
			{
				// typeId is read only on the first load, and post-backs use the ViewState copy.
				// With no typeId, type_id stays "" and the query lists only rows whose info_type
				// is empty.
				if((Request.Params["typeId"]!=null)&&(Request.Params["typeId"].ToString()!=""))
					type_id = Request.Params["typeId"].ToString();
				lblShowMsg.Text=Server.HtmlEncode(type_id);
				// gdv_Sorting reads both keys with ToString, so they must be set before the first
				// sort click.
				this.ViewState["SortOrder"]="sort_id";
				this.ViewState["OrderDire"]="asc";
				this.DataGridDataBind();
			}
		}
		#endregion

		#region 分页控件事件
		private void Pager1_NavigationClick(object sender,EventArgs e)
		{
			// Pager.Raise sets msg just before raising the event, so it names the button that
			// caused this call.
			if(Pager1.msg=="add")
			{
				url="../showModal.aspx?url=sys/baseinfo_modify.aspx?typeid="+type_id;
			}
			else if(Pager1.msg=="del")
			{
				// hd holds the id stored by the row's onclick script set up in gdv_RowDataBound;
				// it is empty when no row was clicked.
				string id=hd.Value;
				if(id=="")
					ShowMessage("请选择一条记录!");
				else
				{
					delrecord(id);
				}
				// Rebinding runs even when nothing was deleted. Clearing hd means the next delete
				// or modify needs a new row click.
				DataGridDataBind();
				hd.Value="";
			}
			else if(Pager1.msg=="modify")
			{
				string id=hd.Value;
				if(id=="")
					ShowMessage("请选择一条记录!");
				else
				{
					url="../showModal.aspx?url=sys/baseinfo_modify.aspx?id="+id;
				}

				hd.Value="";
			}
			else
			{
				// Paging clicks and the "save" and "cancel" messages all land here. Pager's GoPage
				// has already clamped the page and selected it in ddl_page, so the two dropdowns
				// hold the target values.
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
		/// A non-numeric id makes int.Parse throw inside the try, so it shows the failure message
		/// like a database error. Close in finally also runs when Open failed.
		/// </summary>
		private void delrecord(string str)
		{
			try
			{
				SqlCommand cmd=new SqlCommand("delete from t_system_baseinfo where id=@id",con.sqlcon);
				cmd.Parameters.Add("@id",SqlDbType.Int).Value=int.Parse(str);
				con.sqlcon.Open();
				cmd.ExecuteNonQuery();
				ShowMessage("删除成功!");
			}
			catch
			{
				ShowMessage("删除失败!");
			}
			finally
			{
				con.sqlcon.Close();
			}
		}
		#endregion

		#region 页面数据绑定
		private void DataGridDataBind()
		{
			string tiaojian="";
			// The filter applies only when there is text and tj is one of ddl_tj's values, so a
			// column name from ViewState that is not in the list never reaches the SQL. For
			// example, tj "info_name" and text "abc" append " and info_name like @value" with
			// @value "%abc%".
			if (txtvalue=="" || ddl_tj.Items.FindByValue(tj)==null)
				tiaojian="";
			else
				tiaojian=" and "+tj+" like @value";
			SqlDataAdapter sqlda=new SqlDataAdapter("select id,info_name,info_desc,info_code,sort_id,if_valid from t_system_baseinfo where info_type=@type and info_name is not null"+tiaojian,con.sqlcon);
			sqlda.SelectCommand.Parameters.Add("@type",SqlDbType.NVarChar,50).Value=type_id;
			// The parameter is added even without a filter; an unused parameter does no harm to
			// the query.
			sqlda.SelectCommand.Parameters.Add("@value",SqlDbType.NVarChar,200).Value="%"+txtvalue+"%";
			DataSet ds=new DataSet();
			try
			{
				// Fill opens the closed connection itself and closes it again; the finally Close
				// is then a no-op.
				sqlda.Fill(ds,"a");
			}
			catch
			{
				ShowMessage("查询错误!");
				// On a query error the method returns before rebinding, so the grid keeps whatever
				// it showed before.
				return;
			}
			finally
			{
				con.sqlcon.Close();
			}
			DataView dv=ds.Tables["a"].DefaultView;
			// Gives, for example, "sort_id asc" or "info_name Desc"; DataView.Sort accepts either
			// case of ASC and DESC.
			string sortstr=(string)(this.ViewState["SortOrder"])+" "+(string)(this.ViewState["OrderDire"]);
			dv.Sort=sortstr;
			
			// The pager gets the full filtered count. SetPageGridView clamps the page, rebuilds
			// the page list and sets gdv's PageIndex, so gdv shows only that page of dv.
			Pager1.RecordCount=dv.Count;
			Pager1.PageSize=int.Parse(rownum);
			Pager1.CurrentPageIndex=currentPage;
			Pager1.SetPageGridView(gdv);
			gdv.DataSource =dv;
			// Needed so gdv_RowDataBound can read each row's id from DataKeys.
			gdv.DataKeyNames=new string[]{"id"};
			gdv.DataBind();
		}
		#endregion

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
		}
		#endregion

		protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			// The serial number counts across pages. For example, row index 2 on page 3 with 10
			// rows a page gets 2+1+(3-1)*10 = 23.
			if(e.Row.RowType ==DataControlRowType.DataRow)
			{
				//序列号显示        
				int j=e.Row.RowIndex +1+(Pager1.CurrentPageIndex-1)*(Pager1.PageSize);   
				e.Row.Cells[0].Text=j.ToString();
				string str=gdv.DataKeys[e.Row.RowIndex].Value.ToString();
				// A click stores the row's id in hd for the delete and modify buttons; a double
				// click opens the modify page for that id directly.
				e.Row.Attributes.Add("onclick","OnRowClick('gdv','hd','"+str+"')");
				string spage="sys/baseinfo_modify.aspx";
				e.Row.Attributes.Add("ondblclick","OnRowClickRefresh('"+spage+"','"+str+"')");
			}
		}

		/// <summary>
		/// The filter is saved to ViewState so later paging and sorting post-backs keep it. The
		/// page number is not reset, and FillPages pulls it back if the new result has fewer pages.
		/// </summary>
		protected void bntQuery_Click(object sender, System.EventArgs e)
		{
			tj=ddl_tj.SelectedValue;
			txtvalue=tb_value.Text;
			DataGridDataBind();
		}
		#region 排序功能
		protected void gdv_Sorting(object sender, GridViewSortEventArgs e)
		{
			string sortExpression=e.SortExpression;
			// Clicking the same column again flips the direction; a new column keeps the current
			// direction. The initial "asc" differs from "Desc", so the first flip gives Desc.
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
				// The arrows are first stripped from every header and then added to the sorted
				// column alone, so only one header carries a mark.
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
	}
}
