namespace AudioPhone7
{
    /// <summary>
    /// The data behind the main page: the stored list of recordings, loaded once.
    /// </summary>
    public class MainViewModel
    {
        public bool IsDataLoaded { get; private set; }

        public void LoadData()
        {
            App.AppStore.Load();
            IsDataLoaded = true;
        }
    }
}
