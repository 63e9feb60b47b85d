/*
 * Runs one job when the form loads: it calls MOService.WriteCalendarToDb, sends the text of any
 * exception to WriteLog, and then closes the form whether or not the call threw. The window has no
 * controls and closes as part of its own Load handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Sylarex.Book;

namespace ScanBook
{
    /// <summary>
    /// Form1 的摘要说明。
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Form1()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void Form1_Load(object sender, System.EventArgs e)
        {
            try
            {
                MOService.WriteCalendarToDb();
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString());
            }
            finally
            {
                // Closing in finally covers both the success path and the failure path, so the
                // form closes once the job has run either way.
                base.Close();
            }
        }
        #region WriteLog
        /// <summary>
        /// Appends a block to errorlog.txt: a line of stars, the current local time, the message,
        /// and another line of stars. The file name is relative, so it resolves against the
        /// process's working directory. Any exception from opening or writing is caught and
        /// dropped, so a logging failure never escapes the Load handler.
        /// </summary>
        public static void WriteLog(string msg)
        {
            try
            {
                // FileMode.Append creates the file if it does not exist and writes after any
                // existing content.
                FileStream fs = new FileStream("errorlog.txt", FileMode.Append);
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine("****************************************************************");
                sw.WriteLine("日期:" + DateTime.Now);
                sw.WriteLine("错误日志：" + msg);
                sw.WriteLine("****************************************************************");
                sw.Close();
            }
            catch
            {
            }
            return;
        }
        #endregion
    }
}
