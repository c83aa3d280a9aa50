/*
 * Shows the department hierarchy from t_system_department as a tree and handles adding, modifying
 * and deleting departments. On the first request BuildTree builds the tree recursively, storing
 * each department ID in NodeData and linking each node to person_grid.aspx. Add and modify only
 * fill url with a department_edit.aspx address carrying the selected ID. Delete gathers that ID
 * and every descendant's ID into sid through allid, then deletes them together with their users
 * and check records in one batch. Outcomes reach the page as script text in msg.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls;

namespace health.aspx.dangan
{
	/// <summary>
	/// department 的摘要说明。
	/// </summary>
	public class department : pagebase
	{
		#region 页面参数
		public string msg;//页面信息
		/// <summary>
		/// Kept in ViewState and read as "" when unset. btnDelete_Click clears it and allid appends
		/// to it, so between those calls it holds the comma-separated list of IDs to delete.
		/// </summary>
		public string sid
        {
            get
            {
                object b = ViewState["sid"];
                if (b == null) return "";
                else return (string)b;
            }
            set
            {
                ViewState["sid"] = value;
            }
        }
		public string url;//打开的地址		
		#endregion

		csqlcon con = new csqlcon();
		private string sql = string.Empty;

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Button btnModify;
		protected System.Web.UI.WebControls.Button btnDelete;		
		protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;
		protected Microsoft.Web.UI.WebControls.TreeView tvDept;


        #region 页面加载，载入数据
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                tvDept.Nodes.Clear();
                // Parent 0 marks the roots, and the tree is built only on the first request.
                BuildTree(0, null);
                btnDelete.Attributes.Add("onClick", "javascript:return confirm('操作会同时删除子部门和此部门人员,且不可恢复。确定要删除吗？');");
            }
        }
        #endregion

        #region 递归载入节点信息
        private void BuildTree(int intFather, Microsoft.Web.UI.WebControls.TreeNode pNode)
        {
            //构建Where条件语句
            string strNodesWhere = "parent_id = " + intFather.ToString();

            //构建Order By条件语句
            string strNodesOrderBy = "sort_id";

            //调用数据库连接			
            string sqlstr = "select * from t_system_department";
            // Each call reloads the whole table and filters it in memory, so a tree of n
            // departments runs n+1 queries: one for the roots and one per node.
            DataSet ds = con.getdataset(sqlstr);
            // DataTable.Select keeps the rows of this parent and orders them by sort_id, so
            // siblings appear in sort_id order.
            DataRow[] rows = ds.Tables[0].Select(strNodesWhere, strNodesOrderBy);

            //遍历数据集			
            foreach (DataRow row in rows)
            {
                //初始化新加节点
                Microsoft.Web.UI.WebControls.TreeNode newNode = new Microsoft.Web.UI.WebControls.TreeNode();
                newNode.Text = row["dept_Name"].ToString();
                newNode.NodeData = row["ID"].ToString();

                //判断是父节点还是子节点
                if (pNode == null)
                {
                    tvDept.Nodes.Add(newNode);
                    newNode.Expanded = true;
                }
                else
                {
                    pNode.Nodes.Add(newNode);
                    newNode.Expanded = false;
                }

                //链接路径
                newNode.NavigateUrl = "person_grid.aspx?deptid=" + row["ID"].ToString() + "&deptname=" + row["dept_Name"].ToString();

                //递归
                BuildTree(int.Parse(row["ID"].ToString()), newNode);
            }      
        }
        #endregion

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //CODEGEN:该调用是ASP.NET Web窗体设计器所必需的。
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

        #region 添加
        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            string sid = "";
            // With nothing selected, 0 is passed as the id, the same parent value BuildTree uses
            // for roots.
            if (tvDept.SelectedNodeIndex == "") sid = "0";
            else sid = tvDept.GetNodeFromIndex(tvDept.SelectedNodeIndex).NodeData;
            Session["title"]="部门信息";
            url = "../showModal.aspx?url=dangan/department_edit.aspx?action=add~id=" + sid+"~title=部门信息";
        }
        #endregion
		#region 删除节点
		/// <summary>
		/// Depth-first walk that appends every descendant ID to sid. For A with child B and
		/// grandchild C, allid(A) makes sid "B,C". The selected ID itself is added by the caller.
		/// </summary>
		private void allid(string id)
		{
			string sql="select * from t_system_department where parent_id="+id;
			DataSet ds=con.getdataset(sql);
			for(int i=0;i<ds.Tables[0].Rows.Count;i++)
			{
				string idtemp=ds.Tables[0].Rows[i]["id"].ToString();
				if(sid=="")
				{
					sid=idtemp;
				}
				else
				{
					sid=sid+","+idtemp;
				}
				allid(idtemp);
			}
		}
        protected void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (tvDept.SelectedNodeIndex == string.Empty)
            {
                msg = "alert('请选择一个部门！')";
                return;
            }

            string id = tvDept.GetNodeFromIndex(tvDept.SelectedNodeIndex).NodeData;

            try
            {
                // Cleared first because sid lives in ViewState and would otherwise still hold a
                // list from an earlier request.
                sid = "";
                allid(id);
                if (sid == "")
                {
                    sid = id;
                }
                else
                {
                    sid = sid + "," + id;
                }
                // Three statements run in one batch: the departments, then the check records of
                // their users, then the users. Both user conditions skip the admin user. Check
                // records go first because they are found through t_system_user.
                sql = "delete from t_system_department where id in (" + sid + ") " 
                    + " delete from t_check_info where user_id in (select user_id from t_system_user where user_id<>'admin' and dept_id in (" + sid + ")) " 
                    + " delete from t_system_user where user_id<>'admin' and dept_id in (" + sid + ") ";
                con.executesql(sql);
                // On success the script reloads this page and points the parent's person frame
                // back to person_grid.aspx.
                msg = "alert('删除成功!');window.location=window.location.href;window.parent.person.location.href='person_grid.aspx';";
            }
            catch
            {
                msg = "alert('删除失败!')";
            }
        }
        #endregion
        #region 修改
        protected void btnModify_Click(object sender, System.EventArgs e)
        {
            if (tvDept.SelectedNodeIndex == string.Empty)
            {
                msg = "alert('请选择一个部门！')";
                return;
            }
            string sid = tvDept.GetNodeFromIndex(tvDept.SelectedNodeIndex).NodeData;
            url = "../showModal.aspx?url=dangan/department_edit.aspx?action=modi~id=" + sid + "~title=部门信息";
        }
        #endregion

    }
}
