// Stand-in for what the phone gives the keyboard besides the screen: its camera (an image file), SMS inbox,
// system broadcasts and microphone (with the speech service stand-in), each driven by a typed command.
using System.Buffers.Binary;
using Android.Content;
using VelmeRix.Maui;

namespace Device;

public sealed partial class KeyboardScreen
{
    /// <summary>The commands for the phone's camera, SMS, broadcasts and microphone; false for an unknown one.</summary>
    bool PhoneCommand(string verb, string rest)
    {
        var context = Android.App.Application.Context;
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (verb)
        {
            case "scan":
                // The person opens the barcode scanner and its camera photographs the image file.
                if (!File.Exists(rest))
                    return false;
                ZXing.Mobile.MobileBarcodeScanner.Camera = () => rest;
                var scanner = new BarCodeActivity();
                scanner.PerformCreate(null);
                SpinWait.SpinUntil(() => scanner.IsFinishing, TimeSpan.FromSeconds(30));
                return true;
            case "sms":
                // An SMS arrives: a new unread row in the inbox, then the SMS provider tells its observers.
                if (words.Length < 2)
                    return false;
                lock (ContentResolver.SmsInbox)
                    ContentResolver.SmsInbox.Add(new()
                    {
                        ["_id"] = (ContentResolver.SmsInbox.Count + 1).ToString(), ["address"] = words[0], ["read"] = "0",
                        ["body"] = rest[(rest.IndexOf(' ') + 1)..], ["date"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
                    });
                context.ContentResolver.NotifyChange(Android.Net.Uri.Parse("content://sms/inbox"), null);
                return true;
            case "broadcast":
                // Another app sends a broadcast: its action, then name=value string extras.
                if (words.Length < 1)
                    return false;
                var intent = new Intent(words[0]);
                foreach (var extra in words.Skip(1))
                    intent.PutExtra(extra[..Math.Max(0, extra.IndexOf('='))], extra[(extra.IndexOf('=') + 1)..]);
                context.SendBroadcast(intent);
                return true;
            case "unlock":
                // The person unlocks the screen: the system broadcasts that the user is present.
                context.SendBroadcast(new Intent(Intent.ActionUserPresent));
                return true;
            case "say":
                // The person speaks: the microphone hears a voice as long as the words, the speech service is told the words.
                Speech.DictationServer.Spoken(rest);
                Android.Media.AudioRecord.Hear(Voice(rest.Length));
                return true;
            case "open":
                // The person taps the text field again: the keyboard finishes, then starts for it.
                Service.OnFinishInputView(false);
                Service.OnStartInputView(Info, false);
                return true;
            default:
                return false;
        }
    }

    /// <summary>16 kHz 16-bit mono PCM of a 220 Hz tone, 0.3 s a character.</summary>
    static byte[] Voice(int characters)
    {
        var samples = characters * 4800;
        var pcm = new byte[samples * 2];
        for (var i = 0; i < samples; i++)
            BinaryPrimitives.WriteInt16LittleEndian(pcm.AsSpan(i * 2), (short)(8000 * Math.Sin(2 * Math.PI * 220 * i / 16000)));
        return pcm;
    }
}
