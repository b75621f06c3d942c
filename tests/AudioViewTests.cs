/*
 * Checks the AudioView page by feeding the runner input lines and reading what it prints, the
 * files under the phone's Home folder and the speaker file. WithRecording saves a recording titled
 * Walk in one run, and each test's lines go to a later run of the same phone. Open waits 500 ms so
 * the list can load, selects pivot item 1 and taps the first entry of lstAudio.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class AudioViewTests
    {
        // A phone with one saved recording, and the lines that open it on AudioView.
        private static Phone WithRecording()
        {
            var phone = new Phone();
            phone.Run(Phone.Recorded("Walk"));
            return phone;
        }

        private const string Open = "wait 500\npivot 1\ntap lstAudio 0\n";

        [Fact]
        public void OpenShowsTheRecordingReadOnlyOnceTheListHasLoaded()
        {
            // The tap before any wait must not open the recording, so the output still starts on
            // MainPage; only the tap after Open's wait reaches AudioView, and the checks read the
            // text from there on.
            var output = WithRecording().Run("pivot 1\ntap lstAudio 0\nshow\n" + Open + "show\n");

            Assert.StartsWith("page: MainPage", output);
            var view = output.Substring(output.IndexOf("page: AudioView"));
            Assert.Contains("txtTitle TextBox \"Walk\" disabled", view);
            Assert.Contains("txtComment TextBox \"about Walk\" disabled", view);
            Assert.Contains("txtDuration TextBlock \"1 secs\"", view);
            Assert.Contains("butPlay Button \"play\" enabled", view);
            Assert.Contains("butStop Button \"stop\" disabled", view);
            Assert.Contains("butDelete Button \"delete\" enabled", view);
        }

        [Fact]
        public void PlayGivesTheSpeakerTheSavedFile()
        {
            var phone = WithRecording();
            var output = phone.Run(Open + "tap butPlay\nshow\ntap butStop\nshow\ntap butPlay\nwait 1700\nshow\n");

            var saved = File.ReadAllBytes(Directory.GetFiles(phone.Home, "*.snd", SearchOption.AllDirectories).Single());
            // Each Play appends the whole clip to the speaker file, so two plays give the saved
            // bytes twice; the Stop in between lets the second Play start.
            Assert.Equal(saved.Concat(saved), File.ReadAllBytes(phone.SpeakerPath));
            var pages = output.Split("page: AudioView");
            Assert.Contains("butPlay Button \"play\" disabled", pages[1]);
            Assert.Contains("butPlay Button \"play\" enabled", pages[2]);
            Assert.Contains("butPlay Button \"play\" enabled", pages[3]);
        }

        [Fact]
        public void DeleteAsksThenRemovesTheRecordingForGood()
        {
            var phone = WithRecording();
            var output = phone.Run(Open + "tap butDelete\ncancel\ntap butDelete\nok\nshow\n");

            // Three pieces mean the question was printed twice, once per tap; cancel keeps the
            // recording and ok deletes it.
            Assert.Equal(3, output.Split("MessageBox: Delete: Delete 'Walk', do you want to continue?").Length);
            Assert.Contains("page: MainPage", output);
            Assert.Contains("pivMain Pivot enabled SelectedIndex=1", output);
            Assert.Empty(Directory.GetFiles(phone.Home, "*.snd", SearchOption.AllDirectories));
            Assert.DoesNotContain("Walk", Phone.Shown(phone.Run("wait 500\nshow\n"), "lstAudio"));
        }

        [Fact]
        public void DeleteRemovesARecordingHeldInTheList()
        {
            // An item whose recording is held in the list has an empty FileName.
            var phone = WithRecording();
            var list = phone.Stored("SoundList.sav");
            File.WriteAllText(list, Regex.Replace(File.ReadAllText(list), "<FileName>.*</FileName>", "<FileName></FileName>"));
            var output = phone.Run(Open + "tap butDelete\nok\nwait 300\nshow\n");

            Assert.DoesNotContain("Walk", Phone.Shown(output, "lstAudio"));
        }

        [Fact]
        public void ReturnShowsTheList()
        {
            var output = WithRecording().Run(Open + "tap butReturn\nwait 300\nshow\n");

            Assert.Contains("pivMain Pivot enabled SelectedIndex=1", output);
            Assert.Contains("Title=Walk", Phone.Shown(output, "lstAudio"));
        }

        [Fact]
        public void ComesBackToTheSameRecordingAfterTheAppWasTombstoned()
        {
            var phone = WithRecording();
            phone.Run(Open + "deactivate\n");
            // With --activated, the app starts at the page written by deactivate and raises
            // Activated instead of Launching.
            var output = phone.Run("show\ntap butPlay\n", "--activated");

            Assert.StartsWith("page: AudioView", output);
            Assert.Contains("txtTitle TextBox \"Walk\" disabled", output);
            Assert.True(File.ReadAllBytes(phone.SpeakerPath).Length > 0);
        }
    }
}
