/*
 * A user control with data buttons and paging links that reports every click to its page through
 * the single NavigationClick event, with msg naming the action: "add", "del", "modify", "save",
 * "cancel" or "page". Record count, page size and current page are kept in ViewState. The page
 * sets RecordCount and PageSize and then calls SetPageGridView or SetPageGrid; these clamp the
 * page, rebuild the page list and push the size and zero-based index onto the grid. Paging clicks
 * only store the new page and raise the event, so the handler must rebind to show it.
 */
namespace health.modules
{
	using System;
	using System.Web.UI.WebControls;

	/// <summary>
	///		Pager 分页及增删改按钮控件。
	/// </summary>
	public class Pager : System.Web.UI.UserControl
	{
		public System.Web.UI.WebControls.Button btn_add;
		public System.Web.UI.WebControls.Button btn_del;
		public System.Web.UI.WebControls.Button btn_modify;
		public System.Web.UI.WebControls.Button btn_Save;
		public System.Web.UI.WebControls.Button btn_Cancel;
		public System.Web.UI.WebControls.LinkButton btnFirstPage;
		public System.Web.UI.WebControls.LinkButton btnPrevPage;
		public System.Web.UI.WebControls.LinkButton btnNextPage;
		public System.Web.UI.WebControls.LinkButton btnLastPage;
		public System.Web.UI.WebControls.DropDownList listRowNum;
		public System.Web.UI.WebControls.DropDownList ddl_page;
		public System.Web.UI.WebControls.Label lb_num;

		/// <summary>
		/// Holds the action name while NavigationClick runs; handlers read it to tell the buttons
		/// apart.
		/// </summary>
		public string msg="";
		public event EventHandler NavigationClick;

		public int RecordCount
		{
			get { object o=ViewState["RecordCount"]; return o==null?0:(int)o; }
			set { ViewState["RecordCount"]=value; }
		}

		public int PageSize
		{
			// Until a size is stored, the size comes from the row-count dropdown's selection.
			get { object o=ViewState["PageSize"]; return o==null?int.Parse(listRowNum.SelectedValue):(int)o; }
			set
			{
				ViewState["PageSize"]=value;
				// A size missing from the list is added first, because setting SelectedValue to an
				// absent value throws.
				if(listRowNum.Items.FindByValue(value.ToString())==null) listRowNum.Items.Add(value.ToString());
				listRowNum.SelectedValue=value.ToString();
			}
		}

		//当前页，从1开始
		public int CurrentPageIndex
		{
			get { object o=ViewState["CurrentPageIndex"]; return o==null?1:(int)o; }
			set { ViewState["CurrentPageIndex"]=value; }
		}

		public int PageCount
		{
			// Ceiling division with a floor of one page: 25 records at 10 a page give (25+9)/10 =
			// 3, and 0 records still give 1.
			get { return Math.Max(1,(RecordCount+PageSize-1)/PageSize); }
		}

		#region 绑定表格分页
		public void SetPageGridView(GridView gdv)
		{
			FillPages();
			gdv.AllowPaging=true;
			gdv.PageSize=PageSize;
			// The grid counts pages from zero, while this control counts from one.
			gdv.PageIndex=CurrentPageIndex-1;
		}

		public void SetPageGrid(DataGrid grid)
		{
			FillPages();
			grid.AllowPaging=true;
			grid.PagerStyle.Visible=false;
			grid.PageSize=PageSize;
			grid.CurrentPageIndex=CurrentPageIndex-1;
		}

		private void FillPages()
		{
			// The upper clamp runs first, so a page count of 1 with index 0 still ends at 1.
			if(CurrentPageIndex>PageCount) CurrentPageIndex=PageCount;
			if(CurrentPageIndex<1) CurrentPageIndex=1;
			ddl_page.Items.Clear();
			for(int i=1;i<=PageCount;i++) ddl_page.Items.Add(i.ToString());
			ddl_page.SelectedValue=CurrentPageIndex.ToString();
			lb_num.Text="共"+RecordCount+"条";
		}
		#endregion

		#region 按钮事件
		protected void btn_add_Click(object sender, EventArgs e) { Raise("add"); }
		protected void btn_del_Click(object sender, EventArgs e) { Raise("del"); }
		protected void btn_modify_Click(object sender, EventArgs e) { Raise("modify"); }
		protected void btn_Save_Click(object sender, EventArgs e) { Raise("save"); }
		protected void btn_Cancel_Click(object sender, EventArgs e) { Raise("cancel"); }

		protected void btnFirstPage_Click(object sender, EventArgs e) { GoPage(1); }
		protected void btnPrevPage_Click(object sender, EventArgs e) { GoPage(CurrentPageIndex-1); }
		protected void btnNextPage_Click(object sender, EventArgs e) { GoPage(CurrentPageIndex+1); }
		protected void btnLastPage_Click(object sender, EventArgs e) { GoPage(PageCount); }
		protected void ddl_page_SelectedIndexChanged(object sender, EventArgs e) { GoPage(int.Parse(ddl_page.SelectedValue)); }
		protected void listRowNum_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The new size is stored before GoPage so PageCount is computed with it; the view
			// returns to page 1.
			ViewState["PageSize"]=int.Parse(listRowNum.SelectedValue);
			GoPage(1);
		}

		private void GoPage(int page)
		{
			// Clamps into 1..PageCount. For example, "previous" on page 1 stays on 1, and "next"
			// on the last page stays there.
			page=Math.Min(Math.Max(page,1),PageCount);
			CurrentPageIndex=page;
			ddl_page.SelectedValue=page.ToString();
			Raise("page");
		}

		private void Raise(string m)
		{
			msg=m;
			// With no subscriber the click only changes the stored state.
			if(NavigationClick!=null) NavigationClick(this,EventArgs.Empty);
		}
		#endregion
	}
}
