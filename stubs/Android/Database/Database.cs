// Stand-in for Android.Database: ContentObserver and ICursor.
using Android.OS;
using Uri = Android.Net.Uri;

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject
    {
        bool IsClosed { get; }
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    public abstract class ContentObserver : Java.Lang.Object
    {
        private readonly Handler handler;
        protected ContentObserver(Handler handler) { this.handler = handler; }

        public virtual void OnChange(bool selfChange, Uri uri) { }

        /// <summary>Runs OnChange on the observer's handler, or at once when it has none.</summary>
        public void DispatchChange(bool selfChange, Uri uri)
        {
            if (handler == null) OnChange(selfChange, uri);
            else handler.Post(() => OnChange(selfChange, uri));
        }
    }
}
