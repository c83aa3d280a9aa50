/*
 * Adds or edits one t_info row holding a type, an item name and a sort order. The first request
 * decides the mode from the id query value and stores id and isnew in ViewState, so the save
 * handler still sees them on postback. showinfo then loads the stored row into the boxes. Saving
 * validates the type and name, then either inserts with a generated item code or updates the row
 * by id.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace health.aspx.sys
{
	/// <summary>
	/// fieldinfo_edit 的摘要说明。
	/// </summary>
	public class fieldinfo_edit : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox tb_type;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox tb_item_name;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox tb_sort_id;
		private csqlcon con=new csqlcon();
		public string msg="" ;
		public string sql="";
		/// <summary>
		/// Reads false when nothing is stored yet.
		/// </summary>
		public bool isnew
		{
			get
			{
				object obj=this.ViewState["isnew"];
				if(obj==null)
					return false;
				else
					return (bool)obj;
			}
			set
			{
				this.ViewState["isnew"]=value;
			}
		}
		/// <summary>
		/// Reads "" when nothing is stored yet.
		/// </summary>
		public string id
		{
			get
			{
				object obj=this.ViewState["id"];
				if(obj==null)
					return "";
				else
					return this.ViewState["id"].ToString() ;
			}
			set
			{
				this.ViewState["id"]=value;
			}
		}
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
				this.tb_type.Focus() ;
				if (Request.QueryString["id"]==null || Request.QueryString["id"].ToString()=="")
				{
					// A new record uses id "0"; if no row has that id, showinfo reads nothing and
					// the boxes keep their values.
					this.id="0";
					this.isnew=true;
				} 
				else
				{
					this.id=Request.QueryString["id"].ToString() ;
					this.isnew=false;
				}
				// Applied before showinfo, so in edit mode the stored type replaces this preset.
				if (Request.Params["typeid"]!=null && Request.Params["typeid"].ToString() !="")
				{
					tb_type.Text=Request.Params["typeid"].ToString();
				}
				showinfo() ;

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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    


		}
		#endregion

		public void showinfo()
		{ 
			string sql="select * from t_info where id='"+this.id.Replace("'","''")+"'" ;
			SqlDataReader dr=con.getdatareader(sql)  ;
			if (dr.Read())
			{
				tb_type.Text=dr["type"].ToString();
				tb_item_name.Text=dr["item_name"].ToString();
				tb_sort_id.Text=dr["sort_id"].ToString() ;
			}
			// Both the reader and the connection held by con are closed here, reader first.
			dr.Close() ;
			con.sqlcon.Close() ;
		}

		protected void bnt_Save_Click(object sender, System.EventArgs e)
		{
			string itype=tb_type.Text.Trim();
			if(itype=="" || itype==null)
			{
                ShowMessage("请输入检查类型!");
				return ; 
			}
			string itemname=tb_item_name.Text.Trim();
			if(itemname=="" || itemname==null)
			{
                ShowMessage("请输入项目名称!");
				return ; 
			}
			string sort_id=tb_sort_id.Text;
			// A blank sort order is stored as "0".
			if(sort_id==""||sort_id==null)sort_id="0";
			if (this.isnew)
			{
				// The next code is 'r' plus one more than the largest number in characters 2-4 of
				// this type's item codes. With r1, r7 and r12 present, the values 1, 7 and 12 give
				// r13; with none, isnull yields 0 and the first code is r1. A code with non-digits
				// in those characters makes the cast fail and the catch report failure.
				this.sql="declare @num int, @item varchar(10) set @num=(select isnull(max(cast(substring(item,2,3) as int)),0)+1 from t_info where type='"+itype.Replace("'","''")+"')  set @item='r'+cast(@num as varchar(10))  insert into t_info(type,item,item_name,sort_id) values('"+itype.Replace("'","''")+"',@item,'"+itemname.Replace("'","''")+"','"+sort_id.Replace("'","''")+"')" ;
				try
				{ 
					con.executesql(sql)  ;
                    JavaScript_msg("alert('增加成功!');window.close();");
					this.isnew=false;
				} 
				catch(Exception er)
				{ 
                    ShowMessage("增加失败!");
				}
			} 
			else
			{ 
				this.sql="Update t_info set item_name='"+itemname.Replace("'","''")+"',sort_id='"+sort_id.Replace("'","''")+"',type='"+itype.Replace("'","''")+"'  where id='"+this.id.Replace("'","''")+"'";
				try
				{ 
					con.executesql(sql)  ;
                    ShowMessage("修改成功!");
				} 
				catch(Exception er)
				{ 
                    ShowMessage("修改失败!");
				}
			}
		}
	}
}
