// Stand-in for the phone: the Silverlight for Windows Phone types (System.Windows.*) that the app
// calls. Nothing is drawn; layout is not kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace System.Windows
{
    public class DependencyProperty { }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public void SetValue(DependencyProperty dp, object value) { values[dp] = value; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonDown;
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonUp;

        /// <summary>
        /// The event reaches only this element in this stub; in Silverlight the mouse button events
        /// bubble up through the parent elements.
        /// </summary>
        internal void RaiseMouse(bool up)
        {
            var e = new MouseButtonEventArgs { OriginalSource = this };
            (up ? MouseLeftButtonUp : MouseLeftButtonDown)?.Invoke(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        // What x:Name registered in the XAML that this element is the root of, for FindName.
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }
        public object Tag { get; set; }
        public object DataContext { get; set; }
        public event RoutedEventHandler Loaded;

        public object FindName(string name) => Names.TryGetValue(name, out var found) ? found : null;

        internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) => Xaml.Load(component, resourceLocator);

        // True when a handler set Handled; otherwise the phone ends the app.
        internal bool Unhandled(Exception ex)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    // Prints the message; an OKCancel box takes its answer from the next input line.
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("MessageBox: " + (caption == "" ? "" : caption + ": ") + messageBoxText);
            if (button == MessageBoxButton.OK) return MessageBoxResult.OK;
            // Only an input line of exactly ok, after trimming, gives OK; any other line, and the
            // end of input, gives Cancel.
            return Console.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        /// <summary>
        /// Returns true without moving focus, where on the phone Focus returns whether focus was
        /// set.
        /// </summary>
        public bool Focus() => true;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class Image : FrameworkElement { }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty TopProperty = new DependencyProperty();
        public static readonly DependencyProperty LeftProperty = new DependencyProperty();
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;

        public List<object> Items { get; } = new List<object>();

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set { itemsSource = value; OnItemsChanged(); }
        }

        // The items shown: ItemsSource when it is set, else Items.
        internal IEnumerable<object> Shown => (itemsSource ?? Items).Cast<object>();

        internal virtual void OnItemsChanged() { }
    }

    public class ListBox : ItemsControl
    {
        /// <summary>
        /// Setting the index raises no event here, where the phone's ListBox raises
        /// SelectionChanged.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        public object SelectedItem => Shown.ElementAtOrDefault(SelectedIndex);

        internal override void OnItemsChanged() => SelectedIndex = -1;
    }

    public class SelectionChangedEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, object content) { Uri = uri; Content = content; }
        public Uri Uri { get; }
        public object Content { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    // Navigation is done at once: the old page's OnNavigatedFrom, the new page, the frame's
    // Navigated, then the page's Loaded.
    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }

        public bool Navigate(Uri source)
        {
            // The whole URI after the leading slashes, query string included, is taken as the
            // resource name; the phone splits off the query and passes it to the page.
            var type = Xaml.ClassOf(Application.Current.GetType().Assembly, source.OriginalString.TrimStart('/'));
            if (type == null)
            {
                frame.RaiseFailed(new NavigationFailedEventArgs(source, new InvalidOperationException("No page at " + source)));
                return false;
            }
            (frame.Content as Microsoft.Phone.Controls.PhoneApplicationPage)?.NavigatedFrom(new NavigationEventArgs(source, null));
            var page = (Microsoft.Phone.Controls.PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationService = this;
            frame.Content = page;
            frame.Source = source;
            frame.RaiseNavigated(new NavigationEventArgs(source, page));
            page.RaiseLoaded();
            return true;
        }
    }
}

namespace System.Windows.Threading
{
    // Ticks fall due only while the runner runs the dispatcher (its `wait`), on the runner's thread.
    public class DispatcherTimer
    {
        private static readonly List<DispatcherTimer> running = new List<DispatcherTimer>();
        private DateTime due;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            due = DateTime.UtcNow + Interval;
            if (!running.Contains(this)) running.Add(this);
        }

        public void Stop() => running.Remove(this);

        internal static void Run(TimeSpan span)
        {
            var end = DateTime.UtcNow + span;
            while (true)
            {
                foreach (var timer in running.ToArray())
                {
                    if (running.Contains(timer) && timer.due <= DateTime.UtcNow)
                    {
                        timer.due = DateTime.UtcNow + timer.Interval;
                        timer.Tick?.Invoke(timer, EventArgs.Empty);
                    }
                }
                var now = DateTime.UtcNow;
                if (now >= end) return;
                var next = running.Select(t => t.due).Append(end).Min();
                if (next > now) Thread.Sleep(next - now);
            }
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        public BitmapImage(Uri uriSource) { }
    }
}
