/*
 * For a user picked by the USERID query string, shows the user's name, the roles the user belongs
 * to, and per-menu operation flags for the child menus of a chosen top-level menu. The first
 * request reads the name, fills the application list and binds both grids. The user id is then
 * kept in ViewState, so the postback handlers for pager navigation, radio buttons and the
 * application list can rebind without it. Every query is built by concatenating values passed
 * through SqlQuote, and all of them run on the page's single csqlcon instance.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx.sys
{
	using health.modules;

	public class UserMenu : System.Web.UI.Page
	{
		protected HtmlForm Form1;
		protected Label lblUserName;
		protected DataGrid dgrdGroup;
		protected HtmlInputHidden hdnItemIndex;
		protected HtmlInputHidden hdnEditMode;
		protected Label lblMenu;
		protected DropDownList ddlApp;
		protected HtmlInputHidden hdnDgChanged;
		protected RadioButton rbtnAllRight;
		protected RadioButton rbtnGroupRight;
		protected RadioButton rbtnUserRight;
		protected DataGrid dgrdRight;
		protected Pager Pager1;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);

		}
		private void InitializeComponent()
		{    

		}
		#endregion

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Event wiring is not persisted between requests, so this runs on every request,
			// postbacks included. Only the pager's navigation is used; its add, delete, modify and
			// row-count controls are hidden.
			Pager1.NavigationClick += new EventHandler(Pager1_NavigationClick);
			Pager1.btn_add.Visible = false;
			Pager1.btn_del.Visible = false;
			Pager1.btn_modify.Visible = false;
			Pager1.listRowNum.Visible = false;
			Pager1.lb_num.Visible = false;
			string strScript;
			// The grids are bound only on the first request. On postback, each event handler
			// rebinds only the grid it affects.
			if (!IsPostBack)
			{
				// With no USERID the prompt is written and Response.End stops the request, so no
				// query runs.
				if (Page.Request.QueryString["USERID"] == null)
				{
					strScript = "<font size=4><strong><center>请从左边列表选择人员</font>";
					Page.Response.Write(strScript);
					Page.Response.End();
				}
				else
				{
					// Kept in ViewState so that later postbacks still know which user is shown.
					USERID = Page.Request.QueryString["USERID"];
					SqlDataReader drUserList ;
					drUserList =con.getdatareader("select user_name from t_system_user where user_id='" + SqlQuote(USERID) + "'");
					// If no row matches, the label keeps the text it has in the markup.
					if (drUserList.Read())
					{
						lblUserName.Text = "当前人员： " + drUserList["user_name"].ToString();
					}
					drUserList.Close();
					con.sqlcon.Close();
					BindAppList();
					// BindAppList must run first, because the selected item it leaves in ddlApp
					// supplies the App argument. This requires at least one top-level menu row.
					BindData(USERID, ddlApp.SelectedItem.Value);
				}
			}
		}

		/// <summary>
		/// 绑定应用菜单列表
		/// </summary>
		private void BindAppList()
		{
			// Top-level menus are those with farther_id 0. Each ID becomes an item value, which
			// later arrives in BindMenu as App and is matched against farther_id.
			DataSet ds = con.getdataset("select ID,MENU_NAME,FARTHER_ID from t_system_menu where farther_id=0");
			ddlApp.Items.Clear();
			ddlApp.DataSource = ds;
			ddlApp.DataTextField = "MENU_NAME";
			ddlApp.DataValueField = "ID";
			ddlApp.DataBind();
		}

		public string USERID
		{
			set
			{
				ViewState["USERID"] = value;
			}
			get
			{
				// Returns an empty string while nothing has been stored, never null.
				object o = ViewState["USERID"];
				if (o == null)
					return string.Empty;
				else
					return (string)o;
			}
		}

		private csqlcon con = new csqlcon();

		/// <summary>
		/// Doubles each single quote so the value stays inside a SQL string literal, e.g. O'Neil
		/// becomes O''Neil. Null is returned unchanged.
		/// </summary>
		private static string SqlQuote(string value)
		{
			return value == null ? value : value.Replace("'", "''");
		}

		#region 数据绑定
		private void BindData(string strUserKey,string App)
		{
			BindGroup(strUserKey);
			BindMenu(strUserKey,App);
		}
		#endregion

		#region 绑定人员所属角色列表
		private void BindGroup(string userid)
		{

			// Roles are found through the t_system_rose_user membership rows of this user.
			DataTable dt=con.getdatatable("select * from t_system_rose where id in (select rose_id from t_system_rose_user where user_id='" + SqlQuote(userid) + "')","a");
			// The pager receives the full row count before it is applied to the grid.
			Pager1.RecordCount = dt.Rows.Count;
			Pager1.SetPageGrid(dgrdGroup);
			dgrdGroup.DataKeyField = "id";
			dgrdGroup.DataSource = dt;
			dgrdGroup.DataBind();
		}
		private void Pager1_NavigationClick(object sender, EventArgs e)
		{
			// Uses the ViewState user id, since this runs only on postback.
			BindGroup(USERID);
		}
		#endregion

		#region 绑定菜单权限
		/// <summary>
		/// 绑定菜单权限
		/// </summary>
		private void BindMenu(string strUserKey,string App)
		{
			// Quoted once here, so every concatenation below already uses escaped values.
			strUserKey = SqlQuote(strUserKey);
			App = SqlQuote(App);
			string sqlstr="";
			// Each flag is the personal value (0 without a personal row) OR'd bitwise with the sum
			// of that flag over the role-rights rows of the user's roles for the menu, e.g. 1 | 2 = 3.
			if (rbtnAllRight.Checked==true)
			{
				
			    // Every child menu of the application appears, with 0 where no rights exist.
			    // Because role values are summed, two roles each granting if_add 1 give 2, and 2 |
			    // 0 = 2, which is still nonzero.
			    sqlstr= "select id,menu_name,isnull((select if_add from t_system_user_right where user_id='" + strUserKey + "' and menu_id=m.id),0)|(select isnull(sum(if_add),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_add,"
					+"isnull((select if_modify from t_system_user_right where user_id='" + strUserKey + "' and menu_id=m.id),0)|(select isnull(sum(if_modify),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_modify,"
					+"isnull((select if_delete from t_system_user_right where user_id='" + strUserKey + "' and menu_id=m.id),0)|(select isnull(sum(if_delete),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_delete,"
					+"isnull((select if_query from t_system_user_right where user_id='" + strUserKey + "' and menu_id=m.id),0)|(select isnull(sum(if_query),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_query,"
					+"isnull((select if_print from t_system_user_right where user_id='" + strUserKey + "' and menu_id=m.id),0)|(select isnull(sum(if_print),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_print,"
					+"isnull((select if_check from t_system_user_right where user_id='" + strUserKey + "' and menu_id=m.id),0)|(select isnull(sum(if_check),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_check "
					+"from t_system_menu m where farther_id='" + App + "'";
				dgrdRight.DataSource = con.getdatatable(sqlstr, "a");
				dgrdRight.DataKeyField = "id";
			}
			if (rbtnGroupRight.Checked==true)
			{
				// Role-only view: the same sums without the personal term. A user with no roles
				// sees 0 for every flag.
				sqlstr= "select id,menu_name,(select isnull(sum(if_add),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_add,"
					+"(select isnull(sum(if_modify),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_modify,"
					+"(select isnull(sum(if_delete),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_delete,"
					+"(select isnull(sum(if_query),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_query,"
					+"(select isnull(sum(if_print),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_print,"
					+"(select isnull(sum(if_check),0) from t_system_rose_right where rose_id in (select rose_id from t_system_rose_user where user_id='" + strUserKey + "') and menu_id=m.id) as if_check "
					+"from t_system_menu m where farther_id='" + App + "'";
				dgrdRight.DataSource = con.getdatatable(sqlstr, "a");
				dgrdRight.DataKeyField = "id";
			}
			if (rbtnUserRight.Checked==true)
			{
				// Personal-only view: only menus that have a t_system_user_right row for this user
				// appear. The columns are whatever that table holds.
				sqlstr= "select * from t_system_user_right where user_id='" + strUserKey + "' and menu_id in (select id from t_system_menu where farther_id='" + App + "')";
				dgrdRight.DataSource = con.getdatatable(sqlstr, "a");
				// The key is menu_id here because the rows come from the rights table rather than
				// from t_system_menu.
				dgrdRight.DataKeyField = "menu_id";
			}
			// The three checks are separate ifs rather than else branches, so if more than one
			// radio were checked, the last one would decide the source.
			dgrdRight.DataBind();
		}
		#endregion

		protected void rbtnRight_CheckedChanged(object sender, System.EventArgs e)
		{
			// Shared by all three radio buttons; only the rights grid is rebound, and the role
			// grid keeps its state.
			BindMenu(USERID,ddlApp.SelectedItem.Value);
		}

		protected void ddlApp_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			BindMenu(USERID,ddlApp.SelectedItem.Value);
			// Cleared after the rights grid is rebound for the newly selected application.
			hdnDgChanged.Value="";
		}
	}
}
