/*
 * Pop-up image uploader. Button1 checks that the posted file decodes as an image and saves it
 * under ~/uploads/ with a timestamp-plus-GUID name. It records the app-relative path in the logos
 * table, writes the path into the opener-window element whose id is lbl_rt's text, and closes
 * itself. GetImageExtension picks the saved extension and returns null for anything System.Drawing
 * cannot decode, in which case nothing is saved.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;


namespace Book.Book
{
    public partial class Upload : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbl_rt;
        protected FileUpload f;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Without a file the click does nothing: no message, no insert and no script.
            if (this.f.HasFile)
            {
                string fileExt = GetImageExtension(this.f.PostedFile);
                if (fileExt == null)
                {
                    Helper.Result(this, "请上传图片文件");
                    return;
                }
                // For example, the yyyyMMddHHmmss digits plus 32 hex digits plus .png keep names
                // distinct even within one second.
                string newFileName = DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N") + fileExt;
                string savePath = "~/uploads/";
                // The physical folder is created on first use so that SaveAs has somewhere to
                // write.
                string sleft = System.Web.HttpContext.Current.Server.MapPath(savePath);
                if (!Directory.Exists(sleft))
                {
                    Directory.CreateDirectory(sleft);
                }

                this.f.SaveAs(sleft + newFileName);
                // Only the app-relative path is stored and handed to the opener, never the
                // physical path.
                string path = savePath + newFileName;
                SqlParameter[] paras = { new SqlParameter("@logopath", path) };
                DBHelper.Instance.ExeNonquery("insert into logos(logopath) values(@logopath) ", paras);
                // The script runs as the page loads in the pop-up and fills the opener's field by
                // the id held in lbl_rt before closing the window.
                this.Page.RegisterClientScriptBlock("ok", "<script>window.opener.document.getElementById('" + lbl_rt.Text + "').value='" + path + "'; window.close();</script>");
            }
        }

        /// <summary>
        /// Returns the client extension when the detected format's decoder lists it, the decoder's
        /// first extension in lower case otherwise, and null when the bytes are not an image.
        /// </summary>
        private static string GetImageExtension(HttpPostedFile file)
        {
            string clientExt = System.IO.Path.GetExtension(file.FileName);
            try
            {
                file.InputStream.Position = 0;
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(file.InputStream))
                {
                    foreach (System.Drawing.Imaging.ImageCodecInfo codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
                    {
                        if (codec.FormatID != img.RawFormat.Guid) continue;
                        string[] exts = codec.FilenameExtension.Split(';');
                        foreach (string ext in exts)
                        {
                            // Comparison ignores case, so .JPG from the client matches the
                            // decoder's *.JPG after the asterisk is trimmed.
                            if (string.Equals(ext.TrimStart('*'), clientExt, StringComparison.OrdinalIgnoreCase)) return clientExt;
                        }
                        return exts[0].TrimStart('*').ToLowerInvariant();
                    }
                }
            }
            catch (ArgumentException) { }
            finally
            {
                // Resets the position on success and on failure, so any later read of the stream
                // starts at the beginning.
                file.InputStream.Position = 0;
            }
            return null;
        }
    }
}
