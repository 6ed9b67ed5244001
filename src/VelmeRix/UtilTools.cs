using System.Globalization;
using System.Net;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using VelmeRix.Maui.Common;

namespace VelmeRix;

public class UtilTools
{
    private static dynamic _spVoice;
    private static string _mNum;
    private static string _mac = "";

    public static string ToSBC(string input) //半角转全角
    {
        var c = input.ToCharArray();
        // A space becomes the ideographic space, and every other char below 127 is shifted into
        // the full-width block; chars 127 and up pass through unchanged.
        for (var i = 0; i < c.Length; i++)
            if (c[i] == 32)
            {
                c[i] = (char)12288;
                continue;
            }
            else if (c[i] < 127)
            {
                // Example: 'A' (65) + 65248 = 65313, the full-width A; control chars below 32 get
                // shifted as well.
                c[i] = (char)(c[i] + 65248);
            }

        return new string(c);
    }

    public static string ToDBC(string input) //全角转半角
    {
        var c = input.ToCharArray();
        for (var i = 0; i < c.Length; i++)
            if (c[i] == 12288)
            {
                c[i] = (char)32;
                continue;
            }
            else if (c[i] > 65280 && c[i] < 65375)
            {
                // Reverses ToSBC only for the open range 65281 to 65374, e.g. 65313 - 65248 = 65
                // ('A'); other chars are kept.
                c[i] = (char)(c[i] - 65248);
            }

        return new string(c);
    }

    /// <summary>
    ///     生成指定长度的随机密码
    /// </summary>
    /// <returns></returns>
    public static string GenerateRandomPassword(int length)
    {
        // Each char is drawn on its own with RandomNumberGenerator, uniformly over the alphabet
        // string, so length 0 returns an empty string.
        return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$%^&*()_+", length)
            .Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
    }

    /// <summary>
    ///     字符串转换成Unicode字符串
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string StringToUnicode(string s)
    {
        var charbuffers = s.ToCharArray();
        var sb = new StringBuilder();
        for (var i = 0; i < charbuffers.Length; i++)
        {
            var bytebuffers = Encoding.Unicode.GetBytes(charbuffers[i].ToString());
            sb.Append(string.Format("\\u{0:X2}{1:X2}", bytebuffers[1], bytebuffers[0]));
        }

        return sb.ToString();
    }


    /// <summary>
    ///     Unicode字符串转为正常字符串
    /// </summary>
    /// <param name="srcText"></param>
    /// <returns></returns>
    public static string UnicodeToString(string srcText)
    {
        var dst = "";
        var src = srcText;
        var len = srcText.Length / 6;
        for (var i = 0; i <= len - 1; i++)
        {
            // Skips the first two chars without checking them, then the four hex digits become the
            // high byte and the low byte.
            var str = src.Substring(0, 6).Substring(2);
            src = src.Substring(6);
            var bytes = new byte[2];
            bytes[1] = byte.Parse(int.Parse(str.Substring(0, 2), NumberStyles.HexNumber).ToString());
            bytes[0] = byte.Parse(int.Parse(str.Substring(2, 2), NumberStyles.HexNumber).ToString());
            dst += Encoding.Unicode.GetString(bytes);
        }

        return dst;
    }


    /// <summary>
    ///     当前时间转时间戳seconds
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string ConvertDateTimeToInt(DateTime time)
    {
        // The epoch DateTime has unspecified kind and is used as UTC, and F0 rounds the fraction,
        // so 1.5 s past the epoch prints "2".
        var span = time.ToUniversalTime().Subtract(new DateTime(1970, 1, 1));
        return span.TotalSeconds.ToString("F0");
    }

    public static DateTime ConvertStringToDateTime(string timeStamp)
    {
        // Parses whole seconds, converts the UTC instant to local time, and throws on non-numeric
        // input.
        return DateTimeOffset.FromUnixTimeSeconds(long.Parse(timeStamp)).DateTime.ToLocalTime();
    }

