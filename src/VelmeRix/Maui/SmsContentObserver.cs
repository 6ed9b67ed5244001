/*
 * Watches the SMS content provider. On each change it reads the newest unread inbox message and
 * extracts a 4 to 6 digit verification code from it. A found code is sent as message 1001 to the
 * handler given at construction, so the consumer runs on that handler's thread. The id of the last
 * message examined is kept, so repeated change notifications for one message are handled once.
 */
using Android.Content;
using Android.OS;
using Android.Database;
using Android.Net;
using System.Text.RegularExpressions;
using Uri = Android.Net.Uri;
namespace VelmeRix.Maui;

internal class SmsContentObserver : ContentObserver
{
    private Context _context;
    private Handler _handler;

    public SmsContentObserver(Handler handler) : base(handler)
    {
    }

    public SmsContentObserver(Context context, Handler handler) : base(handler)
    {
        _context = context;
        _handler = handler;
    }

    public const string SMS_URI_BOX = "content://sms"; //全部短信
    public const string SMS_URI_INBOX = "content://sms/inbox"; //收件箱
    private const int MSG_RECEIVE_SMS = 1001; //自定义消息，表示对短信数据库的监视到了短信接收消息

    private string _smsId = string.Empty; //全局变量，用于存储短信的_id，防止两次读取同一短信变化记录

    public override void OnChange(bool selfChange, Uri uri)
    {
        ICursor cursor = null;
        try
        {
            base.OnChange(selfChange, uri);
            // Without the READ_SMS permission nothing is queried.
            if (_context.CheckSelfPermission(Android.Manifest.Permission.ReadSms) != Android.Content.PM.Permission.Granted)
            {
                return;
            }
            uri ??= Uri.Parse(SMS_URI_INBOX);

            if (uri == null || !uri.ToString().StartsWith(SMS_URI_BOX))
            {
                return; //如果Uri为空，或者不是短信的Uri，则不做处理
            }

            // Queries only unread inbox messages, newest first, and looks at the first row alone.
            cursor = _context.ContentResolver?.Query(Uri.Parse(SMS_URI_INBOX), new string[] { "_id", "address", "body", "read" }, "read=?", new string[] { "0" }, "date desc");
            if (cursor != null && cursor.MoveToFirst())
            {
                string currentId = cursor.GetString(cursor.GetColumnIndex("_id"));
                if (_smsId != currentId)
                {
                    //判断_id是否相等，当出厂自带模拟器时，会有两条记录通知短信变化，导致获取到最新短信读取2次
                    string body = cursor.GetString(cursor.GetColumnIndex("body"));
                    // The code must follow the marker word 验证码, optionally followed by 为 and by
                    // one space or colon. For example, 验证码为：123456 yields 123456. Only the first
                    // match is used.
                    if (body != null)
                    {
                        //最新消息内容
                        Match match = Regex.Match(body, @"验证码[为]?[\s\:\：]?(?<code>(\d{4,6}))");
                        if (match.Success)
                        {
                            Message msg = Message.Obtain(_handler, MSG_RECEIVE_SMS, match.Groups["code"].Value);
                            if (msg != null)
                            {
                                _handler.SendMessage(msg);
                            }
                        }
                    }
                    // The id is recorded even when no code matched, so the same message is not
                    // parsed again.
                    _smsId = currentId;
                    cursor.Close();
                }
            }
        }
        catch (Exception)
        {
            //忽略异常信息
        }
        finally
        {
            // Closes the cursor when the main path did not, for example when the newest id was
            // already handled or an exception occurred.
            if (cursor != null && !cursor.IsClosed)
            {
                cursor?.Close();
            }
        }
    }
}
