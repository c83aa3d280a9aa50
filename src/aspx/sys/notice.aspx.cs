/*
 * Registers the installation. On first load it shows the stored unit name and serial from
 * t_system_info. The register button requires both fields, then DES-decrypts the serial with a
 * fixed key. It compares the decrypted text with the hardware string from getmac and, only on a
 * match, saves the name and serial. The other button shows that hardware string in tb_jq.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Management;

namespace health.aspx.sys
{
	/// <summary>
	/// notice 的摘要说明。
	/// </summary>
	public class notice : pagebase
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox tb_custom;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox tb_jq;
		protected System.Web.UI.WebControls.Button btn_jq;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox tb_sn;
		protected System.Web.UI.WebControls.Button btn_register;
		private csqlcon con=new csqlcon();
		private DES des=new DES();
		/// <summary>
		/// True when t_system_info had no row on first load.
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
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				string sql="select * from t_system_info ";
				DataTable dt = con.getdatatable(sql, "a");
				if(dt.Rows.Count>0)
				{
					// Only the first row is read.
					tb_custom.Text=dt.Rows[0]["custom"].ToString();
					tb_sn.Text=dt.Rows[0]["sn"].ToString();
					isnew=false;
				}
				else
				{
					isnew=true;
				}
			}
		}

		protected void Button1_Click(object sender, System.EventArgs e)
		{

		}
		protected void btn_register_Click(object sender, System.EventArgs e)
		{
			if(tb_custom.Text=="")
			{
				ShowMessage("单位名称不能空!");
				return;
			}
			if(tb_sn.Text=="")
			{
				ShowMessage("注册号不能空!");
				return;
			}
			
			string custom=tb_custom.Text;
			string key=tb_sn.Text.Trim();

			//接收硬件信息
			string hardInfo=getmac();
			//解密
			string s=key;
			// Any exception from decryption is treated as an invalid serial and clears the input.
			try
			{
				s = des.DesDecrypt(s, "<DESKEY>");
			}
			catch
			{
				s="";
				tb_sn.Text="";
				ShowMessage("注册号不正确!");
				return;
			}

			// The decrypted text must equal the trimmed hardware string exactly.
			if(hardInfo.Trim()!=s)
			{
				tb_sn.Text="";
				ShowMessage("注册号不正确!");
				return;
			}

			// The encrypted key as typed is stored, not the decrypted text. With no WHERE clause,
			// the statement updates every row of t_system_info.
			string sql="update t_system_info set custom='"+custom.Replace("'","''")+"',sn='"+key.Replace("'","''")+"'";
			try
			{
				con.executesql(sql);
				ShowMessage("注册成功!");
			}
			catch
			{
				ShowMessage("注册失败!");
			}
				
		}

		protected void btn_jq_Click(object sender, System.EventArgs e)
		{
			tb_jq.Text=getmac();
		}

	}
}
