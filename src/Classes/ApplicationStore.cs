/*
 * Holds the app-wide sound list, the selected item and the microphone capture stream, and keeps
 * the XNA dispatcher pumped on a timer so audio and microphone events are processed. The list is
 * persisted as XML to one main file and to optional daily backup files, and the save methods write
 * a temporary file before swapping it in. Close unhooks the timer and microphone, so a closed
 * store must be replaced by a new one rather than reused.
 */
using System;
using System.Windows.Threading;
using Microsoft.Xna.Framework.Audio;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework;
using System.Xml;

namespace AudioPhone7.Classes
{
    // Store universal stuff for the life of the app in the ApplicationStore, which we then
    // refer to in our app later
    public class ApplicationStore
    {
        // Soundlist
        public SoundList SList;
        // Current selected sounditem
        public SoundItem Current;
        /// <summary>
        /// Runs only between construction and Close; Close sets it to null.
        /// </summary>
        private DispatcherTimer dt;
        /// <summary>
        /// Must be sized before the microphone raises BufferReady, because GetData fills it and its
        /// whole length is appended to the stream.
        /// </summary>
        public byte[] buffer;
        /// <summary>
        /// Set to true by the audio view just before it navigates back to the main page.
        /// </summary>
        public bool ViewList = false;
        public bool IsSave = false; 
        public MemoryStream stream = new MemoryStream();
        public Microphone microphone = Microphone.Default;
        
        // Constructor
        public ApplicationStore()
        {
            // Starts empty so Save has a list to write and readers have a list when no saved file
            // exists or Load fails.
            SList = new SoundList();
 
            // Keep the XNA framework dispatcher running
            dt = new DispatcherTimer();
            // 33 ms gives about thirty dispatcher updates a second.
            dt.Interval = TimeSpan.FromMilliseconds(33);
            dt.Tick += new EventHandler(dt_Tick);
            dt.Start();

            // When the microphone has more data, write it out to the stream
            microphone.BufferReady += new EventHandler<EventArgs>(microphone_BufferReady);
        }

        /// <summary>
        /// Each event appends one full buffer to the stream, so the stream grows for as long as the
        /// microphone keeps delivering data.
        /// </summary>
        private void microphone_BufferReady(object sender, EventArgs e)
        {
            microphone.GetData(buffer);
            stream.Write(buffer, 0, buffer.Length);
        }

        private void dt_Tick(object sender, EventArgs e)
        {
            
            try
            {
                // Lets XNA raise its queued events, such as BufferReady, and advance sound
                // playback; any exception is ignored so the timer keeps running.
                FrameworkDispatcher.Update();
            }
            catch 
            {}
        }

        public void Close()
        {
            dt.Stop();
            dt = null;
            // The store made again on activation hooks the microphone itself.
            microphone.BufferReady -= new EventHandler<EventArgs>(microphone_BufferReady);
        }

        // Test if there's a backup file that we could maybe look through
        public bool BackupExists(DateTime dt)
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // Backup names use a two-digit day, two-digit month and four-digit year, so there
                // is one backup name per calendar day.
                string sBak = "SoundList" + dt.ToString("ddMMyyyy") + ".sav";
                if (isoFile.FileExists(sBak))
                {
                    return true;
                }
            }
            catch (Exception exc)
            {
                string st = exc.ToString(); 
            }

            return false;
        }

        // Restore a soundlist
        public void RestoreBackup(DateTime dt)
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            string sBak = "SoundList" + dt.ToString("ddMMyyyy") + ".sav";
            if (isoFile.FileExists(sBak))
            {
                try
                {
                    using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(sBak, FileMode.Open, isoFile))
                    {
                        System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(SoundList));
                        // On a read failure SList keeps its previous contents.
                        SList = (SoundList)Serializer.Deserialize(isostream);
                        isostream.Close();
                    }
                }
                catch (Exception exc)
                {
                    string st = exc.ToString(); 
                }
            }
            // Runs even when the backup is missing or unreadable, so the main file is always
            // rewritten from whatever SList now holds.
            Save();
        }

        // Save a backup
        public void SaveBackup()
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                // A second backup on the same day replaces the first, once it is written whole.
                string fileName = "SoundList" + DateTime.Now.ToString("ddMMyyyy") + ".sav";
                using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileName + ".new", FileMode.Create, isoFile))
                {
                    System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(SoundList));
                    Serializer.Serialize(isostream, SList);
                    isostream.Close();
                }
                // The old file is deleted only after the new one has been written without
                // throwing; MoveFile then renames the temporary file into place.
                if (isoFile.FileExists(fileName))
                {
                    isoFile.DeleteFile(fileName);
                }
                isoFile.MoveFile(fileName + ".new", fileName);
            }
            catch (Exception exc)
            {
                string st = exc.ToString(); 
            }
        }

        // Save the soundlist
        public void Save()
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                string fileName = "SoundList.sav";
                // The list goes to a new file first, so a failed write leaves the saved list as
                // it was.
                using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileName + ".new", FileMode.Create, isoFile))
                {
                    System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(SoundList));

                    Serializer.Serialize(isostream, SList);

                    isostream.Close();
                }
                // Deleting first is needed because MoveFile does not replace an existing file of
                // the same name.
                if (isoFile.FileExists(fileName))
                {
                    isoFile.DeleteFile(fileName);
                }
                isoFile.MoveFile(fileName + ".new", fileName);
            }
            catch (Exception exc)
            {
                string st = exc.ToString(); 
            }
        }

        // Load the soundlist
        public void Load()
        {
            // Reads only the main file, never a backup or a leftover temporary file; if the file
            // is absent or unreadable, SList is left as it was.
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            string fileName = "SoundList.sav";
            if (isoFile.FileExists(fileName))
            {
                try
                {
                    using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileName, FileMode.Open, isoFile))
                    {
                        System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(SoundList));
                        SList = (SoundList)Serializer.Deserialize(isostream);
                        isostream.Close();
                    }
                }
                catch (Exception exc)
                {
                    string st = exc.ToString(); 
                }
            }
        }
    }
}
