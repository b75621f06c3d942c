/*
 * Covers backup restore, the product and support links, saving on deactivation, and two in-process
 * checks of the model classes. The runner tests reuse one Phone across several Runs, so each
 * process sees what earlier ones stored under its home. The last test instead sets XDG_DATA_HOME
 * to a new temp directory and calls ApplicationStore directly.
 */
using System;
using System.IO;
using AudioPhone7.Classes;
using Xunit;

namespace Tests
{
    // Backups and restore, products, e-mail, being sent to the background, and the rules below them.
    public class MoreTests
    {
        [Fact]
        public void RestoreBringsBackTheDaysBackup()
        {
            var phone = new Phone();
            phone.Run(Phone.Recorded("Walk") + "wait 300\n" + Phone.Recorded("Run"));
            // The second run deletes the first list entry, which the checks below show is "Walk".
            phone.Run("wait 500\npivot 1\ntap lstAudio 0\ntap butDelete\nok\nwait 300\n");
            // The script shows the backup list, cancels a restore, shows again, confirms a
            // restore, shows again, then opens the first list entry and shows.
            var output = phone.Run("wait 500\npivot 2\nshow\ntap lstBackup 0\ncancel\nshow\ntap lstBackup 0\nok\nshow\n"
                + "pivot 1\ntap lstAudio 0\nshow\n");

            // Backups are labelled with the long day format, so today's backup carries today's
            // label.
            var day = DateTime.Now.ToString("dddd dd MMMM yyyy");
            Assert.Contains("0: SavedWhenDisplay=" + day, output);
            Assert.Contains("MessageBox: Overwrite!: Do you want to restore this date '" + day + "' and OVERWRITE", output);
            // Piece 0 comes before the first show, so pieces 2, 3 and 4 are the dumps after
            // cancel, after restore and after opening the entry.
            var pages = output.Split("page: ");
            Assert.DoesNotContain("Title=Walk", pages[2]);
            // The header is put back so Shown can find it and read only that dump.
            Assert.Contains("Title=Walk", Phone.Shown("page: " + pages[3], "lstAudio"));
            // The restored entry's recording was deleted: it opens, but can't be played.
            Assert.Contains("butPlay Button \"play\" disabled", pages[4]);
            Assert.Contains("butDelete Button \"delete\" enabled", pages[4]);
        }

        [Fact]
        public void AProductOpensItsMarketplaceDetails()
        {
            Assert.Contains("MarketplaceDetailTask: PRODUCT_ID_GPS_COMPASS", new Phone().Run("pivot 3\ntap lstProducts 2\n"));
        }

        [Fact]
        public void TheAddressMailsSupport()
        {
            Assert.Contains("EmailComposeTask: to support@voice-recorder.example", new Phone().Run("pivot 3\ntap lblEmail\n"));
        }

        [Fact]
        public void DeactivateSavesTheListForActivation()
        {
            var phone = new Phone();
            phone.Run(Phone.Recorded("Walk") + "wait 300\ndeactivate\n");

            Assert.Contains("<Title>Walk</Title>", File.ReadAllText(phone.Stored("SoundList.sav")));
            // The "--activated" run must load the list from the file written on deactivation.
            Assert.Contains("Title=Walk", Phone.Shown(phone.Run("wait 500\nshow\n", "--activated"), "lstAudio"));
        }

        [Fact]
        public void DurationsShowMinutesOnlyWhenThereAreSome()
        {
            // Minutes appear only when they are nonzero; otherwise just seconds are shown.
            Assert.Equal("2 mins, 5 secs", new SoundItem { Minutes = 2, Duration = 5 }.DisplayHowLong);
            Assert.Equal("42 secs", new SoundItem { Duration = 42 }.DisplayHowLong);
        }

        [Fact]
        public void RestoreFromADayWithNoBackupKeepsTheList()
        {
            // A new data directory keeps this store away from any earlier backups.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("store").FullName);
            var store = new ApplicationStore();
            store.SList.SList.Add(new SoundItem { Title = "Walk" });

            store.RestoreBackup(new DateTime(2001, 2, 3));

            // The in-memory list still holds its single item after the restore.
            Assert.Equal("Walk", Assert.Single(store.SList.SList).Title);
        }
    }
}
