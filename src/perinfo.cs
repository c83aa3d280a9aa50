/*
 * Serializable, so it can go into out-of-process session state; its strings start empty and
 * Rolelst starts as an empty list.
 */
using System;
using System.Collections;

namespace health
{
	/// <summary>
	/// 登录用户信息，保存在 Session["per"] 中。
	/// </summary>
	[Serializable]
	public class perinfo
	{
		public string Sex="";
		public string Username="";
		public string Userid="";
		public string Deptname="";
		public string Deptid="";
		public string Sn="";
		public string Start="";
		public ArrayList Rolelst=new ArrayList();
	}
}
