/*
 * Manages Excel uploads of check results into t_check_info. The template dropdown lists the
 * distinct types in t_info. Downloading writes a tab-separated header line, seven fixed columns
 * followed by the template's item names, as an .xls attachment. Uploading saves the file under
 * upfile with a timestamp prefix, reads Sheet1 through the Jet OLE DB provider, requires the
 * column count to equal the item count plus seven, then inserts each row with parameters and
 * reports how many rows succeeded. The grid lists the .xls files in upfile, pages them with
 * Session keys shared with other pages, and deletes the selected file when the Pager sends "del".
 */
namespace health.aspx
{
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

    public class upload : pagebase
    {
        /// <summary>
        /// Shared SQL text, reused by the download and upload handlers.
        /// </summary>
        private string sql = "";     // 声明并初始化Sql命令字符串

        csqlcon con = new csqlcon(); // 数据库连接实例

        protected Label Label1;
        protected HtmlForm form1;
        protected Label Label8;
        protected DropDownList ddl_type;
        protected Button btn_download;
        protected Label Label6;
        protected Label Label3;
        protected HtmlInputFile fileup;
        protected CheckBox ck;
        protected Label Label4;
        protected Label Label5;
        protected TextBox tb_hs;
        protected Label Label11;
        protected TextBox tb_ls;
        protected Button btn_upload;
        protected Label Label9;
        protected GridView gdv;
        protected modules.Pager Pager1;
        protected HtmlInputHidden hd;
        protected Label Label2;

        /// <summary>
        /// Same Session keys and defaults as the person list page, so page size and index carry
        /// over between them.
        /// </summary>
        public string rownum
        {
            get 
            { 
                object str = Session["page"];
                if (str == null)
                    return "10";
                else
                    return (string)str;
            }
            set
            {
                Session["page"] = value;
            }
        }

        public int currentPage
        {
            get
            {
                object str = Session["CurrentPageIndex"];
                if (str == null)
                    return 1;
                else
                    return (int)str;
            }
            set
            {
                Session["CurrentPageIndex"] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden on every request, and the navigation handler is attached on every request,
            // because wiring is not kept across postbacks.
            Pager1.btn_add.Visible = false;
            Pager1.btn_modify.Visible = false;
            Pager1.NavigationClick += new EventHandler(this.Pager1_NavigationClick);

            if (!this.Page.IsPostBack)
            {
                ini_type();
            }

            // Binds on every request, postbacks included; handlers that change files bind again
            // afterwards.
            databind();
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

        private void ini_type()
        {
            // Each distinct template type becomes one choice.
            string sql = "select distinct type from t_info ";
            DataView dv = con.getdataview(sql, "a");

            ddl_type.DataSource = dv;
            ddl_type.DataTextField = "type";
            ddl_type.DataValueField = "type";
            ddl_type.DataBind();

            // The leading entry has value "", which both handlers treat as no template chosen.
            ddl_type.Items.Insert(0, new ListItem("=选择模版=", ""));
        }

        private void databind()
        {
            // The upfile folder is resolved relative to this page, two levels up.
            DirectoryInfo Dir = new DirectoryInfo(Server.MapPath("../../upfile/"));

            gdv.DataSource = Dir.GetFiles("*.xls");
            // The count comes from a second directory scan, taken right after the first.
            Pager1.RecordCount = Dir.GetFiles("*.xls").Length;
            Pager1.SetPageGridView(gdv);
            gdv.DataBind();
        }

        private void Pager1_NavigationClick(object sender, System.EventArgs e)
        {
            // "del" from the Pager means delete; hd holds the value the client OnRowClick script
            // stored for the selected row.
            if (Pager1.msg == "del") 
            {
                // GetFileName drops any directory part, so only a name inside upfile is used;
                // "x/a.xls" becomes "a.xls".
                string filename = Path.GetFileName(hd.Value);
                if (filename == "")
                {
                    ShowMessage("请选择一条记录!");
                }
                else
                {
                    string filepath = Server.MapPath("../../upfile/" + filename);
                    // A file that is already gone is skipped without a message, then the grid is
                    // rebound and the selection cleared.
                    if (File.Exists(filepath))
                    {
                        try
                        {
                            File.Delete(filepath);
                        }
                        catch
                        {
                            ShowMessage("文件删除权限不够,请设置bak目录的完全访问权限!");
                            return;
                        }
                    }
                    databind();
                    hd.Value = "";
                }
            }
            else
            {
                // Any other Pager action is paging: stores size and index in Session, then
                // rebinds.
                rownum = Pager1.listRowNum.SelectedValue;
                currentPage = int.Parse(Pager1.ddl_page.SelectedValue);
                Pager1.PageSize = int.Parse(rownum);
                Pager1.CurrentPageIndex = currentPage;
                databind();
            }

        }

        public string getpath(object file)
        {
            // Builds a link to xmfjxz.aspx with the file name URL-encoded under ../upfile/.
            return "../xmfjxz.aspx?file=../upfile/" + HttpUtility.UrlEncode(System.Convert.ToString(file));
        }

      

        protected void btn_download_Click(object sender, EventArgs e)
        {
            //模板选择
            if (ddl_type.SelectedValue == "")
            {
                ShowMessage("请选择模板!");
            }
            else
            {

                // Items are ordered by sort_id here and in the upload handler, so the downloaded
                // headers line up with the insert column order.
                sql = "select * from t_info where  type='" + ddl_type.SelectedValue.Replace("'", "''") + "' order by sort_id";
                DataTable dtable = con.getdatatable(sql, "a");
                int item_count = dtable.Rows.Count;

                string sql_t ="";

                if (item_count > 0)
                {
                    for (int i = 0; i < item_count; i++)
                    {
                        sql_t = sql_t + dtable.Rows[i]["item_name"].ToString() + "\t";
                    }
                }

                //上传模版直接定义
                sql = "工号(必输)\t姓名\t体检日期(必输)\t检查种类(必输)\t报告日期\t送检医生\t结论\t" + sql_t;

                HttpResponse response = this.Page.Response;

                // The body is plain tab-separated text labeled as Excel; response.End stops the
                // page, so nothing else is rendered.
                response.ClearHeaders();
                response.AppendHeader("Content-Disposition", "attachment;filename=Sheet1.xls");
                response.ContentType = "application/ms-excel";
                response.Write(sql);
                response.End();


            }
        }

        

        



        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            //信息ID
            e.Row.Cells[1].Visible = false;

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Numbers rows across pages: on page 2 with size 10, the first row (RowIndex 0)
                // shows 11.
                int rowNumber = e.Row.RowIndex + 1 + (Pager1.CurrentPageIndex - 1) * Pager1.PageSize;
                e.Row.Cells[0].Text = rowNumber.ToString();
                string id = e.Row.Cells[1].Text.Trim();
                // Cell 1's text becomes the value OnRowClick receives; the delete handler reads it
                // back from hd as a file name.
                e.Row.Attributes.Add("onclick", "OnRowClick('gdv','hd','" + id + "')");
                
            }
        }

