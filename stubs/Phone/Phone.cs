// Stand-in for the phone: Microsoft.Phone (frame, pages, pivot, application bar, lifetime events,
// launchers) and the ad control, as far as the app calls them. The launchers print what the phone
// would open; the ad control shows nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        public PhoneApplicationFrame() { Service = new NavigationService(this); }

        internal NavigationService Service { get; }
        internal Uri Source { get; set; }
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        internal void RaiseNavigated(NavigationEventArgs e) => Navigated?.Invoke(this, e);
        internal void RaiseFailed(NavigationFailedEventArgs e) => NavigationFailed?.Invoke(this, e);
    }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal void NavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
    }

    public class Pivot : ItemsControl
    {
        private int selectedIndex;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value == selectedIndex) return;
                selectedIndex = value;
                // The arguments carry only OriginalSource; in the phone's Pivot, SelectionChanged
                // also gives the added and removed items.
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { OriginalSource = this });
            }
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
        internal void RaiseActivated() => Activated?.Invoke(this, new ActivatedEventArgs());
        internal void RaiseDeactivated() => Deactivated?.Invoke(this, new DeactivatedEventArgs());
    }

    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public string Text { get; set; }
        public Uri IconUri { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public void Show() => Console.WriteLine("EmailComposeTask: to " + To);
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public void Show() => Console.WriteLine("MarketplaceDetailTask: " + ContentIdentifier);
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    public enum AdModel { ContextualAds }

    public class AdControl : Control
    {
        public static bool TestMode { get; set; }
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
        public AdModel AdModel { get; set; }
    }
}
