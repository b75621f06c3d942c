/*
 * Drives the recorder's main page end to end: each test feeds a fresh Phone a script of waits,
 * taps, typing, pivot switches and dialog answers, then checks the text dump that every "show"
 * prints. Each Phone has its own home directory, so stored lists and takes never leak between
 * tests, while a Phone reused for a second Run checks what outlives the process. Assertions search
 * the whole output, split it at each page header to inspect every show in order, or use
 * Phone.Shown to read one element from the last show.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class MainPageTests
    {
        [Fact]
        public void StartsOnTheMainPageWithTheProductsAndTheStoredList()
        {
            // The 500 ms wait lets the stored list and the products load before the dump.
            var output = new Phone().Run("wait 500\nshow\n");

            Assert.StartsWith("page: MainPage", output);
            Assert.Contains("butRecord Button \"record\" enabled", output);
            // Shown returns the element line plus its indented item lines, so nine lines means
            // eight products.
            Assert.Equal(9, Phone.Shown(output, "lstProducts").Split('\n').Length);
            Assert.DoesNotContain("Loading...", output);
        }

        [Fact]
        public void RecordCountsTheSecondsUntilStop()
        {
            var output = new Phone().Run("wait 300\ntap butRecord\nwait 1200\nshow\ntap butStop\nshow\n");

            // Cutting at the last page header keeps only the show taken while recording; the Shown
            // checks below read the show after stop.
            var recording = output.Substring(0, output.LastIndexOf("page: "));
            // About 1200 ms of recording shows as whole seconds, so the label reads one second.
            Assert.Contains("lblDuration TextBlock \"1 secs\"", recording);
            Assert.DoesNotContain("txtDateTime TextBlock \"None\"", recording);
            Assert.Contains("butRecord Button \"record\" disabled", recording);
            Assert.Contains("butStop Button \"stop\" enabled", recording);
            Assert.Contains("butPlay Button \"play\" enabled", Phone.Shown(output, "butPlay"));
            Assert.Contains("disabled", Phone.Shown(output, "butStop"));
        }

        [Fact]
        public void PlayGivesTheSpeakerTheTakeAndStopEndsItEarly()
        {
            var phone = new Phone();
            // The first show comes 100 ms into playback, the second after it has ended, and the
            // third after a play that is stopped at once.
            var output = phone.Run("wait 300\ntap butRecord\nwait 1200\ntap butStop\ntap butPlay\nwait 100\nshow\nwait 1200\nshow\ntap butPlay\ntap butStop\nshow\n");

            var heard = File.ReadAllBytes(phone.SpeakerPath);
            // The speaker file holds both plays back to back, so half its length is one take.
            var take = heard.Length / 2;
            // A take is written in whole 500 ms blocks.
            Assert.True(take > 0 && take % Phone.Block == 0);
            Assert.Equal(phone.Clip.Take(take), heard.Take(take));
            // The play that was stopped at once must still have written the same bytes as the
            // first one.
            Assert.Equal(heard.Take(take), heard.Skip(take));
            // Piece 0 is the text before the first show, so pieces 1 to 3 are the three shows in
            // order.
            var pages = output.Split("page: MainPage");
            Assert.Contains("butPlay Button \"play\" disabled", pages[1]);
            Assert.Contains("butPlay Button \"play\" enabled", pages[2]);
            Assert.Contains("butPlay Button \"play\" enabled", pages[3]);
        }

        [Fact]
        public void SaveListsTheTakeAndKeepsItForTheNextRun()
        {
            var phone = new Phone();
            var output = phone.Run(Phone.Recorded("Walk") + "show\n");

            // Saving moves the pivot to the list and clears the title box.
            Assert.Contains("pivMain Pivot enabled SelectedIndex=1", output);
            Assert.Contains("txtTitle TextBox \"\"", output);
            var item = Phone.Shown(output, "lstAudio");
            Assert.Contains("Title=Walk | Comment=about Walk", item);
            Assert.Contains("DisplayHowLong=1 secs", item);

            // A second Run starts a new process, so finding the take again proves the list was
            // stored under this Phone's home.
            Assert.Contains("Title=Walk", Phone.Shown(phone.Run("wait 500\nshow\n"), "lstAudio"));
            var saved = File.ReadAllBytes(Directory.GetFiles(phone.Home, "*.snd", SearchOption.AllDirectories).Single());
            // About 1.2 s of recording fills two blocks, or three if the timing runs over.
            Assert.True(saved.Length == 2 * Phone.Block || saved.Length == 3 * Phone.Block);
            Assert.Equal(phone.Clip.Take(saved.Length), saved);
        }

        [Fact]
        public void SaveAsksForATitleAndForARecording()
        {
            // The first save has no title and the second has no recording, so each triggers its
            // own message.
            var output = new Phone().Run("wait 300\ntap save\ntype txtTitle Walk\ntap save\nshow\n");

            Assert.Contains("MessageBox: Please enter a title!", output);
            Assert.Contains("MessageBox: Please record some voice!", output);
            // No item lines follow the element line, so nothing was added.
            Assert.Equal("  lstAudio ListBox enabled SelectedIndex=-1", Phone.Shown(output, "lstAudio"));
        }

        [Fact]
        public void NewAsksOnTheRecordPivotOnly()
        {
            // Cancel keeps "Walk" and OK clears it; on pivot 1, new clears without asking and
            // returns to the record pivot.
            var output = new Phone().Run("type txtTitle Walk\ntap new\ncancel\nshow\ntap new\nok\nshow\n"
                + "type txtTitle Run\npivot 1\ntap new\nshow\n");

            var pages = output.Split("page: MainPage");
            // Three pieces means the prompt appeared exactly twice, never for the tap on pivot 1.
            Assert.Equal(3, output.Split("MessageBox: New?: Clear entries and start a new?").Length);
            Assert.Contains("txtTitle TextBox \"Walk\"", pages[1]);
            Assert.Contains("txtTitle TextBox \"\"", pages[2]);
            Assert.Contains("txtTitle TextBox \"\"", pages[3]);
            Assert.Contains("pivMain Pivot enabled SelectedIndex=0", pages[3]);
        }
    }
}
