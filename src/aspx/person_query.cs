/*
 * Shows one health check record as a printable form for the signed-in user. Page_Load keeps the
 * query-string id in view state and calls showresult. showresult fills the date, type and result
 * only when the record's user_id equals per.Userid ignoring case, then loads that person's profile
 * from t_system_user. iniform lists the t_info items for the check type two per table row, takes
 * each value from the check-record column of the same name, and stores the HTML in rows. Every
 * query goes through the one csqlcon field, whose connection is closed after each reader.
 */
namespace health.aspx{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class person_query : pagebase
	{
		csqlcon con=new csqlcon();
		public static string s_user_id;
		public static string s_check_date;
		public static string s_type;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btn_print;
		protected System.Web.UI.WebControls.Button btn_close;
		
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label lb_user_name;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.Label lb_sex;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.Label lb_blood;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.Label lb_health;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox tb_cure;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label lb_check_date;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label lb_check_type;
		protected System.Web.UI.WebControls.Label Label10;
		protected System.Web.UI.WebControls.TextBox tb_result;
	
		/// <summary>
		/// View-state backed HTML of the item table built by iniform; the getter has no default, so
		/// it must be set before it is read.
		/// </summary>
		public string rows
		{
			get
			{
				return this.ViewState["rows"].ToString();
			}
			set
			{
				this.ViewState["rows"]=value;
			}
		}
		public string id
		{
			get
			{
				return this.ViewState["id"].ToString();
			}
			set
			{
				this.ViewState["id"]=value;
			}
		}

		/// <summary>
		/// First load only: the page is filled once, and the print button gets a client-side
		/// handler that calls the browser's print command.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
			if(!IsPostBack)
			{
				
				id=Request.QueryString["id"].ToString();
				showresult();
				btn_print.Attributes.Add("onclick","document.execCommand('Print');");
			}

		}
		private void showresult()
		{
			// user_id and type stay empty when the record is missing or belongs to someone else,
			// and the later queries run with those values as they are.
			string sql;string user_id="";string check_date="";string type="";
			sql="select * from t_check_info where id="+sqlnum(id);		
			SqlDataReader dr=con.getdatareader(sql);
			// 只显示本人的体检记录
			if(dr.Read() && string.Equals(dr["user_id"].ToString(),per.Userid,StringComparison.OrdinalIgnoreCase))
			{
				user_id=dr["user_id"].ToString();
				check_date=dr["check_date"].ToString();
				type=dr["check_type"].ToString();
				lb_check_date.Text=check_date;
				lb_check_type.Text=type;
				tb_result.Text=dr["result"].ToString();
			}
			dr.Close();
			con.sqlcon.Close();
			sql="select user_id,user_name,sex,birth_date,blood,mate,health,cure from t_system_user where user_id='"+sqltext(user_id)+"'";
			dr=con.getdatareader(sql);
			if(dr.Read())
			{
				
				lb_user_name.Text=dr["user_name"].ToString();
				lb_sex.Text=dr["sex"].ToString();
				lb_blood.Text=dr["blood"].ToString();
				lb_health.Text=dr["health"].ToString();
				tb_cure.Text=dr["cure"].ToString();
				
			}
			
			dr.Close();
			con.sqlcon.Close();
			// The record is read again as a DataTable so iniform can pick a column by each item's
			// name.
			sql="select * from t_check_info where id="+sqlnum(id);
			DataTable table=this.con.getdatatable(sql,"a");
			iniform(type,table);
		}
		/// <summary>
		/// Two items per row: with 5 items rows is 3, so rows one and two hold items 1 to 4, and
		/// row three holds item 5 plus an empty label and value pair that closes the row.
		/// </summary>
		private void iniform(string type,DataTable dtable)
		{
			string sql="select * from t_info where type='"+sqltext(type)+"'";
			// This table is used only for its row count; the items themselves come from the reader
			// opened on the same query below.
			DataTable table =con.getdatatable(sql,"b");
			
			int row_num=table.Rows.Count;
			int rows;
			
			if((row_num%2)==0) rows=row_num/2;
			else rows=(row_num/2)+1;
			SqlDataReader dr=con.getdatareader(sql);
			string strRows="";
			for (int i=0;i<rows;i++)
			{
				try
				{
					if(dr.Read())
					{
						string item=dr["item"].ToString();
						string item_name=dr["item_name"].ToString();
						// Each item name must exist as a column of the check record, or the lookup
						// throws and the catch below runs.
						string value=dtable.Rows[0][item].ToString();
						strRows=strRows+"<TR height='25'><TD class='sys_grid_cell_label' style=\"width: 20%;\" height='25'>&nbsp;&nbsp;"+HttpUtility.HtmlEncode(item_name)+"</TD><TD class='sys_grid_cell' style=\"width:'30%';\" height='25'><INPUT class='sys_editbox' id='"+HttpUtility.HtmlEncode(item)+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(value)+"'></TD>";
					}
					if(dr.Read())
					{
					    string item=dr["item"].ToString();
						string item_name=dr["item_name"].ToString();
						string value=dtable.Rows[0][item].ToString();
						strRows=strRows+"<TD class='sys_grid_cell_label' style=\"width:20%;\" >&nbsp;&nbsp;"+HttpUtility.HtmlEncode(item_name)+"</TD><TD class='sys_grid_cell' width='30%'><INPUT class='sys_editbox' id='"+HttpUtility.HtmlEncode(item)+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(value)+"' ></TD></TR>";	
						
					}
					else
					{
						strRows=strRows+"<TD class='sys_grid_cell_label' style=\"width:20%;\" ></TD><TD class='sys_grid_cell' style=\"width:'30%';\"></TD></TR>";
					}
				}
				catch
				{
					dr.Close();
					con.sqlcon.Close();
					ShowMessage("查询出错，请重试！");
				}
			}
			this.rows=strRows;
			dr.Close();
			con.sqlcon.Close();
		}

		/// <summary>
		/// Returns the parsed number as text, or "0" when the input is not a whole number: "42"
		/// gives "42" and "4a" gives "0".
		/// </summary>
		private static string sqlnum(string s)
		{
			long n;
			return long.TryParse(s,out n)?n.ToString():"0";
		}
		/// <summary>
		/// Doubles each single quote so the text stays inside one SQL string literal, e.g. it's
		/// becomes it''s; null gives an empty string.
		/// </summary>
		private static string sqltext(string s)
		{
			return s==null?"":s.Replace("'","''");
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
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

		protected void btn_close_Click(object sender, System.EventArgs e)
		{
		 
		}

		protected void btn_close_Click1(object sender, System.EventArgs e)
		{
		
		}
	}
}
