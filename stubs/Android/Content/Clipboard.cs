// Stand-in for Android.Content's ClipboardManager, ClipData and ClipDescription: one primary text clip.
using System;

namespace Android.Content
{
    public class ClipboardManager : Java.Lang.Object
    {
        private ClipData primaryClip;

        public event EventHandler PrimaryClipChanged;

        public ClipData PrimaryClip
        {
            get => primaryClip;
            set { primaryClip = value; PrimaryClipChanged?.Invoke(this, EventArgs.Empty); }
        }

        public ClipDescription PrimaryClipDescription => primaryClip?.Description;

        public string Text
        {
            get => primaryClip?.GetItemAt(0)?.Text;
            set => PrimaryClip = new ClipData(value);
        }
    }

    public class ClipData : Java.Lang.Object
    {
        private readonly Item item;
        public ClipData(string text) { item = new Item(text); }
        public ClipDescription Description { get; } = new ClipDescription();
        /// <summary>
        /// Unlike Android, which throws for a bad index, this gives null.
        /// </summary>
        public Item GetItemAt(int index) => index == 0 ? item : null;

        public class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }
            public string Text { get; }
        }
    }

    public class ClipDescription : Java.Lang.Object
    {
        public const string MimetypeTextPlain = "text/plain";

        // Clips here are plain text, so only a text filter ("text/*", "text/plain", "*/*") matches.
        public string[] FilterMimeTypes(string mimeType)
            => mimeType == "*/*" || mimeType == "text/*" || mimeType == MimetypeTextPlain ? new[] { MimetypeTextPlain } : null;
    }
}
