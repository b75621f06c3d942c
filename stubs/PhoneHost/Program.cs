// The runner: a stand-in for the phone that starts the app and takes the user's taps as lines
// on standard input (see README.md for the lines it takes).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using AudioPhone7;

static class Program
{
    private static App app;

    private static int Main(string[] args)
    {
        // Where `deactivate` records the page, for `--activated` to come back to.
        var tombstone = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".phone-tombstone");
        var activated = args.Contains("--activated");
        PhoneApplicationService service = null;
        var started = Do(() =>
        {
            app = new App();
            service = app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().Single();
            if (activated) service.RaiseActivated(); else service.RaiseLaunching();
            var start = activated ? File.ReadAllText(tombstone)
                : "/" + XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"))
                    .Descendants("DefaultTask").Single().Attribute("NavigationPage").Value;
            app.RootFrame.Service.Navigate(new Uri(start, UriKind.Relative));
        });
        if (!started) return 1;

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 3);
            if (words[0] == "deactivate")
            {
                // As the phone does when the user leaves the app: the page is navigated from, then
                // the app is deactivated and tombstoned.
                var ok = Do(() =>
                {
                    (app.RootFrame.Content as PhoneApplicationPage)?.NavigatedFrom(new NavigationEventArgs(new Uri("app://external/"), null));
                    service.RaiseDeactivated();
                });
                // Only the current page's URI is kept, and it is written even when deactivation
                // failed; on tombstoning the phone also keeps the navigation back stack and the
                // State dictionaries.
                File.WriteAllText(tombstone, app.RootFrame.Source.OriginalString);
                return ok ? 0 : 1;
            }
            if (!Do(() => Act(words))) return 1;
        }
        // End of input stands for the user leaving the app from its first page, when the phone
        // raises Closing.
        return Do(service.RaiseClosing) ? 0 : 1;
    }

    // Runs a user's action; what escapes it goes to Application.UnhandledException, and unless a
    // handler sets Handled the app ends.
    private static bool Do(Action action)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            if (Application.Current != null && Application.Current.Unhandled(ex)) return true;
            Console.WriteLine("Unhandled exception: " + ex);
            return false;
        }
    }

    private static void Act(string[] words)
    {
        var page = (PhoneApplicationPage)app.RootFrame.Content;
        var name = words.Length > 1 ? words[1] : "";
        var target = page.FindName(name)
            ?? page.ApplicationBar?.Buttons.OfType<ApplicationBarIconButton>().FirstOrDefault(b => b.Text == name);
        switch (words[0])
        {
            case "wait":
                DispatcherTimer.Run(TimeSpan.FromMilliseconds(int.Parse(name)));
                return;
            case "show":
                Show(page);
                return;
            case "pivot":
                page.Names.Values.OfType<Pivot>().First().SelectedIndex = int.Parse(name);
                return;
        }
        if (target == null)
        {
            Console.WriteLine("No element " + name + " on " + page.GetType().Name);
            return;
        }
        if (target is Control { IsEnabled: false } || target is ApplicationBarIconButton { IsEnabled: false })
        {
            Console.WriteLine(name + " is disabled");
            return;
        }
        switch (words[0])
        {
            case "type":
                ((TextBox)target).Text = words.Length > 2 ? words[2] : "";
                break;
            case "tap" when target is ListBox list:
                list.SelectedIndex = int.Parse(words[2]);
                list.RaiseMouse(false);
                list.RaiseMouse(true);
                break;
            case "tap" when target is Button button:
                button.RaiseClick();
                break;
            case "tap" when target is ApplicationBarIconButton icon:
                icon.RaiseClick();
                break;
            case "tap":
                ((UIElement)target).RaiseMouse(true);
                break;
            default:
                Console.WriteLine("Unknown line: " + string.Join(" ", words));
                break;
        }
    }

    // A line per named element: type, Text or Content, enabled, SelectedIndex; a ListBox's items
    // with their string properties.
    private static void Show(PhoneApplicationPage page)
    {
        Console.WriteLine("page: " + page.GetType().Name);
        foreach (var (name, element) in page.Names)
        {
            var type = element.GetType();
            var line = "  " + name + " " + type.Name;
            var text = type.GetProperty("Text")?.GetValue(element) ?? (type.GetProperty("Content")?.GetValue(element) as string);
            if (text != null) line += " \"" + text + "\"";
            if (element is Control control) line += control.IsEnabled ? " enabled" : " disabled";
            if (type.GetProperty("SelectedIndex") is { } selected) line += " SelectedIndex=" + selected.GetValue(element);
            Console.WriteLine(line);
            if (element is ListBox list && list.ItemsSource != null)
            {
                var i = 0;
                foreach (var item in list.ItemsSource)
                    Console.WriteLine("    " + i++ + ": " + string.Join(" | ", item.GetType().GetProperties()
                        .Where(p => p.PropertyType == typeof(string)).Select(p => p.Name + "=" + p.GetValue(item))));
            }
        }
    }
}