    /// <summary>  
    ///     MD5值计算  
    /// </summary>  
    /// <param name="str"> 字符串 </param>  
    /// <returns> MD5值 </returns>  
    public static string GetMd5HashFromString(string str)
    {
        var md5 = new MD5CryptoServiceProvider();
        var strBuffer = Encoding.UTF8.GetBytes(str); // 得到字符串参数
        var hash = md5.ComputeHash(strBuffer); // 哈希运算
        md5.Clear();
        var strResult = string.Empty;
        // Each byte is two uppercase hex digits, with PadLeft restoring a leading zero, e.g. 0x0A
        // becomes "0A", so the result is 32 chars.
        for (var i = 0; i < hash.Length; i++)
            strResult = strResult + hash[i].ToString("X").PadLeft(2, '0');

        return strResult.ToUpper();
    }

    /// <summary>  
    ///     MD5值计算  
    /// </summary>  
    /// <param name="buffer"> 字节流 </param>  
    /// <returns> MD5值 </returns>  
    public static string GetMd5HashFromBytes(byte[] buffer)
    {
        // Same digest and formatting as GetMd5HashFromString, taken straight from raw bytes
        // without UTF-8 encoding.
        var md5 = new MD5CryptoServiceProvider();
        var hash = md5.ComputeHash(buffer);
        md5.Clear();
        var strResult = string.Empty;
        for (var i = 0; i < hash.Length; i++)
            strResult = strResult + hash[i].ToString("X").PadLeft(2, '0');

        return strResult.ToUpper();
    }

    public static void HttpUploadFile(string url, byte[] fileData, string fileName, string paramName,  string contentType = "application/octet-stream")
    {
        // 生成边界符
        string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");

        // 文件开始边界符  
        byte[] beginBoundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

        // The body is one multipart part: a boundary, a Content-Disposition header naming the
        // field and file, the raw bytes, then the closing boundary followed by --.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.ContentType = "multipart/form-data; boundary=" + boundary;
        request.Method = "POST";
        request.KeepAlive = true;
        // Sends the credentials of the current process context with the request.
        request.Credentials = CredentialCache.DefaultCredentials;

        Stream requestStream = null;
        try
        {
            requestStream = request.GetRequestStream();
        }
        catch (Exception)
        {
            throw;
        }

        // 写入开始边界符  
        requestStream.Write(beginBoundary, 0, beginBoundary.Length);

        // 数据节点
        string fileHead = $"Content-Disposition: form-data; name=\"{paramName}\"; filename=\"{fileName}\"\r\nContent-Type: {contentType}\r\n\r\n";

        // 写入参数信息  
        byte[] paramHeadBytes = Encoding.UTF8.GetBytes(fileHead);
        requestStream.Write(paramHeadBytes, 0, paramHeadBytes.Length);

        // The file bytes are written unencoded between the UTF-8 part header and the ASCII end
        // boundary.
        requestStream.Write(fileData, 0, fileData.Length);

        // 结束边界符号
        byte[] endBoundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
        requestStream.Write(endBoundary, 0, endBoundary.Length);
        requestStream.Close();

        WebResponse responese = null;
        try
        {
            // The request is sent here, once the request stream is closed, and a non-success
            // status surfaces as an exception from this call.
            responese = request.GetResponse();

            var responseStream = responese.GetResponseStream();
            var reader = new StreamReader(responseStream);
            // The response body is read to the end and discarded, and the response is closed; a
            // failure closes it too and reaches the caller.
            reader.ReadToEnd();
            responese.Close();
            return;
        }
        catch (Exception e)
        {
            if (responese != null)
            {
                responese.Close();
                responese = null;
            }
            throw;
        }
        finally
        {
            request = null;
        }
    }

