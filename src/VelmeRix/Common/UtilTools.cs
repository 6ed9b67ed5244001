using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using VelmeRix.Maui.Common;

namespace VelmeRix.Common;

/// <summary>
/// Static helpers for hashing, ini config writes, multipart upload and reverse key lookup.
/// </summary>
public class UtilTools
{
   /// <summary>
   /// 获取一个字符串的md5哈希码(大写)
   /// </summary>
   /// <param name="str">字符串</param>
   /// <returns>md5</returns>
   public static string GetMd5HashFromString(string str)
   {
      // byte array representation of that string
      MD5CryptoServiceProvider crypto = new MD5CryptoServiceProvider();
      //need UTF8 encoding
      byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);
      //Compute Hash
      byte[] hash = crypto.ComputeHash(strBytes);
      // Clear releases the provider's state; the hash bytes stay valid because they have already
      // been copied into the returned array.
      crypto.Clear();
      string md5 = string.Empty;
      for (int i = 0; i < hash.Length; i++)
         md5 += hash[i].ToString("X").PadLeft(2, '0');
      return md5.ToUpper();
   }
   /// <summary>
   /// Writes into the active scheme's ime.android.ini; when that file does not exist the call does
   /// nothing and no file is created.
   /// </summary>
   public static void SetImeValue(string section, string keyName, string keyVal)
   {
      var path = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, "ime.android.ini");
      if (File.Exists(path))
      {
         IniTools.Init(path);
         IniTools.WriteValue(section, keyName, keyVal);
         IniTools.Save();
      }
   }

   /// <summary>
   /// Same as SetImeValue, but it targets the base config file, and a missing file is skipped
   /// without raising an error.
   /// </summary>
   public static void SetBaseValue(string section, string keyName, string keyVal)
   {
      var path = ConfigManager.CONFIG_FILE_PATH;
      if (File.Exists(path))
      {
         IniTools.Init(path);
         IniTools.WriteValue(section, keyName, keyVal);
         IniTools.Save();
      }
   }

   /// <summary>
   /// 获取指定内容的MD5码
   /// </summary>
   /// <param name="buffer">指定内容的字符数组</param>
   /// <returns>MD5码</returns>
   public static string GetMd5HashFromBytes(byte[] buffer)
   {
      MD5CryptoServiceProvider crypto = new MD5CryptoServiceProvider();
      //Compute Hash
      byte[] hash = crypto.ComputeHash(buffer);
      crypto.Clear();
      string md5 = string.Empty;
      for (int i = 0; i < hash.Length; i++)
         md5 += hash[i].ToString("X").PadLeft(2, '0');
      return md5.ToUpper();
   }

   /// <summary>
   /// Http上传文件
   /// </summary>
   public static void HttpUploadFile(string url, byte[] fileData, string fileName, string paramName, string contentType = "application/octet-stream")
   {
      // Tick-based boundary, for example ticks 0x8dc1f2a3b4c5d6e gives the dashes followed by
      // "8dc1f2a3b4c5d6e"; it is unlikely to appear inside the file bytes.
      string boundary = "---------------------------" +
      DateTime.Now.Ticks.ToString("x");

      // The leading CRLF before the first boundary is allowed, because the multipart preamble may
      // be empty lines.
      byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" +
      boundary + "\r\n");

      var request = (HttpWebRequest)WebRequest.Create(url);
      request.ContentType = "multipart/form-data; boundary=" + boundary;
      request.Method = "POST";
      request.KeepAlive = true;
      request.Credentials = System.Net.CredentialCache.DefaultCredentials;

      Stream? requestStream = null;
      try
      {
         requestStream = request.GetRequestStream();
      }
      catch (Exception ex)
      {
         throw;
      }
      requestStream!.Write(boundarybytes, 0, boundarybytes.Length);

      // paramName and fileName are inserted into the quoted header exactly as given, so a quote
      // character inside them ends the value early.
      string headerTemplate = $"Content-Disposition: form-data; name=\"{paramName}\"; filename=\"{fileName}\"\r\n" +
          $"Content-Type: {contentType}\r\n\r\n";

      var headerBytes = System.Text.Encoding.UTF8.GetBytes(headerTemplate);

      //创建流 将文件写入
      requestStream.Write(headerBytes, 0, headerBytes.Length);
      requestStream.Write(fileData, 0, fileData.Length);
      //最后添加结尾
      byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
      requestStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);

      requestStream.Close();


      WebResponse wresponse = null!;
      try
      {
         // The response body is read and then discarded, and the response is closed. A failure
         // closes the response too and reaches the caller.
         wresponse = request.GetResponse();
         Stream responseStream = wresponse.GetResponseStream();
         StreamReader reader = new StreamReader(responseStream);
         reader.ReadToEnd();
         wresponse.Close();
      }
      catch (Exception ex)
      {
         if (wresponse != null)
         {
            wresponse.Close();
            wresponse = null!;
         }
         throw;
      }
      finally
      {
         request = null!;
      }
   }

   /// <summary>
   /// Linear reverse lookup over KeyMap; it returns the first matching key, or 0 when the character
   /// is not mapped.
   /// </summary>
   public static uint FindKeyByChar(string keychar)
   {
      uint keycode = 0;
      var keyset = ConfigManager.KeyMap.Keys;
      foreach (var key in keyset)
      {
         if (keychar == ConfigManager.KeyMap[key])
         {
            keycode = key;
            break;
         }
      }
      return keycode;
   }
}
