/*
 * Holds the fields of one calendar item: subject, location, begin and end times, description,
 * recipient lists and status settings. Each property only reads or writes its value, with no
 * checks. The defaults describe a busy, confirmed, not all-day item with reminder offset 900 and a
 * response requested. GetBoolInt maps a bool to 1 or 0 and uses no instance state.
 */
namespace Sylarex.Book
{
    using System;

    public class CalendarItemInfo
    {
        /// <summary>
        /// The defaults below apply until a setter replaces them.
        /// </summary>
        private string mBusyStatus = "BUSY";
        private string mHtmlDescription;
        private int mInstanceType = 0;
        private bool mIsAllDayEvent = false;
        private bool mIsFinvited = true;
        private string mLocation;
        private string mMailToList;
        private string mMailToListMust;
        private string mMeetingStatus = "CONFIRMED";
        private string mName;
        /// <summary>
        /// The default is 900; no unit is set here.
        /// </summary>
        private int mReminderOffset = 900;
        private bool mResponseRequested = true;
        private string mSubject;

        /// <summary>
        /// Returns 1 for true and 0 for false.
        /// </summary>
        public int GetBoolInt(bool any)
        {
            if (any)
            {
                return 1;
            }
            return 0;
        }

        public string BusyStatus
        {
            get
            {
                return this.mBusyStatus;
            }
            set
            {
                this.mBusyStatus = value;
            }
        }

        /// <summary>
        /// These auto-properties have no initializer, so they start at DateTime.MinValue until set.
        /// </summary>
        public System.DateTime BeginTime { get; set; }

        public System.DateTime EndTime { get; set; }

        /// <summary>
        /// This field has no default, so it is null until set; the same holds for Location,
        /// MailToList, MailToListMust, Name and Subject.
        /// </summary>
        public string HtmlDescription
        {
            get
            {
                return this.mHtmlDescription;
            }
            set
            {
                this.mHtmlDescription = value;
            }
        }

        public int InstanceType
        {
            get
            {
                return this.mInstanceType;
            }
            set
            {
                this.mInstanceType = value;
            }
        }

        public bool IsAllDayEvent
        {
            get
            {
                return this.mIsAllDayEvent;
            }
            set
            {
                this.mIsAllDayEvent = value;
            }
        }

        public bool IsFinvited
        {
            get
            {
                return this.mIsFinvited;
            }
            set
            {
                this.mIsFinvited = value;
            }
        }

        public string Location
        {
            get
            {
                return this.mLocation;
            }
            set
            {
                this.mLocation = value;
            }
        }

        public string MailToList
        {
            get
            {
                return this.mMailToList;
            }
            set
            {
                this.mMailToList = value;
            }
        }

        public string MailToListMust
        {
            get
            {
                return this.mMailToListMust;
            }
            set
            {
                this.mMailToListMust = value;
            }
        }

        public string MeetingStatus
        {
            get
            {
                return this.mMeetingStatus;
            }
            set
            {
                this.mMeetingStatus = value;
            }
        }

        public string Name
        {
            get
            {
                return this.mName;
            }
            set
            {
                this.mName = value;
            }
        }

        public int ReminderOffset
        {
            get
            {
                return this.mReminderOffset;
            }
            set
            {
                this.mReminderOffset = value;
            }
        }

        public bool ResponseRequested
        {
            get
            {
                return this.mResponseRequested;
            }
            set
            {
                this.mResponseRequested = value;
            }
        }

        public string Subject
        {
            get
            {
                return this.mSubject;
            }
            set
            {
                this.mSubject = value;
            }
        }
    }
}
