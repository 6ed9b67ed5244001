// Stand-in for Android.Content.ContentResolver: files for file URIs, and the SMS inbox as an in-memory table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>Stub-only: the rows of content://sms/inbox (columns such as _id, address, body, read, date) the device fills.</summary>
        public static readonly List<Dictionary<string, string>> SmsInbox = new List<Dictionary<string, string>>();

        internal readonly List<(Uri Uri, bool Descendants, ContentObserver Observer)> observers = new List<(Uri, bool, ContentObserver)>();

        /// <summary>
        /// Opens the URI's path as a local file whatever its scheme, where Android goes through the
        /// URI's content provider.
        /// </summary>
        public Stream OpenInputStream(Uri uri) => File.OpenRead(uri.Path);
        /// <summary>As a document provider opens it: "w" writes from the start and keeps what lies past the new end, "wt" truncates.</summary>
        public Stream OpenOutputStream(Uri uri, string mode) => mode.Contains('t') ? File.Create(uri.Path) : File.OpenWrite(uri.Path);

        /// <summary>
        /// Keeps nothing, unlike Android, which keeps the grant across restarts.
        /// </summary>
        public void TakePersistableUriPermission(Uri uri, ActivityFlags modeFlags) { }

        public void RegisterContentObserver(Uri uri, bool notifyForDescendants, ContentObserver observer)
        {
            lock (observers) observers.Add((uri, notifyForDescendants, observer));
        }

        public void UnregisterContentObserver(ContentObserver observer)
        {
            lock (observers) observers.RemoveAll(o => o.Observer == observer);
        }

        /// <summary>Tells the observers of the URI (or of a parent registered with descendants) that it changed.</summary>
        public void NotifyChange(Uri uri, ContentObserver observer)
        {
            List<ContentObserver> targets;
            lock (observers)
                targets = observers.Where(o => o.Uri.ToString() == uri.ToString() || (o.Descendants && uri.ToString().StartsWith(o.Uri.ToString().TrimEnd('/') + "/")))
                    .Select(o => o.Observer).ToList();
            foreach (var target in targets)
                target.DispatchChange(false, uri);
        }

        /// <summary>Answers content://sms/inbox; selection is "column=?" terms joined by AND, sortOrder "column [asc|desc]".</summary>
        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri.Scheme != "content" || uri.Authority != "sms")
                return null;
            IEnumerable<Dictionary<string, string>> rows;
            lock (SmsInbox) rows = SmsInbox.ToList();
            if (!string.IsNullOrEmpty(selection))
            {
                var terms = selection.Split(new[] { " and ", " AND " }, StringSplitOptions.None);
                for (var i = 0; i < terms.Length; i++)
                {
                    var column = terms[i].Split('=')[0].Trim();
                    var value = selectionArgs[i];
                    rows = rows.Where(r => r.TryGetValue(column, out var v) && v == value);
                }
            }
            if (!string.IsNullOrEmpty(sortOrder))
            {
                var parts = sortOrder.Trim().Split(' ');
                // Every sort column is read as a number, and text or missing values count as 0.
                Func<Dictionary<string, string>, long> key = r => r.TryGetValue(parts[0], out var v) && long.TryParse(v, out var n) ? n : 0;
                rows = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase) ? rows.OrderByDescending(key) : rows.OrderBy(key);
            }
            // A null projection leaves the cursor with no columns, so GetColumnIndex throws, while
            // Android returns all columns.
            return new ListCursor(projection, rows.ToList());
        }

        private sealed class ListCursor : Java.Lang.Object, ICursor
        {
            private readonly string[] columns;
            private readonly List<Dictionary<string, string>> rows;
            private int position = -1;

            public ListCursor(string[] columns, List<Dictionary<string, string>> rows) { this.columns = columns; this.rows = rows; }

            public bool IsClosed { get; private set; }
            public bool MoveToFirst() { position = 0; return rows.Count > 0; }
            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
            public string GetString(int columnIndex) => rows[position].TryGetValue(columns[columnIndex], out var value) ? value : null;
            public void Close() => IsClosed = true;
        }
    }
}