        protected void btn_upload_Click(object sender, EventArgs e)
        {
            //模板类型
            string templet_type = ddl_type.SelectedValue ;

            //文件名网站地址
            string filenamepath = "";

            //模版单元格区域
            string cell = System.Text.RegularExpressions.Regex.Replace(tb_ls.Text + tb_hs.Text, "[^A-Za-z0-9]", "");

            if (templet_type =="" ) 
            {
                ShowMessage("先选择模版类型!");
            }
            else
            {
                if (fileup.Value == "")
                {
                    ShowMessage("请选择上传文件!");
                    return;
                }
                //针对当前上传文件生成新文件名，避免重名文件覆盖(日期加文件名)
                try
                {
                    //原文件名
                    string oldfilename = fileup.PostedFile.FileName;

                    //取原文件名中.右边的
                    oldfilename = Path.GetFileName(oldfilename);
                    // The comparison is case-sensitive, so ".XLS" is rejected.
                    string fileext = Path.GetExtension(oldfilename);

                    if (fileext != ".xls")
                    {
                        ShowMessage("上传文件扩展名必须是xls!");
                        return;
                    }
                    //构造新文件名
                    string date = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                    string filename = date + oldfilename;

                    //文件上传的绝对路径（也就是文件的物理（硬盘）路径）
                    filenamepath = Server.MapPath("../../upfile/") + filename;
                    try
                    {
                        //创建目标文件，并把页面控件上传的文件流拷贝到目标文件中
                        fileup.PostedFile.SaveAs(filenamepath);
                    }
                    catch (Exception myex)
                    {
                        ShowMessage("上传文件失败，请修改upfile目录的完全访问权限!");
                        return;
                    }
                    //建立Excel对象，操作Excel文件
                    string connStr = "Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source = '" + filenamepath.Replace("'", "''") +
                        "';Extended Properties='Excel 8.0;HDR=Yes;IMEX=1;'";

                    OleDbConnection conn = new OleDbConnection(connStr);
                    // With a cell given, only Sheet1 from A1 to that cell is read; otherwise the
                    // whole sheet. The sheet must be named Sheet1.
                    if (cell != "")
                        sql = "select * from [Sheet1$a1:" + cell + "]";
                    else
                        sql = "select * from [Sheet1$]";

                    OleDbDataAdapter odda = new OleDbDataAdapter(sql, conn);
                    DataSet ds = new DataSet();
                    try
                    {
                        odda.Fill(ds);
                    }
                    catch (Exception myex)
                    {
                        ShowMessage("上传文件格式错误，请检查Excel工作表名称或有效数据区域!");
                        return;
                    }
                    // A sheet with no data rows inserts nothing and only refreshes the file list.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        string insq_s = "";

                        //数据连接
                        SqlConnection sqlconn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConn"]);
                        sqlconn.Open();
                        SqlCommand mycmd = null;

                        string readdt = "";

                        int icount=ds.Tables[0].Columns.Count ;
                        int rowcount = ds.Tables[0].Rows.Count;

                        try
                        {
                            int reco=0;    //正确上传行数
                            int reco_err=0; //错误上传行数
                            string err_row="";
                            string vspan = "";

                            sql = "select * from t_info where  type='" + ddl_type.SelectedValue.Replace("'", "''") + "' order by sort_id";
                            DataSet dset = con.getdataset(sql);

                            int item_count = dset.Tables[0].Rows.Count;
                            string item = "";

                            if (item_count > 0)
                            {
                                for (int i = 0; i < item_count; i++)
                                {
                                    // Item column names are bracketed with any ] doubled, so "a]b"
                                    // becomes "[a]]b]".
                                    item = item + ",[" + dset.Tables[0].Rows[i]["item"].ToString().Replace("]", "]]") + "]";
                                }
                            }

                            //上传表列数不匹配
                            if (item_count + 7 != icount)
                            {
                                vspan = "模板列数为: " + (item_count + 7) + " ,上传表列数为: " + icount + " ,上传表列数与定义不一致,请检查!";
                                ShowMessage(vspan);
                                sqlconn.Close();
                                sqlconn.Dispose();
                                return;
                            }

                            for (int i = 0; i < rowcount; i++)
                            {
                                // The insert lists 6 fixed columns plus the items. Sheet column 0
                                // is the user id, 1 the name (skipped), 2 the check date, 3 the
                                // check type (replaced), 4 to 6 the report date, doctor and
                                // result, and 7 onward the items, so icount−1 values fill items+6
                                // columns.
                                insq_s = " insert into t_check_info(user_id,check_date,check_type,report_date,doctor,result" + 
                                    item + ") values (";
                                mycmd = new SqlCommand();

                                for (int j = 0; j < icount; j++)
                                {
                                    readdt = ds.Tables[0].Rows[i].ItemArray[j].ToString();
                                    readdt = readdt.Trim();

                                    //第一个字段
                                    if (j == 0)
                                    {
                                        // Empty cells become SQL null rather than empty strings.
                                        if ((readdt == "") || (readdt == null))
                                            insq_s = insq_s + "null";
                                        else
                                        {
                                            insq_s = insq_s + "@p0";
                                            mycmd.Parameters.AddWithValue("@p0", readdt);
                                        }
                                        continue;
                                    }

                                    // The name column is not stored.
                                    if (j == 1)
                                    {
                                        continue;
                                    }

                                    // The check type always comes from the selected template,
                                    // whatever the cell holds.
                                    if (j == 3)
                                    {
                                        insq_s = insq_s + ",@p3";
                                        mycmd.Parameters.AddWithValue("@p3", ddl_type.SelectedValue);
                                        continue;
                                    }

 
                                    if ((readdt == "") || (readdt == null))
                                        insq_s = insq_s + ",null";
                                    else
                                    {
                                        // Parameters are named by column index, such as @p2 or
                                        // @p7; a new command per row keeps the names unique.
                                        insq_s = insq_s + ",@p" + j;
                                        mycmd.Parameters.AddWithValue("@p" + j, readdt);
                                    }


                                }
                                insq_s = insq_s + ")";
                                // reco counts attempted data rows from 1, so a failure on the
                                // third data row adds ",3" to err_row.
                                reco++;
                                try
                                {
                                    mycmd.CommandText = insq_s;
                                    mycmd.Connection = sqlconn;
                                    // Each row is inserted on its own; a failing row is counted
                                    // and the loop goes on, with no transaction around the batch.
                                    mycmd.ExecuteNonQuery();

                                }
                                catch
                                {
                                    reco_err++;
                                    err_row = err_row + "," + reco.ToString();
                                }
                                
                            }

                            // Three outcomes: all rows succeeded, all failed, or a mixed count
                            // listing the failing row numbers.
                            if (reco_err == 0)
                                vspan = "数据成功上传" + reco + "条,成功率为100%！";
                            else
                            {
                                if (reco == reco_err)
                                    vspan = "全部数据导入失败，请检查模板数据或联系管理员！";
                                else
                                    vspan = "数据成功上传" + (reco - reco_err) + "条,有" + reco_err + "条失败！分别在第" + err_row + "行,请整理出失败的数据重新导入！";
                            }
                            ShowMessage(vspan);
                        }
                        catch (Exception myex)
                        {
                            // Errors outside the per-row insert, such as the template query, land
                            // here; the detail goes to Label2.
                            ShowMessage("上传失败，请检验Execl文件是否正确或数据是否正确！");
                            Label2.Text = "错误信息：" + myex.Message;
                            return;
                        }
                        finally
                        {
                            // Runs on every exit from the try, including the early return after a
                            // column-count mismatch.
                            sqlconn.Close();
                            sqlconn.Dispose();
                        }
                    }
                    // Refreshes the list so the newly saved file shows up.
                    databind();
                }
                catch (Exception e1)
                {
                    // Anything not caught above, such as a locked or unreadable file, shows a
                    // general message with the detail on Label2.
                    ShowMessage("Excel文件格式不正确或Excel文件占用,请检查!");
                    Label2.Text = "错误信息：" + e1.Message;
                }

            }

        }
    }
}
