/*
 * Lists the t_info items of one type in a sortable, paged grid with an optional column search, and
 * saves inline edits of item names and sort numbers. The type id from the typeId parameter, the
 * filter column and the filter value are kept in ViewState, while page size and page index are
 * kept in Session. Page_Load binds once on the first request. The pager, query button, sorting,
 * deletion and saving each change that state and call DataGridDataBind again.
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
	/// <summary>
	/// fieldinfo 的摘要说明。
	/// </summary>
	public class fieldinfo : pagebase
	{

		#region 初始页面数据
		private csqlcon con=new csqlcon();
		public string url="";
		public string msg="";
		#endregion
		protected System.Web.UI.HtmlControls.HtmlForm Form1;		
		protected System.Web.UI.WebControls.Label lblShowMsg;
		protected System.Web.UI.WebControls.DropDownList ddl_tj;
		protected System.Web.UI.WebControls.TextBox tb_value;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button btn_save;
		protected System.Web.UI.WebControls.GridView gdv;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd1;
		protected System.Web.UI.WebControls.DropDownList DDLDEPT;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.DropDownList DDLSEX;
		protected System.Web.UI.WebControls.Label Label1;
		public string sql;
		#region 存储变量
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
		public string sid
		{
			get  
			{
				object obj=this.ViewState["sid"]; 
				if (obj==null) 
					return string.Empty; 
				else 
					return (string)obj;  
			}
			set  {this.ViewState["sid"] =value; }
		}
		/// <summary>
		/// check_gd keeps its size and index under the keys "page" and "CurrentPageIndex". These
		/// keys differ, so the two pages page independently within a session.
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
			// 在此处放置用户代码以初始化页面
			Pager1.NavigationClick+=new EventHandler(Pager1_NavigationClick);
            // The modify button is hidden on every request. Editing goes through btn_save or the
            // row double click instead.
            Pager1.btn_modify.Visible = false;
			if (!this.Page.IsPostBack)
			{
				// typeId is read only on the first request. Postbacks reuse the ViewState copy,
				// which is also written to hd1.
				if((Request.Params["typeId"]!=null)&&(Request.Params["typeId"].ToString()!=""))
				{
					type_id = Request.Params["typeId"].ToString();
					hd1.Value = type_id;
				}
				// The else covers only the label line. The filter lines below it run whatever
				// type_id is, despite their indentation.
				if(type_id=="")
				  lblShowMsg.Text="";
				else
				   lblShowMsg.Text=Server.HtmlEncode(type_id);
					tj=Request.Params["tj"];
					txtvalue=Request.Params["value"];
					if(txtvalue!="" && txtvalue!=null)
					{
						tb_value.Text=txtvalue;
						if(ddl_tj.Items.FindByValue(tj)!=null) ddl_tj.SelectedValue=tj;
					}
				this.ViewState["SortOrder"]="sort_id";
				this.ViewState["OrderDire"]="asc";
				this.DataGridDataBind();
			}
		}
		#endregion

		#region 分页控件事件
		private void Pager1_NavigationClick(object sender,EventArgs e)
		{
			if(Pager1.msg=="add")
			{
				// Add passes an empty id and the current type, e.g. id=~typeid=5. Modify passes
				// only the record id.
				url="../showModal.aspx?url=sys/fieldinfo_edit.aspx?id=~typeid="+type_id;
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
					ShowMessage("请选择一条记录!");
				else
				{
					url="../showModal.aspx?url=sys/fieldinfo_edit.aspx?id="+id;
				}

				hd.Value="";
			}
				else
				{
					// Size and index are saved to Session before the rebind, which reads them back
					// through rownum and currentPage.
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
		/// int.Parse turns the id into a number before it enters the SQL. A non-numeric id throws
		/// inside the try and is reported as a failed delete.
		/// </summary>
		private void delrecord(string str)
		{
			try
			{
				string sql3="delete from t_info where id="+int.Parse(str); 
				con.executesql(sql3);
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


			string tiaojian="";
			// The search applies only with a non-empty value and a tj found among ddl_tj's item
			// values. Single quotes in the value are doubled inside the LIKE pattern.
			if (txtvalue=="" || ddl_tj.Items.FindByValue(tj)==null)
				tiaojian="";
			else
				tiaojian=" and "+tj+" like '%"+txtvalue.Replace("'","''")+"%'";
			string sqlstr="select * from t_info where  type='"+type_id.Replace("'","''")+"' "+tiaojian;
			DataView dv=con.getdataview(sqlstr,"a");
			try
			{
				dv=con.getdataview(sqlstr,"a");
			}
			catch
			{
				ShowMessage("查询错误!");
				return;
			}
			// On the first load this is "sort_id asc".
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


		protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if(e.Row.RowType ==DataControlRowType.DataRow)
			{
				//序列号显示        
				int j=e.Row.RowIndex +1+(Pager1.CurrentPageIndex-1)*(Pager1.PageSize);   
				e.Row.Cells[0].Text=j.ToString();
				string str=gdv.DataKeys[e.Row.RowIndex].Value.ToString();
				e.Row.Attributes.Add("onclick","OnRowClick('gdv','hd','"+str+"')");
				string spage="sys/fieldinfo_edit.aspx";
				e.Row.Attributes.Add("ondblclick","OnRowClickRefresh('"+spage+"','"+str+"')");
			}
		}

		/// <summary>
		/// Unlike the check_gd query, an empty text is accepted here and clears the filter.
		/// </summary>
		protected void bntQuery_Click(object sender, System.EventArgs e)
		{
		tj=ddl_tj.SelectedValue;
		txtvalue=tb_value.Text;
		DataGridDataBind();
		}
		#region 排序功能
		/// <summary>
		/// Only "Desc" is compared exactly, so the initial "asc" flips to Desc on the first sort_id
		/// click and then alternates with ASC.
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

		/// <summary>
		/// Walks the rows of the current page and issues one UPDATE per row, calling ShowMessage
		/// after each row that saves. The first row with a non-integer id or sort number, or with a
		/// failing UPDATE, shows an error and returns. Earlier rows stay saved, later rows are
		/// skipped, and the grid is rebound only when every row succeeds.
		/// </summary>
		protected void btn_save_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<gdv.Rows.Count;i++)
			{
				GridViewRow gvr=gdv.Rows[i];
				// All three controls must exist in cell 0. A missing one leaves a null reference,
				// and reading its value throws.
				HiddenField HDID=(HiddenField) gvr.Cells[0].FindControl("hdid");
				TextBox TBITEMNAME=(TextBox) gvr.Cells[0].FindControl("tb_item_name");
				TextBox TBSORT=(TextBox) gvr.Cells[0].FindControl("tb_sort_id");
				string item_id=HDID.Value.Replace("'","");
				// Single quotes are dropped rather than escaped, so "it's" is saved as "its". An
				// empty sort number becomes 0.
				string item_name=TBITEMNAME.Text.Replace("'","");
				string sort_id=TBSORT.Text.Replace("'","");
				if(sort_id=="")
					sort_id="0";

				int nsort,nid;
				if(!int.TryParse(sort_id,out nsort) || !int.TryParse(item_id,out nid))
				{
					ShowMessage("输入错误...!");
					return;
				}

				sql="Update t_info set item_name='"+item_name+"',sort_id="+nsort+" where id="+nid ;
				try
				{
					con.executesql(sql);
					ShowMessage("更新成功!");
				}
				catch
				{					
					ShowMessage("输入错误...!");					
					return;
				}

			}

			DataGridDataBind();	
	
		}
	}
}
