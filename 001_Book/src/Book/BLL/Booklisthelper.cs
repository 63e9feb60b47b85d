/*
 * Data access for booking rows in book_booklist: it inserts bookings, reads them by id or by user,
 * changes their process stage, and updates their editable fields. Insert and update take every
 * field as a string and pass it as an SQL parameter. The BookProcess enum is converted to its
 * number for the process column. Deleting keeps the row and only sets its process to the stage the
 * caller gives. Reads return DataSets ordered newest id first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DNHelper;
namespace Book.BLL
{
    /// <summary>
    /// Holds no state; every member is static and calls the shared DBHelper instance directly.
    /// </summary>
    public class Booklisthelper
    {
        //插入表
        public static object InsertBooklist(
		string username,
		string bookdate,
		string begintime,
		string endtime,
		string contactname,
		string contactdept,
		string contacttel,
		string contactemail,
		string numbers,
		string intro,
		string roomname,
		string roomid,
		string pcname,
		string pcid,
		string projectorname,
		string projectorid,
		string others1,
		string others2,
		string cc,
		string specialrequire,
		BookProcess bp,
		int userid,
        string welcomemessage,
        string fontsize,
        string fontfamily,
        string fontcolor,
        string logo
		)
        {
            // SqlClient matches parameters by name, so the order of this array need not follow the
            // column list in the statement.
            SqlParameter[] parameters = {
		 new SqlParameter("@username",username)  
		,new SqlParameter("@createdate",DateTime.Now)  
		,new SqlParameter("@bookdate",bookdate)  
		,new SqlParameter("@begintime",begintime)  
		,new SqlParameter("@endtime",endtime)  
		,new SqlParameter("@contactname",contactname)  
		,new SqlParameter("@contactdept",contactdept)  
		,new SqlParameter("@contactemail",contactemail)  
		,new SqlParameter("@contacttel",contacttel)  
		,new SqlParameter("@numbers",numbers)  
		,new SqlParameter("@intro",intro)  
		,new SqlParameter("@roomname",roomname)  
		,new SqlParameter("@roomid",roomid)  
		,new SqlParameter("@pcname",pcname)  
		,new SqlParameter("@pcid",pcid)  
		,new SqlParameter("@projectorname",projectorname)  
		,new SqlParameter("@projectorid",projectorid)  
		,new SqlParameter("@others1",others1)  
		,new SqlParameter("@others2",others2)  
		,new SqlParameter("@cc",cc)  
		,new SqlParameter("@specialrequire",specialrequire)  
		,new SqlParameter("@process",EnumHelper.GetNumberByEnum<BookProcess>(bp))  
		,new SqlParameter("@userid",userid)  
        ,new SqlParameter("@welcomemessage",welcomemessage)  
        ,new SqlParameter("@fontsize",fontsize)  
        ,new SqlParameter("@fontcolor",fontcolor)  
        ,new SqlParameter("@fontfamily",fontfamily)  
        ,new SqlParameter("@logo",logo)  
		};
            // The trailing "select scope_identity()" returns the identity value generated by this
            // insert in the same scope. ExeScalar hands that value back as the method's result, so
            // callers must convert it to the id type they need.
            string sql = @"
insert into book_booklist(username,bookdate,begintime,endtime,
contactname, contactdept,  contacttel, contactemail, numbers,intro,
roomname,roomid,pcname,pcid,projectorname,projectorid,others1,others2,cc,specialrequire,
process,userid,
welcomemessage,fontsize,fontcolor,fontfamily,logo
)
values
(
@username,@bookdate,@begintime,@endtime,
@contactname, @contactdept,  @contacttel, @contactemail, @numbers,@intro,
@roomname,@roomid,@pcname,@pcid,@projectorname,@projectorid,@others1,@others2,@cc,@specialrequire,
@process,@userid,
@welcomemessage,@fontsize,@fontcolor,@fontfamily,@logo
)

 select scope_identity();

";
            return DBHelper.Instance.ExeScalar(sql, parameters);
        }

        //根据id查询内容
        public static DataSet GetBooklistById(int id)
        {
            // The int id is concatenated into the SQL text as a plain number, and any matching
            // rows come back in the first table.
            return DBHelper.Instance.ExeDataSet(@" select * from book_booklist where id=" + id + " order by id desc");
        }
        //根据uid查询内容
        public static DataSet GetBooklistByUid(int uid)
        {
            // A uid of 0 drops the user filter, so every booking is returned.
            if (uid == 0)
            {
                return DBHelper.Instance.ExeDataSet(" select * from  book_booklist  order by id desc");

            }
            else
            {
                // The uid is written as a quoted literal, which leaves the type conversion in the
                // comparison to the database.
                return DBHelper.Instance.ExeDataSet(@" select * from  book_booklist where userid='" + uid + "'  order by id desc");

            }

        }

        //删
        public static void DeleteBooklist(int id, BookProcess bp)
        {
            // Soft delete: the row stays and only its process number changes, so reads by id or by
            // user still return it.
            string sql = " update book_booklist set process=" + EnumHelper.GetNumberByEnum<BookProcess>(bp) + " where id=" + id;
            DBHelper.Instance.ExeNonquery(sql);
        }

        //改
        public static void UpdateBooklist(
		int id,
		string bookdate,
		string begintime,
		string endtime,
		string contactname,
		string contactdept,
		string contacttel,
		string contactemail,
		string numbers,
		string intro,
		string roomname,
		string roomid,
		string pcname,
		string pcid,
		string projectorname,
		string projectorid,
		string others1,
		string others2,
		string cc,
		string specialrequire,
		BookProcess bp,
        string welcomemessage,
        string fontsize,
        string fontfamily,
        string fontcolor,
        string logo
		)
        {
            // Unlike the insert, username, userid and the creation time are not touched, so the
            // booking keeps the owner it was created with.
            SqlParameter[] parameters = {
		     new SqlParameter("@id",id)  
		,new SqlParameter("@bookdate",bookdate)  
		,new SqlParameter("@begintime",begintime)  
		,new SqlParameter("@endtime",endtime)  
		,new SqlParameter("@contactname",contactname)  
		,new SqlParameter("@contactdept",contactdept)  
		,new SqlParameter("@contactemail",contactemail)  
		,new SqlParameter("@contacttel",contacttel)  
		,new SqlParameter("@numbers",numbers)  
		,new SqlParameter("@intro",intro)  
		,new SqlParameter("@roomname",roomname)  
		,new SqlParameter("@roomid",roomid)  
		,new SqlParameter("@pcname",pcname)  
		,new SqlParameter("@pcid",pcid)  
		,new SqlParameter("@projectorname",projectorname)  
		,new SqlParameter("@projectorid",projectorid)  
		,new SqlParameter("@others1",others1)  
		,new SqlParameter("@others2",others2)  
		,new SqlParameter("@cc",cc)  
		,new SqlParameter("@specialrequire",specialrequire)  
		,new SqlParameter("@process",EnumHelper.GetNumberByEnum<BookProcess>(bp))  
        ,new SqlParameter("@welcomemessage",welcomemessage)  
        ,new SqlParameter("@fontsize",fontsize)  
        ,new SqlParameter("@fontfamily",fontfamily)  
        ,new SqlParameter("@fontcolor",fontcolor)  
        ,new SqlParameter("@logo",logo)
		};
            // Every listed column is overwritten. Callers must pass the current values for any
            // fields they do not mean to change.
            string sql = @"
update  book_booklist
set bookdate=@bookdate,
begintime=@begintime,
endtime=@endtime,
contactname=@contactname,
contactdept=@contactdept, 
contacttel=@contacttel,
contactemail=@contactemail,
numbers=@numbers,
intro=@intro,
roomname=@roomname,
roomid=@roomid,
pcname=@pcname,
pcid=@pcid,
projectorname=@projectorname,
projectorid=@projectorid,
others1=@others1,
others2=@others2,
cc=@cc,
specialrequire=@specialrequire,
process=@process,
welcomemessage=@welcomemessage,
fontsize=@fontsize,
fontfamily=@fontfamily,
fontcolor=@fontcolor,
logo=@logo
where id=@id

";
            // If no row has this id, the statement changes nothing.
            DBHelper.Instance.ExeNonquery(sql, parameters);
        }
    }
}
