using System;
using System.Collections.ObjectModel;

namespace AudioPhone7.Classes
{
    // The SoundItem Class
    // These can be stored in a list and saved out in serialized form
    public class SoundItem
    {
        private Guid _iD;
        private string _title;
        private string _comment;
        private byte[] _arrRecording; 
        private DateTime _whenRecorded;
        /// <summary>
        /// Minutes and Duration are shown together, with Duration as the seconds part. For example,
        /// 2 and 5 show "2 mins, 5 secs", and 0 and 42 show "42 secs".
        /// </summary>
        private int _minutes;
        private int _duration;
        private string _filename;

        // Getter/Setters
        public Guid ID { get { return _iD;} set{_iD= value;}}
        public string Title { get { return _title; } set { _title = value; } }
        public string Comment { get { return _comment; } set { _comment = value; } }
        /// <summary>
        /// The raw recording is held here when FileName is null or empty. Otherwise the audio is
        /// read from the file named by FileName.
        /// </summary>
        public byte[] ArrRecording { get { return _arrRecording; } set { _arrRecording = value; } }
        public DateTime WhenRecorded { get { return _whenRecorded; } set { _whenRecorded = value; } }
        public int Minutes { get { return _minutes; } set { _minutes = value; } }
        public int Duration { get { return _duration; } set { _duration = value; } }
        public string FileName { get { return _filename; } set { _filename = value; } }

        // Constructor
        public SoundItem()
        {
            // Clear out guid
            ID = new Guid();
            Minutes = 0;
            Duration = 0;
        }

        // I few "general purpose" properties used in the list
        public string DisplayHowLong { get { 
            if (Minutes>0) return Minutes + " mins, " + Duration + " secs";
            else return Duration + " secs";
        } set{} }
         
        /// <summary>
        /// Day and month names follow the current culture. The time uses the 24-hour clock.
        /// </summary>
        public string DisplayRecorded { get { return WhenRecorded.ToString("ddd dd MMMM yyyy, HH:mm:ss"); } 
            set { } 
        }
    }

    // This is a shortcut, we use the SoundList to serialize and deserialize
    // a list, rather than a strange array
    public class SoundList
    {
        /// <summary>
        /// This is a public field so XmlSerializer writes it. ObservableCollection raises change
        /// notifications on add and remove.
        /// </summary>
        public ObservableCollection<SoundItem> SList;
        public SoundList()
        {
            SList = new ObservableCollection<SoundItem>();
        }
    }
}
