/*
 * Builds the navigation menu tree for the signed-in user on first load. When a user id is present
 * it reads name and sex from session and turns sex into an honorific. It then calls the base-class
 * getRole, which fills rose_id, before getmenu, which turns those roles plus the user's own rights
 * into a comma-separated menuId list. BuildTree then reads t_system_menu and adds nodes level by
 * level. Top-level menus are shown unfiltered, and deeper levels are limited to menuId. That order
 * matters: getmenu reads rose_id, and BuildTree reads menuId.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI.HtmlControls;
using health;
using Microsoft.Web.UI.WebControls;
namespace health
{
    /// <summary>
    /// list1 的摘要说明。
    /// </summary>
    public class list1 : pagebase
    {
        public string s_name = "";
        public string s_sex = "";
        /// <summary>
        /// Comma-separated menu ids the user may query, built by getmenu and read by BuildTree; "0"
        /// when there are none.
        /// </summary>
        public string menuId = "";
        private csqlcon con = new csqlcon();
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected TreeView tvmenu;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            if (!IsPostBack)
            {
                if (per.Userid != null && per.Userid != "")
                {
                    // Both session values must exist here, or ToString on null throws.
                    s_sex = Session["sex"].ToString();
                    s_name = Session["username"].ToString();
                    // Only the exact male value maps to 先生; every other value, including empty,
                    // becomes 女士.
                    if (s_sex == "男")
                    {
                        s_sex = "先生";
                    }
                    else
                    {
                        s_sex = "女士";
                    }
                    getRole(per.Userid);
                }
                // Runs even without a user id; rose_id is then empty and only the user-rights
                // query can add ids.
                getmenu();
                tvmenu.Nodes.Clear();
                BuildTree(0, null);
            }
        }

        private void getmenu()
        {
            // The local copy lets the "''" substitution below leave the inherited rose_id field
            // unchanged.
            string rose_id = this.rose_id;
            if (rose_id == "" || rose_id == null)
            {
                // Keeps the IN clause syntactically complete when no roles were found.
                rose_id = "''";
            }
            // rose_id is inserted unquoted, e.g. roles 2 and 5 give "role_id in (2,5)".
            string getmenuid = "select menu_id from t_system_role_right where role_id in (" + rose_id + ") and if_query=1";//查询当前角色下有查询权限的菜单ID
            System.Data.DataSet tmpDs = con.getdataset(getmenuid);
            for (int i = 0; i < tmpDs.Tables[0].Rows.Count; i++)
            {
                // Ids from both queries append with a trailing comma, so "3,7," plus user id 7
                // gives "3,7,7,", trimmed later to "3,7,7"; duplicates are harmless inside IN.
                menuId = menuId + tmpDs.Tables[0].Rows[i]["menu_id"].ToString() + ",";
            }

            getmenuid = "select menu_id from t_system_user_right where user_id='" + SqlText(per.Userid) + "' and if_query=1";//查询当前用户下个性化权限菜单id
            tmpDs = con.getdataset(getmenuid);
            for (int i = 0; i < tmpDs.Tables[0].Rows.Count; i++)
            {
                menuId = menuId + tmpDs.Tables[0].Rows[i]["menu_id"].ToString() + ",";
            }
            // Drops the trailing comma; with no rights at all, id 0 matches no menu.
            if (menuId != "")
                menuId = menuId.Substring(0, menuId.LastIndexOf(','));
            else
                menuId = "0";
        }

        /// <summary>
        /// 在TreeView中显示菜单树
        /// </summary>
        /// <param name="intFather">父节点编号，根节点为0</param>
        /// <param name="pNode">父树型节点对象</param>
        private void BuildTree(int intFather, TreeNode pNode)
        {
            string strSelect;  //Select子句
            string strSort;  //Sort子句
            // Each recursive call re-reads the whole menu table and filters it in memory with
            // DataTable.Select, so there is one query per node visited plus one per leaf.
            string cmdtext;
            System.Data.DataSet tempDs;
            //用于存放查询结果的DataRow数组
            System.Data.DataRow[] drs;
            //判断取值范围
            if (intFather == 0)
                //如果是根节点设置显示部门其他条件
                strSelect = "parent_id = " + intFather.ToString();
            else
                strSelect = "id in ("+menuId+") and parent_id = " + intFather.ToString();//显示指定条件内的菜单
            //设置排序规则
            strSort = "sort_id";
            //设置查询语句
            cmdtext = "select * from t_system_menu ";
            //执行查询，取得DataSet对象
            tempDs = con.getdataset(cmdtext);

            //从DataSet对象中取得Row数组
            drs = tempDs.Tables[0].Select(strSelect, strSort);
            //循环创建树型节点
            string cur_id = "";
            string urllink = "";
            foreach (DataRow ddr in drs)
            {
                //创建树型节点
                TreeNode tmpNode = new TreeNode();
                //取得信息类型表的信息显示为树型节点的文本
                tmpNode.Text = ddr["menu_name"].ToString();
                // The id serves both as node data and as the menuId query parameter on the link.
                cur_id = ddr["id"].ToString();
                //设置数据类型表当前记录值
                tmpNode.NodeData = cur_id;
                //判断父节点是否空白
                if (pNode == null)
                {
                    // Only top-level nodes start expanded; children start collapsed.
                    tvmenu.Nodes.Add(tmpNode);
                    tmpNode.Expanded = true;
                }
                else
                {
                    pNode.Nodes.Add(tmpNode);
                    tmpNode.Expanded = false;
                }
                if (intFather == 0)
                {
                    // Only nodes built at the top level get the folder icon.
                    tmpNode.ImageUrl = "../Image/019.GIF";
                }
                else
                {
                    tmpNode.ImageUrl = "";
                }

                // A non-empty url gets the node id appended, e.g. "a.aspx" with id 12 becomes
                // "a.aspx?menuId=12".
                urllink = ddr["url"].ToString();
                if (urllink == "" || urllink == null)
                    tmpNode.NavigateUrl = "";
                else
                    tmpNode.NavigateUrl = ddr["url"].ToString() + "?menuId=" + cur_id;
                //递归显示子目录树
                BuildTree(int.Parse(ddr["id"].ToString()), tmpNode);
            }
        }
    }
}
