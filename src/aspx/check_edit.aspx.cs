/*
 * Edits one health-check record for an employee: a new record when the request has no id,
 * otherwise an existing record loaded by that id. The check type chosen in the dropdown sets which
 * item columns the record has. Those item names, in sort_id order, are kept in allfield. They
 * drive both the generated input rows kept in rows and the column lists of the SQL built on save.
 * State that must survive postbacks is kept in ViewState, the employee id is kept in Session for
 * the continue button, and each save ends by reloading the record from the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace health.aspx
{
	public class check_edit : pagebase
	{
		protected System.Web.UI.WebControls.Label Label11;
		protected System.Web.UI.WebControls.TextBox tb_APPLY_Remark;
		protected System.Web.UI.WebControls.TextBox tb_Pro_Name;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_APPLY_DATE;
		protected System.Web.UI.WebControls.DropDownList dl_tb_APPLY_DEPT;
		protected System.Web.UI.WebControls.RadioButton rb_PRO_TYPE_zq;
		protected System.Web.UI.WebControls.RadioButton rb_PRO_TYPE_zw;
		public string fname;
		public string pfname;
		public string url;
		protected System.Web.UI.HtmlControls.HtmlInputText Text2;
		protected System.Web.UI.WebControls.DropDownList Dropdownlist2;
		protected System.Web.UI.HtmlControls.HtmlInputText Text3;
		protected System.Web.UI.WebControls.RadioButton Radiobutton1;
		protected System.Web.UI.WebControls.RadioButton Radiobutton2;
		protected System.Web.UI.WebControls.RadioButton Radiobutton3;
		protected System.Web.UI.WebControls.RadioButton Radiobutton4;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btn_continue;
		protected System.Web.UI.WebControls.Button btn_save;
		protected System.Web.UI.WebControls.Button btn_print;
		protected System.Web.UI.WebControls.Button btn_close;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_user_id;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_user_name;
		protected System.Web.UI.WebControls.Label lblPro_Term;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.DropDownList ddl_check_type;
		protected System.Web.UI.WebControls.Label Label17;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_check_date;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_doctor;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.HtmlControls.HtmlInputText tb_report_date;
		protected System.Web.UI.WebControls.Label Label13;
		protected System.Web.UI.WebControls.TextBox tb_result;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		/// <summary>
		/// True while the page is on an unsaved record. It reads as false when ViewState holds
		/// nothing, and is set to false once an insert returns its new id.
		/// </summary>
		public bool isnew
		{
			get
			{
				object o = this.ViewState["isnew"];
				if(o == null)
					return false;
				else
					return(bool)o;
			}
			set
			{
				this.ViewState["isnew"] = value;
			}
		}

		/// <summary>
		/// Database id of the record being edited, or "" for a new one; the update statement
		/// targets this value.
		/// </summary>
		public string id
		{
			get
			{
				object o = this.ViewState["id"];
				if(o == null)
					return "";
				else
					return (string)o;
			}
			set
			{
				this.ViewState["id"] = value;
			}
		}

		/// <summary>
		/// Item column names of the current check type, each followed by a comma, e.g.
		/// "height,weight,". The trailing comma lets the string be pasted straight in front of
		/// further column names in a select or insert list.
		/// </summary>
		public string allfield
		{
			get
			{
				object o = this.ViewState["allfield"];
				if(o == null)
					return "";
				else
					return(string)o;
			}
			set
			{
				this.ViewState["allfield"] = value;
			}
		}

		/// <summary>
		/// HTML table rows built by iniform or select_type, two item fields per row; cleared to ""
		/// whenever a new record starts.
		/// </summary>
		public string rows
		{
			get
			{
				object o = this.ViewState["rows"];
				if(o == null)
					return "";
				else
					return(string)o;
			}
			set
			{
				this.ViewState["rows"] = value;
			}
		}

		/// <summary>
		/// Employee id from the userid request value, set only on the first load and in
		/// btn_continue_Click; as a plain field it is not kept across postbacks.
		/// </summary>
		public string usid="";

		private csqlcon con=new csqlcon();

		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
		/// becomes O''Neil; null is passed back unchanged.
		/// </summary>
		private static string sqlstr(string s)
		{
			if(s==null)
				return s;
			return s.Replace("'","''");
		}


		#region 页面载入
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Session["title"] = "体检信息";
			// Setup runs only on the first request; postbacks rely on the ViewState-backed
			// properties.
			if(!IsPostBack)
			{
				ini_work();
				// This local id hides the id property, so the property is written through this.id
				// below.
				string id = this.Page.Request.Params["id"];
				usid = this.Page.Request.Params["userid"];
				// No id means a new record: the form starts empty, with the employee filled in
				// from userid.
				if(id == "" || id == null)
				{
					this.isnew = true;
					rows = "";
					this.id = "";
					showid(usid);
				}
				else
				{
					this.isnew = false;
					this.id = id;
					show(this.id);
					// An existing record keeps its check type, because its item columns were
					// stored under that type.
					ddl_check_type.Enabled = false;
				}
				// Kept in Session so btn_continue_Click can start another record for the same
				// employee.
				Session["usid"] = tb_user_id.Value;
			}
		}
		#endregion

		#region 生成表格
		/// <summary>
		/// Renders the item inputs of a type filled with an existing record's values. dtable must
		/// have a row whose columns include every item name, which show ensures by selecting the
		/// allfield columns.
		/// </summary>
		private void iniform(string type,DataTable dtable)
		{
			string sql="select * from t_info where type='"+sqlstr(type)+"'  order by sort_id";
			DataTable dtb=con.getdatatable(sql,"b");
			// Two items share a table row, so the row count is the item count divided by two,
			// rounded up, e.g. 5 items give 3 rows.
			int rowscount=dtb.Rows.Count;
			int sumrows;
			if(rowscount%2==0)
				sumrows=rowscount/2;
			else
				sumrows=rowscount/2+1;
			// The same query is run again as a reader to walk the items in sort_id order.
			SqlDataReader dr=con.getdatareader(sql);
			string strRows="";
			string items,itemnames,itemvalue;
			for(int i=0;i<sumrows;i++)
			{
				if(dr.Read())
				{
					items=dr["item"].ToString();
					itemnames=dr["item_name"].ToString();
					itemvalue=dtable.Rows[0][items].ToString();
					// Each input takes the item name as its id, while every input shares the name
					// tb.
					strRows=strRows +"<TR height='25'><TD class='sys_grid_cell_label' style=\"width: 20%;\" height='25'>&nbsp;&nbsp;"+HttpUtility.HtmlEncode(itemnames)+"</TD><TD class='sys_grid_cell' style=\"width:'30%';\" height='25'><INPUT class='sys_editbox' id='"+items+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(itemvalue)+"'></TD>";
				}
				if(dr.Read()) 
				{
					items=dr["item"].ToString();
					itemnames=dr["item_name"].ToString();
					itemvalue=dtable.Rows[0][items].ToString();
					strRows=strRows +"<TD class='sys_grid_cell_label' style=\"width:20%;\" >&nbsp;&nbsp;"+HttpUtility.HtmlEncode(itemnames)+"</TD><TD class='sys_grid_cell' width='30%'><INPUT class='sys_editbox' id='"+items+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(itemvalue)+"' ></TD></TR>";
				}
				else 
				{
					// With an odd item count, the last row ends with an empty label and value cell
					// pair.
					strRows=strRows +"<TD class='sys_grid_cell_label' style=\"width:20%;\" ></TD><TD class='sys_grid_cell' style=\"width:'30%';\"></TD></TR>";
				}
			}
			rows = strRows;
			dr.Close();
			con.sqlcon.Close();
		}
		#endregion

		#region 改变type项
		/// <summary>
		/// Same layout as iniform but with every value empty; used when the type changes.
		/// </summary>
		private void select_type(string type)
		{
			string sql="select * from t_info where type='"+sqlstr(type)+"' order by sort_id ";
			DataTable dtb= con.getdatatable(sql,"b");
			int rowscount=dtb.Rows.Count;
			int sumrows;
			if(rowscount%2==0)
				sumrows=rowscount/2;
			else
				sumrows=rowscount/2+1;
			SqlDataReader dr;
			try
			{
				dr=con.getdatareader(sql);
			}
			catch
			{
				// On a failed query the connection is closed, a message is shown, and rows keeps
				// its previous HTML.
				con.sqlcon.Close();
				ShowMessage("查询出错，请重试！");
				return;
			}
			string strRows="";
			string items,itemnames,itemvalue;
			itemvalue="";
			for(int i=0;i<sumrows;i++)
			{
				if(dr.Read())
				{
					items=dr["item"].ToString();
					itemnames=dr["item_name"].ToString();
					strRows=strRows +"<TR height='25'><TD class='sys_grid_cell_label' style=\"width: 20%;\" height='25'>&nbsp;&nbsp;"+HttpUtility.HtmlEncode(itemnames)+"</TD><TD class='sys_grid_cell' style=\"width:'30%';\" height='25'><INPUT class='sys_editbox' id='"+items+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(itemvalue)+"'></TD>";
				}
				if(dr.Read()) 
				{
					items=dr["item"].ToString();
					itemnames=dr["item_name"].ToString();
					strRows=strRows +"<TD class='sys_grid_cell_label' style=\"width:'20%';\" >&nbsp;&nbsp;"+HttpUtility.HtmlEncode(itemnames)+"</TD><TD class='sys_grid_cell' width='30%'><INPUT class='sys_editbox' id='"+items+"' style=\"width:'100%';\" type='text' name='tb' runat='server' value='"+HttpUtility.HtmlEncode(itemvalue)+"' ></TD></TR>";
				}
				else 
				{
					strRows=strRows +"<TD class='sys_grid_cell_label' style=\"width:'20%';\" ></TD><TD class='sys_grid_cell' style=\"width:'30%';\"></TD></TR>";
				}
			}
			rows=strRows;
			dr.Close();
			con.sqlcon.Close();
		}
		#endregion

		#region 显示与检查表(id)
		/// <summary>
		/// Fills and locks the employee id and name when the user exists; with no match the fields
		/// are left as they are.
		/// </summary>
		private void showid(string id)
		{
			string sql="select * from t_system_user where user_id='" + sqlstr(id)	+ "'";
			DataTable dtb = con.getdatatable(sql,"a");
			if(dtb.Rows.Count>0)
			{
				tb_user_id.Value=dtb.Rows[0]["user_id"].ToString();
				tb_user_name.Value=dtb.Rows[0]["user_name"].ToString();
				tb_user_id.Disabled=true;
				tb_user_name.Disabled=true;
			}
		}

		/// <summary>
		/// Loads the record in two queries: first the item names of the record's own check type, to
		/// build allfield, then the record itself with those item columns plus the fixed ones.
		/// </summary>
		private void show(string id)
		{
			string sql;
			string allfield="";
			sql="select item from t_info where type=";
			sql = sql + "(select check_type from t_check_info where id='" + sqlstr(id) + "') order by sort_id";
			SqlDataReader dr;
			try
			{
				dr = con.getdatareader(sql);
				while(dr.Read())
				{
					allfield=allfield+dr["item"].ToString()+",";
				}
				this.allfield=allfield;
				dr.Close();
				con.sqlcon.Close();
			}
			catch
			{
				// If the item query fails, nothing is loaded and the form stays as it was.
				con.sqlcon.Close();
				ShowMessage("查询出错，请重试！");
				return;
			}

			// allfield already ends with a comma, so it prefixes the fixed column list directly;
			// user name and sex come from t_system_user by subquery.
			sql=" select "+allfield+"id,user_id,(select user_name from t_system_user where user_id=i.user_id) user_name,(select sex from t_system_user where user_id=i.user_id) sex,check_date,check_type,result,report_date,doctor from t_check_info i where i.id='" + sqlstr(id) + "'";
			DataTable dtb=con.getdatatable(sql,"a");
			if(dtb.Rows.Count>0)
			{
				tb_user_id.Value=dtb.Rows[0]["user_id"].ToString();
				tb_user_id.Disabled=true;
				tb_user_name.Value=dtb.Rows[0]["user_name"].ToString();
				tb_user_name.Disabled=true;
				// A database null becomes "" through ToString, so an empty date shows as ""; any
				// other value is cast to DateTime and shown as yyyy-MM-dd.
				tb_check_date.Value = dtb.Rows[0]["check_date"].ToString()!=null && dtb.Rows[0]["check_date"].ToString()!=""?((DateTime)dtb.Rows[0]["check_date"]).ToString("yyyy-MM-dd"):"";
				ddl_check_type.SelectedValue=dtb.Rows[0]["check_type"].ToString();
				tb_result.Text=dtb.Rows[0]["result"].ToString();
				tb_report_date.Value = dtb.Rows[0]["report_date"].ToString()!=null && dtb.Rows[0]["report_date"].ToString()!=""?((DateTime)dtb.Rows[0]["report_date"]).ToString("yyyy-MM-dd"):"";
				tb_doctor.Value=dtb.Rows[0]["doctor"].ToString();
				// Builds the item rows with this record's values, for the type just selected in
				// the dropdown.
				iniform(ddl_check_type.SelectedValue,dtb);
			}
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

		#region 初始化
		/// <summary>
		/// Fills the type dropdown with every distinct type in t_info plus one blank entry, and
		/// selects that blank entry.
		/// </summary>
		public void ini_work()
		{
			string sql="select distinct type from t_info";
			DataView dv=new DataView();
			try
			{
				dv=con.getdataview(sql,"a");
			}
			catch 
			{
				// If the query fails, the dropdown is left unbound.
				ShowMessage("数据库出错!");
				return;
			}
			// AddNew appends an empty row to the view, so after binding the last item is blank.
			// Selecting index Count-1 therefore leaves no type chosen, which btn_save_Click
			// rejects.
			dv.AddNew();
			ddl_check_type.DataSource=dv;
			ddl_check_type.DataTextField="type";
			ddl_check_type.DataValueField="type";
			ddl_check_type.DataBind();
			ddl_check_type.SelectedIndex =dv.Count-1;
		}
		#endregion

		#region 改变type的处理
		/// <summary>
		/// Rebuilds empty item rows for the newly chosen type and resets allfield to that type's
		/// items, so a later save uses the new columns.
		/// </summary>
		protected void ddl_check_type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			select_type(ddl_check_type.SelectedValue);
			string sql;
			string allfield="";
			sql="select item from t_info where type='" + sqlstr(ddl_check_type.SelectedValue)	+ "' order by sort_id ";
			SqlDataReader dr = con.getdatareader(sql);
			while(dr.Read())
			{
				allfield=allfield+dr["item"].ToString()+",";
			}
			this.allfield=allfield;
			dr.Close();
			con.sqlcon.Close();
		}
		#endregion

		#region 姓名处理
		protected void btn_user_name_ServerClick(object sender, System.EventArgs e)
		{
			// Only a new record lets the name pick the employee. The first user with that exact
			// name supplies the id, and with no match the id is left unchanged.
			if(isnew == true)
			{
				SqlDataReader dr=con.getdatareader("select user_id,user_name from t_system_user where user_name='" + sqlstr(tb_user_name.Value)	+ "'");
				if(dr.Read())
				{
					tb_user_id.Value=dr["user_id"].ToString();
				}
				dr.Close();
				con.sqlcon.Close();
			}
		}
		#endregion

		#region 保存
		/// <summary>
		/// Checks the required fields in order and stops at the first missing one. It then builds
		/// one T-SQL batch that inserts or updates the record inside a transaction, and reloads the
		/// record.
		/// </summary>
		protected void btn_save_Click(object sender, System.EventArgs e)
		{
			string sql="";
			
			if(tb_user_id.Value=="" || tb_user_id.Value == null)
			{
				ShowMessage("员工编号不能为空!");
				return;
			}
			
			if(tb_user_name.Value == ""|| tb_user_name.Value == null)
			{
				ShowMessage("员工姓名不能为空!");
				return;
			}
			
			if(ddl_check_type.SelectedValue == "" || ddl_check_type.SelectedValue == null)
			{
				ShowMessage("类型不能为空!");
				return;
			}
			
			string user_id=tb_user_id.Value;
			if(tb_check_date.Value == "")
			{
				ShowMessage("检查日期不能为空!");
				return;
			}
			string checkdate="'"+sqlstr(tb_check_date.Value)+"'";
			try
			{
				// A date that Convert.ToDateTime cannot parse stops the save with a format
				// message.
				System.Convert.ToDateTime(tb_check_date.Value);
			}
			catch
			{
				ShowMessage("请选择正确的日期格式：YYYY-MM-DD");
				return;
			}
			// A parsed date is midnight of that day, so today passes and any later date is
			// refused.
			if(System.Convert.ToDateTime(tb_check_date.Value) > System.DateTime.Now)
			{
				ShowMessage("检查日期超出范围!");
				return;
			}
			string result=tb_result.Text;
			string doctor=tb_doctor.Value;
			string reportdate;
			// An empty report date is written as SQL null; a filled one goes in quoted, without
			// the parse check applied to the check date.
			if(tb_report_date.Value=="")
				reportdate="null";
			else
				reportdate="'"+sqlstr(tb_report_date.Value)+"'";

			// hd carries the item values separated by ';', matched to allfield by position.
			// Example: hd "170;'';60" with allfield "height,weight,pulse," gives grow
			// "'170',null,'60'," for the insert and brow "height='170',weight=null,pulse='60',"
			// for the update.
			string[] tb=hd.Value.Split(';');
			string grow,brow;
			string[] items=allfield.Split(',');
			grow="";brow="";
			for(int i=0;i<tb.Length;i++)
			{
				// An entry of exactly two single quotes stands for an empty value and is stored as
				// null.
				if(tb[i]=="''" || tb[i]==null)
				{
					grow+="null,";
					brow=brow+items[i]+"=null,";
				}
				else
				{
					grow=grow+"'"+sqlstr(tb[i])+"',";
					brow=brow+items[i]+"='"+sqlstr(tb[i])+"',";
				}
			}


			if(isnew==true)
			{
				// The dates go through datetime variables, so SQL Server converts the date
				// strings. If the insert raises an error, the transaction is rolled back and the
				// batch returns.
				sql="declare @checkdate datetime,@reportdate datetime,@sum varchar(100) "+
					" "+
					" "+
					"  begin tran "+
					"  set @checkdate="+checkdate+
					"  set @reportdate="+reportdate+
					"  insert into t_check_info(" + 
					allfield+
					"user_id," +
					"check_date,"+
					"check_type,"+
					"result,"+
					"doctor,"+
					"report_date)"+	
					"  values(" +
					grow+
					"'"+sqlstr(user_id)+"'," +
					"@checkdate,"+
					"'"+sqlstr(ddl_check_type.SelectedValue)+"',"+
					"'"+sqlstr(result)+"'," +
					"'"+sqlstr(doctor)+"'," +
					"@reportdate)  " +
					"  "+
					"if(@@ERROR<>0) "+ 
					"begin "+
					"	rollback transaction  "+
					"	return "+ 
					"end "+ 
					"commit tran ";
				try
				{
					// The appended select @@IDENTITY returns the new row's id, which becomes
					// this.id; setting isnew to false makes the next save an update.
					this.id=con.getdatatable(sql+" select @@IDENTITY id","a").Rows[0]["id"].ToString();
					JavaScript_msg("alert('增加成功!');");
					isnew=false;
				}
				catch(Exception ex)
				{
					throw ex;
				}
			}
			else
			{
				// The update sets every item column from brow before the fixed columns, and
				// changes only the row whose id is this.id.
				sql="declare @checkdate datetime,@reportdate datetime "+
					" "+
					"begin tran  "+
					"  set @checkdate="+checkdate+
					"  set @reportdate="+reportdate+
					"  update t_check_info set "+
					brow+
					"check_date=@checkdate,"+
					"check_type='"+sqlstr(ddl_check_type.SelectedValue)+"',"+
					"result='"+sqlstr(result)+"'," +
					"doctor='"+sqlstr(doctor)+"'," +
					"report_date=@reportdate " +
					" where id='"+sqlstr(id)+"'"+
					" "+
					"if(@@ERROR<>0) "+ 
					"begin "+ 
					"	rollback transaction "+ 
					"	return "+ 
					"	end "+ 
					"commit tran ";
				try
				{
					con.executesql(sql);
					JavaScript_msg("alert('更新成功!');");
				}
				catch(Exception ex)
				{
					throw ex;
				}
			}
			// Reloads the saved record so the form, item rows included, shows what the database
			// now holds.
			show(this.id);
		}
		#endregion

		#region 继续添加
		/// <summary>
		/// Starts another new record for the employee in Session["usid"], which Page_Load stored on
		/// the first request; the type list is rebound and the item rows are cleared.
		/// </summary>
		protected void btn_continue_Click(object sender, System.EventArgs e)
		{
			ini_work();
			usid=Session["usid"].ToString();
			isnew = true;
			rows = "";
			id = "";
			showid(usid);
		}
		#endregion
	}
}
