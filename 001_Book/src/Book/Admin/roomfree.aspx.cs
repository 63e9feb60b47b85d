/*
 * Lets an administrator choose a room category and set its flash value, either to the path of a
 * newly uploaded image or to the text typed in the box. On first load the drop-down is filled with
 * categories of type room, ordered by orderid, and the first row's flash value fills both the text
 * box and the preview link. Changing the selection reloads that room's flash value by id. The
 * upload button then writes either the saved file's app-relative path or the typed text back to
 * the same row. GetImageExtension decides whether the posted bytes are an image and which
 * extension the stored file gets.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Book.BLL;
namespace Book.Admin
{
    public partial class Roomfree : System.Web.UI.Page
    {
        protected DropDownList dl_room;
        protected TextBox txt_flash;
        protected HyperLink hl_prev;
        protected FileUpload f;
        protected Button btn_upload;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The list is filled only on the first request, so a postback keeps the user's
            // selection instead of resetting it.
            if (!this.IsPostBack)
            {
               DataSet ds= CategoryHelper.GetCategoryBycattype("room");
               this.dl_room.DataSource = ds;
               dl_room.DataValueField = "id"; dl_room.DataTextField = "catname"; dl_room.DataBind();
               if (ds.Tables[0].Rows.Count > 0)
               {
                   // Chained assignment: the first room's flash value goes into the text box, and
                   // the same string becomes the preview link's URL; the selection-changed handler
                   // below updates only the text box.
                   this.hl_prev.NavigateUrl = this.txt_flash.Text = ds.Tables[0].Rows[0]["flash"].ToString();
               }
            }
        }

        protected void dl_room_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataSet ds = DBHelper.Instance.ExeDataSet(" select * from book_categories where id=@id", new SqlParameter[] { new SqlParameter("@id", this.dl_room.SelectedItem.Value) });
             // Takes row 0 without checking the count, so it assumes the selected id exists in
             // book_categories.
             this.txt_flash.Text = ds.Tables[0].Rows[0]["flash"].ToString();
        }

        protected void btn_upload_Click(object sender, EventArgs e)
        {
            // A file in the picker takes the upload path; an empty picker falls through to saving
            // the typed text.
            if (this.f.HasFile)
            {
                string fileExt = GetImageExtension(this.f.PostedFile);
                // Null means System.Drawing could not decode the bytes as an image, so nothing is
                // saved or written to the table.
                if (fileExt == null)
                {
                    Helper.Result(this, "请上传图片文件");
                    return;
                }
                // The name is the local time as yyyyMMddHHmmss, then 32 hex digits of a GUID, then
                // the detected extension, so two uploads in the same second still get distinct
                // names.
                string newFileName = DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N") + fileExt;
                string savePath = "~/uploads/";
                string sleft = System.Web.HttpContext.Current.Server.MapPath(savePath);
                if (!Directory.Exists(sleft))
                {
                    Directory.CreateDirectory(sleft);
                }

                // The value stored and shown is the app-relative ~/uploads/ path, not the physical
                // path used for saving.
                string path = savePath + newFileName;
                this.f.SaveAs(sleft + newFileName);
                this.txt_flash.Text = path;
                SqlParameter[] paras = { new SqlParameter("@flash", path), new SqlParameter("@id", this.dl_room.SelectedItem.Value) };
                DBHelper.Instance.ExeNonquery("update  book_categories set  flash=@flash where id=@id", paras);
                Helper.Result(this, "上传成功");
            }
            else
            {
                // With no file posted, whatever is in the text box, including an empty string,
                // becomes the flash value for the selected room.
                SqlParameter[] paras = { new SqlParameter("@flash", this.txt_flash.Text), new SqlParameter("@id", this.dl_room.SelectedItem.Value) };
                DBHelper.Instance.ExeNonquery("update  book_categories set  flash=@flash where id=@id", paras);
                Helper.Result(this, "操作成功");
            }
        }

        /// <summary>
        /// Returns the extension to save under, or null when the stream is not a decodable image.
        /// The client's own extension is kept only when the matching decoder lists it; otherwise
        /// the decoder's first listed extension is used, in lower case.
        /// </summary>
        private static string GetImageExtension(HttpPostedFile file)
        {
            string clientExt = System.IO.Path.GetExtension(file.FileName);
            try
            {
                // Rewinds first because earlier code may already have read the stream.
                file.InputStream.Position = 0;
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(file.InputStream))
                {
                    foreach (System.Drawing.Imaging.ImageCodecInfo codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
                    {
                        // RawFormat.Guid names the decoded format, so only the decoder with the
                        // same FormatID is considered.
                        if (codec.FormatID != img.RawFormat.Guid) continue;
                        string[] exts = codec.FilenameExtension.Split(';');
                        foreach (string ext in exts)
                        {
                            // FilenameExtension is a semicolon list such as
                            // *.JPG;*.JPEG;*.JPE;*.JFIF. After trimming the asterisk, a client
                            // extension of .jpeg matches .JPEG ignoring case and is returned as
                            // typed.
                            if (string.Equals(ext.TrimStart('*'), clientExt, StringComparison.OrdinalIgnoreCase)) return clientExt;
                        }
                        // A real PNG uploaded as photo.gif matches no listed extension and is
                        // saved as .png.
                        return exts[0].TrimStart('*').ToLowerInvariant();
                    }
                }
            }
            catch (ArgumentException) { }
            finally
            {
                // Rewinds again whether decoding succeeded or threw, so later readers of the
                // stream start at the beginning.
                file.InputStream.Position = 0;
            }
            // Reached when FromStream throws ArgumentException or no decoder's FormatID matches;
            // any other exception type propagates.
            return null;
        }
    }
}
