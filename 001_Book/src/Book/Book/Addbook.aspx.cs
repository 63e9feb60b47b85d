/*
 * Handles the meeting-room booking form: one room, optionally a laptop and a projector, plus
 * contact details and extra options for one date and time range. The first request fills defaults
 * from the current user, the query string values date, from, to and roomid, and category and XML
 * data. Submitting validates the times and asks MOService for conflicts on each chosen resource.
 * It then inserts the booking through Booklisthelper and creates one calendar appointment per
 * resource, removing the booking row if any appointment fails. On success it may mail the contact
 * a filled-in template, then sends the browser to mybook.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DotnetControl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Book.BLL;
namespace Book.Book
{
    public class AddBook : System.Web.UI.Page
    {
        protected TextBox txt_startdate;
        protected RequiredFieldValidator rfv_startdate;
        protected DropDownList ddl_starttime;
        protected DropDownList ddl_endtime;
        protected TextBox txt_contactname;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected TextBox txt_contactdept;
        protected RequiredFieldValidator RequiredFieldValidator6;
        protected TextBox txt_contacttel;
        protected RequiredFieldValidator RequiredFieldValidator7;
        protected TextBox txt_contactemail;
        protected RequiredFieldValidator RequiredFieldValidator8;
        protected TextBox txt_numbers;
        protected RequiredFieldValidator RequiredFieldValidator9;
        protected TextBox txt_intro;
        protected RadioButtonList rbl_room;
        protected Label viewbusiness;
        protected RadioButtonList rbl_pc;
        protected Label viewpc;
        protected RadioButtonList rbl_proj;
        protected Label viewproj;
        protected Panel pnl_other1;
        protected CheckBoxList cb_other1;
        protected Panel pnl_other2;
        protected CheckBoxList cb_other2;
        protected Panel pnl_welcomeword;
        protected DropDownList ddl_fontcolor;
        protected DropDownList ddl_fontsize;
        protected DropDownList ddl_fontfamily;
        protected TextBox txt_logo;
        protected TextBox txt_welcomemessage;
        protected TextBox txt_specialrequire;
        protected HtmlGenericControl div_email;
        protected TextBox CC;
        protected Button btn_submit;
        protected HtmlInputHidden hid;
        protected ValidationSummary ValidationSummary1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Once the current time passes a fixed cutoff, every request only shows a message, so
            // the form is never initialized and stays empty.
            if (System.DateTime.Now > DateTime.Parse("2013-1-1"))
            {
                Helper.Result(this.Page, "使用已经到期哦,如需不弹出此对话框，请购买正版,官网 http://www.vendor.example");
            }
            else
            {

                // Defaults are set only on the first request. On postback the user's inputs come
                // back from view state and must not be overwritten before Button1_Click reads
                // them.
                if (!this.Page.IsPostBack)
                {
                    txt_startdate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");

                    //如果使用了欢迎语
                    if (BookHelper.isusewelcomeword)
                    {
                        pnl_welcomeword.Visible = true;
                    }
                    else
                    {
                        pnl_welcomeword.Visible = false;
                    }

                    //如果是从日历点击的连接过来的
                    if (Request.QueryString["date"] != null)
                    {
                        // A date coming from the calendar replaces today's date and locks the room
                        // list. The room itself is then chosen from the roomid query value further
                        // down.
                        txt_startdate.Text = Server.UrlDecode(Request.QueryString["date"]);
                        rbl_room.Enabled = false;
                    }
                    // Both lists get the same time items before any of the selections below,
                    // because FindByText and FindByValue only find items that are already filled
                    // in.
                    Helper.FillTimes(ddl_starttime);
                    Helper.FillTimes(ddl_endtime);

                    //填充字号
                    BookHelper.BindFontsize(ddl_fontsize);

                    //填充字体
                    BookHelper.BindFontFamily(ddl_fontfamily);

                    //列出会议室,并在下面添加查看连接
                    DataTable dt = CategoryHelper.GetCategoryBycattype("room").Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        // One row per room category is appended to the label as raw HTML, each
                        // linking to cld.aspx with that room's id.
                        viewbusiness.Text += "<tr><td><a href=cld.aspx?roomid=" + dr["id"].ToString() + " target=_blank>查看" + dr["catname"].ToString() + "使用情况</a></td></tr>";
                    }
                    // In the pc and projector lists, an item whose value is "0" means no device,
                    // and Button1_Click skips conflict checks and appointments for it.
                    BookHelper.BindCat(rbl_room, "room");
                    BookHelper.BindCat(rbl_pc, "pc");
                    BookHelper.BindCat(rbl_proj, "projector");


                    InitOther();

                    InitUser();

                    if (Request.QueryString["from"] == null)
                    {
                        // Preselects the current hour and the hour after, e.g. at 14:35 the items
                        // 14:00 and 15:00. When no item has that text, FindByText returns null,
                        // the assignment throws and the empty catch leaves the lists unselected.
                        try
                        {
                            //设置默认时间为当前时间开始,当前时间结束
                            ddl_starttime.Items.FindByText(System.DateTime.Now.ToString("HH") + ":00").Selected = true;
                            ddl_endtime.Items.FindByText((System.DateTime.Now.AddHours(1)).ToString("HH") + ":00").Selected = true;
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            // from and to are URL-decoded and matched against item values. A
                            // failure on from also skips to, and the catch leaves the lists as
                            // they are.
                            ddl_starttime.Items.FindByValue(Server.UrlDecode(Request.QueryString["from"])).Selected = true;
                            ddl_endtime.Items.FindByValue(Server.UrlDecode(Request.QueryString["to"])).Selected = true;

                        }
                        catch { }
                    }
                    if (Request.QueryString["roomid"] != null)
                    {
                        try
                        {
                            // An unknown roomid is ignored by the catch.
                            rbl_room.Items.FindByValue(Request.QueryString["roomid"]).Selected = true;
                        }
                        catch { }
                    }

                }

            }

        }

        /// <summary>
        /// 初始化个人信息
        /// </summary>
        public void InitUser()
        {
            // Fills the contact fields from the logged-in user's record, and the user's email also
            // goes into CC, the address the confirmation mail is sent to. With no record the
            // fields stay empty.
            DataTable dt = UsersHelper.GetUserInfoById(UserHelper.GetUserId);
            
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                txt_contactdept.Text = dr["department"].ToString();
                txt_contacttel.Text = dr["tel"].ToString();
                txt_contactname.Text = dr["displayname"].ToString();
                txt_contactemail.Text = dr["email"].ToString();
                CC.Text = dr["email"].ToString();
            }
        }


        public void InitOther()
        {
            //其它1
            DataSet ds_other1 = Helper.Readxml(BookConst.Other1Xmlpath);
            // Each extra-option group is shown only when Helper.Readxml returns a DataSet for its
            // file. That file's name and value columns become the checkbox text and value.
            if (ds_other1 == null)
            {
                pnl_other1.Visible = false;
            }
            else
            {
                pnl_other1.Visible = true;
                cb_other1.DataSource = ds_other1;
                cb_other1.DataTextField = "name";
                cb_other1.DataValueField = "value";
                cb_other1.DataBind();
            }
            //其它2
            DataSet ds_other2 = Helper.Readxml(BookConst.Other2Xmlpath);
            if (ds_other2 == null)
            {
                pnl_other2.Visible = false;

            }
            else
            {
                pnl_other2.Visible = true;

                cb_other2.DataSource = ds_other2;
                cb_other2.DataTextField = "name";
                cb_other2.DataValueField = "value";
                cb_other2.DataBind();

            }
        }

        protected void Button1_Click(object sender, EventArgs ee)
        {
            // Resource fields start as no room and no devices with id "0". They keep those values
            // when no laptop or projector is chosen and are stored and mailed as they are.
            string roomname = "";
            string roomid = "0";
            string cValue1 = "";
            string cValue2 = "";
            string laptype = "无需笔记本";
            string laptypeid = "0";
            string projtype = "无需投影仪";
            string projtypeid = "0";
            string checkdate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            int appoint_id = 0;

            DateTime starttime;
            DateTime endtime;
            try
            {
                // startdate only checks that the date text parses. The real start and end join the
                // date text, a space and the selected time value, e.g. "yyyy-MM-dd 09:00", and any
                // parse failure shows an error and stops.
                DateTime startdate = DateTime.Parse(txt_startdate.Text);
                starttime = Convert.ToDateTime(txt_startdate.Text + " " + ddl_starttime.SelectedValue); //开始时间
                endtime = Convert.ToDateTime(txt_startdate.Text + " " + ddl_endtime.SelectedValue); //结束时间
            }
            catch (Exception ex) //错误
            {
                Helper.Result(this.Page, "日期错误"); return;
            }

            // Default DateTime.ToString follows the server culture, and these strings are what
            // gets stored in the booking and put into the mail.
            string s_start = starttime.ToString();
            string s_end = endtime.ToString();

            // Equal start and end times are rejected as well, so a booking always has a positive
            // length.
            if (starttime >= endtime)
            {
                Helper.Result(this.Page, "开始时间必须小于结束时间,请重新选择时间");
                txt_startdate.Focus();
                return;
            }

            // The room is required, while the laptop and projector may be left unselected.
            if (rbl_room.SelectedItem == null)
            {
                this.Page.RegisterClientScriptBlock("alert", "<script>alert('请选择会议室')</script>");
                return;
            }


            // Reads the room's calendar from 48 hours before the requested start, and
            // ValidDateIsOk then decides whether start to end fits among those entries. The laptop
            // and projector blocks below repeat this with their own category names.
            DataTable dt_calendar = MOService.GetOutlookCalendar(int.Parse(rbl_room.SelectedItem.Value), starttime.AddHours(-48), "room");


            roomid = rbl_room.SelectedItem.Value;
            roomname = rbl_room.SelectedItem.Text;
            if (!MOService.ValidDateIsOk(starttime, endtime, dt_calendar)) //在未开始时间之前的两天内的事件冲突
            {
                Helper.Result(this.Page, "会议室冲突"); return;
            }

            if (rbl_pc.SelectedItem != null)
            {
                if (rbl_pc.SelectedItem.Value != "0")
                {
                    laptypeid = rbl_pc.SelectedItem.Value;
                    laptype = rbl_pc.SelectedItem.Text;
                    dt_calendar = MOService.GetOutlookCalendar(int.Parse(rbl_pc.SelectedItem.Value), starttime.AddHours(-48), "pc");
                    if (!MOService.ValidDateIsOk(starttime, endtime, dt_calendar)) //在未开始时间之前的两天内的事件冲突
                    {
                        Helper.Result(this.Page, "笔记本冲突"); return;
                    }
                }

            }
            if (rbl_proj.SelectedItem != null)
            {
                if (rbl_proj.SelectedItem.Value != "0")
                {
                    projtypeid = rbl_proj.SelectedItem.Value;
                    projtype = rbl_proj.SelectedItem.Text;
                    dt_calendar = MOService.GetOutlookCalendar(int.Parse(rbl_proj.SelectedItem.Value), starttime.AddHours(-48), "projector");
                    if (!MOService.ValidDateIsOk(starttime, endtime, dt_calendar)) //在未开始时间之前的两天内的事件冲突
                    {
                        Helper.Result(this.Page, "投影仪冲突"); return;
                    }
                }
            }

            // Helper.GetCheckBoxList joins the checked options of each extra group into one
            // string.
            cValue1 = Helper.GetCheckBoxList(cb_other1);
            cValue2 = Helper.GetCheckBoxList(cb_other2);

            // Inserts the booking with state BookProcess.Normal and the current user's name and
            // id. The returned scalar is taken as the new booking id.
            object st_result = Booklisthelper.InsertBooklist(UserHelper.GetUserName, System.DateTime.Parse(txt_startdate.Text).ToString("yyyy-MM-dd"), s_start, s_end, txt_contactname.Text, txt_contactdept.Text, txt_contacttel.Text, txt_contactemail.Text, txt_numbers.Text, txt_intro.Text, roomname, roomid, laptype, laptypeid, projtype, projtypeid, cValue1, cValue2, CC.Text, txt_specialrequire.Text, BookProcess.Normal, UserHelper.GetUserId,txt_welcomemessage.Text,ddl_fontsize.SelectedItem.Value,ddl_fontfamily.SelectedItem.Value,ddl_fontcolor.SelectedItem.Value,txt_logo.Text);
            // A null or DBNull result sets appoint_id to -1, and the later steps still run with
            // that id.
            if (st_result != null && st_result != DBNull.Value)
            {
                appoint_id = int.Parse(st_result.ToString());
            }
            else
            {
                appoint_id = -1;
            }

            //在关联的Outlook中里边生成一个会议
            String subject = txt_contactdept.Text + "  (共" + txt_numbers.Text + "人) " + txt_contactname.Text + "(" + txt_contacttel.Text + ") 预定了ID为" + appoint_id + "的会议室";
            // BookHelper.FormatDate turns start and end into the text form the calendar calls
            // take. All appointments share this subject and time range.
            string start = BookHelper.FormatDate(starttime);
            string end = BookHelper.FormatDate(endtime);
            // The room appointment is created first, so when it fails no appointment exists yet.
            // The error is logged, the booking row is deleted and the user is told.
            try
            {
                MOService.CreateNewAppoint(int.Parse(rbl_room.SelectedItem.Value), appoint_id, subject, start, end); //outlook企业会议室
            }
            catch (Exception ex)
            {
                BookHelper.InsertLog(ex.ToString(), "error");
                DBHelper.Instance.ExeNonquery("delete from book_booklist where id=@id", new SqlParameter[] { new SqlParameter("@id", appoint_id) });
                Helper.Result(this.Page, "系统写入会议室的Outlook日历失败"); return;
            }

            if (rbl_pc.SelectedItem != null)
            {
                if (rbl_pc.SelectedItem.Value != "0")
                {
                    // A failure here also calls DeleteCalendar with the booking id, ignoring its
                    // own errors, before the row is removed. The projector block below does the
                    // same.
                    try
                    {
                        MOService.CreateNewAppoint(int.Parse(rbl_pc.SelectedItem.Value), appoint_id, subject, start, end);
                    }
                    catch (Exception ex)
                    {
                        BookHelper.InsertLog(ex.ToString(), "error");
                        try { MOService.DeleteCalendar(appoint_id); } catch { }
                        DBHelper.Instance.ExeNonquery("delete from book_booklist where id=@id", new SqlParameter[] { new SqlParameter("@id", appoint_id) });
                        Helper.Result(this.Page, "系统写入笔记本的Outlook日历失败"); return;
                    }
                }

            }
            if (rbl_proj.SelectedItem != null)
            {
                if (rbl_proj.SelectedItem.Value != "0")
                {
                    try
                    {
                        MOService.CreateNewAppoint(int.Parse(rbl_proj.SelectedItem.Value), appoint_id, subject, start, end);
                    }
                    catch (Exception ex)
                    {
                        BookHelper.InsertLog(ex.ToString(), "error");
                        try { MOService.DeleteCalendar(appoint_id); } catch { }
                        DBHelper.Instance.ExeNonquery("delete from book_booklist where id=@id", new SqlParameter[] { new SqlParameter("@id", appoint_id) });
                        Helper.Result(this.Page, "系统写入投影仪的Outlook日历失败"); return;
                    }
                }

            }

            Session["Day"] = null;

            // The mail body is the template file next to this page, with each $name$ marker
            // replaced by the matching value, e.g. $rbl_room$ by the room name. It is built after
            // the booking and appointments are saved, so a missing template throws only after they
            // exist.
            string emailtext = System.IO.File.ReadAllText(Server.MapPath("sendmail_temlate.htm"));
            emailtext = emailtext.Replace("$txt_startdate$", txt_startdate.Text);
            emailtext = emailtext.Replace("$ddl_starttime$", s_start);
            emailtext = emailtext.Replace("$ddl_endtime$", s_end);
            emailtext = emailtext.Replace("$txt_contactname$", txt_contactname.Text);
            emailtext = emailtext.Replace("$txt_contactdept$", txt_contactdept.Text);
            emailtext = emailtext.Replace("$txt_contacttel$", txt_contacttel.Text);
            emailtext = emailtext.Replace("$txt_contactemail$", txt_contactemail.Text);
            emailtext = emailtext.Replace("$txt_numbers$", txt_numbers.Text);
            emailtext = emailtext.Replace("$txt_intro$", txt_intro.Text);
            emailtext = emailtext.Replace("$rbl_room$", roomname);
            emailtext = emailtext.Replace("$rbl_pc$", laptype);
            emailtext = emailtext.Replace("$rbl_proj$", projtype);
            emailtext = emailtext.Replace("$cb_other1$", cValue1);
            emailtext = emailtext.Replace("$cb_other2$", cValue2);
            emailtext = emailtext.Replace("$txt_specialrequire$", txt_specialrequire.Text);
            emailtext = emailtext.Replace("$CC$", CC.Text);

            //此功能非系统支持。例如修改会议室后没有修改此app文件夹模板内容，会导致抛出异常。
            if (Helper.GetWebconfig("issendmail") == "1")
            {
                // Mail is sent only when the issendmail setting is "1", and only to the CC
                // address. A send error is swallowed, so both branches end with the same success
                // alert and redirect to mybook.aspx.
                try
                {
                    // The subject carries the raw insert result rather than appoint_id, so a null
                    // result leaves the number empty.
                    Helper.Sendmail(CC.Text, "[New]:Room Application/Conference ID " + st_result, emailtext); //只给申请邮箱发即可
                }
                catch (Exception ex)
                {
                }

                this.Page.RegisterClientScriptBlock("news", "<script>alert('申请成功');window.location='mybook.aspx';</script>");
            }
            else
            {
                this.Page.RegisterClientScriptBlock("news", "<script>alert('申请成功');window.location='mybook.aspx';</script>");
            }

        }

    }
}
