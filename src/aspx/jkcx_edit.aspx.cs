/*
 * Shows one health-check record form. On first load it fills the check-type list, then branches on
 * Session["not"]. When it is "u", it copies one user's profile into the header fields for a new
 * record. Otherwise it loads an existing t_check_info row, together with the item columns that
 * t_info lists for its check type. The item inputs are built as HTML into the rows property.
 * Changing the check type rebuilds those rows blank and refreshes allfield. isnew, id, allfield
 * and rows live in ViewState, so they carry across postbacks.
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
	/// jkcx_edit 的摘要说明。
	/// </summary>
	public class jkcx_edit : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btn_print;
		protected System.Web.UI.WebControls.Button btn_close;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_user_id;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_user_name;
		protected System.Web.UI.WebControls.Label lblPro_Type;
		protected System.Web.UI.WebControls.TextBox tb_sex;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_birth_date;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.TextBox tb_dept;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox tb_work_type;
		protected System.Web.UI.WebControls.Label lblPro_Id;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_job_date;
		protected System.Web.UI.WebControls.Label lblPro_Id_old;
		protected System.Web.UI.WebControls.TextBox tb_blood;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_mate;
		protected System.Web.UI.WebControls.Label lblPro_Name;
		protected System.Web.UI.WebControls.TextBox tb_health;
		protected System.Web.UI.WebControls.Label lblPro_Term;
		protected System.Web.UI.WebControls.DropDownList ddl_check_type;
		protected System.Web.UI.WebControls.Label Label17;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_check_date;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_doctor;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_report_date;
		protected System.Web.UI.WebControls.Label Label13;
		protected System.Web.UI.WebControls.TextBox tb_result;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		
		public string usid="";
		/// <summary>
		/// Shared by every query here; each method closes its reader and then con.sqlcon before the
		/// next reader is opened.
		/// </summary>
		private csqlcon con=new csqlcon();
		public string fname,pfname;
		public string url;
		/// <summary>
		/// Reads as false until set, because a missing ViewState entry returns null.
		/// </summary>
		public bool isnew
		{
			get
			{
				Object o=ViewState["isnew"];
				if(o==null) return false;
				return (bool)o;
			}
			set
			{
				ViewState["isnew"]=value;
			}
		}
		/// <summary>
		/// ToString is called on the raw ViewState entry, so reading before any set throws;
		/// Page_Load sets it on first load.
		/// </summary>
		public string id
		{
			get
			{
				return ViewState["id"].ToString();
			}
			set
			{
				ViewState["id"]=value;
			}
		}
		/// <summary>
		/// Holds item column names, each followed by a comma (for example "a,b,"), so it can be
		/// placed directly before the fixed select list in show.
		/// </summary>
		public string allfield
		{
			get
			{
				return ViewState["allfield"].ToString();
			}
			set
			{
				ViewState["allfield"]=value;
			}
		}
		/// <summary>
		/// Convert.ToString turns a missing entry into an empty string, so this reads "" before the
		/// first set.
		/// </summary>
		public string rows
		{
			get
			{
				return Convert.ToString(ViewState["rows"]);
			}
			set
			{
				ViewState["rows"]=value;
			}
		}
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Session["title"]="体检信息";
			if(!this.IsPostBack)
			{
				// Must run before show, so that assigning ddl_check_type.SelectedValue there finds
				// a matching list item.
				ini_work();
				// In "u" mode this is a t_system_user id; otherwise it is a t_check_info id.
				string bh=this.Page.Request.QueryString["id"].ToString();
				string n=Session["not"].ToString();
				if(n=="u")
				{
					isnew=true;
					rows="";
					id="";
					showid(bh);
				}
				else
				{
					isnew=false;
					id=bh;
					show(id);
					// The item columns shown depend on the stored check type, so the type is
					// locked for an existing record.
					ddl_check_type.Enabled=false;
				}
				
			}
			// Added on every request; the browser print runs on the client, with no postback logic
			// behind it.
			btn_print.Attributes.Add("onclick","document.execCommand('Print');");
		}
		protected override void OnInit(EventArgs e)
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
		private void showid(string id)
		{
			// Style 121 truncated to varchar(10) leaves only the yyyy-mm-dd part of each date.
			string sql="select (select dept_name from t_system_department b where b.id=u.dept_id) as dept,convert(varchar(10),job_date,121) as job_date,convert(varchar(10),birth_date,121) as birth_date,* from t_system_user u where id='"+id.Replace("'","''")+"'";
			DataSet ds  = con.getdataset(sql);
			// Assumes the query returned a row; Rows[0] throws on an empty result.
			tb_user_id.Value=ds.Tables[0].Rows[0]["user_id"].ToString();
			tb_user_id.Disabled=true;
			tb_sex.Text=ds.Tables[0].Rows[0]["sex"].ToString();
			tb_birth_date.Value=ds.Tables[0].Rows[0]["birth_date"].ToString();
			tb_work_type.Text=ds.Tables[0].Rows[0]["work_type"].ToString();
			tb_dept.Text=ds.Tables[0].Rows[0]["dept"].ToString();
			tb_blood.Text=ds.Tables[0].Rows[0]["blood"].ToString();
			tb_mate.Value=ds.Tables[0].Rows[0]["mate"].ToString();
			tb_health.Text=ds.Tables[0].Rows[0]["health"].ToString();
			tb_job_date.Value=ds.Tables[0].Rows[0]["job_date"].ToString();
			tb_user_name.Value=ds.Tables[0].Rows[0]["user_name"].ToString();
			tb_user_name.Disabled=true;
		}
		private void show(string id)
		{
			string sql="";
			string fields="";
			string safeid="'"+id.Replace("'","''")+"'";
			// The first query collects the item column names for this record's check type into a
			// comma-terminated string.
			sql="select item from t_info where type=(select check_type from t_check_info where id="+safeid+")";
			SqlDataReader dr=con.getdatareader(sql);
            while(dr.Read())
			{
				fields=fields+dr["item"].ToString()+",";
			}
            allfield=fields;
			dr.Close();
			// Closed here so that the getdatatable call below starts on a free connection.
			con.sqlcon.Close();
			// allfield either ends in a comma or is empty. So "a,b," gives "select a,b,i.id,...",
			// and an empty value gives "select i.id,...".
			sql="select "+allfield+"i.id,i.user_id,u.user_name,u.sex,u.birth_date,u.work_type,u.blood,u.mate,u.health,u.cure,u.job_date,(select dept_name from t_system_department b where b.id=u.dept_id) dept ,check_date,check_type,result,report_date,doctor from t_check_info i left join t_system_user u on i.user_id=u.user_id where i.id="+safeid;
			DataTable dt = con.getdatatable(sql, "a");
			if(dt.Rows.Count>0)
			{
				tb_mate.Value=dt.Rows[0]["mate"].ToString();
				tb_health.Text=dt.Rows[0]["health"].ToString();
				tb_user_id.Value=dt.Rows[0]["user_id"].ToString();
				tb_user_id.Disabled=true;
				tb_user_name.Value=dt.Rows[0]["user_name"].ToString();
				tb_user_name.Disabled=true;
				tb_sex.Text=dt.Rows[0]["sex"].ToString();
				// DBNull renders as "", so a missing date stays blank; anything else is cast to
				// DateTime and written as yyyy-MM-dd.
				tb_birth_date.Value=(dt.Rows[0]["birth_date"].ToString()!=null && dt.Rows[0]["birth_date"].ToString()!="")?((DateTime)(dt.Rows[0]["birth_date"])).ToString("yyyy-MM-dd"):"";
				tb_work_type.Text=dt.Rows[0]["work_type"].ToString();
				tb_dept.Text=dt.Rows[0]["dept"].ToString();
				tb_blood.Text=dt.Rows[0]["blood"].ToString();
				tb_job_date.Value=(dt.Rows[0]["job_date"].ToString()!=null && dt.Rows[0]["job_date"].ToString()!="")?((DateTime)(dt.Rows[0]["job_date"])).ToString("yyyy-MM-dd"):"";
				tb_check_date.Value=(dt.Rows[0]["check_date"].ToString()!=null && dt.Rows[0]["check_date"].ToString()!="")?((DateTime)(dt.Rows[0]["check_date"])).ToString("yyyy-MM-dd"):"";
				ddl_check_type.SelectedValue=dt.Rows[0]["check_type"].ToString();
				tb_result.Text=dt.Rows[0]["result"].ToString();
				tb_report_date.Value=(dt.Rows[0]["report_date"].ToString()!=null && dt.Rows[0]["report_date"].ToString()!="")?((DateTime)(dt.Rows[0]["report_date"])).ToString("yyyy-MM-dd"):"";
				tb_doctor.Value=dt.Rows[0]["doctor"].ToString();
				// Passes the loaded row so that iniform can read each item's stored value from it
				// by column name.
				iniform(ddl_check_type.SelectedValue,dt);
			}
			
		}
		/// <summary>
		/// Lays out the items two per table row. trcount is count/2 rounded up: 5 items give 3
		/// rows, and the third row holds one item plus two empty padding cells. The same query runs
		/// twice, first as a table to get the count, then as a reader to stream the items.
		/// </summary>
		private void iniform(string type,DataTable dtable)
		{
			
			string sql="select * from t_info where type='"+type+"'";
			DataTable dtype = con.getdatatable(sql, "b");
			int count=dtype.Rows.Count;
			int trcount;
			if(count%2!=0)
				trcount = count/2+1;
			else
				trcount = count/2;
			SqlDataReader dr=con.getdatareader(sql);
			string body="";
			string para="",paraname,paravalue;
			for(int i=0;i<trcount;i++)
			{
				// The first Read opens the <TR> and fills the left pair of cells; the second fills
				// the right pair and closes the row.
				if(dr.Read())
				{
					para=dr["item"].ToString();
                    paraname=dr["item_name"].ToString();
					
					// The column named by item must exist in dtable, which holds when it is one of
					// the item names show put in its select list.
					paravalue=dtable.Rows[0][para].ToString();
                    // Labels and values are HTML-encoded; the input id is the item column name.
                    body=body+"<TR height='25'><TD class='sys_grid_cell_label' style=\"width: 20%;\" height='25'>&nbsp;&nbsp;"+HttpUtility.HtmlEncode(paraname)+"</TD><TD class='sys_grid_cell' style=\"width:'30%';\" height='25'><INPUT class='sys_editbox' id='"+para+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(paravalue)+"'></TD>";
				}
				if(dr.Read())
				{
					para=dr["item"].ToString();
                    paraname=dr["item_name"].ToString();
					paravalue=dtable.Rows[0][para].ToString();
                    body=body+"<TD class='sys_grid_cell_label' style=\"width:20%;\" >&nbsp;&nbsp;"+HttpUtility.HtmlEncode(paraname)+"</TD><TD class='sys_grid_cell' width='30%'><INPUT class='sys_editbox' id='"+para+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(paravalue)+"' ></TD></TR>";
					
				}
				else
				{
                    // Reached when the row has only a left item, so empty cells keep four cells
                    // per row and close the <TR>.
                    body=body+"<TD class='sys_grid_cell_label' style=\"width:20%;\" ></TD><TD class='sys_grid_cell' style=\"width:'30%';\"></TD></TR>";
				}
				
			}
			// Stored through the ViewState-backed property, so the markup survives postbacks that
			// do not rebuild it.
			rows=body;
			dr.Close();
			con.sqlcon.Close();
		}
		/// <summary>
		/// Uses the same two-per-row layout as iniform, but every input value is empty; it is used
		/// when a check type is picked from the list.
		/// </summary>
		private void select_type(string type)
		{
			string sql="select * from t_info where type='"+type+"'";
			DataTable dtype = con.getdatatable(sql, "b");
			int count=dtype.Rows.Count;
			int trcount;
			if(count%2!=0)
				trcount = count/2+1;
			else
				trcount = count/2;
			SqlDataReader dr=con.getdatareader(sql);
			string body="";
			string para="",paraname,paravalue;
			for(int i=0;i<trcount;i++)
			{
				if(dr.Read())
				{
					para=dr["item"].ToString();
                    paraname=dr["item_name"].ToString();
					
					paravalue="";
					body=body+"<TR height='25'><TD class='sys_grid_cell_label' style=\"width: 20%;\" height='25'>&nbsp;&nbsp;"+HttpUtility.HtmlEncode(paraname)+"</TD><TD class='sys_grid_cell' style=\"width:'30%';\" height='25'><INPUT class='sys_editbox' id='"+para+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(paravalue)+"'></TD>";

				}
				if(dr.Read())
				{
					para=dr["item"].ToString();
                    paraname=dr["item_name"].ToString();
					paravalue="";
					body=body+"<TD class='sys_grid_cell_label' style=\"width:'20%';\" >&nbsp;&nbsp;"+HttpUtility.HtmlEncode(paraname)+"</TD><TD class='sys_grid_cell' width='30%'><INPUT class='sys_editbox' id='"+para+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(paravalue)+"' ></TD></TR>";
				}
				else
				{
					body=body+"<TD class='sys_grid_cell_label' style=\"width:'20%';\" ></TD><TD class='sys_grid_cell' style=\"width:'30%';\"></TD></TR>";
				}
				
			}
			rows=body;
			dr.Close();
			con.sqlcon.Close();
		}
		public void ini_work()
		{
			// Fills the list with the distinct check types from t_info.
			string sql="select distinct type from t_info ";
			DataView dv = con.getdataview(sql,"a");
			// AddNew appends a blank row to the view, which becomes the last list item. Setting
			// SelectedIndex to dv.Count-1 then selects it, so no type is chosen at first.
			dv.AddNew();
			ddl_check_type.DataSource=dv;
			ddl_check_type.DataTextField="type";
			ddl_check_type.DataValueField="type";
			ddl_check_type.DataBind();
			ddl_check_type.SelectedIndex=dv.Count-1;
		}
		
		protected void btn_print_Click(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// select_type opens and closes its own reader before this method opens its own. allfield
		/// is then rebuilt for the newly chosen type.
		/// </summary>
		protected void ddl_check_type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			select_type(ddl_check_type.SelectedValue);
            string sql="";
			string fields="";
			sql="select item from t_info where type='"+ddl_check_type.SelectedValue+"'";
			SqlDataReader dr=con.getdatareader(sql);
            while(dr.Read())
			{
				fields=fields+dr["item"].ToString()+",";
			}
            allfield=fields;
			dr.Close();
			con.sqlcon.Close();
		}

		protected void tb_health_TextChanged(object sender, System.EventArgs e)
		{
		}

	}
}
