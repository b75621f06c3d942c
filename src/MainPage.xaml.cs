/*
 * Records microphone audio into the shared stream held by App.AppStore, plays it back, saves it as
 * a file in isolated storage with a list entry, and shows saved recordings, dated backups and a
 * product list across pivot pages. On load, a placeholder item is shown and a 100 ms
 * DispatcherTimer starts. The timer's first tick starts a worker thread running MiniLoad. Later
 * ticks swap in the loaded list once IsLoaded is set, notice when playback ends and update the
 * recording duration. Record, Stop and Play switch three buttons between states. Save requires a
 * title, recorded data and a finished load; it then writes the file, adds a SoundItem and persists
 * the list and backup on another thread. The bool flags are read and written by both the UI thread
 * and the worker threads.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using AudioPhone7.Classes;
using Microsoft.Advertising.Mobile.UI;





namespace AudioPhone7
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set by the play thread just before playback starts; the timer clears it once the
        /// instance is no longer playing.
        /// </summary>
        private bool soundIsPlaying = false;
        private SoundEffectInstance soundInstance;
        /// <summary>
        /// True from Record until Stop; while set, each tick rewrites lblDuration.
        /// </summary>
        private bool IsRecording = false;
        /// <summary>
        /// IsLoading ensures the load thread is started once, IsLoaded is set by that thread when
        /// it finishes, and IsListLoaded makes the swap to the real list happen a single time.
        /// </summary>
        private bool IsLoading = false;
        private bool IsLoaded = false;
        private bool IsListLoaded = false;
        AdControl _Ad;
        /// <summary>
        /// Taken when recording starts, shown in txtDateTime and stored on the SoundItem at save
        /// time.
        /// </summary>
        private DateTime RecordedWhen;

        System.Windows.Threading.DispatcherTimer dt;
        private DateTime StartTime;

        /// <summary>
        /// Kept so the product tap handler can look an item up by the tapped text or image.
        /// </summary>
        ObservableCollection<Classes.ProductItem> PList;


        // Constructor
        public MainPage()
        {
            InitializeComponent();
            DataContext = App.ViewModel;
            // The ad control is added after InitializeComponent because LayoutRoot must exist
            // first.
            Loaded += new RoutedEventHandler(MainPage_Loaded);
            _Ad = new Microsoft.Advertising.Mobile.UI.AdControl();
            _Ad.ApplicationId = "YOUR_AD_APPLICATION_ID";
            _Ad.AdUnitId = "YOUR_AD_UNIT_ID";
            _Ad.AdModel = Microsoft.Advertising.Mobile.UI.AdModel.ContextualAds;
            LayoutRoot.Children.Add(_Ad);
            // Canvas.Top and Canvas.Left of 0 put the ad at the top-left corner when its parent
            // lays out children as a Canvas.
            _Ad.SetValue(Canvas.TopProperty, 0.0);
            _Ad.SetValue(Canvas.LeftProperty, 0.0);
            AdControl.TestMode = false;
        }

        /// <summary>
        /// Shows a one-item "Loading..." list until the stored list is ready, then starts the
        /// polling timer that drives loading and UI updates.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            
            ObservableCollection<SoundItem> tmp = new ObservableCollection<SoundItem>();
            SoundItem si = new SoundItem();
            si.Title = "Loading...";
            tmp.Add(si);
            
            lstAudio.ItemsSource = tmp;
            dt = new System.Windows.Threading.DispatcherTimer();
            dt.Interval = TimeSpan.FromMilliseconds(100);
            dt.Tick += new EventHandler(dt_Tick);
            dt.Start();

            ProductsList();

            try
            {
                // When AppStore asks for the list view, the page jumps to pivot 1 and clears the
                // request; any exception here is swallowed so the form still resets below.
                if (App.AppStore.ViewList)
                {
                    pivMain.SelectedIndex = 1;
                    lstAudio.Focus();
                    App.AppStore.ViewList = false;
                }
            }
            catch { }

            NewItem();
            
        }

        /// <summary>
        /// Builds the fixed product list bound to lstProducts; each entry's DeepLink is later used
        /// as the marketplace content identifier.
        /// </summary>
        private void ProductsList()
        {
           
            PList = new ObservableCollection<Classes.ProductItem>();
            PList.Add(CreateProductItem("Calc percentage", "CalcPercentage.png", "PRODUCT_ID_CALC_PERCENTAGE", "FREE app for calculating percentages"));
            PList.Add(CreateProductItem("Calc tips 7", "CalcTips7.png", "PRODUCT_ID_CALC_TIPS", "FREE app for calculating tips"));
            PList.Add(CreateProductItem("GPS compass", "Compass.png", "PRODUCT_ID_GPS_COMPASS", "Calculate direction from GPS"));
            PList.Add(CreateProductItem("Fairy clock", "FairyClock.png", "PRODUCT_ID_FAIRY_CLOCK", "Pleasantly show the time to friends"));
            PList.Add(CreateProductItem("Life clock", "LifeClock.png", "PRODUCT_ID_LIFE_CLOCK", "How long have I lived!"));
            PList.Add(CreateProductItem("GPS calorie count", "GPScaloriecount.png", "PRODUCT_ID_GPS_CALORIE_COUNT", "Keep track of distance"));
            PList.Add(CreateProductItem("Winter robin", "WinterRobin.png", "PRODUCT_ID_WINTER_ROBIN", "Pet Robin game"));
            PList.Add(CreateProductItem("Ninja clock", "NinjaClock.png", "PRODUCT_ID_NINJA_CLOCK", "Show your martial arts friends"));
           
        
            
            lstProducts.ItemsSource = PList;
        }
        
        
        /// <summary>
        /// Copies the four strings into a new ProductItem without checking them.
        /// </summary>
        private Classes.ProductItem CreateProductItem(string ProductName, string FileName, string DeepLink, string Description)
        {
            Classes.ProductItem PI = new Classes.ProductItem();
            PI.ImageFileName = FileName;
            PI.ProductName = ProductName;
            PI.DeepLink = DeepLink;
            PI.Description = Description;
            return PI;
        }

        /// <summary>
        /// stop sound on close too
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stops whichever of recording or playback is active, then drops the sound instance
            // and the timer. Exceptions are swallowed so base.OnNavigatedFrom always runs. A later
            // Loaded event creates a new timer.
            try
            {
                // soundInstance is null until something has played.
                if(App.AppStore.microphone.State != MicrophoneState.Stopped)
                    App.AppStore.microphone.Stop();
                else if (soundInstance != null && soundInstance.State == SoundState.Playing)
                     soundInstance.Stop();
              
                soundInstance = null;
                dt.Stop();
                dt = null;
            }
            catch { }
            base.OnNavigatedFrom(e);
        }

        

        /// <summary>
        /// Resets the form to its ready-to-record state, where only Record is enabled. The shared
        /// stream is not cleared here; Record empties it instead.
        /// </summary>
        private void NewItem()
        {
            butRecord.IsEnabled = true;
            butStop.IsEnabled = false;
            butPlay.IsEnabled = false;
            txtTitle.Text = "";
            txtComment.Text = "";
            txtDateTime.Text = "None";
            txtTitle.Focus(); // also sets keyboard focus
            lblDuration.Text = "0";
            
        }
        


        //End startup functions
        #region Events Code
        void dt_Tick(object sender, EventArgs e)
        {
            // IsLoading is never set back to false, so the load thread starts only once for each
            // page instance.
            if (!IsLoading)
            {
                IsLoading = true;

                Thread t = new Thread(MiniLoad);
                t.Start();
            }


            // The swap waits for IsLoaded so that the list is not bound while the worker is still
            // filling it. IsSave is set to true here, and the list tap sets it to false before
            // opening a recording.
            if ((IsLoaded == true) && (IsListLoaded == false))
            {
                lstAudio.ItemsSource = App.AppStore.SList.SList;
                
                App.AppStore.IsSave = true;
                IsListLoaded = true;
            }

            // Playback end is found by polling the instance state every tick; once it stops,
            // Record and Play are enabled again.
            if (soundIsPlaying)
            {
                if (soundInstance.State != SoundState.Playing)
                {
                    soundIsPlaying = false;
                    butRecord.IsEnabled = true;
                    butStop.IsEnabled = false;
                    butPlay.IsEnabled = true;
                }
            }

            // Under a minute only seconds are shown, so 45 seconds reads "45 secs".
            if (IsRecording)
            {
                // Whole minutes are counted in total, so 3725 seconds reads "62 mins, 5 secs".
                TimeSpan ts = DateTime.Now.Subtract(StartTime);
                if (ts.TotalMinutes >= 1)
                    lblDuration.Text = (int)ts.TotalMinutes + " mins, " + ts.Seconds + " secs";
                else
                    lblDuration.Text = ts.Seconds + " secs";
            }
        }


        
        /// <summary>
        /// Starts a new recording. The stream is truncated to zero so earlier audio is discarded.
        /// The buffer is sized by the microphone for exactly one 500 ms block at its sample rate.
        /// </summary>
        private void butRecord_Click(object sender, RoutedEventArgs e)
        {
            HideKeyBoard();
            IsRecording = true;
            StartTime = System.DateTime.Now;
            lblDuration.Text = "0";

            RecordedWhen = System.DateTime.Now;
            // The label shows the short weekday, two-digit day, full month name, year and 24-hour
            // time.
            txtDateTime.Text = RecordedWhen.ToString("ddd dd MMMM yyyy, HH:mm:ss");

            App.AppStore.microphone.BufferDuration = TimeSpan.FromMilliseconds(500);
            App.AppStore.buffer = new byte[App.AppStore.microphone.GetSampleSizeInBytes(App.AppStore.microphone.BufferDuration)];
            App.AppStore.stream.SetLength(0);

            App.AppStore.microphone.Start();
            
            
            
            butStop.Focus();

            butRecord.IsEnabled = false;
            butStop.IsEnabled = true;
            butPlay.IsEnabled = false;
            
        }

        private void butStop_Click(object sender, RoutedEventArgs e)
        {
            HideKeyBoard();
            IsRecording = false;
            // While the microphone runs, Stop ends recording only; playback is stopped only when
            // the microphone is already stopped. soundInstance is null until the play thread has
            // made it.
            if (App.AppStore.microphone.State != MicrophoneState.Stopped)
                App.AppStore.microphone.Stop();
            else if (soundInstance != null && soundInstance.State == SoundState.Playing)
                soundInstance.Stop();

            // Play is enabled even if nothing was recorded; butPlay_Click itself does nothing when
            // the stream is empty.
            butRecord.IsEnabled = true;
            butStop.IsEnabled = false;
            butPlay.IsEnabled = true;
        }

        //Empty properties and data

        private void icoNew_Click(object sender, EventArgs e)
        {
            // On the list or backup pages the form is reset without asking. On the input page the
            // user must confirm, because typed entries and the recording state would be lost.
            if (pivMain.SelectedIndex >= 1) //not on right page
            {
                NewItem();
                pivMain.SelectedIndex = 0; //data input
                txtTitle.Focus();//keyboard focus
            }
            else
            {
                if (MessageBox.Show("Clear entries and start a new?", "New?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    NewItem();
                    pivMain.SelectedIndex = 0; //data input
                    txtTitle.Focus();//keyboard focus
                }
            }
        }



        private void icoSave_Click(object sender, EventArgs e)
        {

            // The checks run in order: title, then recorded audio, then a finished list load.
            // Saving before the load finishes would add to a list that is about to be replaced.
            if (txtTitle.Text == "")
            { MessageBox.Show("Please enter a title!"); }
            else
            if (App.AppStore.stream.Length == 0)
            { MessageBox.Show("Please record some voice!"); }
            else
            if (IsLoaded == false)
            {
                MessageBox.Show("Please wait, still loading all our voice");
            }
            else
            {
                // The first application bar button is disabled during the save and re-enabled on
                // both the failure path and the success path.
                ApplicationBarIconButton ib = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                ib.IsEnabled = false;

                // The SoundEffect is built from the raw mono PCM at the microphone's sample rate;
                // here it is used to get the recording's duration.
                SoundEffect sound = new SoundEffect(App.AppStore.stream.ToArray(), App.AppStore.microphone.SampleRate, AudioChannels.Mono);
                SoundItem si = new SoundItem();
                si.Title = txtTitle.Text;
                si.Comment = txtComment.Text;

                si.WhenRecorded = RecordedWhen;
                // Removing the hyphens from a GUID leaves 32 hex characters, so the name is those
                // 32 characters plus ".snd".
                string sFN = Guid.NewGuid().ToString().Replace("-", "") + ".snd";
                si.FileName = sFN;

                try
                {
                    IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
                    // FileMode.Create overwrites a file of the same name. The using block disposes
                    // the stream even if the write throws.
                    using (IsolatedStorageFileStream SaveFile = new IsolatedStorageFileStream(sFN, FileMode.Create, isoStore))
                    {
                        byte[] sndArray = App.AppStore.stream.ToArray();
                        BinaryWriter bw = new BinaryWriter(SaveFile);
                        bw.Write(sndArray);

                        SaveFile.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    string s = ex.ToString();
                    // No list entry is made for a recording that could not be stored.
                    MessageBox.Show("Could not save the recording!");
                    ib.IsEnabled = true;
                    return;
                }


                // Whole minutes are kept in total, so an hour and more is not dropped.
                si.Minutes = (int)sound.Duration.TotalMinutes;
                // Only the seconds part, 0 to 59, is kept here; for example, 125 seconds gives
                // Minutes 2 and Duration 5.
                si.Duration = sound.Duration.Seconds;


                // The entry is added on the UI thread first; MiniSave then writes the list and a
                // backup from a worker thread.
                App.AppStore.SList.SList.Add(si);

                Thread t = new Thread(MiniSave);
                t.Start();
                NewItem();
                ib.IsEnabled = true;

                // After saving, the form is cleared and the list pivot is shown.
                pivMain.SelectedIndex = 1; //show list
                lstAudio.Focus();
            }




        }
        #endregion
        //Supporting functions

        private void HideKeyBoard()
        {
            // Moving focus to the page takes it away from the text boxes, which closes the
            // on-screen keyboard.
            this.Focus(); //stop rp being input
        }

        /// <summary>
        /// Runs on a worker thread. Load is skipped when ViewList is true, and IsLoaded is set in
        /// every case, even when AppStore is null, so the timer always finishes its list swap.
        /// </summary>
        private void MiniLoad() //U.07Feb12 method added to make store load asynchronous
        {
            IsLoading = true;
            if (App.AppStore != null)
            {
                if (App.AppStore.ViewList == false)
                {
                    App.AppStore.Load(); //Load into list directly
                }
            }
            IsLoaded = true;
        }
        /// <summary>
        /// Writes the list and then the backup, in that order, off the UI thread.
        /// </summary>
        private void MiniSave()
        {
            App.AppStore.Save();
            App.AppStore.SaveBackup();
        }


        /// <summary>
        /// When the game does not have control of the media player, other music is playing, so the
        /// user is asked before playback.
        /// </summary>
        private void butPlay_Click(object sender, RoutedEventArgs e)
        {

            if (!MediaPlayer.GameHasControl)
                if(MessageBox.Show("Music is currently playing, do you wish to continue playing the audio?", "Play audio?",MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    return;


            HideKeyBoard();


            // Playback runs on its own thread, and the buttons switch so that only Stop is enabled
            // until the timer sees playback end.
            if (App.AppStore.stream.Length > 0)
            {
                Thread t = new Thread(playSound);
                t.Start();
                butPlay.IsEnabled = false;
                butRecord.IsEnabled = false;
                butStop.IsEnabled = true;
            }

        }
        /// <summary>
        /// Builds a fresh SoundEffect from the current stream on each play and keeps the instance
        /// in soundInstance, so Stop and the timer can reach it.
        /// </summary>
        void playSound()
        {
            SoundEffect sound = new SoundEffect(App.AppStore.stream.ToArray(), App.AppStore.microphone.SampleRate, AudioChannels.Mono);
            soundInstance = sound.CreateInstance();
            soundIsPlaying = true;
            soundInstance.Play();
        }




        //Extra page funcs ####################

        private void lstAudio_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Taps are ignored until loading is done, so the "Loading..." placeholder is never
            // opened. The chosen item is passed to AudioView through AppStore.Current.
            if (IsLoaded)
            {
                if (lstAudio.SelectedItem is SoundItem)
                {
                    SoundItem s = (SoundItem)lstAudio.SelectedItem;
                    App.AppStore.Current = s;
                    App.AppStore.IsSave = false;
                    this.NavigationService.Navigate(new Uri("/AudioView.xaml", UriKind.Relative));
                }
            }
        }



        private void icoPlay_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void icoDelete_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void pivMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Pivot 2 lists backups by asking BackupExists for each day, from now back through the
            // previous 13 days. That makes 14 checks, with the newest first.
            if (pivMain.SelectedIndex == 2) //backup screen
            {
                DateTime dtn = DateTime.Now;
                DateTime dtEnd = DateTime.Now.AddDays(-14);
                ObservableCollection<BackupItem> oBack = new ObservableCollection<BackupItem>();
                while (dtn > dtEnd)
                {
                    if (App.AppStore.BackupExists(dtn))
                    {
                        BackupItem bi = new BackupItem();
                        bi.SavedWhen = dtn;
                        oBack.Add(bi);
                    }

                    dtn = dtn.AddDays(-1);
                }
                lstBackup.ItemsSource = oBack;

 
            }

        }

        private void lblEmail_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the phone's email composer with the support address filled in.
            Microsoft.Phone.Tasks.EmailComposeTask ect = new Microsoft.Phone.Tasks.EmailComposeTask();
            ect.To = "support@voice-recorder.example";
            ect.Show();
        }

        /// <summary>
        /// After confirmation, overwrites the recordings with the chosen day's backup and rebinds
        /// lstAudio to whatever collection SList.SList now holds.
        /// </summary>
        private void lstBackup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (lstBackup.SelectedItem is BackupItem)
            {
                BackupItem bie = (BackupItem)lstBackup.SelectedItem;

                if(MessageBox.Show("Do you want to restore this date '" +bie.SavedWhen.ToString("dddd dd MMMM yyyy") + "' and OVERWRITE your current audio recordings?","Overwrite!", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                  App.AppStore.RestoreBackup(bie.SavedWhen);    
                  lstAudio.ItemsSource = App.AppStore.SList.SList;
                }
            }
        }

        /// <summary>
        /// A selected product opens its marketplace detail page directly.
        /// </summary>
        private void lstProducts_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (lstProducts.SelectedItem is  Classes.ProductItem)
            {
                Classes.ProductItem PI = (Classes.ProductItem)lstProducts.SelectedItem;
                Microsoft.Phone.Tasks.MarketplaceDetailTask D = new Microsoft.Phone.Tasks.MarketplaceDetailTask();
                
                D.ContentIdentifier = PI.DeepLink;
                D.Show();

            }
            else if(e.OriginalSource != null)
            {
                
                // When no item is selected, the tapped element is used instead. A TextBlock is
                // matched against each product's description or name, and an Image by its Tag
                // against the name. Only the first match opens.
                if(e.OriginalSource is TextBlock)
                {
                    TextBlock t = (TextBlock)e.OriginalSource;
                    foreach (Classes.ProductItem PI in PList)
                    {
                        if (PI.Description == t.Text || PI.ProductName == t.Text)
                        {
                            Microsoft.Phone.Tasks.MarketplaceDetailTask D = new Microsoft.Phone.Tasks.MarketplaceDetailTask();
                            
                            D.ContentIdentifier = PI.DeepLink;
                            D.Show();
                            
                            break;
                        }
                    }                
                }

                if (e.OriginalSource is Image)
                {
                    Image t = (Image)e.OriginalSource;
                    foreach (Classes.ProductItem PI in PList)
                    {
                        if (PI.ProductName == t.Tag)
                        {
                            Microsoft.Phone.Tasks.MarketplaceDetailTask D = new Microsoft.Phone.Tasks.MarketplaceDetailTask();

                            D.ContentIdentifier = PI.DeepLink;
                            D.Show();

                            break;
                        }
                    }  
                }
            }

        }
      
        
        

    }
}
