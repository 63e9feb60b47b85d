/*
 * Edits an existing booking of a room, with an optional laptop and projector, identified by the id
 * query value. The first request fills every list and option and restores the stored booking into
 * the form. It sends users who neither own the booking nor hold an audit role to deny.aspx. Every
 * postback repeats that check through VerifyBooking, which also refreshes the stored start, end,
 * owner and cc values in ViewState. Button1_Click validates the new time span, checks each chosen
 * resource's calendar for conflicts and updates the record. It then recreates the calendar
 * appointments, optionally rebuilds schedule rows for cc recipients and sends a mail built from
 * sendmail_temlate.htm.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotLite.Common;
using DotLite.Model;
using EeekSoft.Web;
using Lib.Security;
using System.IO;
using System.Net.Mail;
using Book.BLL;

namespace Book.Book
{
    public class  Editbook: System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.TextBox txt_startdate;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfv_startdate;
        protected System.Web.UI.WebControls.DropDownList ddl_starttime;
        protected System.Web.UI.WebControls.DropDownList ddl_endtime;
        protected System.Web.UI.WebControls.TextBox txt_contactname;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.TextBox txt_contactdept;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
        protected System.Web.UI.WebControls.TextBox txt_contacttel;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
        protected System.Web.UI.WebControls.TextBox txt_contactemail;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator8;
        protected System.Web.UI.WebControls.TextBox txt_numbers;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator9;
        protected System.Web.UI.WebControls.TextBox txt_intro;
        protected System.Web.UI.WebControls.RadioButtonList rbl_room;
        protected System.Web.UI.WebControls.Label viewbusiness;
        protected System.Web.UI.WebControls.RadioButtonList rbl_pc;
        protected System.Web.UI.WebControls.Label viewpc;
        protected System.Web.UI.WebControls.RadioButtonList rbl_proj;
        protected System.Web.UI.WebControls.Label viewproj;
        protected System.Web.UI.WebControls.Panel pnl_other1;
        protected System.Web.UI.WebControls.CheckBoxList cb_other1;
        protected System.Web.UI.WebControls.Panel pnl_other2;
        protected System.Web.UI.WebControls.CheckBoxList cb_other2;
        protected System.Web.UI.WebControls.Panel pnl_welcomeword;
        protected System.Web.UI.WebControls.DropDownList ddl_fontcolor;
        protected System.Web.UI.WebControls.DropDownList ddl_fontsize;
        protected System.Web.UI.WebControls.DropDownList ddl_fontfamily;
        protected System.Web.UI.WebControls.TextBox txt_logo;
        protected System.Web.UI.WebControls.TextBox txt_welcomemessage;
        protected System.Web.UI.WebControls.TextBox txt_specialrequire;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_email;
        protected System.Web.UI.WebControls.TextBox CC;
        protected System.Web.UI.WebControls.Button btn_submit;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hid;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;

       /// <summary>
       /// The booking id, parsed from the query string on each request because page fields do not
       /// persist. int.Parse throws when id is missing or not numeric.
       /// </summary>
       int id=0;
        protected void Page_Load(object sender, EventArgs e)
        {
            id = int.Parse(Request.QueryString["id"]);

            if (IsPostBack)
            {
                // Runs before the click handler, so Button1_Click works with ViewState values read
                // from the database on this postback, not those from the first visit.
                VerifyBooking();
            }

            if (!IsPostBack)
            {
                // The welcome-word panel is shown only when BookHelper.isusewelcomeword is true.
                // Its fields are still filled below and passed to UpdateBooklist when the panel is
                // hidden.
                if (BookHelper.isusewelcomeword == true)
                {
                    pnl_welcomeword.Visible = true;

                }
                else
                {
                    pnl_welcomeword.Visible = false;
                }
                // The lists must be filled before the stored values are selected further down,
                // because selection looks items up by their text or value.
                BookHelper.BindFontsize(ddl_fontsize);
                 BookHelper.BindFontFamily(ddl_fontfamily);
                Helper.FillTimes(ddl_starttime);
                Helper.FillTimes(ddl_endtime);
                BookHelper.BindCat(rbl_room, "room");
                BookHelper.BindCat(rbl_pc, "pc");
                BookHelper.BindCat(rbl_proj, "projector");

                DataTable dt = CategoryHelper.GetCategoryBycattype("room").Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    // Each room becomes an HTML table row linking to cld.aspx with that room's id,
                    // opened in a new window. The text is appended, so the label builds up one row
                    // per room.
                    viewbusiness.Text = viewbusiness.Text + "<tr><td><a href=cld.aspx?roomid=" + dr["id"].ToString() + " target=_blank>查看" + dr["catname"].ToString() + "使用情况</a></td></tr>";

                }

                // InitOther must run before RestoreCheckBoxList below, so the check box items
                // exist when the stored selections are applied.
                InitOther();

                DataSet ds = BLL.Booklisthelper.GetBooklistById(id);
                if (ds.Tables[0].Rows.Count <= 0)
                {
                    // With no matching row, the form stays unfilled. A later submit is stopped by
                    // VerifyBooking, which redirects when the row is missing.
                    return;
                }

                DataRow dataRow = ds.Tables[0].Rows[0];
                // The original start and end are kept so that Button1_Click can pass them to
                // IsRoomFree alongside the new times.
                ViewState["oStart"] = dataRow["begintime"].ToString();
                ViewState["oEnd"] = dataRow["endtime"].ToString();
                ViewState["userid"] = dataRow["userid"].ToString();
                ViewState["username"] = dataRow["username"].ToString();
                ViewState["cc"] = dataRow["cc"].ToString();

                // Anyone other than the owner may continue only with an audit role; the empty
                // branch lets them through.
                if (int.Parse(dataRow["userid"].ToString()) != UserHelper.GetUserId)
                {
                    if (UserHelper.IsInAnyRoles(BookConst.AutidRole) )
                    {
                      
                    }
                    else
                    {
                        this.Response.Redirect("deny.aspx", true);
                    }
                }
                // The stored date is rewritten as yyyy-MM-dd. Button1_Click later joins this text
                // with the chosen time.
                txt_startdate.Text = System.DateTime.Parse(dataRow["bookdate"].ToString()).ToString("yyyy-MM-dd");

                string start = "";
                // The start time is rebuilt as a zero-padded hours:minutes string; for example,
                // 9:05 becomes "09:05" and 14:30 stays "14:30". It must exactly match an item text
                // produced by Helper.FillTimes.
                DateTime dtstart = DateTime.Parse(dataRow["begintime"].ToString());
                try
                {
                    if (dtstart.Hour < 10)
                        start = start +"0"+ dtstart.Hour + ":";
                    else
                        start = start + dtstart.Hour + ":";
                    if (dtstart.Minute < 10)
                    {
                        start = start + "0" + dtstart.Minute;
                    }
                    else
                        start = start + dtstart.Minute;
                    // FindByText returns null when no item has this text. The null reference is
                    // caught, and a message asks the user to pick the time by hand.
                    ddl_starttime.Items.FindByText(start).Selected = true;
                }
                catch
                {

                    Helper.Result(this, "还原开始时间出错，请手动重新选择时间");
                }
                try
                {
                    // The end time is padded the same way, so 8:00 becomes "08:00".
                    string end = "";
                    DateTime dtend = DateTime.Parse(dataRow["endtime"].ToString());
                    if (dtend.Hour < 10)
                        end = end + "0" + dtend.Hour + ":";
                    else
                        end = end + dtend.Hour + ":";
                    if (dtend.Minute < 10)
                    {
                        end = end + "0" + dtend.Minute;
                    }
                    else
                        end = end + dtend.Minute;
                    ddl_endtime.Items.FindByText(end).Selected = true;
                }
                catch
                {
                    Helper.Result(this, "还原结束时间出错，请手动重新选择时间");
                }


                txt_contactname.Text = dataRow["ContactName"].ToString();
                txt_contactdept.Text = dataRow["ContactDept"].ToString();
                txt_contactemail.Text = dataRow["ContactEmail"].ToString();
                txt_contacttel.Text = dataRow["ContactTel"].ToString();
                txt_numbers.Text = dataRow["Numbers"].ToString();
                txt_intro.Text = dataRow["Intro"].ToString();

                Helper.RestoreCheckBoxList(dataRow["others1"].ToString(), cb_other1);
                Helper.RestoreCheckBoxList(dataRow["others2"].ToString(), cb_other2);
                try
                {
                    // Each resource list is restored in its own try block. A stored id with no
                    // matching item leaves only that list unselected.
                    rbl_proj.Items.FindByValue(dataRow["projectorid"].ToString()).Selected = true;
                }
                catch
                {
                }
                try
                {
                    rbl_pc.Items.FindByValue(dataRow["pcid"].ToString()).Selected = true;
                }
                catch
                {
                }
                try
                {
                    rbl_room.Items.FindByValue(dataRow["roomid"].ToString()).Selected = true;
                }
                catch
                {
                }
                txt_specialrequire.Text = dataRow["Specialrequire"].ToString();
                CC.Text = dataRow["cc"].ToString();

                txt_logo.Text = dataRow["logo"].ToString();
                txt_welcomemessage.Text = dataRow["welcomemessage"].ToString();

                try
                {
                    // The three font values share one try block. Assigning a SelectedValue that is
                    // not in the list throws, so a failure on colour or size leaves the values
                    // after it unset.
                    ddl_fontcolor.SelectedValue = dataRow["fontcolor"].ToString();
                    ddl_fontsize.SelectedValue = dataRow["fontsize"].ToString();
                    ddl_fontfamily.SelectedValue = dataRow["fontfamily"].ToString();
                }
                catch
                {
                 
                } 
            }
        }

        /// <summary>
        /// Reloads the booking on postback and redirects to deny.aspx when the row is gone or the
        /// user is neither the owner nor in an audit role. It then refreshes ViewState so the click
        /// handler works from current data.
        /// </summary>
        private void VerifyBooking()
        {
            DataSet ds = BLL.Booklisthelper.GetBooklistById(id);
            if (ds.Tables[0].Rows.Count <= 0)
            {
                this.Response.Redirect("deny.aspx", true);
                return;
            }
            DataRow dataRow = ds.Tables[0].Rows[0];
            ViewState["oStart"] = dataRow["begintime"].ToString();
            ViewState["oEnd"] = dataRow["endtime"].ToString();
            ViewState["userid"] = dataRow["userid"].ToString();
            ViewState["username"] = dataRow["username"].ToString();
            ViewState["cc"] = dataRow["cc"].ToString();
            if (int.Parse(dataRow["userid"].ToString()) != UserHelper.GetUserId && !UserHelper.IsInAnyRoles(BookConst.AutidRole))
            {
                this.Response.Redirect("deny.aspx", true);
            }
        }

        /// <summary>
        /// Saves the edited booking. It stops with a message at the first failed check: an
        /// unparsable date, a start not before the end, no room, or a conflicting room, laptop or
        /// projector. After that it updates the record, replaces calendar appointments, optionally
        /// rewrites schedule rows and sends mail, then registers a script that returns the browser
        /// to mybook.aspx.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs ee)
        {
            DateTime startdate, enddate;

            string day, end = "";

            DateTime _ostart = System.DateTime.Parse(this.ViewState["oStart"].ToString());
            DateTime _oend = System.DateTime.Parse(this.ViewState["oEnd"].ToString());
            string other1 = "";
            string other2 = "";

            string roomname = "";
            string roomvalue = "";
            // Defaults stand for no laptop and no projector with value "0". These are saved when a
            // list has no selection or has its "0" item chosen.
            string pcname = "无需笔记本";
            string pcvalue = "0";
           string projname = "无需投影仪";
           string projvalue = "0";

            string submitstatus = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            int id = this.id;
            BookProcess enProcessType;
            string name = "";
            // A match with the stored owner makes this a user update. Anyone else reaching this
            // point passed the audit-role check and is recorded as an administrator update.
            if (UserHelper.GetUserId == int.Parse(this.ViewState["userid"].ToString()))
            {
                enProcessType = BookProcess.UserUpdate;
                name = "用户" + UserHelper.GetUserName;
            }
            else
            {
                enProcessType = BookProcess.AdminUpdate;
                name = "管理员" + UserHelper.GetUserName;
            }
            try
            {
                // Both ends share one date text, so a booking lies within a single day. For
                // example, start "09:00" and end "10:30" give a 90-minute span on that date; an
                // unparsable combination is caught below.
                startdate = System.Convert.ToDateTime(this.txt_startdate.Text + " " + ddl_starttime.SelectedValue);
                enddate = System.Convert.ToDateTime(this.txt_startdate.Text + " " + ddl_endtime.SelectedValue);
            }
            catch (Exception eex)
            {
               Helper.Result(this,"日期错误");
                return;
            }

            day = startdate.ToString("yyyy-MM-dd HH:mm:ss");
            end = enddate.ToString("yyyy-MM-dd HH:mm:ss");

            // The start must be strictly earlier, so 10:00 to 10:00 and 11:00 to 10:00 are both
            // rejected.
            if (startdate >= enddate)
            {
                Helper.Result(this, "开始时间必须小于结束时间,请重新选择时间");
                this.txt_startdate.Focus();
                return;
            }

            else
            {
                if (rbl_room.SelectedItem == null)
                {
                    Helper.Result(this, "请选择会议室");
                    return;
                }
                // The room's calendar is fetched from one day before the new start. IsRoomFree
                // gets the booking's stored times together with the new ones.
                DataTable dttable = MOService.GetOutlookCalendar(int.Parse(rbl_room.SelectedItem.Value), startdate.AddDays(-1), "000-0000");
                 roomvalue = rbl_room.SelectedItem.Value;
                 roomname = rbl_room.SelectedItem.Text;
                if (!MOService.IsRoomFree(_ostart, _oend, startdate, enddate, dttable))
                {
                    Helper.Result(this, "会议室时间冲突,请重新选择时间");
                    return;
                }
                // Laptop and projector are checked only when an item other than "0" is selected,
                // and their names and values are captured only in that case.
                if (this.rbl_pc.SelectedItem != null)
                {
                    if (this.rbl_pc.SelectedItem.Value != "0")
                    {
                        dttable = MOService.GetOutlookCalendar(int.Parse(rbl_pc.SelectedItem.Value), startdate.AddDays(-1), "000-000");
                        pcvalue =rbl_pc.SelectedItem.Value;
                        pcname =rbl_pc.SelectedItem.Text;
                        if (!MOService.IsRoomFree(_ostart, _oend, startdate, enddate, dttable))
                        {
                            Helper.Result(this, "笔记本时间冲突,请重新选择时间");
                            return;
                        }
                    }
                }

                if (this.rbl_proj.SelectedItem != null)
                {
                    if (this.rbl_proj.SelectedItem.Value != "0")
                    {
                        dttable = MOService.GetOutlookCalendar(int.Parse(rbl_proj.SelectedItem.Value), startdate.AddDays(-1), "000");
                        projvalue = rbl_proj.SelectedItem.Value;
                        projname =rbl_proj.SelectedItem.Text;
                        if (!MOService.IsRoomFree(_ostart, _oend, startdate, enddate, dttable))
                        {
                            Helper.Result(this, "投影仪时间冲突,请重新选择时间");
                            return;
                        }
                    }
                }

                other1 =Helper.GetCheckBoxList(cb_other1);
                other2 = Helper.GetCheckBoxList(cb_other2);

                // Re-read from the query string, giving the same value as the field set in
                // Page_Load.
                id = int.Parse(Request.QueryString["id"]);
                try
                {
                    // Existing calendar entries for this booking are removed before the update. A
                    // failure here is ignored and processing continues.
                    MOService.DeleteCalendar(id);
                }
                catch
                {
                }
                // Positional arguments must follow the order UpdateBooklist expects. The date goes
                // as yyyy-MM-dd, while day and end carry full date-time strings.
                BLL.Booklisthelper.UpdateBooklist(id, System.DateTime.Parse(this.txt_startdate.Text).ToString("yyyy-MM-dd"), day, end, this.txt_contactname.Text, this.txt_contactdept.Text, this.txt_contacttel.Text, this.txt_contactemail.Text, this.txt_numbers.Text, this.txt_intro.Text, 
                    roomname,roomvalue , 
                    pcname,
                    pcvalue,
                    projname,
                    projvalue,
                    other1, other2, CC.Text, this.txt_specialrequire.Text, enProcessType, txt_welcomemessage.Text, ddl_fontsize.SelectedItem.Value, ddl_fontfamily.SelectedValue,ddl_fontcolor.SelectedItem.Value, txt_logo.Text);
           
                    // The subject joins department, head count, contact name and phone with the
                    // booking id. The same text is used for every resource's appointment.
                    string subject = txt_contactdept.Text + "  (共" + txt_numbers.Text + "人) " + txt_contactname.Text + "(" + txt_contacttel.Text + ")" + " 预定了ID为" + id + "的会议室";
                    string startdate2 = BookHelper.FormatDate(startdate);
                    string enddate2= BookHelper.FormatDate(enddate);
                    try
                    {
                        // Appointments are created for the room first, then the laptop, then the
                        // projector. A failure logs the exception and stops; by then the record is
                        // already updated and any earlier appointments remain.
                        MOService.CreateNewAppoint(int.Parse( rbl_room.SelectedItem.Value), id, subject, startdate2, enddate2);
                    }
                    catch (Exception e)
                    {
                        BookHelper.InsertLog(e.ToString(), "error");
                        Helper.Result(this, "系统写入会议室的Outlook日历失败");
                        return;
                    }
                    if (rbl_pc.SelectedItem != null)
                    {
                        if (rbl_pc.SelectedItem.Value != "0")
                        {
                            try
                            {
                                MOService.CreateNewAppoint(int.Parse(rbl_pc.SelectedItem.Value), id, subject, startdate2, enddate2);
                            }
                            catch (Exception e)
                            {
                                BookHelper.InsertLog(e.ToString(), "error");
                                  Helper.Result(this, "系统写入笔记本的Outlook日历失败");
                                 return;
                            }
                        }
                    }
                    if (rbl_proj.SelectedItem != null)
                    {
                        if (rbl_proj.SelectedItem.Value != "0")
                        {
                            try
                            {
                                MOService.CreateNewAppoint(int.Parse(rbl_proj.SelectedItem.Value), id, subject, startdate2, enddate2);
                            }
                            catch (Exception e)
                            {
                                BookHelper.InsertLog(e.ToString(), "error");
                                 Helper.Result(this, "系统写入投影仪的Outlook日历失败");
                                return;
                            }
                        }
                    }

                    // Schedule rows are rebuilt only when isuseschedular is "1". All rows for this
                    // meeting are deleted, then one row is inserted for each cc entry whose email
                    // matches a user.
                    if (Helper.GetWebconfig("isuseschedular").ToString() == "1")
                    {
                       
                        DBHelper.Instance.ExeNonquery("delete from book_schedular where meetingid=" + id);
                        string schedularcc= this.CC.Text;
                        // CC is split on commas without trimming, so each entry must equal a
                        // stored email exactly. Empty pieces, such as one left by a trailing
                        // comma, are skipped.
                        string[] cclist  =this.CC.Text.Split(',');
                        SqlConnection conn = new SqlConnection(Helper.GetCon());
                        SqlCommand cmd = new SqlCommand();
                        cmd.Connection = conn;
                        conn.Open();
                        try
                        {
                            foreach (string s in cclist)
                            {
                                if (!string.IsNullOrEmpty(s))
                                {
                                    cmd.CommandText = "select top 1 uid from users_users  where email=@email";
                                    // Parameters are cleared on each pass because the insert below
                                    // adds five more to the same command. Without this, they would
                                    // still be attached to the next lookup.
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@email", s);
                                    // ExecuteScalar returns null when no user has this email, so
                                    // such entries get no schedule row.
                                    object uid = cmd.ExecuteScalar();
                                    if (uid != null)
                                    {
                                        // Each row stores the new start and end, the user found, a
                                        // title built from department, phone, contact and intro,
                                        // and the booking id.
                                        cmd.CommandText = "   insert into book_schedular (begintime,endtime,uid,title,meetingid) values(@begintime , @endtime , @uid ,@title , @meetingid )";
                                        cmd.Parameters.AddWithValue("@begintime", startdate);
                                        cmd.Parameters.AddWithValue("@endtime", enddate);
                                        cmd.Parameters.AddWithValue("@uid", uid);
                                        cmd.Parameters.AddWithValue("@title", txt_contactdept.Text + "(" + txt_contacttel.Text + ") " + txt_contactname.Text + " 预定了会议室邀请您参加:" + txt_intro.Text);
                                        cmd.Parameters.AddWithValue("@meetingid", id);
                                        cmd.ExecuteNonQuery();
                                    }

                                }
                            }
                        }
                        finally
                        {
                            // Closing in finally means a failing lookup or insert does not leave
                            // the connection open.
                            conn.Close();
                        }

                    }


                    // The mail body comes from sendmail_temlate.htm beside this page. Each $name$
                    // token is replaced with the matching form value or with the resolved room,
                    // laptop and projector names.
                    string content = System.IO.File.ReadAllText(Server.MapPath("sendmail_temlate.htm"));
                    content = content.Replace("$txt_startdate$", this.txt_startdate.Text);
                    content = content.Replace("$ddl_starttime$", day);
                    content = content.Replace("$ddl_endtime$", end);
                    content = content.Replace("$txt_contactname$", txt_contactname.Text);
                    content = content.Replace("$txt_contactdept$", txt_contactdept.Text);
                    content = content.Replace("$txt_contacttel$", txt_contacttel.Text);
                    content = content.Replace("$txt_contactemail$", txt_contactemail.Text);
                    content = content.Replace("$txt_numbers$", txt_numbers.Text);
                    content = content.Replace("$txt_intro$", txt_intro.Text);
                    content = content.Replace("$rbl_room$", roomname);
                    content = content.Replace("$rbl_pc$", pcname);
                    content = content.Replace("$rbl_proj$", projname);
                    content = content.Replace("$cb_other1$", other1);
                    content = content.Replace("$cb_other2$", other2);
                    content = content.Replace("$txt_specialrequire$", txt_specialrequire.Text);
                    content = content.Replace("$CC$", CC.Text);

                    // Session["Day"] is cleared after the update, as Delete also does after a
                    // cancel.
                    Session["Day"] = null;
                    // Mail goes to the CC list only when issendmail is "1", and send errors are
                    // swallowed. Both branches register the same success script.
                    if (Helper.GetWebconfig("issendmail") == "1")
                    {
                        try
                        {


                            Helper.Sendmail(CC.Text, "[Update]:" + name + "更新了ID为 " + id + " 会议室", content);

                        }
                        catch (Exception eex)
                        {
                        }
                        this.Page.RegisterClientScriptBlock("news", "<script>alert('更新成功');window.location='mybook.aspx';</script>");
                    }
                    else
                    {
                        this.Page.RegisterClientScriptBlock("news", "<script>alert('更新成功');window.location='mybook.aspx';</script>");
                    }
                }
        }

       

        /// <summary>
        /// Binds the two optional check box lists from the XML at BookConst.Other1Xmlpath and
        /// Other2Xmlpath, using the name and value fields. When Helper.Readxml returns null, the
        /// matching panel is hidden instead.
        /// </summary>
        public void InitOther()
        {

            DataSet other1ds = Helper.Readxml((BookConst.Other1Xmlpath));
            if(other1ds==null)
                pnl_other1.Visible = false;
            else
            {pnl_other1.Visible = true;
                cb_other1.DataSource = other1ds;
            cb_other1.DataTextField = "name";
            cb_other1.DataValueField = "value";
            cb_other1.DataBind();
            }
             DataSet other2ds = Helper.Readxml((BookConst.Other2Xmlpath));
             if (other2ds == null)
                 pnl_other2.Visible = false;
             else
             {
                 pnl_other2.Visible = true;
                 cb_other2.DataSource = other2ds;
                 cb_other2.DataTextField = "name";
                 cb_other2.DataValueField = "value";
                 cb_other2.DataBind();
             }
        }
    }
}
