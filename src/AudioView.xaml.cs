using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Shell;
using AudioPhone7.Classes;


namespace AudioPhone7
{
    public partial class AudioView : PhoneApplicationPage
    {
        /// <summary>
        /// PlaySound and soundInstance are built in page_Loaded from the current item's audio. They
        /// stay null when there is no current item, and OnNavigatedFrom clears them.
        /// </summary>
        SoundEffect PlaySound;
        SoundEffectInstance soundInstance;
        /// <summary>
        /// Created only when a current item exists. It polls the playback state so the buttons can
        /// be reset after the clip ends.
        /// </summary>
        DispatcherTimer dt;

        public AudioView()
        {
            //The AdControl.TestMode should be set to false to run a production build on your device
            //or to create a Release build for upload to the Marketplace.
            InitializeComponent();
            // TestMode is set through the type, so it applies to every AdControl in the app. False
            // requests live ads.
            Microsoft.Advertising.Mobile.UI.AdControl.TestMode = false;
        }

        // When page is loaded set up varied references to objects that we need to use later
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing can be pressed until a current item is found and its sound has been
            // prepared.
            butStop.IsEnabled = false;
            butPlay.IsEnabled = false;
            butDelete.IsEnabled = false;

            // If there is no current sound, try to restore the one saved when we last left this page
            if (App.AppStore.Current == null)
            {
                // The list is loaded only when SList is null. Load() then tries to restore Current
                // from CurrentSound.sav, and Current may still be null afterwards.
                if (App.AppStore.SList == null) App.AppStore.Load();
                Load();
            }

            // Check if we have a current sound
            if (App.AppStore.Current!=null)
            {
                butStop.IsEnabled = false;
                butPlay.IsEnabled = true;
                butDelete.IsEnabled = true;
                txtTitle.Text = App.AppStore.Current.Title;
                // This page is read-only. Title and comment are shown but cannot be edited.
                txtTitle.IsEnabled = false;
                txtComment.Text = App.AppStore.Current.Comment;
                txtComment.IsEnabled = false;
                txtDateTime.Text = App.AppStore.Current.DisplayRecorded;
                txtDuration.Text = App.AppStore.Current.DisplayHowLong;

                // Check where the recording is. If its in store, its
                // filename will not be an empty string
                string sFilename = App.AppStore.Current.FileName;
                // A null FileName is treated like an empty one, so the audio comes from
                // ArrRecording.
                if (sFilename == null) sFilename = "";
                if (sFilename!="")
                {
                    // Load recording from storage
                    try
                    {
                        IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
                        IsolatedStorageFileStream _FileStreamRead =
                            new IsolatedStorageFileStream(App.AppStore.Current.FileName,
                                FileMode.Open,
                                isoFile);
                        BinaryReader reader = new BinaryReader(_FileStreamRead);

                        // The cast to int assumes the file is shorter than int.MaxValue bytes. The
                        // whole file is read in one call.
                        byte[] data = reader.ReadBytes((int)_FileStreamRead.Length);
                        _FileStreamRead.Close();
                        // The bytes are raw PCM with no header. The default microphone's sample
                        // rate and mono are assumed, so they must match how the clip was recorded
                        // or pitch and speed change.
                        PlaySound = new SoundEffect(data,
                            App.AppStore.microphone.SampleRate,
                                AudioChannels.Mono);
                        soundInstance = PlaySound.CreateInstance();

                    }
                    catch (Exception)
                    {
                        // A missing file or unusable data only disables play. Delete stays
                        // available so the item can still be removed.
                        butPlay.IsEnabled = false;
                    }
                }
                else
                {
                    // Play recording stored in the soundItem
                    try
                    {
                        byte[] soundbytes = App.AppStore.Current.ArrRecording;
                        PlaySound = new SoundEffect(soundbytes,
                            App.AppStore.microphone.SampleRate,
                                AudioChannels.Mono);
                        soundInstance = PlaySound.CreateInstance();
                    }
                    catch 
                    {
                        butPlay.IsEnabled = false;
                    }
                }

                // Start dispatch timer so that we can update buttons when
                // play has finished
                dt = new DispatcherTimer();
                // At 100 ms, the play button comes back at most about a tenth of a second after
                // playback ends.
                dt.Interval = TimeSpan.FromMilliseconds(100);
                dt.Tick += new EventHandler(dt_Tick);                
                dt.Start();
            }
            else
            {
                txtTitle.Text = "";
                txtTitle.IsEnabled = false;
                txtComment.Text = "";
                txtComment.IsEnabled = false;
                txtDateTime.Text = "";
                txtDuration.Text = "";
                butStop.IsEnabled = false;
                butPlay.IsEnabled = false;
                butDelete.IsEnabled = false; 
            }
        }
        private void MediaStuff()
        {
        }
        