    /// <summary>
    /// Writes one key in the active scheme's ime.android.ini under ConfigManager.BASE_PATH; if the
    /// file is absent, nothing is created or written.
    /// </summary>
    public static void SetImeValue(string section, string keyName, string keyVal)
    {
        var imeFilePath = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, "ime.android.ini");
        // IniTools is loaded from the file before the write and saved after it, so the change
        // reaches disk within this call.
        if (File.Exists(imeFilePath))
        {
            IniTools.Init(imeFilePath);
            IniTools.WriteValue(section, keyName, keyVal);
            IniTools.Save();
        }
    }

    /// <summary>
    /// Same load, write, save sequence as SetImeValue, applied to ConfigManager.CONFIG_FILE_PATH.
    /// </summary>
    public static void SetBaseValue(string section, string keyName, string keyVal)
    {
        var baseFilePath = ConfigManager.CONFIG_FILE_PATH;
        if (File.Exists(baseFilePath))
        {
            IniTools.Init(baseFilePath);
            IniTools.WriteValue(section, keyName, keyVal);
            IniTools.Save();
        }
    }

    public static uint FindKeyByChar(string keychar)
    {
        var keyCode = 0u;
        // Returns the first key whose mapped string equals keychar, in dictionary order, or 0 when
        // none matches.
        foreach (var key in ConfigManager.KeyMap.Keys)
            if (keychar == ConfigManager.KeyMap[key])
            {
                keyCode = key;
                break;
            }

        return keyCode;
    }

    /// <summary>
    ///     文本转语音，异步朗读
    /// </summary>
    /// <param name="content"></param>
    public static void Speach(string content)
    {
        // The voice object is created once through COM and reused, so later calls keep its last
        // voice, rate and volume settings.
        if (_spVoice == null) _spVoice = Activator.CreateInstance(Type.GetTypeFromProgID("SAPI.SpVoice"));
        try
        {
            // 获取可用的语音列表
            var voiceSelected = _spVoice.GetVoices("", "").Value[ConfigManager.Current.VoiceIndex];
            // The voice, rate and volume are read again from ConfigManager.Current on each call.
            // An index out of range, or any other failure, is swallowed and nothing is spoken.
            _spVoice.Voice = voiceSelected;
            _spVoice.Rate = ConfigManager.Current.VoiceSpeed;
            _spVoice.Volume = ConfigManager.Current.VoiceVolume;
            // The async flag makes Speak return before speech ends, so the call does not block.
            _spVoice.Speak(content, SpeechVoiceSpeakFlags.SVSFlagsAsync);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Values passed to SAPI Speak; of these, only SVSFlagsAsync is used in this class.
    /// </summary>
    private enum SpeechVoiceSpeakFlags
    {
        SVSFDefault = 0,
        SVSFlagsAsync = 1,
        SVSFPurgeBeforeSpeak = 2,
        SVSFIsFilename = 4,
        SVSFIsXML = 8,
        SVSFIsNotXML = 16,
        SVSFPersistXML = 32,
        SVSFNLPSpeakPunc = 64,
        SVSFParseSapi = 65,
        SVSFParseSsml = 66,
        SVSFParseAutoDetect = 67,
        SVSFNLPMask = 64,
        SVSFParseMask = 65,
        SVSFVoiceMask = 127,
        SVSFUnusedFlags = -128
    }

    /// <summary>
    ///     通过SID授予文件读写权限
    /// </summary>
    /// <param name="filePath">路径</param>
    /// <param name="sidString">授权SID</param>
    public static void GrantAccessToSid(string filePath, string sidString)
    {
        try
        {
            var iFile = new FileInfo(filePath);
            var fileSecurity = iFile.GetAccessControl();
            // Allows Read and Write for the SID on this one file only, with no inheritance and no
            // propagation.
            var rule = new FileSystemAccessRule(new SecurityIdentifier(sidString), FileSystemRights.Read | FileSystemRights.Write,
                InheritanceFlags.None,
                PropagationFlags.None, AccessControlType.Allow);
            // The rule is added to the file's existing ACL and written back. Any failure, such as
            // a malformed SID or a missing file, is ignored without signal.
            fileSecurity.AddAccessRule(rule);
            iFile.SetAccessControl(fileSecurity);
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Returns an empty string, as GetCpuId and GetDiskVolumeSerialNumber do.
    /// </summary>
    public static string GetMNum()
    {
        return "";
    }

    private static string GetCpuId()
    {
        return "";
    }

    private static string GetDiskVolumeSerialNumber()
    {
        return "";
    }
}
