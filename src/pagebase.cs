/*
 * Base page for the app's pages. OnInit takes the perinfo object from session; if it is missing,
 * it writes a script that alerts and sends the top window to the application's default.aspx, then
 * ends the response. Otherwise it registers common.js as a startup script. Derived pages use the
 * helpers here. Alert scripts, quote escaping for SQL literals and getRole build values for
 * queries, which fills rose_id for menu filtering. A workflow step lookup evaluates its condition
 * text through a DataTable expression, and a recursive department walk collects ids into the
 * ViewState-backed sid. WMI readers return the MAC, CPU id and C: volume serial.
 */
using System;
using System.Web;
using System.Collections;
using System.Web.Security;
using System.Data.SqlClient;
using System.Xml; //xml文档相关引用
using System.Data;
using System.Security.Cryptography;
using System.Web.UI;
using System.Management;

namespace health
{
    /// <summary>
    /// 页面基类
    /// </summary>

    [Serializable]
    public class pagebase : System.Web.UI.Page
    {
        /// <summary>
        /// Stored in ViewState, so it survives postbacks of the same page; unset reads as "".
        /// </summary>
        public string sid
        {
            get
            {
                object o = ViewState["sid"];
                if (o == null)
                    return "";
                else
                    return (string)o;
            }
            set
            {
                ViewState["sid"] = value;
            }
        }

        public string sid1
        {
            get
            {
                object o = ViewState["sid1"];
                if (o == null)
                    return "";
                else
                    return (string)o;
            }
            set
            {
                ViewState["sid1"] = value;
            }
        }

        /// <summary>
        /// Plain field, so it starts empty on every request until getRole fills it.
        /// </summary>
        public string rose_id = "";
        private csqlcon con = new csqlcon();

        /// <summary>
        /// Replaced in OnInit by the session object; after a redirect it may be null, but the
        /// response has already ended.
        /// </summary>
        protected perinfo per = new perinfo();

        protected override void OnInit(EventArgs e)
        {
            per = (perinfo)Session["per"];

            // E.g. application path "/health" becomes "health", so the redirect targets
            // "/health/default.aspx".
            string str1 = Request.ApplicationPath.TrimStart('/');
            if (Session["per"] == null)
            {
                Page.Response.Write("<script language=javascript>alert('您长时间没有操作本系统或者没有登录系统,请重新登录。');window.top.location ='/" + str1 + "/default.aspx';</script>");
                // Ending the response here means base.OnInit and the script registration never run
                // for a missing session.
                Page.Response.End(); return;
            }
            InitJavaScritp();
            base.OnInit(e);
        }

        private void InitJavaScritp()
        {
            string script = "<script language=javascript src='../../js/common.js'></script>";
            // Registered under the key "common", so repeated registration on one page emits it
            // once.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "common", script);
        }

        public void ShowMessage(string Msg)
        {
            string script = "<script language=javascript>alert('" + Msg + "');</script>";
            // ShowMessage and JavaScript_msg share the "Alert" key, so on one request only the
            // first registered script of either is emitted.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "Alert", script);
        }

        public void JavaScript_msg(string Msg)
        {
            string script = "<script language=javascript>" + Msg + "</script>";
            ClientScript.RegisterStartupScript(this.Page.GetType(), "Alert", script);
        }

