/*
 * Edits a single t_database entry made of type, name, description, code and sort order. Page_Load
 * decides from the id query value whether the page creates or updates, optionally presets the type
 * from typeid, and showinfo loads any existing row into the text boxes. bnt_Save_Click checks the
 * inputs, then either inserts and records the new identity or updates the row with the stored id.
 * isnew, id and deptid live in view state across postbacks.
 */
namespace health.aspx.sys{
	using System;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class info_edit : pagebase
	{
		csqlcon con=new csqlcon();
		protected System.Web.UI.WebControls.Button bnt_Col;
		public string msg;
		public string sql;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button bnt_Save;
		protected System.Web.UI.WebControls.Button bnt_return;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox tb_info_type;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox tb_info_name;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox tb_info_desc;
		protected System.Web.UI.WebControls.Label lbl_info_code;
		protected System.Web.UI.WebControls.TextBox tb_info_code;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox tb_sort_id;
		
		/// <summary>
		/// Defaults to true while nothing has been stored in view state.
		/// </summary>
		public bool isnew
		{
			get
			{
				object obj=ViewState["isnew"];
				if(obj==null)return true;
				else return (bool)obj;
			}
			set
			{
				ViewState["isnew"]=value;
			}
		}
		/// <summary>
		/// Returns an empty string until a value is set.
		/// </summary>
		public string deptid
		{
			get
			{
				object obj=ViewState["deptid"];
				if(obj==null)return string.Empty;
				else return (string)obj;
			}
			set
			{
				ViewState["deptid"]=value;
			}
		}
		public string id
		{
			get
			{
				object obj=ViewState["id"];
				if(obj==null)return string.Empty;
				else return (string)obj;
			}
			set
			{
				ViewState["id"]=value;
			}
		}
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Session["title"]="基础信息";
			if(!IsPostBack)
 			{
				// Concatenating with "" turns a missing id into an empty string, so the null test
				// never matches and only the empty test decides.
				string tmp=Request.QueryString["id"]+"";
				if(tmp==null || tmp=="")
				{
					// A new entry uses id "0", which showinfo then queries with.
					id="0";
					isnew=true;
					
				}
				else
				{
					id=Request.QueryString["id"];
					isnew=false;
					
				}
				if(Request.Params["typeid"]!=null && Request.Params["typeid"].ToString()!="")
				{
					tb_info_type.Text=Request.Params["typeid"].ToString();
				}
				// Runs after the typeid preset, so a row found by showinfo replaces that type.
				showinfo();
			}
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

		
		public void showinfo()
		{
			string sql="select * from t_database where id="+sqlnum(id);
			SqlDataReader sqldata=con.getdatareader(sql);
			if(sqldata.Read())
			{
				tb_info_type.Text=sqldata["info_type"].ToString();
				tb_info_name.Text=sqldata["info_name"].ToString();
				tb_info_desc.Text=sqldata["info_desc"].ToString();
				tb_info_code.Text=sqldata["info_code"].ToString();
				tb_sort_id.Text=sqldata["sort_id"].ToString();
			}
			sqldata.Close();
			con.sqlcon.Close();
		}

		protected void bnt_Save_Click(object sender, System.EventArgs e)
		{
			
			// Type and name are trimmed and must be non-empty; description, code and sort id are
			// saved as typed.
			string type=tb_info_type.Text.Trim();
			if(type=="" || type==null)
			{
				this.ShowMessage("请输入信息类型!");
				return;
			}
			string name=tb_info_name.Text.Trim();
			if(name=="" || name==null)
			{
				this.ShowMessage("请输入信息值!");
				return;
			}
			
			string desc=tb_info_desc.Text;
			string code=tb_info_code.Text;
			string sortid=tb_sort_id.Text;
			if(isnew)
			{
				this.sql="insert into t_database(info_type,info_name,info_desc,sort_id,info_code) values ('"+sqltext(type)+"','"+sqltext(name)+"','"+sqltext(desc)+"','"+sqltext(sortid)+"','"+sqltext(code)+"')";
				try
				{
					// The insert and "select @@IDENTITY id" run as one batch; the returned
					// identity becomes id and isnew turns false, so the next save updates this row
					// instead of inserting again.
					id=con.getdatatable(sql+" select @@IDENTITY id","a").Rows[0]["id"].ToString();
					this.ShowMessage("保存成功!");
					isnew=false;
				
				}
				catch(Exception err)
				{
					this.ShowMessage("保存失败!"+err.Message);
				}
			}
			else
			{
				this.sql="update t_database set info_type='"+sqltext(type)+"',info_name='"+sqltext(name)+"',info_desc='"+sqltext(desc)+"',sort_id='"+sqltext(sortid)+"',info_code='"+sqltext(code)+"' where id="+sqlnum(id);
				try
				{
					con.executesql(sql);
					this.ShowMessage("保存成功!");
				}
				catch
				{
					// Unlike the insert branch, this message leaves out the exception text.
					this.ShowMessage("保存失败!");
				}
			}

		}

		
		protected void bnt_return_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Whole-number text comes back parsed, anything else becomes "0": "12" gives "12", "abc"
		/// gives "0".
		/// </summary>
		private static string sqlnum(string s)
		{
			long n;
			return long.TryParse(s,out n)?n.ToString():"0";
		}
		/// <summary>
		/// Doubling single quotes keeps the value inside its quoted literal; null becomes an empty
		/// string.
		/// </summary>
		private static string sqltext(string s)
		{
			return s==null?"":s.Replace("'","''");
		}

	}
}
