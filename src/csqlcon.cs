/*
 * Wraps one SqlConnection, built from the SqlConn app setting, and runs SQL text against it as a
 * DataSet, DataTable, DataView, data reader or a non-query. Every method except getdatareader
 * closes the shared connection in finally, so calls on one instance can run one after another. md5
 * hashes a string with the forms-authentication MD5 helper.
 */
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
namespace health
{
	/// <summary>
	/// C# Code.
	/// </summary>
	public class csqlcon
	{
		public SqlConnection sqlcon=new SqlConnection(ConfigurationSettings.AppSettings["SqlConn"]);
		public csqlcon()
		{
		}
		//取得数据子
		public System.Data.DataSet getdataset(string sql)
		{
			try
			{
				SqlDataAdapter sqlda=new SqlDataAdapter(sql,sqlcon);
				DataSet dataset=new DataSet();
				// Fill opens the closed connection itself, so no Open call is needed here.
				sqlda.Fill(dataset);
				return dataset;
			}
			catch(System.Exception e)
			{
				throw e;
			}
			finally
			{
				sqlcon.Close();
			}
		}
		//用datatable取得数据子，需要传递连接字符dataset
		public System.Data.DataTable getdatatable(string sql,string strtable)
		{
			try
			{
				SqlDataAdapter sqlda=new SqlDataAdapter(sql,sqlcon);
				DataSet dataset=new DataSet();
				sqlda.Fill(dataset,strtable);
				// The table is looked up by the same name passed to Fill.
				return dataset.Tables[strtable];
			}
			catch(System.Exception e)
			{
				throw e;
			}
			finally
			{
				sqlcon.Close();
			}
		}
		//用dataview取得数据子，需要传递连接字符dataset
		public System.Data.DataView getdataview(string sql,string strtable)
		{
			try
			{
				SqlDataAdapter sqlda=new SqlDataAdapter(sql,sqlcon);
				DataSet dataset=new DataSet();
				sqlda.Fill(dataset,strtable);
				return dataset.Tables[strtable].DefaultView;
			}
			catch(System.Exception e)
			{
				throw e;
			}
			finally
			{
				sqlcon.Close();
			}
		}
		//执行传递过来的SQL语句
		public void executesql(string sql)
		{
			try
			{
				SqlCommand sqlc=new SqlCommand(sql,sqlcon);
				sqlcon.Open();
				sqlc.ExecuteNonQuery();
			}
			catch(System.Exception e)
			{
				throw e;

			}
			finally
			{
				sqlcon.Close();
			}
		}
		//读取数据阅读器
		public System.Data.SqlClient.SqlDataReader getdatareader(string sql)
		{
			try
			{
				SqlCommand sqlc=new SqlCommand(sql,sqlcon);
				sqlcon.Open();
				// The connection is left open because the reader needs it, so the caller must
				// close it.
				return sqlc.ExecuteReader();
			}
			catch(System.Exception e)
			{
				throw e;
			}
		}
		public string md5(string str,int code)
		{
			if(code==16)
			{
				// Keeps hex characters 8 to 23 of the lowercased 32-character hash.
				return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str,"MD5").ToLower().Substring(8,16);
			}
			else if(code==32)
			{
				return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str,"MD5").ToLower();
			}else
				return "00000000000000000000000000000000";
		}
	}
}
