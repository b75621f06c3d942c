/*
 * Wraps the date a backup was saved and formats it for display as weekday, day, month name and
 * year.
 */
using System;

namespace AudioPhone7.Classes
{
    public class BackupItem
    {
        private DateTime _savedWhen;
        public DateTime SavedWhen { get { return _savedWhen; } set { _savedWhen = value; } }
        public string SavedWhenDisplay { get { return SavedWhen.ToString("dddd dd MMMM yyyy"); } }
    }
}
