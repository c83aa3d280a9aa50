/*
 * Manages database backup files in the BAK folder two levels above this page. Page_Load lists
 * every *.bak file in a paged grid. Clicking a row puts the file name, minus its extension, into
 * pathTextBox, and the backup, restore and delete actions each append .bak to that name again.
 * Backup and restore run from master against the database named by the DBname setting, over the
 * Sqlconn1 connection. Before a restore, KillSPID ends every session on that database over
 * Sqlconn2.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace health.aspx
{
	/// <summary>
	/// backup 的摘要说明。
	/// </summary>
	public class backup : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlInputText pathTextBox;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Button backupButton;
		protected System.Web.UI.WebControls.Button restoreButton;
		protected System.Web.UI.WebControls.DataGrid grdSQ;
		protected System.Web.UI.WebControls.Label infoLabel;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hd;
		protected health.modules.Pager Pager1;

		public string msg = "";
		/// <summary>
		/// Used only to open and close a test connection in Page_Load.
		/// </summary>
		private string conn = System.Configuration.ConfigurationSettings.AppSettings["SqlConn"];

		private string ConnStr = System.Configuration.ConfigurationSettings.AppSettings["Sqlconn1"];
		private string tmpConnectionString = System.Configuration.ConfigurationSettings.AppSettings["Sqlconn2"];
		private string DBname = System.Configuration.ConfigurationSettings.AppSettings["DBname"];
		private int CurrentPage;
		#region "WebForm"

		//This call is required by the ASP.NET Web Form Designer.
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{    
			this.grdSQ.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.grdSQ_ItemDataBound);
		}
		#endregion

		/// <summary>
		/// Pager1 raises NavigationClick for its own buttons; only the del message deletes a file,
		/// and every other case just rebinds the list.
		/// </summary>
		private void Pager1_NavigationClick(object sender, System.EventArgs e)
		{
			 if (Pager1.msg=="del")
			{
				if (pathTextBox.Value=="")
					infoLabel.Text="请选择一条记录!";
				else
				{
					// Path.GetFileName keeps only the last segment of the typed name, so the file
					// always resolves inside BAK.
					string tp=Server.MapPath("../../BAK/"+Path.GetFileName(pathTextBox.Value)+ ".bak");
					if (System.IO.File.Exists(tp)) 
					{
						try
						{
							System.IO.File.Delete(tp);
						}
						catch
						{
							infoLabel.Text="文件删除权限不够，请设置bak目录的完全访问权限。";
						}
						
					}
				}
				MyFileBind();
				hd.Value="";
			}
			else
				MyFileBind();
		}

		public void MyFileBind()
		{
			// The directory is listed twice: once as the FileInfo array the grid binds to, and
			// once for the pager's record count.
			DirectoryInfo dir=new DirectoryInfo(Server.MapPath("../../BAK/"));
			grdSQ.DataSource=dir.GetFiles("*.bak");
			Pager1.RecordCount =dir.GetFiles("*.bak").Length;
			Pager1.SetPageGrid(grdSQ);
			grdSQ.DataBind();
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			Pager1.NavigationClick +=new EventHandler(Pager1_NavigationClick);
			Pager1.btn_add.Visible =false;
			Pager1.btn_modify.Visible =false;
			backupButton.Attributes.Add("onclick","javascript:return confirm('如果有相同文件名，将会覆盖，是否确认用此文件名？');");

			// The default name is DBname followed by the two-digit year, month and day. It is set
			// on first load only, so a name chosen on the page survives postbacks.
			if (!IsPostBack) pathTextBox.Value=DBname + System.DateTime.Now.ToString("yyMMdd");
			
			// If the database is unreachable, Open throws here and the page fails before the file
			// list is bound.
			SqlConnection con=new SqlConnection(conn);
			con.Open();
			con.Close();
			MyFileBind();
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		#region "按钮事件"

		protected void backupButton_Click(object sender, System.EventArgs e)
		{
			string path=this.Page.MapPath("../../BAK/"+Path.GetFileName(pathTextBox.Value)+ ".bak");
			string dbname=DBname;
			// Switching to master keeps this connection out of the target database. The database
			// name and file path go in as parameters.
			string cmd="use master;";
			cmd+="backup database @dbname to disk = @path;";
			SqlCommand sc=new SqlCommand(cmd,new SqlConnection(ConnStr));
            sc.Parameters.Add("@dbname",SqlDbType.Char);
			sc.Parameters["@dbname"].Value=dbname;
			sc.Parameters.Add("@path",SqlDbType.Char);
			sc.Parameters["@path"].Value=path;
			try
			{
				sc.Connection.Open();
				sc.ExecuteNonQuery();
				infoLabel.Text="备份成功! 您备份的文件名是:"+pathTextBox.Value+ ".bak";
			}
			catch(Exception exc)
			{
				infoLabel.Text="备份失败<br>" + exc.ToString();
			}
			finally
			{
				// The connection is closed and the list rebound even after a failure, so a new
				// backup file shows up in the grid.
				sc.Connection.Close();
				MyFileBind();
			}
		}

		protected void restoreButton_Click(object sender, System.EventArgs e)
		{
			string path=this.Page.MapPath("../../BAK/"+Path.GetFileName(pathTextBox.Value)+ ".bak");
			string dbname=DBname;
			string cmd="use master;";
			cmd+="restore database @dbname from disk = @path;";
			SqlCommand sc=new SqlCommand(cmd,new SqlConnection(ConnStr));
			sc.Parameters.Add("@dbname",SqlDbType.Char);
			sc.Parameters["@dbname"].Value=dbname;
			sc.Parameters.Add("@path",SqlDbType.Char);
			sc.Parameters["@path"].Value=path;
			try
			{
				// KillSPID reports its own errors in infoLabel instead of throwing, so the restore
				// is still attempted if it fails.
				KillSPID(dbname);
				sc.Connection.Open();
				sc.ExecuteNonQuery();
				infoLabel.Text="恢复成功!因数据库已经关闭,请重新登陆";
			}
			catch(Exception exc)
			{
				infoLabel.Text="恢复失败<br>" + exc.ToString();
			}
			finally
			{
				sc.Connection.Close();
				MyFileBind();
			}
		}
		#endregion

		/// <summary>
		/// 进行数据恢复时踢掉所有试图操作该数据库的连接
		/// </summary>
		/// <param name="DBName"></param>
		private void KillSPID(string DBName)
		{
			string strDBName=DBName;
			string strSql=string.Empty;
			string strSPID=string.Empty;
			SqlConnection Conn = new SqlConnection();
			SqlConnection Conn2 = new SqlConnection();
			try
			{
				Conn.ConnectionString=this.tmpConnectionString;
				Conn2.ConnectionString=this.tmpConnectionString;

				// Two connections are needed because the reader keeps Conn busy until it is
				// closed, so each kill runs on Conn2.
				Conn.Open();
				Conn2.Open();
				strSql="select spid from master..sysprocesses where dbid=db_id(@dbname)";
				SqlCommand Cmd=new SqlCommand(strSql,Conn);
				Cmd.Parameters.Add("@dbname",SqlDbType.NVarChar).Value=strDBName ?? string.Empty;
				SqlDataReader Dr=Cmd.ExecuteReader();
				
				SqlCommand Cmd2=new SqlCommand();
				Cmd2.Connection=Conn2;
				while (Dr.Read())
				{
					strSPID="kill " + Dr["spid"].ToString();
					Cmd2.CommandText=strSPID;
					Cmd2.CommandType=CommandType.Text;
					Cmd2.ExecuteNonQuery();
				}
				Dr.Close();
			}
			catch(Exception ex)
			{
				this.infoLabel.Text=ex.ToString();
			}
			finally
			{
				Conn.Close();
				Conn2.Close();
			}
		}



		private void grdSQ_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// ItemIndex is -1 for header and footer rows, and those rows keep their text.
			if (e.Item.ItemIndex!=-1)
			{
				// Turns the page-relative index into a running number, treating CurrentPageIndex
				// as 1-based: row 0 on page 3 with 10 rows per page shows 21.
				int i=e.Item.ItemIndex+1 + (Pager1.CurrentPageIndex - 1) * Pager1.PageSize;
				CurrentPage=i;
				e.Item.Cells[0].Text=i.ToString();
			}
			if(e.Item.ItemType == ListItemType.Item  || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				// Drops the last four characters, the .bak extension, so mydb.bak passes mydb to
				// the client click handler.
				string strFileName=e.Item.Cells[1].Text.Substring(0,e.Item.Cells[1].Text.Length-4);
				e.Item.Attributes.Add("onclick","OnRowClick('grdSQ','pathTextBox','"+ strFileName+"')");
			}
		}
	}
}