        // When view page is closed, save the current sound we were playing, so that
        // when we return to this page, we can start playing it back again
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // When no current item was loaded, dt is null. The resulting exception lands in the
            // catch, and base.OnNavigatedFrom still runs in finally.
            try
            {
                // Save runs first so the current item is persisted even if the cleanup below
                // throws.
                Save();

                // soundInstance is null when the item's sound could not be loaded.
                if (soundInstance != null && soundInstance.State == SoundState.Playing)
                {
                    soundInstance.Stop();
                }
                dt.Stop();
                dt = null;
                soundInstance = null;
                PlaySound = null;
            }
            catch
            { }
            finally
            {
                base.OnNavigatedFrom(e);
            }
        }

        // Check if sound has stopped playing
        private void dt_Tick(object sender, EventArgs e)
        {
            // This fires on every tick while stopped, setting the same button states each time.
            if (soundInstance!=null)
                if (soundInstance.State != SoundState.Playing)
                {
                    butStop.IsEnabled = false;
                    butPlay.IsEnabled = true;
                }
        }

        // Play of sound (plays the users recording SAVED in isolated storage)
        private void playSound_Saved()
        {
            // Runs on the worker thread started by butPlay_Click.
            soundInstance.Play();
            
        }

        private void butDelete_Click(object sender, RoutedEventArgs e)
        {
            SoundItem itm = App.AppStore.Current; 

            // itm is assumed non-null. Delete is enabled only when Current is set.
            if (MessageBox.Show("Delete '" + itm.Title + "', do you want to continue?",
                "Delete", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Remove sound item from the soundlist
                App.AppStore.SList.SList.Remove(itm);
                
                // Save the list
                Thread saveThread = new Thread(MiniSave);
                // The item is removed from SList before the thread starts, so the saved list no
                // longer holds it. The file deletions below run on the UI thread alongside it.
                saveThread.Start();

                // Delete the recording from storage
                IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
                string sFilename = itm.FileName;
                // Only items with a FileName have their own recording file. Items carrying
                // ArrRecording have a null or empty one.
                if (!String.IsNullOrEmpty(sFilename)) isoFile.DeleteFile(sFilename);
                App.AppStore.Current = null;
                // Clearing Current and removing CurrentSound.sav keeps page_Loaded from restoring
                // the deleted item.
                if (isoFile.FileExists("CurrentSound.sav")) isoFile.DeleteFile("CurrentSound.sav");
                
                // Back to list
                GoBack();
            }
        }

        private void MiniSave()
        {
            App.AppStore.Save();
        }

        // PLay the audio recording
        private void butPlay_Click(object sender, RoutedEventArgs e)
        {
            Thread playbackThread;

            // Notes: Earlier versions of this app used the MediaPlayer to play back
            // the recordings. This caused a problem on the O2 phone. If Spotify was running in the background, 
            // upon closing this app, it would trigger Spotify to play its music.
            // To get round this, we now use a SoundEffect and the SoundEffectInstance.

            // Let user know that music is playing (we could be playing back the 
            // recording while a song is being played through the default music player).
            if (!MediaPlayer.GameHasControl)
            {
                if (MessageBox.Show("Music is currently playing, do you wish to continue playing the audio?",
                    "Play audio?", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // Play has no effect on an instance that is already playing, so it is stopped first
            // and the clip starts again from the beginning.
            if (soundInstance.State == SoundState.Playing)
            {
                soundInstance.Stop();
            }

            // Play
            playbackThread = new Thread(playSound_Saved);
            playbackThread.Start();

            // Button setup
            butStop.IsEnabled = true;
            butPlay.IsEnabled = false;
        }

        // Stop playing audio

        private void butStop_Click(object sender, RoutedEventArgs e)
        {
            // Stop Music
            if (soundInstance.State == SoundState.Playing)
            {
                soundInstance.Stop();
            }

            butStop.IsEnabled = false;
            butPlay.IsEnabled = true;
        }

        private void butReturn_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        // Return to list page
        private void GoBack()
        {
            App.AppStore.ViewList = true;
            // Navigate goes forward, not back, so each return adds another MainPage entry to the
            // back stack.
            this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        // Save the soundItem that we loaded up in this page, so that we can resume playback
        // of the sound when we navigate back into this page
        public void Save()
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            if (App.AppStore.Current!=null)
            {
                try
                {
                    string fileName = "CurrentSound.sav";
                    if (isoFile.FileExists(fileName))
                    {
                        isoFile.DeleteFile(fileName);
                    }
                    using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileName, FileMode.Create, isoFile))
                    {
                        // Current is wrapped in a one-item SoundList so the same serializer type
                        // as the main list can be used. Load reads element 0.
                        SoundList songs = new SoundList(); 
                        songs.SList.Add(App.AppStore.Current);
                        System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(SoundList));
                        Serializer.Serialize(isostream, songs);
                        isostream.Close();
                    }
                }
                catch (Exception exc)
                {
                    string st = exc.ToString(); 
                }
            }
            else
            {
                // With no current item, the file is removed so a later page_Loaded does not
                // restore a stale item.
                string fileName = "CurrentSound.sav";
                if (isoFile.FileExists(fileName))
                {
                    isoFile.DeleteFile(fileName);
                }
            }
        }

        // Load the currently playing/set soundItem
        public void Load()
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            string fileName = "CurrentSound.sav";
            if (isoFile.FileExists(fileName))
            {
                try
                {
                    using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileName, FileMode.Open, isoFile))
                    {
                        System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(SoundList));
                        SoundList songs = (SoundList)Serializer.Deserialize(isostream);
                        // Only the first item is used. An empty list throws into the catch below,
                        // leaving Current unchanged.
                        App.AppStore.Current = songs.SList[0];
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
