/*
 * Shows T_system_user in a paged, sortable grid for picking a user in a dialog: double-clicking a
 * row sets window.returnValue to its third cell's text and closes the window. A filter built from
 * the column in ddl_tj and the text in tb_value narrows the SQL query. The sort column and
 * direction live in ViewState and are applied to the DataView after the query.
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
	/// selectuser 的摘要说明。
	/// </summary>
	public class selectuser : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.DropDownList ddl_tj;
		protected System.Web.UI.WebControls.TextBox tb_value;
		protected System.Web.UI.WebControls.Button bntQuery;
		protected System.Web.UI.WebControls.Button btn_close;
		protected System.Web.UI.WebControls.DataGrid grdSQ;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		protected health.modules.Pager Pager1;
		public string tj;
		public string txtvalue;
		public string swhere;
		csqlcon con=new csqlcon();


		protected void Page_Load(object sender, System.EventArgs e)
		{
			Pager1.NavigationClick +=new EventHandler(Pager1_NavigationClick);
			if (!IsPostBack) 
			{
				ViewState["SortOrder"]="id";
				ViewState["OrderDire"]="ASC";
				DataGridDataBind();
				Pager1.btn_add.Visible=false;
				Pager1.btn_del.Visible=false;
				Pager1.btn_modify.Visible=false;
				Pager1.lb_num.Visible=false;
				Pager1.listRowNum.Visible=false;
			}
			// Set on every request for a dialog frame to read, as ShowModal does.
			Session["title"]="人员选择";
		}
		#region 查询数据
		private void DataGridDataBind()
		{
			// txtvalue is set only by bntQuery_Click and is not kept across postbacks. When paging
			// or sorting it is null, so the else branch runs with whatever tb_value holds.
			if (txtvalue=="")
				swhere="";
			else
				swhere=" where "+QuoteColumn(ddl_tj.SelectedValue.ToString())+" like '%"+tb_value.Text.Replace("'","''")+"%'";
			// For the column name and the text li, the query reads where [name] like '%li%' order
			// by id; empty text gives '%%'.
			string sql = "select * from T_system_user  " +swhere+ " order by id";

			DataView dataview = con.getdataview(sql, "a");
   
			// A sort string such as id ASC overrides the SQL ORDER BY on the bound view.
			string expr = (string)ViewState["SortOrder"] + " " +(string)ViewState["OrderDire"];
			dataview.Sort=expr;
				
			//返回表记录数
			Pager1.RecordCount = dataview.Count;	
			Pager1.SetPageGrid(grdSQ);
			grdSQ.DataSource = dataview;	
			grdSQ.DataKeyField = "id";		
			grdSQ.DataBind();
		}
		#endregion

		private static string QuoteColumn(string name)
		{
			// Brackets the column name and doubles any ], so a]b becomes [a]]b].
			return "["+name.Replace("]","]]")+"]";
		}

		private void Pager1_NavigationClick(object sender, System.EventArgs e)
		{
			DataGridDataBind();
		}

		private void grdSQ_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if(e.Item.ItemType == ListItemType.Item  || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				string id=grdSQ.DataKeys[e.Item.ItemIndex].ToString();
				string yhmc="'"+e.Item.Cells[2].Text+"'";
				e.Item.Attributes.Add("onclick","OnRowClick1('grdSQ')");
				// The cell text is wrapped in single quotes to form a script string literal.
				e.Item.Attributes.Add("ondblclick","window.returnValue ="+yhmc+";window.close(); ");
			}
		}
		#region "WEBFORM"
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.grdSQ.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.grdSQ_SortCommand);
			this.grdSQ.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.grdSQ_ItemDataBound);
		}
		#endregion

		private void grdSQ_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			string tmp=e.SortExpression;

			// Clicking the current sort column toggles the direction; clicking another column
			// keeps the current direction.
			if (ViewState["SortOrder"].ToString()==tmp)
			{
				if ((string)ViewState["OrderDire"]=="Desc") 
					ViewState["OrderDire"]="ASC";
				else
					ViewState["OrderDire"]="Desc";
			}
			else
			{
				ViewState["SortOrder"]=e.SortExpression;
			}
			// 设置增加给用户的标题提示符		
			foreach (DataGridColumn column in grdSQ.Columns)
			{
				//清除列头的增加符串
				column.HeaderText=column.HeaderText.Replace("▼",String.Empty).Replace("▲",String.Empty);
				//给排序的列头增加符合               

				if (column.SortExpression == e.SortExpression)
				{
					// Arrows are stripped from every header first, then only the sorted column
					// gets one for its direction.
					if (ViewState["OrderDire"].ToString()=="Desc")
						column.HeaderText = column.HeaderText + "▼";                       
					else
						column.HeaderText = column.HeaderText + "▲";
				}
			}
			DataGridDataBind();
		}

		protected void bntQuery_Click(object sender, System.EventArgs e)
		{
			tj=ddl_tj.SelectedValue;
			txtvalue=tb_value.Text;
			DataGridDataBind();
		}
	}
}
