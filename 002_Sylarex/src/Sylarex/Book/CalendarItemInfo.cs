/*
 * Holds the settings of one calendar item as a mutable bag of properties, each reading and writing
 * its own private field with no checks or links between fields. Seven fields start with set
 * defaults: instance type 0, busy status "BUSY", meeting status "CONFIRMED", not all-day, response
 * requested, reminder offset 900 and IsFinvited true. The rest start as null strings or default
 * DateTime values until a caller sets them. GetBoolInt converts a flag to 1 or 0.
 */
using System;

namespace Sylarex.Book
{
    public class CalendarItemInfo
    {
        /* Outlook的值   public   */
        private int mInstanceType = 0; //非周期

        /// <summary>
        /// Both status values are plain strings, and their setters accept any text, null included,
        /// so these literals are the only values the class supplies itself.
        /// </summary>
        private string mBusyStatus = "BUSY";
        private string mMeetingStatus = "CONFIRMED";

        private bool mIsAllDayEvent = false;

        private bool mResponseRequested = true;
        /// <summary>
        /// This default stays until ReminderOffset is set, and the setter stores any int, zero or
        /// negative included, without checking it.
        /// </summary>
        private int mReminderOffset = 900;
        /* Outlook的值    public   */

        private string mName;
        private string mLocation;
        /// <summary>
        /// Both times start at default(DateTime) and are never compared here, so an end earlier
        /// than the begin is kept exactly as given.
        /// </summary>
        private DateTime mBeginTime;
        private DateTime mEndTime;
        private string mMailToListMust;
        private string mMailToList;
        private string mSubject;
        private string mHtmlDescription;
        /// <summary>
        /// Unlike IsAllDayEvent, this flag starts true, so a caller that wants it off must clear it
        /// explicitly.
        /// </summary>
        private bool mIsFinvited = true;

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public bool IsAllDayEvent
        {
            get { return mIsAllDayEvent; }
            set { mIsAllDayEvent = value; }
        }
        public bool ResponseRequested
        {
            get { return mResponseRequested; }
            set { mResponseRequested = value; }
        }
        public int ReminderOffset
        {
            get { return mReminderOffset; }
            set { mReminderOffset = value; }
        }
        public string MailToListMust
        {
            get { return mMailToListMust; }
            set { mMailToListMust = value; }
        }
        public string MailToList
        {
            get { return mMailToList; }
            set { mMailToList = value; }
        }
        public string Subject
        {
            get { return mSubject; }
            set { mSubject = value; }
        }
        public string HtmlDescription
        {
            get { return mHtmlDescription; }
            set { mHtmlDescription = value; }
        }

        public bool IsFinvited
        {
            get { return mIsFinvited; }
            set { mIsFinvited = value; }
        }
        public string Location
        {
            get { return mLocation; }
            set { mLocation = value; }
        }
        public DateTime BeginTime
        {
            get { return mBeginTime; }
            set { mBeginTime = value; }
        }
        public DateTime EndTime
        {
            get { return mEndTime; }
            set { mEndTime = value; }
        }

        public int InstanceType
        {
            get { return mInstanceType; }
            set { mInstanceType = value; }
        }
        public string BusyStatus
        {
            get { return mBusyStatus; }
            set { mBusyStatus = value; }
        }
        public string MeetingStatus
        {
            get { return mMeetingStatus; }
            set { mMeetingStatus = value; }
        }

        /// <summary>
        /// Works only from its argument and reads no fields, so GetBoolInt(IsAllDayEvent) gives 0
        /// on a new instance and GetBoolInt(ResponseRequested) gives 1.
        /// </summary>
        public int GetBoolInt(bool any)
        {
            if (any)
                return 1;
            else
                return 0;
        }
    }
}
