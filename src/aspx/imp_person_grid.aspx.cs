/*
 * Imports employee rows from an uploaded Excel 97-2003 workbook into the user table. The button
 * handler saves the upload under a timestamped name and reads the first worksheet through the Jet
 * OLE DB provider into a DataSet. It then turns each sheet row into one insert, swapping the third
 * column's department name for a department id and creating the department when it is missing. A
 * failing row is counted and the import continues, and a summary message follows the loop.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace health.aspx
{
	/// <summary>
	/// imp_person_grid 的摘要说明。
	/// </summary>
	public class imp_person_grid : health.pagebase
	{
		protected HtmlForm form1;
		protected HyperLink HyperLink1;
		protected Label Label1;
		protected HtmlInputFile fileup;
		protected Button btn_imp;
		protected Button Button1;
		protected Label Label2;

		csqlcon con=new csqlcon();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Cleared on every request so error text from an earlier import does not carry over to
			// the next postback.
			Label2.Text="";
		}

		protected void btn_imp_Click(object sender, System.EventArgs e)
		{
			#region 上传文件
			string filename=fileup.PostedFile.FileName;
			if((filename=="")||(filename==null))
			{	
				return;
			}
			//"获取文件名"
			filename=System.IO.Path.GetFileName(filename);
			string extension = System.IO.Path.GetExtension(filename);
			// The comparison is exact and case-sensitive, so a name ending in .XLS or .xlsx is
			// rejected.
			if(extension!=(".xls"))
			{
				ShowMessage("上传文件扩展名必须是xls!");
				return;
			}
			
			//避免文件名重复的情况
			string newfilename=System.DateTime.Now.ToString("yyyyMMddHHmmss");
			// The second-precision timestamp prefix keeps two uploads with the same file name from
			// overwriting each other.
			string filepath=Server.MapPath("../../upfile/")+newfilename+filename;	//上传excel文件
			try
			{
				fileup.PostedFile.SaveAs(filepath);
			}
			catch(Exception ex)
			{
				ShowMessage("上传文件失败，请修改upfile目录的完全访问权限!");
				return;
			}
			#endregion

			#region "读取Excel数据，保存到数据库"
			try
			{
				// HDR=Yes treats the first sheet row as column headers, so data starts on sheet
				// row 2; IMEX=1 reads mixed-type columns as text.
				string connectionString="Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source = '"+filepath.Replace("'","''")+"';Extended Properties='Excel 8.0;HDR=Yes;IMEX=1;'";
				//连接Excel作为数据源的连接对象
				OleDbConnection excelConnection = new OleDbConnection( connectionString );
				// Only a worksheet named Sheet1 is read; Fill opens and closes the OLE DB
				// connection itself.
				OleDbDataAdapter excelCommand = new OleDbDataAdapter("select * from [Sheet1$]",excelConnection);
				DataSet dataSet = new DataSet();
				try
				{
					excelCommand.Fill( dataSet );
				}
				catch(Exception ex)
				{
					ShowMessage("上传文件格式错误，请检查Excel工作表名称或有效数据区域!");
					return;
				}
				// An empty sheet skips the database work and shows no message.
				int count=dataSet.Tables[0].Rows.Count;	//总行数
				if(count>0)
				{
					String strCur="";	//连接数据库的sql语句
					SqlConnection myConnection = new SqlConnection(ConfigurationSettings.AppSettings["SqlConn"]);
					myConnection.Open();
					SqlCommand myCommand=null;

					int colcount=dataSet.Tables[0].Columns.Count;	//总列数
					string strval="";
					//创建对象，连接数据库
					try
					{
						int rowsnum=0,failnum=0;
						string failrows="";	//记录失败rows
						for(int rows=0;rows<dataSet.Tables[0].Rows.Count;rows++)
						{
							// Sheet columns are matched to these eleven columns purely by
							// position, so a sheet with a different number of columns fails the
							// insert for every row.
							strCur = "insert into t_system_user(user_id,user_name,dept_id,sex,birth_date,work_type,job_date,blood,mate,health,password) values(";	//插入语句
							for(int cols=0;cols<colcount;cols++)
							{

								strval=dataSet.Tables[0].Rows[rows].ItemArray[cols].ToString().Replace("'", "''");
								if(cols==0)
									strCur+="'"+strval+"'";
								else if(cols==2)
								{
									// The third column holds a department name; a matching id is
									// used, otherwise a new top-level department (parent_id 0) is
									// inserted and the largest id is taken as its id.
									int xinxiku_id=0;
									//查部门
                                    string str_xinxiku = string.Format("select id from t_system_department where dept_name='{0}'", strval);
									DataTable dt=con.getdatatable(str_xinxiku,"a");
									if(dt.Rows.Count>0)
									{
										//存在该部门，取出id
										xinxiku_id=int.Parse(dt.Rows[0]["id"].ToString());
									}
									else
									{
										//不存在，把部门写入部门表，取出id
                                        con.executesql("insert into t_system_department(parent_id,dept_name) values(0,'" + strval + "')");
                                        dt = con.getdatatable("select max(id) id from t_system_department","b");
                                        xinxiku_id = int.Parse(dt.Rows[0]["id"].ToString());
									}
                                    
									//写入人员表
									strCur += ","+xinxiku_id;

								}
								else
									strCur += ",'"+strval+"'";
							}
							strCur+=")";
							// Counts data rows from 1, so the first data row, which is sheet row
							// 2, is reported as row 1.
							rowsnum++;
							try
							{
								 myCommand=new SqlCommand(strCur,myConnection );
								myCommand.ExecuteNonQuery();
							}
							catch
							{
								failnum++;
								// Failed positions accumulate with a leading comma, e.g. failures
								// on the 3rd and 7th rows give ",3,7".
								failrows=failrows+","+rowsnum.ToString();
							}

						}//end for excel数据表的行数
						string msg="";
						// Example: 10 rows with 2 failures reports 8 imported and 2 failed; 10 of
						// 10 failing gives the all-failed message instead.
						if(failnum==0)
						{
							msg="数据成功上传"+rowsnum+"条,成功率为100%！";
						}
						else if(rowsnum == failnum)
						{
							msg="全部数据导入失败，请检查是否导入的数据在系统中是否存在！";
						}else
							msg="数据成功上传"+(rowsnum-failnum)+"条,有"+failnum+"条失败！分别在第"+failrows+"行,请整理出失败的数据重新导入！";
				
						ShowMessage(msg);
					}
					catch(Exception ex)
					{
						ShowMessage("上传失败，请检验Execl文件是否正确或数据是否正确！");
						Label2.Text="错误信息："+ex.Message;
						return;
					}
					finally
					{
						myConnection.Close();
						myConnection.Dispose(); 
					}
					#endregion
				}

			}
			catch(Exception ex)
			{
				ShowMessage("Excel文件格式不正确或Excel文件占用,请检查!");
				Label2.Text="错误信息："+ex.Message;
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
	}
}
