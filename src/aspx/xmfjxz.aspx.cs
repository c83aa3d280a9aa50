/*
 * Sends a file from the upfile folder as a download, named by the file query parameter.
 * Path.GetFileName keeps only the last segment of that parameter, so the file is always looked up
 * directly under ../upfile.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

using health.aspx;

namespace health.aspx
{
	/// <summary>
	/// xmfjxz 的摘要说明。
	/// </summary>
	public class xmfjxz : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			string filename=Page.MapPath("../upfile/"+Path.GetFileName(Request.QueryString["file"])); 
			FileDownload(filename);

		}

		#region 文件下载
		private void FileDownload(string FullFileName)
		{
			FileInfo fileInfo = new FileInfo(FullFileName);
			Response.Clear();
			Response.ClearHeaders();
			Response.Buffer = false;
			Response.ContentType = "application/octet-stream";
			// The name is URL-encoded as UTF-8 so that non-ASCII file names can travel in the
			// header.
			Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fileInfo.Name, System.Text.Encoding.UTF8 ));
			// Length throws FileNotFoundException when the file is absent, after the response has
			// already been cleared.
			Response.AppendHeader("Content-Length", fileInfo.Length.ToString());
			Response.WriteFile(fileInfo.FullName);
			Response.Flush();
			// Response.End stops the page, so nothing else is written after the file.
			Response.End();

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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
