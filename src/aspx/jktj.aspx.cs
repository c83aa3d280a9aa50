/*
 * Builds grouped head counts of users or check records and shows them as a chart and a grid. The
 * first load fills the check-type and department lists, each with a trailing blank item that means
 * no filter. The search button calls MySql, which picks one of three queries from ddl_type,
 * appends filter clauses, and leaves the SQL in ChartSql and the title in caption. ChartMyBind
 * then runs ChartSql and plots it. Those fields are not kept across requests, so ChartMyBind only
 * has data when MySql ran earlier in the same postback.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Management;
using DundasCharting= Dundas.Charting.WebControl;
using Microsoft.Web.UI.WebControls;

namespace health.aspx
{
	/// <summary>
	/// jktj 的摘要说明。
	/// </summary>
	public class jktj : pagebase
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
        public string msg = "";
        public string url = "";
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DropDownList ddl_type;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnsearch;


		protected System.Web.UI.WebControls.Button btnreset;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.DropDownList ddl_dept;
        protected System.Web.UI.WebControls.Panel Panel2;
        protected System.Web.UI.WebControls.Label Label11;
        protected System.Web.UI.WebControls.DropDownList ddl_field1;
        protected System.Web.UI.WebControls.Label Label12;
        protected System.Web.UI.WebControls.DropDownList ddl_tj1;
        protected System.Web.UI.WebControls.Label Label13;
        protected System.Web.UI.WebControls.TextBox tb_value1;
        protected System.Web.UI.WebControls.Panel Panel1;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.HtmlControls.HtmlInputText tb_check_date;
        protected System.Web.UI.HtmlControls.HtmlInputText tb_check_date_to;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.WebControls.DropDownList ddl_pro_property;
        protected System.Web.UI.WebControls.DropDownList ddl_pro_property_old;
        protected System.Web.UI.WebControls.Label Label9;
        protected System.Web.UI.WebControls.DropDownList ddl_tj;
        protected System.Web.UI.WebControls.Label Label10;
        protected System.Web.UI.WebControls.TextBox tb_value;
        protected Dundas.Charting.WebControl.Chart ctTJ;
        protected Dundas.Charting.WebControl.Chart ctSEX;
        protected Dundas.Charting.WebControl.Chart ctBOOLD;
		/// <summary>
		/// Scratch SQL text reused by the list fillers and MySql; each one overwrites it.
		/// </summary>
		protected string sql="";
		private csqlcon con=new csqlcon();

		protected System.Web.UI.WebControls.DataGrid DataGrid2;
		protected System.Web.UI.WebControls.Label lblmy;
        private string caption = "";
        private string xcaption = "";
        private string ycaption = "";
        private string ChartSql = "";

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
				init_pro_property();
                init_dept();
                Panel1.Visible = false;
                // The client script reloads the page with a plain GET and returns false so no
                // postback is sent, which drops every filter.
                btnreset.Attributes.Add("onclick", "window.location='jktj.aspx';return false;");
			}
			
		}
		private void init_pro_property()
		{
			sql="SELECT type,COUNT(item) FROM t_info GROUP BY  type"  ;
			System.Data.DataView dv1=con.getdataview(sql,"a");
			// AddNew appends an empty row to the view, so the list gets a blank item last;
			// selecting Count-1 makes that blank the default, and the filters treat an empty value
			// as not set.
			dv1.AddNew();
			ddl_pro_property.DataSource=dv1;
			ddl_pro_property.DataTextField="type";
			ddl_pro_property.DataValueField="type";
			ddl_pro_property.DataBind();
			ddl_pro_property.SelectedIndex=dv1.Count-1;
		}
		private void init_dept()
		{
			sql="select * from T_SYSTEM_DEPARTMENT order by ID" ;
			System.Data.DataView dv2=con.getdataview(sql,"a");
			// Same blank-last pattern as init_pro_property, with the department id as the value.
			dv2.AddNew();
			ddl_dept.DataSource=dv2;
			ddl_dept.DataTextField="dept_name";
			ddl_dept.DataValueField="id";
			ddl_dept.DataBind();
			ddl_dept.SelectedIndex=dv2.Count-1;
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

		/// <summary>
		/// Fills the item list with the t_info rows of the chosen type; their item codes become
		/// column names inside MySql's comparisons, and p.result is put first so it refers to the
		/// check table alias used there.
		/// </summary>
		protected void ddl_pro_property_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string mytype=ddl_pro_property.SelectedValue.ToString() ;
			sql="select * from t_info where type='"+mytype.Replace("'","''")+"'" ;
			System.Data.DataView dv1=con.getdataview(sql,"b");
			dv1.AddNew();
			ddl_pro_property_old.DataSource=dv1;
			ddl_pro_property_old.DataTextField="item_name";
			ddl_pro_property_old.DataValueField="item";
			ddl_pro_property_old.DataBind();
			ddl_pro_property_old.Items.Insert(0,new ListItem("体检结论","p.result"));
			DataGrid2.Visible = false;
		}

		/// <summary>
		/// MySql must run first: it sets ChartSql and caption, which ChartMyBind reads.
		/// </summary>
		protected void btnsearch_ServerClick(object sender, System.EventArgs e)
		{

			MySql() ;
			ChartMyBind();
		}

		/// <summary>
		/// 处理高级查询条件
		/// </summary>
		/// <returns></returns>
		public string mytj()
		{

		  	 // Each clause starts with " and " so it can follow the "where 2>1" of the callers'
		  	 // queries; an empty result adds no filter.
		  	 string mytj ="" ;
			 if (ddl_dept.SelectedValue !="")
			 {
                 // Matches the chosen department or any department whose parent_id is that
                 // department, one level down only.
                 mytj = " and (dept_id='" + ddl_dept.SelectedValue.Replace("'", "''") + "' or u.dept_id in (select id from t_system_department where parent_id='" + ddl_dept.SelectedValue.Replace("'", "''") + "'))";
              }
			 if (ddl_field1.SelectedValue!="")
			 {
				 if (ddl_tj1.SelectedValue!="like") 
				 {
					 if (tb_value1.Text !="")
					 {
						 if (ddl_field1.SelectedValue=="u.job_date")
						 {
							 // Both sides become text: the column in style 121 (yyyy-mm-dd
							 // hh:mi:ss.mmm) and the typed value unchanged, so the operator
							 // compares strings; e.g. a job_date of 2005-03-01 gives '2005-03-01
							 // 00:00:00.000', which is >= '2005'.
							 mytj=mytj +" and convert(varchar,"+ddl_field1.SelectedValue+",121) "+ddl_tj1.SelectedValue+" convert(varchar,'"+tb_value1.Text.Replace("'","''")+"',121)" ;
						 } 
						 else 
						 {
							 if (ddl_field1.SelectedValue=="U.BIRTH_DATE")
							 {
         						mytj=mytj +" and convert(varchar,"+ddl_field1.SelectedValue+",121) "+ddl_tj1.SelectedValue+" convert(varchar,'"+tb_value1.Text.Replace("'","''")+"',121)" ;
							 }
							 else
							 {
								 // Other fields compare against the value as a quoted literal,
								 // with the operator text taken straight from ddl_tj1.
								 mytj=mytj +" and "+ddl_field1.SelectedValue+" "+ddl_tj1.SelectedValue+" '"+tb_value1.Text.Replace("'","''")+"'" ;
							 }
						 }
					 }
				 } 
				 else
				 {
					 // The like branch wraps the value in % on both sides, so it matches anywhere
					 // in the field.
					 if (tb_value1.Text !="")
					 mytj=mytj +" and "+ddl_field1.SelectedValue+" like '%"+tb_value1.Text.Replace("'","''")+"%'" ;
				 }
			 }
			 return mytj ;
		}
		//根据选择的统计类型，生成相关SQL语句
		public void MySql()
		{
            string mytj = "";
            string xc = "";
			string tableName=ddl_type.SelectedValue;
			string item=tableName ;
					// With no type chosen only msg is set; ChartSql stays empty and ChartMyBind
					// returns at once.
					if (tableName==""||tableName==null)
					{
						this.msg="alert('请选择统计项')";
					}
					else
					{

						// The three branches are separate ifs but test distinct values, so at most
						// one runs, and each shows exactly one chart.
						if (tableName=="血型统计")
						{   
							xc="血型";
							mytj=this.mytj() ;
							sql="select blood 血型,count(*) 数量 from t_system_user u where 2>1 "+mytj +" group by blood";
							this.ctBOOLD.Visible=true;
							this.ctSEX.Visible=false;
							this.ctTJ.Visible=false;
						}

					
						if (tableName=="性别统计")
						{
							xc="性别";
							mytj=this.mytj() ;
							sql="select sex 性别,count(*) 数量 from t_system_user u where 2>1 "+mytj +" group by sex";
							this.ctBOOLD.Visible=false;
							this.ctSEX.Visible=true;
							this.ctTJ.Visible=false;
						}
					
						// This branch builds the same user filters inline instead of calling mytj,
						// then adds check-record filters.
						if (tableName=="体检统计")
						{   //体检统计
							item="体检统计";
                            xc = "年份";
							//高级查询
							if (ddl_dept.SelectedValue !="")
							{
                              mytj = " and (dept_id='" + ddl_dept.SelectedValue.Replace("'", "''") + "'or u.dept_id in (select id from t_system_department where parent_id='" + ddl_dept.SelectedValue.Replace("'", "''") + "'))";
                            }
							if (ddl_field1.SelectedValue!="")
							{
								if (ddl_tj1.SelectedValue!="like") 
								{
									if (tb_value1.Text !="")
									{
											if (ddl_field1.SelectedValue=="u.job_date")
											{
												mytj=mytj +" and convert(varchar,"+ddl_field1.SelectedValue+",121) "+ddl_tj1.SelectedValue+" convert(varchar,'"+tb_value1.Text.Replace("'","''")+"',121)" ;
											} 
											else 
											{	
												if (ddl_field1.SelectedValue=="U.BIRTH_DATE")
												{
													mytj=mytj +" and convert(varchar,"+ddl_field1.SelectedValue+",121) "+ddl_tj1.SelectedValue+" convert(varchar,'"+tb_value1.Text.Replace("'","''")+"',121)" ;
												}
												else
												{
													mytj=mytj +" and "+ddl_field1.SelectedValue+" "+ddl_tj1.SelectedValue+" '"+tb_value1.Text.Replace("'","''")+"'" ;
												}
											}
									}
								} 
								else
								{
									if (tb_value1.Text !="")
										mytj=mytj +" and "+ddl_field1.SelectedValue+" like '%"+tb_value1.Text.Replace("'","''")+"%'" ;
								}
							}
						
							//保留用于体检时间段的统计
							{
								if (ddl_pro_property.SelectedValue!="")
								{
									// Item-value filtering applies only when a check type is
									// chosen.
									mytj = mytj + " and p.check_type='" + ddl_pro_property.SelectedValue.Replace("'", "''") + "'";
									if (tb_value.Text !="")
									{
										try 
										{
											double mytemp=System.Convert.ToDouble(tb_value.Text);
									
											mytj=mytj +" and isnumeric("+ddl_pro_property_old.SelectedValue+")=1 and convert(float,isnull("+ddl_pro_property_old.SelectedValue+",0)) "+ddl_tj.SelectedValue+"convert(float,'"+tb_value.Text+"') ";
										}
										catch
										{
											if (ddl_tj.SelectedValue=="like") 
											{
												mytj=mytj +" and convert(varchar,"+ddl_pro_property_old.SelectedValue+") "+ddl_tj.SelectedValue+" '%"+tb_value.Text.Replace("'","''")+"%' ";
											} 
											else
											{
												mytj=mytj +" and convert(varchar,"+ddl_pro_property_old.SelectedValue+") "+ddl_tj.SelectedValue+" convert(varchar,'"+tb_value.Text.Replace("'","''")+"') ";
											} 
										}
									}
								}
								// Only the first four characters, the year, of both sides are
								// compared, so input 2008-06-01 keeps every check dated in 2008 or
								// later; the upper bound is inclusive in the same way.
								if (tb_check_date.Value!="")  mytj=mytj + " and convert(varchar(4),check_date,121)>=convert(varchar(4),'"+tb_check_date.Value.Replace("'","''")+"',121)";
								if (tb_check_date_to.Value!="")  mytj=mytj + " and convert(varchar(4),check_date,121)<=convert(varchar(4),'"+tb_check_date_to.Value.Replace("'","''")+"',121)";
                                // Counts checks per year in ascending order; the second column's
                                // alias must match the name ChartMyBind reads each count from.
                                sql = "select convert(varchar(4),p.check_date,121) 年份,count(*) 数量 from t_check_info p left join t_system_user u on p.user_ID=u.user_ID where 2>1 " + mytj + " group by convert(varchar(4),check_date,121) order by convert(varchar(4),p.check_date,121)";
								this.ctBOOLD.Visible=false;
								this.ctSEX.Visible=false;
								this.ctTJ.Visible=true;
							}

						}
						lblmy.Text =sql ;
                        // For the blood and sex branches item still equals the ddl_type value, and
                        // ChartMyBind compares caption against those same literals to pick a
                        // chart.
                        this.caption = item;
                        this.xcaption = "&xcaption=" + Server.UrlEncode(xc);
                        this.ycaption = "&ycaption=" + Server.UrlEncode("人数");
                        this.ChartSql = sql;
					}
		}

        protected void ddl_type_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddl_type.SelectedValue == "体检统计")
            {
                Panel1.Visible = true;
            }
            else
            {
                Panel1.Visible = false;
            }
            // Setting SelectedValue to "" requires each list to hold an item with an empty value;
            // ddl_dept and ddl_pro_property get one from AddNew.
            ddl_dept.SelectedValue = "";
            ddl_field1.SelectedValue ="";
            ddl_pro_property.SelectedValue = "";
            tb_check_date.Value = "";
            tb_check_date_to.Value = "";
            tb_value1.Text = "";
            tb_value.Text = "";
            DataGrid2.Visible = false;
        }
	
		public void ChartMyBind()
		{
			// Empty when MySql found no type or has not run in this request.
			if (ChartSql=="") return ;
			try
			{
                System.Data.DataTable dt = con.getdatatable(ChartSql, "a");
				if(caption=="血型统计")
				{
					this.ctBOOLD.Titles[0].Text=caption;
					foreach (DataRow row in dt.Rows)
					{
						this.ctBOOLD.Series[0].Points.AddXY(row[0].ToString(),Convert.ToDouble(row["数量"]));
					}
                    this.DataGrid2.Visible = true;
                    this.ctBOOLD.Width = 450;
				}
				else if(caption=="性别统计")
				{
                    ctSEX.Titles[0].Text = caption;
                    DataGrid2.Visible = false;
					
					for(int i=0;i<dt.Rows.Count;i++)
					{
						this.ctSEX.Series[0].Points.AddXY(dt.Rows[i][0].ToString(),Convert.ToDouble(dt.Rows[i]["数量"]));
						// Points[i] is the point just added only while the series starts the
						// request empty; the legend then reads like "value  count".
						ctSEX.Series[0].Points[i].LegendText =dt.Rows[i][0].ToString()+"  "+dt.Rows[i]["数量"].ToString();

					}
                    ctSEX.Width =300;
				}
                else if (caption == "体检统计")
                {
                    ctTJ.Titles[0].Text = caption;
                    foreach (DataRow row in dt.Rows)
					{
						this.ctTJ.Series[0].Points.AddXY(row[0].ToString(),Convert.ToDouble(row["数量"]));
						ctTJ.Legends[0].LegendStyle=DundasCharting.LegendStyle.Column;
					}
                    this.ctTJ.Width = 450;
                    DataGrid2.Visible = true;
                }
                // The grid is bound for every type, but the sex branch hides it.
                DataGrid2.DataSource = dt;
                DataGrid2.DataBind();
			}
			catch (Exception e)
			{
				// Any failure in the query or in a count conversion, e.g. SQL made invalid by a
				// typed value, ends here and only sets msg; points added before the error stay.
				msg="alert('字段值输入错误!')" ;		
			}
		}
		}
	}