        //SQL字符串字面量转义
        protected static string SqlText(string value)
        {
            // Doubles each single quote, e.g. O'Neil becomes O''Neil; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        //用户权限
        public void getRole(string per_id)
        {
            System.Data.DataSet ds = null;
            try
            {
                // Appends each role_id without resetting rose_id first, e.g. rows 2 and 5 give
                // "2,5"; a second call would repeat them.
                ds = con.getdataset("select * from t_system_role_user where user_id='" + SqlText(per_id) + "'");
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (rose_id == "")
                        rose_id = ds.Tables[0].Rows[i]["role_id"].ToString();
                    else
                        rose_id = rose_id + "," + ds.Tables[0].Rows[i]["role_id"].ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /*
         * 工作流;
            * flowid:流程ID号
            * fieldvalue:当前数据表达式;
            * cur_role:当前角色;
            * cur_approve_state:当前审核状态;
            * out next_approve_state:返回下步审核状态;
            * out next_role : 返回下步角色
            */
        public void flow1(string flowid, string fieldvalue, string cur_role, string cur_approve_state,
                         out string next_approve_state, out string next_role)
        {
            next_approve_state = "";
            next_role = "";
            string expression = "";
            string condition = "";
            string[] cond;
            // State "4" is looked up as state "1".
            if (cur_approve_state == "4")
                cur_approve_state = "1";
            string cmdtext = "select id,cur_role,cur_approve_state,next_role,next_approve_state,condition from t_flow_define "
                      + " where flow_id='" + SqlText(flowid) + "' and cur_role='" + SqlText(cur_role) + "' and cur_approve_state='" + SqlText(cur_approve_state) + "'";
            System.Data.DataTable dataTable1 = con.getdatatable(cmdtext, "a");
            // With no matching row, both outputs stay "".
            if (dataTable1.Rows.Count > 0)
            {
                condition = dataTable1.Rows[0]["condition"].ToString();
                // A non-empty condition must have the form "expression;state;role" with at least
                // three parts, or cond[1] and cond[2] throw.
                cond = condition.Split(';');
                next_approve_state = dataTable1.Rows[0]["next_approve_state"].ToString();
                next_role = dataTable1.Rows[0]["next_role"].ToString();
                if (condition != "")
                {
                    expression = cond[0].ToString();
                    // The expression is appended to fieldvalue, e.g. "1500" and ">1000;3;r2"
                    // evaluate "1500>1000"; if true, next state becomes "3" and next role "r2".
                    if (Convert.ToBoolean(Eval(fieldvalue + expression)))
                    {
                        next_approve_state = cond[1].ToString();
                        next_role = cond[2].ToString();
                    }
                }

            }
        }

        /*
            * 该方法为动态获取相关条件的当前数据;
            * expression:条件;
            * @return 表达式的计算结果;
            */
        public object Eval(string expression)
        {
            System.Data.DataTable myTable = new System.Data.DataTable();
            // A computed string column evaluates the expression, so a true comparison comes back
            // as "True", which Convert.ToBoolean accepts.
            System.Data.DataColumn myColumn = new DataColumn("col1", typeof(String), expression);
            myTable.Columns.Add(myColumn);
            // One row gives the computed column a cell to read.
            myTable.Rows.Add("");
            return myTable.Rows[0][0];
        }

        /*
         * 获取当前用户相关角色的列表;
         */
        public string get_role_list()
        {
            // Rolelst must not be null; an empty list returns "".
            ArrayList al_roles = per.Rolelst;
            string role_list = "";
            if (al_roles.Count == 1)
            {
                // Each role is wrapped in quotes, e.g. roles A and B give "'A','B'", ready for an
                // IN clause.
                role_list = "'" + al_roles[0].ToString() + "'";
            }
            if (al_roles.Count > 1)
            {
                for (int iii = 0; iii < al_roles.Count; iii++)
                {
                    if (role_list == "")
                        role_list = "'" + al_roles[iii].ToString() + "'";
                    else
                        role_list = role_list + ",'" + al_roles[iii].ToString() + "'";
                }
            }
            return role_list;
        }

        //用于求出指定部门下的所有子部门
        public void getalldeptid(string id)
        {
            string cmdtext;
            System.Data.DataSet tempDs;
            cmdtext = "select * from t_system_department where parent_id='" + SqlText(id) + "'";
            tempDs = con.getdataset(cmdtext);
            for (int i = 0; i < tempDs.Tables[0].Rows.Count; i++)
            {
                string id2 = tempDs.Tables[0].Rows[i]["id"].ToString();
                // Appends to sid without clearing it first, so callers reset sid before a fresh
                // walk; the walk is depth-first and recurses without a visited check, so a cycle
                // in parent_id never ends.
                if (sid == "")
                {
                    sid = id2;
                }
                else
                {
                    sid = sid + "," + id2;
                }
                // Depth-first, e.g. department 1 with children 2 (child 4) and 3 yields "2,4,3".
                getalldeptid(id2);
            }
        }

        //单位用于取出正在使用的网卡MAC地址   
        public string getmac()
        {
            string macAddress = null;
            ManagementClass query = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection queryCollection = query.GetInstances();
            foreach (ManagementObject mo in queryCollection)
            {
                // Takes only the first IP-enabled adapter found.
                if ((bool)mo["IPEnabled"] == true)
                {
                    macAddress = mo["MacAddress"].ToString();
                    mo.Dispose();
                    break;
                }
            }
            query.Dispose();
            queryCollection.Dispose();
            // With no such adapter macAddress is still null and Replace throws; otherwise colons
            // are removed, e.g. "00:1A:2B" becomes "001A2B".
            macAddress = macAddress.Replace(":", "");
            return macAddress;
        }

        public string getCpu()//获取CPU序列号
        {
            string strCpu = null;
            ManagementClass myCpu = new ManagementClass("win32_Processor");
            ManagementObjectCollection myCpuConnection = myCpu.GetInstances();
            foreach (ManagementObject myObject in myCpuConnection)
            {
                // Reads only the first processor instance; returns null when none is enumerated.
                strCpu = myObject.Properties["Processorid"].Value.ToString();
                myObject.Dispose();
                break;
            }
            myCpuConnection.Dispose();
            myCpu.Dispose();
            return strCpu;
        }

        public string GetDiskVolumeSerialNumber()//获取硬盘卷标号
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            mc.Dispose();
            // Reads the volume serial of drive C: directly by WMI object path.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            disk.Get();
            string serial = disk.GetPropertyValue("VolumeSerialNumber").ToString();
            disk.Dispose();
            return serial;
        }
    }
}
