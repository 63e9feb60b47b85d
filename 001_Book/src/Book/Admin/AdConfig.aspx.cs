/*
 * Edits an advertisement text file and the isusead application setting on one admin page. The
 * first request loads the file into txt_ad and the setting into the usead checkbox. InitPage then
 * shows pnl only when that box is checked, and the checkbox's change handler keeps pnl in step
 * afterwards. Saving with Button1 writes the text and the flag back, then reads them again so the
 * form shows what was stored.
 */
using System;

using DotnetControl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;

namespace Book.Admin
{
    public class AdConfig : System.Web.UI.Page
    {
        protected CheckBox usead;
        protected Panel pnl;
        protected TextBox txt_ad;
        protected Button Button1;
        protected Button Button3;

        /// <summary>
        /// File that Update overwrites, taken from BookConst.Adpath when the page object is
        /// created.
        /// </summary>
        public string xmlpath = BookConst.Adpath;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Values are loaded only on the first request, because on postback the controls keep
            // their values from view state. Re-reading here would overwrite the user's edits
            // before Button1_Click runs.
            if (!Page.IsPostBack)
            {
                Read();
                InitPage();
            }

        }

        protected void usead_CheckedChanged(object sender, EventArgs e)
        {
            if (usead.Checked)
            {
                pnl.Visible = true;
            }
            else
            {
                pnl.Visible = false;
            }
        }

        public void Read()
        {
            System.IO.FileStream myFileStream = new System.IO.FileStream(System.Web.HttpContext.Current.Server.MapPath("~/app_data/ad.xml"), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read);
            System.IO.StreamReader myStreamReader = new System.IO.StreamReader(myFileStream); txt_ad.Text = myStreamReader.ReadToEnd();
            myStreamReader.Dispose();

            // Only the exact string "1" checks the box; any other value clears it.
            if (WebConfigurationManager.AppSettings["isusead"].ToString() == "1")
            {
                usead.Checked = true;
            }
            else
            {
                usead.Checked = false;
            }
        }

        public void InitPage()
        {
            if (usead.Checked)
            {
                pnl.Visible = true;
            }
            else
            {
                pnl.Visible = false;
            }
        }

        //更新
        protected void Update()
        {
            System.IO.StreamWriter sw = new System.IO.StreamWriter(Server.MapPath(xmlpath), false); //第二个值是false是覆盖式的写入，true是把新信息添加到尾部
            // Leading whitespace is trimmed before writing, while trailing whitespace is kept.
            sw.Write(txt_ad.Text.TrimStart()); //将服务器的变量写入文本文件
            sw.Close(); //关闭文本文件

            // The flag is stored through Helper.UpdateWebconfig as "1" or "0", which is the value
            // Read compares against.
            if (usead.Checked)
            {
                Helper.UpdateWebconfig("isusead", "1");
            }
            else
            {
                Helper.UpdateWebconfig("isusead", "0");
            }
        }

        protected void ad_Click(object sender, EventArgs e)
        {
            // Shows a message and ends; nothing is saved.
            Helper.Result(this.Page, "无法使用"); return;
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Update();
            // Re-reading refreshes txt_ad and usead from storage right after the write.
            Read();
            Helper.Result(this.Page, "操作成功");
        }
    }
}
