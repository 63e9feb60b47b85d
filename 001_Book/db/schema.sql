-- Schema of the meeting-room booking database (T-SQL, run like sqlcmd -i; re-running keeps the data).
create table book_booklist (id int identity(1,1) primary key, username nvarchar(200), createdate datetime default getdate(),
 bookdate datetime, begintime datetime, endtime datetime, contactname nvarchar(200), contactdept nvarchar(200),
 contacttel nvarchar(200), contactemail nvarchar(400), numbers nvarchar(200), intro nvarchar(4000), roomname nvarchar(200),
 roomid int, pcname nvarchar(200), pcid int, projectorname nvarchar(200), projectorid int, others1 nvarchar(4000),
 others2 nvarchar(4000), cc nvarchar(4000), specialrequire nvarchar(4000), process int, userid int,
 welcomemessage nvarchar(4000), fontsize nvarchar(200), fontcolor nvarchar(200), fontfamily nvarchar(200), logo nvarchar(400),
 status nvarchar(200), guid nvarchar(200))
go
create table book_categories (id int identity(1,1) primary key, catname nvarchar(200), orderid int default 0,
 allowroles nvarchar(4000), cattype nvarchar(50), hasprojector int default 0, haspc int default 0, hastc int default 0,
 hasvtc int default 0, prev1 int default 0, prev2 int default 0, num int default 0, username nvarchar(200),
 password nvarchar(200), domain nvarchar(200), url nvarchar(1000), ip nvarchar(200), flash nvarchar(1000), isdelete int default 0)
go
create table book_schedular (id int identity(1,1) primary key, title nvarchar(4000), begintime datetime, endtime datetime,
 uid int, ispop int default 1, meetingid int)
go
create table book_log (id int identity(1,1) primary key, contents nvarchar(max), username nvarchar(200), createdate datetime default getdate())
go
create table book_cache (id int, roomid int, subject nvarchar(4000), location nvarchar(1000),
 begintime datetime, endtime datetime, href nvarchar(1000), createdate datetime default getdate())
go
create view v_booklist as select id, roomid, subject, location, begintime, endtime, href, createdate from book_cache
go
create table users_users (uid int identity(1,1) primary key, username nvarchar(200), password nvarchar(200), email nvarchar(400),
 department nvarchar(200), displayname nvarchar(200), tel nvarchar(200), fax nvarchar(200), office nvarchar(200),
 title nvarchar(200), staffcode nvarchar(200), avtor nvarchar(400), intro nvarchar(4000), sex nvarchar(20),
 issec int default 0, ismgr int default 0, isstaff int default 1, createdate datetime default getdate())
go
create table users_roles (id int identity(1,1) primary key, rolename nvarchar(200), issystem int default 0)
go
create table users_usersinroles (id int identity(1,1) primary key, uid int, rolename nvarchar(200))
go
create table book_dept (id int identity(1,1) primary key, catname nvarchar(200), parentid int default 0, note nvarchar(4000),
 orderid int default 0, types nvarchar(50))
go
create table logos (id int identity(1,1) primary key, logopath nvarchar(1000))
go
insert into users_roles(rolename,issystem) select 'administrators',1 where not exists(select * from users_roles where rolename='administrators')
insert into users_roles(rolename,issystem) select 'audit',1 where not exists(select * from users_roles where rolename='audit')
go
