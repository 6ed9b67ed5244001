/*
 * Synchronizes the local configuration folder under BASE_PATH with a WebDAV server and holds the
 * ConfigManager settings. UploadConfig and DownloadConfig each build an authenticated WebDAV
 * client and walk the tree recursively through UploadDir and DownloadDir. Both apply the
 * "|"-separated block and white filters to names and compare last-write times so that unchanged
 * files are skipped. On download, a changed local file is backed up to ".bak" and either
 * overwritten or, in merge mode for .txt and .ini files, merged line by line by MergeFile
 * according to the AutoSyncConflict settings. SyncConfig runs a merge download and then an upload,
 * guarded by _syncComplete and throttled by a "lastsync" timestamp file, while Current lazily
 * creates the shared instance and loads its bin data file.
 */
using Android.Content;
using Android.Hardware.Input;
using Android.Telephony.Ims;
using AndroidX.DocumentFile.Provider;

using CommunityToolkit.Maui.Core.Extensions;

using Java.Nio.FileNio;
using Java.Util.Functions;

using Jint;

using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.LifecycleEvents;

using Newtonsoft.Json;

using VelmeRix.Debugs;
using VelmeRix.Input.Android;
using VelmeRix.Input.MessageEvents;
using VelmeRix.Maui;
using VelmeRix.Platforms.Android.T9Search;
using VelmeRix.Platforms.Maui;

using SQLitePCL;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

using Action = System.Action;
using Activity = Android.App.Activity;
using Console = System.Console;
using File = System.IO.File;
using ICredentials = System.Net.ICredentials;
using Intent = Android.Content.Intent;
using Math = System.Math;
using NetworkCredential = System.Net.NetworkCredential;
using PackageInfo = Android.Content.PM.PackageInfo;
using Path = System.IO.Path;
using Resources = Android.Content.Res.Resources;
using Thread = Java.Lang.Thread;
using TimeSpan = System.TimeSpan;
using Uri = System.Uri;

namespace VelmeRix;

public partial class ConfigManager
{
    /// <summary>
    /// Replaces DictStyle with a newly constructed default DictStyle; nothing is read from disk
    /// here.
    /// </summary>
    void ReadDictStyle()
    {
        DictStyle = new DictStyle();
    }
    public void LoadSkinConfig(string skinConfigPath)
    {

    }
    /// <summary>
    /// Uploads the whole BASE_PATH tree and returns UploadDir's result for the root folder, or
    /// false if any exception escapes; in that case the exception itself is not logged, only a
    /// fixed failure message goes to Logger.
    /// </summary>
    public bool UploadConfig(Action<string> log)
    {
        try
        {
            // The server certificate is accepted only when platform validation reported no
            // SslPolicyErrors, the configured user name and password are offered as credentials,
            // and gzip or deflate responses are decompressed transparently.
            var handler = new SocketsHttpHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip
                    | DecompressionMethods.Deflate,
                SslOptions = new System.Net.Security.SslClientAuthenticationOptions
                {
                    RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None
                },

                Credentials = new NetworkCredential(WebDavUserName, WebDavPassword)
            };

            // Passing true lets the HttpClient dispose the handler along with itself. BaseAddress
            // is built from WebDavServer, whose getter guarantees a trailing "/".
            var client = new WebDav.WebDavClient(new HttpClient(handler, true)
            {
                BaseAddress = new(WebDavServer),
            });
            return UploadDir(BASE_PATH, client, log);
        }
        catch (Exception e)
        {
            Logger?.Log($"上传失败!");
        }
        return false;
    }
    /// <summary>
    /// Mirrors one local folder onto the server, then recurses into its subfolders. Returns true
    /// when the folder is skipped by the block filter or processed, and false only when its remote
    /// folder can't be created; the results of the recursive calls are not inspected, so only the
    /// root folder's outcome reaches UploadConfig.
    /// </summary>
    private bool UploadDir(string dirPath, WebDav.WebDavClient client, Action<string> log)
    {
        var baseUri = WebDavBaseDir;
        // Remote folder path relative to the server: WebDavBaseDir followed by the local path with
        // BASE_PATH removed and backslashes turned into slashes. Example: BASE_PATH "/cfg",
        // dirPath "/cfg/wb/skin" and WebDavBaseDir "vr" give "vr/wb/skin"; for the root folder
        // itself the result is just "vr".
        var baseRemoteUri = baseUri + dirPath.Replace(BASE_PATH, "").Replace("\\", "/");
        // Empty entries are dropped, so an empty filter string yields no patterns at all.
        var blockStrs = UploadBlockFilter.Split('|', StringSplitOptions.RemoveEmptyEntries);
        var whiteStrs = UploadWhiteFilter.Split('|', StringSplitOptions.RemoveEmptyEntries);
        // The folder name is compared without its extension: a folder "skin.v2" is matched as
        // "skin".
        var dirName = Path.GetFileNameWithoutExtension(dirPath);
        //firstly, check the filter on the folder itself.
        //1. block filter.
        foreach (var blockStr in blockStrs)
        {
            // A pattern containing "*" has every "*" removed and matches any name that starts or
            // ends with the remainder, so "*.log" matches "a.log" and "tmp*" matches "tmpdir"; a
            // pattern without "*" must equal the whole name.
            if (blockStr.Contains("*"))
            {
                var temp = blockStr.Replace("*", "");
                if (dirName.StartsWith(temp) || dirName.EndsWith(temp))
                {
                    // A blocked folder ends the call with true, so neither its files nor any of
                    // its subfolders are uploaded.
                    return true;
                }
            }
            else if (dirName == blockStr)
            {
                return true;
            }
        }
        //ensure the dir exists on the server.
        var res = client.Propfind(WebDavServer + baseRemoteUri).Result;
        // A failed PROPFIND or an empty listing is treated as a missing folder and answered with
        // MKCOL. The calls block on .Result, so the whole upload runs synchronously on the calling
        // thread.
        if (!res.IsSuccessful || res.Resources.Count == 0)
        {
            var mr = client.Mkcol(WebDavServer + baseRemoteUri).Result;
            if (mr.IsSuccessful)
            {
                log(baseRemoteUri + ",已创建!");
            }
            else
            {
                log(baseRemoteUri + ",创建失败:" + mr.StatusCode + "," + mr.Description);
                // Without its remote folder nothing below this local folder can be stored, so its
                // files and subfolders are not attempted.
                return false;
            }
        }
        // Only files directly inside this folder; subfolders are handled by the recursion at the
        // end.
        var files = Directory.GetFiles(dirPath);
        if (files.Length > 0)
        {
            foreach (var file in files)
            {
                //2. block filter of files
                var fileName = Path.GetFileName(file);
                // A file is uploaded only if it first passes the block filter and then the white
                // filter.
                bool canUploadFile = false;

                //1. block filter.
                if (UploadBlockFilter != "*.*")
                {
                    // When UploadBlockFilter is exactly "*.*" the whole block check is bypassed
                    // and nothing is blocked; otherwise the first matching pattern blocks the file
                    // and the loop moves on to the next file.
                    bool isblock = false;
                    foreach (var blockStr in blockStrs)
                    {
                        if (blockStr.Contains("*"))
                        {
                            var temp = blockStr.Replace("*", "");
                            isblock = fileName.StartsWith(temp) || fileName.EndsWith(temp);
                        }
                        else
                        {
                            isblock = fileName == blockStr;
                        }
                        if (isblock)
                        {
                            break;
                        }
                    }
                    if (isblock)
                    {
                        continue;
                    }
                }
                //2. white filter of files
                if (UploadWhiteFilter == "*.*")
                {
                    // A white filter of exactly "*.*" admits every file that got past the block
                    // filter.
                    canUploadFile = true;
                }
                else
                {
                    // Each pattern is tried first against the file name, then against the folder
                    // name, so "wb" admits every file in a folder named "wb" and "*.txt" admits
                    // "a.txt" anywhere. With no patterns the loop never runs and canUploadFile
                    // stays false, so nothing in this folder is uploaded.
                    foreach (var whiteStr in whiteStrs)
                    {
                        if (whiteStr.Contains("*"))
                        {
                            var temp = whiteStr.Replace("*", "");
                            canUploadFile = fileName.StartsWith(temp) || fileName.EndsWith(temp);
                            if (canUploadFile)
                            {
                                break;
                            }
                            //need to check the file folder.
                            canUploadFile = dirName.StartsWith(temp) || dirName.EndsWith(temp);
                        }
                        else
                        {
                            canUploadFile = fileName == whiteStr;
                            if (canUploadFile)
                            {
                                break;
                            }
                            //need to check the file folder.
                            canUploadFile = dirName == whiteStr;
                        }
                        if (canUploadFile)
                        {
                            break;
                        }
                    }
                }



                if (canUploadFile)
                {
                    // The remote file is listed to compare modification times; if the PROPFIND
                    // fails, for example because the file does not exist yet, the file is simply
                    // uploaded.
                    var remoteFileUri = WebDavServer + baseRemoteUri + "/" + fileName;
                    //get the remote file
                    res = client.Propfind(remoteFileUri).Result;
                    if (res.IsSuccessful)
                    {
                        var rf = res.Resources.FirstOrDefault();
                        var loadTime = File.GetLastWriteTime(file);
                        // The upload is skipped only when the server's last-modified date equals
                        // the local last-write time exactly; a missing date or any difference
                        // leads to a fresh upload.
                        if (rf is not null && rf.LastModifiedDate == loadTime)
                        {
                            //the local file hasn't changed, skip it.
                            log(Path.GetFileName(file) + ",未修改跳过!");
                            continue;
                        }
                    }
                    // The target path is derived from the file's full local path in the same way
                    // baseRemoteUri is derived from the folder path.
                    var fpath = baseUri + file.Replace(BASE_PATH, "").Replace("\\", "/");
                    //upload
                    using var fileStream = File.OpenRead(file);
                    // The file stream is disposed at the end of this if block, after the PUT has
                    // completed. A failed PUT is logged with its status code and description but
                    // does not stop the remaining files.
                    var ures = client.PutFile(WebDavServer + fpath, fileStream).Result;
                    if (ures.IsSuccessful)
                    {
                        log(Path.GetFileName(file) + ",已上传!");
                    }
                    else
                    {
                        log(Path.GetFileName(file) + ",上传失败:" + ures.StatusCode + "," + ures.Description);
                    }

                }


            }
        }
        // Subfolders are processed after this folder's files, depth first.
        var dirs = Directory.GetDirectories(dirPath);
        if (dirs.Length > 0)
        {
            foreach (var dir in dirs)
            {
                UploadDir(dir, client, log);
            }
        }
        return true;
    }

    /// <summary>
    /// Mirrors one remote folder listing into BASE_PATH, recursing into subcollections. baseUri is
    /// the server URI of the sync root and is stripped from every resource URI to get the local
    /// relative path; name is this folder's display name, used to skip the entry for the folder
    /// itself. Failures are logged per file and never stop the walk.
    /// </summary>
    private void DownloadDir(string baseUri, string name, string dirUri, WebDav.WebDavClient client, Action<string> log, bool merge = false)
    {
        var pfres = client.Propfind(dirUri).Result;
        // Same pattern rules as UploadDir: entries with "*" match by prefix or suffix after the
        // "*" is removed, other entries must equal the whole display name, and "*.*" switches the
        // block filter off or makes the white filter admit everything.
        var whiteStrs = DownloadWhiteFilter.Split('|', StringSplitOptions.RemoveEmptyEntries);
        var blockStrs = DownloadBlockFilter.Split('|', StringSplitOptions.RemoveEmptyEntries);
        // A failed PROPFIND leaves this folder unprocessed without any log line.
        if (pfres.IsSuccessful)
        {
            foreach (var r in pfres.Resources)
            {
                if (r.DisplayName == name)
                {
                    continue;
                }
                var displayName = r.DisplayName;
                bool isBlocked = false;
                // Blocking applies to collections too, so a blocked folder is never descended
                // into.
                if (DownloadBlockFilter != "*.*")
                {
                    foreach (var blockStr in blockStrs)
                    {
                        if (blockStr.Contains("*"))
                        {
                            var temp = blockStr.Replace("*", "");
                            isBlocked = displayName.StartsWith(temp) || displayName.EndsWith(temp);
                        }
                        else
                        {
                            isBlocked = displayName == blockStr;
                        }
                        if (isBlocked)
                        {
                            break;
                        }
                    }
                    if (isBlocked)
                    {
                        continue;
                    }
                }
                bool canDownloadFile = false;
                // Unlike upload, the white filter here tests only the resource's own name, and its
                // result matters only for files: every collection that passes the block filter is
                // descended into.
                if (DownloadWhiteFilter != "*.*")
                {
                    foreach (var whiteStr in whiteStrs)
                    {
                        if (whiteStr.Contains("*"))
                        {
                            var temp = whiteStr.Replace("*", "");
                            canDownloadFile = displayName.StartsWith(temp) || displayName.EndsWith(temp);
                        }
                        else
                        {
                            canDownloadFile = displayName == whiteStr;
                        }
                        if (canDownloadFile)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    canDownloadFile = true;
                }
                if (r.IsCollection)
                {
                    // The same baseUri is passed down so that deeper paths stay relative to the
                    // sync root.
                    DownloadDir(baseUri, r.DisplayName, r.Uri, client, log, merge);
                }
                else
                {
                    if (canDownloadFile)
                    {
                        // The resource URI minus baseUri, URL-decoded, becomes the path under
                        // BASE_PATH. Example: baseUri "/dav/vr/" and r.Uri "/dav/vr/wb/a%20b.txt"
                        // give "wb/a b.txt", stored as BASE_PATH/wb/a b.txt.
                        var decodedUrl = System.Web.HttpUtility.UrlDecode(r.Uri.Replace(baseUri, ""));
                        var filePath = Path.Combine(BASE_PATH, decodedUrl);
                        // Rejects any decoded path that resolves outside BASE_PATH, such as one
                        // with ".." segments or an absolute path, which Path.Combine would return
                        // unchanged.
                        if (!IsInsideBasePath(filePath))
                        {
                            log?.Invoke($"{System.IO.Path.GetFileName(displayName)},路径无效跳过!");
                            continue;
                        }


                        //白名单
                        var sLastWriteTime = r.LastModifiedDate;
                        // Replaced by the local write time when a local file exists; only that
                        // case reads this value later.
                        var currLastWriteTime = sLastWriteTime;
                        //文件已经下载了将比较时间检查是否需要下载，这里要获取UID以防止覆盖第三方工具创建的文件

                        var currUID = GlobalContext.InputService?.ApplicationInfo.Uid;
                        // Both UIDs are gathered only for the log message shown when the local
                        // file can't be accessed; fileUID stays 0 if Stat throws.
                        var fileUID = 0;
                        try
                        {
                            if (System.IO.File.Exists(filePath))
                            {
                                // Os.Stat or GetLastWriteTime throwing sends control to the catch
                                // below, which skips the file instead of overwriting it.
                                fileUID = Android.Systems.Os.Stat(filePath).StUid;
                                currLastWriteTime = System.IO.File.GetLastWriteTime(filePath);
                                {
                                    // Equal times mean the local copy already matches the server,
                                    // typically because an earlier run set it to the server time,
                                    // so nothing is downloaded.
                                    if (currLastWriteTime == sLastWriteTime)
                                    {
                                        //没有修改文件，直接跳过
                                        log.Invoke($"{System.IO.Path.GetFileName(displayName)},未修改跳过!");
                                        continue;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            log?.Invoke($"{System.IO.Path.GetFileName(displayName)}文件访问失败，当前UID:{currUID}->文件UID:{fileUID}，可能使用第三方工具创建，请手动删除后进行同步!");
                            continue;
                        }

                        // The whole body is buffered in memory before the local file is touched,
                        // so an interrupted transfer never leaves a half-written file; the using
                        // declaration disposes the body stream afterwards. A failed GET skips the
                        // file without a log line.
                        var fileResponse = client.GetRawFile(r.Uri).Result;
                        using var responseStream = fileResponse.Stream;
                        if (fileResponse.IsSuccessful)
                        {
                            // Reads in 1024-byte chunks until Read returns 0 at the end of the
                            // stream; the final Write then copies zero bytes.
                            byte[] buffer = new byte[1024];
                            int readLength = 0;

                            MemoryStream ms = new MemoryStream();
                            int totalLength = 0;

                            do
                            {
                                readLength = fileResponse.Stream.Read(buffer, 0, buffer.Length);
                                ms.Write(buffer, 0, readLength);
                                totalLength += readLength;
                            } while (readLength > 0);

                            // The byte count must equal the size the server announced in the
                            // listing; otherwise the data is discarded and only an
                            // incomplete-download message is logged.
                            if (totalLength == r.ContentLength)
                            {
                                var data = ms.ToArray();
                                ms.Close();
                                ms.Dispose();
                                //create folder
                                var dirPath = Path.GetDirectoryName(filePath);
                                // Creates any missing parent folders of the target file.
                                if (!System.IO.Directory.Exists(dirPath)) System.IO.Directory.CreateDirectory(dirPath);

                                //file md5 compare


                                if (System.IO.File.Exists(filePath))
                                {
                                    // When the local file is newer than the server copy it may
                                    // hold local edits, so contents are compared by MD5 before
                                    // anything is replaced.
                                    if (currLastWriteTime > sLastWriteTime)
                                    {
                                        var fileMd5 = UtilTools.GetMd5HashFromBytes(System.IO.File.ReadAllBytes(filePath));
                                        var serverMd5 = UtilTools.GetMd5HashFromBytes(data);
                                        if (fileMd5 != serverMd5)
                                        {
                                            try
                                            {
                                                // In merge mode, .txt and .ini files are merged line
                                                // by line: the server data goes to a ".merge" file
                                                // beside the original, the local file is copied to
                                                // ".bak", and MergeFile rewrites the original from
                                                // the two. Other extensions, and every file when
                                                // merge is false, are backed up to ".bak" and
                                                // overwritten with the server data.
                                                if (merge)
                                                {
                                                    var etName = Path.GetExtension(filePath);
                                                    if (etName == ".txt" || etName == ".ini")
                                                    {
                                                        System.IO.File.WriteAllBytes(filePath + ".merge", data);
                                                        System.IO.File.Copy(filePath, filePath + ".bak", true);
                                                        MergeFile(filePath, filePath + ".merge");
                                                    }
                                                    else
                                                    {
                                                        System.IO.File.Copy(filePath, filePath + ".bak", true);
                                                        System.IO.File.WriteAllBytes(filePath, data);
                                                    }


                                                }
                                                else
                                                {
                                                    System.IO.File.Copy(filePath, filePath + ".bak", true);
                                                    System.IO.File.WriteAllBytes(filePath, data);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                log?.Invoke($"{System.IO.Path.GetFileName(filePath)}下载失败【1】!");
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // Identical contents: the backup from an earlier run
                                                // is no longer needed, and setting the local time to
                                                // the server time makes the next sync skip the file
                                                // at the equal-time check.
                                                if (System.IO.File.Exists(filePath + ".bak"))
                                                {
                                                    System.IO.File.Delete(filePath + ".bak");
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                log?.Invoke($"{System.IO.Path.GetFileName(filePath)}删除备份文件失败!");
                                            }
                                            try
                                            {
                                                System.IO.File.SetLastWriteTime(filePath, sLastWriteTime.Value);
                                            }
                                            catch (Exception)
                                            {
                                                log?.Invoke($"{System.IO.Path.GetFileName(filePath)}修改本地文件时间失败!");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The local file is not newer, so the server copy wins. If
                                        // writing fails, the ".bak" copy made just before is
                                        // copied back over the file.
                                        try
                                        {
                                            System.IO.File.Copy(filePath, filePath + ".bak", true);
                                            System.IO.File.WriteAllBytes(filePath, data);
                                            System.IO.File.SetLastWriteTime(filePath, sLastWriteTime.Value);
                                        }
                                        catch (Exception)
                                        {
                                            System.IO.File.Copy(filePath + ".bak", filePath, true);
                                            log?.Invoke($"{System.IO.Path.GetFileName(filePath)}下载失败【2】!");
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // The write time of a new file is not set here; on a later
                                        // sync, if that time is newer than the server's and the
                                        // MD5 values match, the identical-content branch sets it
                                        // to the server time.
                                        System.IO.File.WriteAllBytes(filePath, data);
                                    }
                                    catch (Exception)
                                    {
                                        log?.Invoke($"{System.IO.Path.GetFileName(filePath)}下载失败【3】!");
                                    }
                                }

                                // Logged for every complete download, including ones where a write
                                // failed and a failure message was already logged.
                                log?.Invoke($"{System.IO.Path.GetFileName(filePath)},已处理");

                            }
                            else
                            {
                                log?.Invoke($"{System.IO.Path.GetFileName(filePath)},下载不完整");
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Ordinal prefix test of the fully resolved path against BASE_PATH, where an empty BASE_PATH
    /// stands for the current directory.
    /// </summary>
    private bool IsInsideBasePath(string path)
    {
        var baseFull = Path.GetFullPath(string.IsNullOrEmpty(BASE_PATH) ? "." : BASE_PATH);
        // Exactly one trailing separator is appended so that a sibling sharing the prefix does not
        // pass: base "/data/cfg" becomes "/data/cfg/", and "/data/cfg2/a.txt" is rejected. A path
        // equal to the base itself also fails, since it lacks that separator.
        baseFull = Path.TrimEndingDirectorySeparator(baseFull) + Path.DirectorySeparatorChar;
        var full = Path.GetFullPath(path);
        return full.StartsWith(baseFull, StringComparison.Ordinal);
    }
    /// <summary>
    /// Merges a local text file (file1) with the server version (file2) and overwrites file1 with
    /// the result in UTF-8. The lines are aligned with DiffLib, and each aligned element then
    /// contributes the local line, the server line or nothing, depending on its operation and the
    /// AutoSyncConflict settings.
    /// </summary>
    private void MergeFile(string file1, string file2)
    {
        var originItem = File.ReadAllLines(file1, Encoding.UTF8);
        var replaceItem = File.ReadAllLines(file2, Encoding.UTF8);
        // CalculateSections splits the two line arrays into matching and differing runs, and
        // AlignElements expands these into per-line elements, each tagged with a DiffOperation.
        var sections = DiffLib.Diff.CalculateSections(originItem, replaceItem);
        var diffElements = DiffLib.Diff.AlignElements(originItem, replaceItem, sections, new DiffLib.Alignment.StringSimilarityDiffElementAligner(0.3333));
        var newContent = new List<string>();
        foreach (var element in diffElements)
        {
            // An exception on one element is swallowed, and only that element is left out of the
            // merged output.
            try
            {
                string cann = string.Empty;
                string oann = string.Empty;
                // An Insert element has no counterpart in the local file and a Delete element none
                // in the server file, so each side's value is read only where it exists.
                if (element.Operation != DiffLib.DiffOperation.Insert)
                {
                    cann = element.ElementFromCollection1.Value;
                }
                if (element.Operation != DiffLib.DiffOperation.Delete)
                {
                    oann = element.ElementFromCollection2.Value;
                }

                switch (element.Operation)
                {
                    case DiffLib.DiffOperation.Insert:
                        // A line present only on the server is kept when AutoSyncConflict2 is 0
                        // and dropped for any other value.
                        if (AutoSyncConflict2 == 0)
                        {
                            newContent.Add(oann);
                        }
                        break;
                    case DiffLib.DiffOperation.Delete:
                        // A line present only in the local file is kept when AutoSyncConflict1 is
                        // 0 and dropped for any other value.
                        if (AutoSyncConflict1 == 0)
                        {
                            newContent.Add(cann);
                        }
                        break;
                    case DiffLib.DiffOperation.Match:
                        // Matching lines are equal on both sides, so taking the server value keeps
                        // the shared content.
                        newContent.Add(oann);
                        break;
                    case DiffLib.DiffOperation.Replace:
                        // For changed lines, AutoSyncConflict3 set to 0 keeps the local line, 1
                        // keeps the server line, and any other value drops both. Example: local
                        // "a=1" against server "a=2" with AutoSyncConflict3 = 1 writes "a=2".
                        if (AutoSyncConflict3 == 0)
                        {
                            newContent.Add(cann);
                        }
                        else if (AutoSyncConflict3 == 1)
                        {
                            newContent.Add(oann);
                        }
                        break;
                    case DiffLib.DiffOperation.Modify:
                        // Modify follows the same rule as Replace.
                        if (AutoSyncConflict3 == 0)
                        {
                            newContent.Add(cann);
                        }
                        else if (AutoSyncConflict3 == 1)
                        {
                            newContent.Add(oann);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        // The local file is overwritten, and its previous content survives only in the ".bak" copy
        // that DownloadDir makes before calling this method.
        File.WriteAllLines(file1, newContent.ToArray(), Encoding.UTF8);
    }
    /// <summary>
    /// Downloads the remote sync root into BASE_PATH. The server's top-level listing is searched
    /// for collections whose display name equals WebDavBaseDir, and each is walked by DownloadDir
    /// with its own URI as baseUri. Returns false when the server listing fails or an exception
    /// escapes.
    /// </summary>
    public bool DownloadConfig(Action<string> log, bool merge = false)
    {
        try
        {
            var handler = new SocketsHttpHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip
                    | DecompressionMethods.Deflate,
                SslOptions = new System.Net.Security.SslClientAuthenticationOptions
                {
                    RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None
                },

                Credentials = new NetworkCredential(WebDavUserName, WebDavPassword)
            };

            var client = new WebDav.WebDavClient(new HttpClient(handler, true)
            {
                BaseAddress = new(WebDavServer),
            });
            var pfres = client.Propfind(WebDavServer).Result;
            if (pfres.IsSuccessful)
            {
                foreach (var r in pfres.Resources)
                {
                    if (r.IsCollection && WebDavBaseDir == r.DisplayName)
                    {
                        var baseUri = r.Uri;
                        DownloadDir(baseUri, r.DisplayName, r.Uri, client, log, merge);
                    }
                }

                // Without merge, the downloaded files take effect at once through a reload; in
                // merge mode SyncConfig reloads after its upload instead.
                if(!merge)
                {
                    LoadConfig("", true, "", true);
                }
                
            }
            else
            {
                log($"webdav服务器访问失败:{pfres.StatusCode}," + pfres.Description);
                return false;
            }

            // Leftover ".merge" files from MergeFile are removed across the whole tree, and a file
            // that can't be deleted is ignored.
            var mrgefs = Directory.GetFiles(BASE_PATH, "*.merge", SearchOption.AllDirectories);

            foreach (var file in mrgefs)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {

                }
            }
            return true;
        }
        catch (Exception e)
        {
            // Only the exception message is logged, through Logger, which may be null.
            Logger?.Log($"下载失败:{e.Message}!");
        }
        return false;
    }
    /// <summary>
    /// Two-way sync: a merge download first, then an upload, then a reload. With auto true, the
    /// call returns true without syncing while fewer than AutoSyncDelay hours have passed since the
    /// time in "lastsync": a last sync at 10:00, now 13:00 and AutoSyncDelay 4 give 3 hours, so no
    /// sync runs. A missing or unparseable timestamp lets the sync run.
    /// </summary>
    public bool SyncConfig(Action<string> log, bool auto = true)
    {
        var lastSyncFile = Path.Combine(BASE_PATH, "lastsync");
        try
        {
            if (auto)
            {
                if (File.Exists(lastSyncFile))
                {
                    if (DateTime.TryParse(File.ReadAllText(lastSyncFile), out var lastSyncTime))
                    {
                        var diff = DateTime.Now - lastSyncTime;
                        if (diff.TotalHours < AutoSyncDelay)
                        {
                            return true;
                        }
                    }
                }
            }
            // _syncComplete is cleared below for the duration of a sync, and an overlapping call
            // returns true without doing anything. Every exit path after the flag is cleared sets
            // it again.
            if (!_syncComplete) return true;
            
            _syncComplete = false;
            //download first
            var downResult = DownloadConfig(log, true);
            // A failed download or upload returns false without updating "lastsync", so the
            // throttle keeps measuring from the previous recorded time.
            if (!downResult)
            {
                _syncComplete = true;
                return false;
            }
            //then upload
            var upResult = UploadConfig(log);
            if (!upResult)
            {
                _syncComplete = true;
                return false;
            }
            // The reload follows both directions, because the merge download skipped its own
            // reload.
            LoadConfig("", true, "", false);
            _syncComplete = true;
            // Stored in a format that DateTime.TryParse reads back at the top of this method.
            File.WriteAllText(lastSyncFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return true;
        }
        catch (Exception e)
        {
            // An exception still records the current time, so automatic syncs also pause for
            // AutoSyncDelay hours after a failure that throws.
            File.WriteAllText(lastSyncFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            _syncComplete = true;
            return false;
        }
    }
    /// <summary>
    /// Lazily creates the single shared instance under _lockObject. The first creation reads the
    /// base path and, when BASE_PATH and ActiveSchemeName are both set, ensures the
    /// BINARY_MB_FOLDER folder of the active scheme exists and loads its bin file if present,
    /// recording that file's write time in _dbLoadedTime. If loading the bin file throws,
    /// LoadMb(false) is used instead.
    /// </summary>
    public static ConfigManager Current
    {
        get
        {
            // Set on every read, before locking, so it reports that Current has been requested,
            // not that loading has finished.
            Initialized = true;
            lock (_lockObject)
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                    //check base path availble or not
                    ReadBasePath(true);
                    // A fresh install has no config folder or active scheme yet: there is no table cache to load.
                    if (string.IsNullOrEmpty(BASE_PATH) || string.IsNullOrEmpty(ActiveSchemeName))
                        return _instance;


                    var mbDir = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER);
                    if (!Directory.Exists(mbDir))
                        Directory.CreateDirectory(mbDir);
                    var binFile = Path.Combine(mbDir, MB_FILE_CONFIG_BIN_NAME);
                    if (File.Exists(binFile))
                    {
                        _dbLoadedTime = File.GetLastWriteTime(binFile);
                        // Fresh dictionaries are assigned before loading starts and stay in place
                        // for the LoadMb fallback as well.
                        _instance.MainDb = new ConcurrentDictionary<string, IMaBiaoDb>();
                        _instance.LeadDb = new ConcurrentDictionary<uint, IMaBiaoDb>();
                        try
                        {
                            LoadMbBinFile(false);
                            Logger?.Log($"加载bin数据成功，文件：{binFile}.");
                        }
                        catch (Exception e)
                        {
                            Logger?.Log($"加载bin数据失败，文件：{binFile},{e.Message}\r\n{e.StackTrace}");
                            _instance.LoadMb(false);
                        }
                    }
                    else
                    {
                        Logger?.Log($"没有bin文件：{binFile}");
                    }
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Becomes true on the first read of Current, and the code here never sets it back to false.
    /// </summary>
    public static bool Initialized { get; private set; }
    /// <summary>
    /// May be null, so every use here goes through "?.".
    /// </summary>
    public static ILogger Logger { get; set; }
    public int WorkMode { get; set; }
    public string OriginItem { get; set; }
    public string ReplaceItem { get; set; }
    public int ProcessCandiOffsetX { get; set; }
    public int ProcessCandiOffsetY { get; set; }
    public static string ActiveSchemeName { get; set; }
    public string ShortSchemeName { get; set; }
    public static List<string> AvailbleSchemes { get; set; }
    public bool DualReplaceOrder { get; set; }
    public bool EnableBingJi { get; set; }
    public static string ActiveSkinName { get; set; }
    public static string ActiveColorScheme { get; set; }
    public bool AutoHideStatusWin { get; set; }
    public int AssocInsertPosition { get; set; }
    public string DictParaPath { get; set; }
    public string DictBody { get; set; }
    public string DictUrl { get; set; }
    public bool DictDisaleCn { get; set; }
    public bool EnableVoice { get; set; }
    public int EmptyAction { get; set; }
    public bool EnableKeyMap { get; set; }
    /// <summary>
    /// Kept out of Newtonsoft.Json serialization, so a saved configuration carries no delegate.
    /// </summary>
    [JsonIgnore]
    public Action<CandiFormStyle> CandiStyleChanged { get; set; }
    public bool IsImmersivemode { get; set; }
    public bool LeadToMain { get; set; }
    public bool LeadToAssist { get; set; }
    public int DefaultState { get; set; }
    public bool CurrentMode { get; set; }
    public int CandiDirection { get; set; }
    public bool DirectionChanged { get; set; }
    public int OriginDirection { get; set; }
    public int AutoPushWhenGEMaxLength { get; set; }
    public bool HintEmpty { get; set; }
    public bool HintLead { get; set; }
    public bool AutoPhrase { get; set; }
    public bool AutoMove { get; set; }
    public int CandiXOffset { get; set; }
    public int CandiYOffset { get; set; }
    public int CapsBlockTime { get; set; }
    public bool EnableAssoc { get; set; }
    public bool EnableHistory { get; set; }
    public bool DisableNumPush { get; set; }
    public int CharPos { get; set; }
    public int DualCandiNewItem { get; set; }
    public int DualCandiXOffset { get; set; }
    public int DualCandiYOffset { get; set; }
    /// <summary>
    /// Reading writes the slash back into the stored field, so later reads return it unchanged;
    /// UploadDir, DownloadConfig and the HttpClient BaseAddress all join paths onto this value.
    /// </summary>
    public string WebDavServer {
        get
        {
            // An address gets its trailing "/"; no address stays empty.
            if(_webDavServer.Length > 0 && _webDavServer.EndsWith("/") == false)
            {
                _webDavServer += "/";
            }
            return _webDavServer;
        }
        set
        {
            _webDavServer = value;
        }
    }
    public string WebDavUserName { get; set; }
    public bool AutoSyncConfig { get; set; }
    /// <summary>
    /// These three settings steer MergeFile: AutoSyncConflict1 covers local-only lines and
    /// AutoSyncConflict2 server-only lines, where 0 keeps the line, and AutoSyncConflict3 covers
    /// changed lines, where 0 keeps the local line and 1 the server line.
    /// </summary>
    public int AutoSyncConflict1 { get; set; }
    public int AutoSyncConflict2 { get; set; }
    public int AutoSyncConflict3 { get; set; }
    public Dictionary<string, string> KeyMaps { get; set; }
    public Dictionary<string, string> BingJiList { get; set; }
    public bool EnableDict { get; set; }
    public DictStyle DictStyle { get; set; }
    public int CapsWaitTime { get; set; }
    public bool EnableFix { get; set; }
    public int FixLength { get; set; }
    public bool ForceSetEmbedMode { get; set; }
    public bool PhraseToWord { get; set; }
    public int AssistCandiCount { get; set; }
    public bool ShowOrder { get; set; }
    public string LandscapeWidth { get; set; }
    public float LandscapeHeightScale { get; set; }
    public int LandscapeX { get; set; }
    public int LandscapeY { get; set; }
    public bool FixScroll { get; set; }
    public bool EmptyDing { get; set; }
    public bool EnableProcessEngStatus { get; set; }
    public int WordOrder { get; set; }
    public MabiaoFileConfig MabiaoFileConfig { get; set; }
    public bool KeyShowCandi { get; set; }
    public bool IsNightMode { get; set; }
    public bool AutoNightMode { get; set; }
    public int Vibrator { get; set; }
    public bool KeyMusic { get; set; }
    public int AddWordOrder { get; set; }
    public StatusStyle StatusStyle { get; set; }
    public PreEditStyle PreEditStyle { get; set; }
    public bool CtrlSpaceChangeEn { get; set; }
    public bool CommaPaged { get; set; }
    public bool EnableQuan { get; set; }
    public bool CnUseEnSymbol { get; set; }
    public bool SysDual { get; set; }
    public int HideLabel { get; set; }
    public int HideSmallLabel { get; set; }
    public bool ErrorLogToFile { get; set; }
    public float CandiTextSize { get; set; }
    public bool EntertTranslate { get; set; }
    public int FloatCodeType { get; set; }
    public string OcrSecretkey { get; set; }
    public string OcrApiKey { get; set; }
    public bool OcrType { get; set; }
    public bool ManualStopAutoNight { get; set; }
    public int FloatCandiDirection { get; set; }
    public int FloatXOffset { get; set; }
    public int FloatYOffset { get; set; }
    public int FloatYOffset2 { get; set; }
    public int SubBtnPos { get; set; }
    public int DualInsertPosition { get; set; }
    public string ClipSyncId { get; set; }
    public bool ClipSync { get; set; }
    public bool CrossInput { get; set; }
    public string[] CrossInputIps { get; set; }
    public bool EmptyAutoPush { get; set; }
    public int EmptyPushType { get; set; }
    public string KdxfAiUserId { get; set; }
    public string KdxfAiVersion { get; set; }
    public string KdxfAiAppSecret { get; set; }
    public string KdxfAiAppKey { get; set; }
    public string KdxfAiAppId { get; set; }
    public string KdxfAiUrl { get; set; }
    public string KdxfIatUrl { get; set; }
    public string KdxfIatAppKey { get; set; }
    public string KdxfIatAppSecret { get; set; }
    public string KdxfIatAppId { get; set; }
    public bool OpenAiEnable { get; set; }
    public string OpenAiUrl { get; set; }
    public string OpenAiKey { get; set; }
    public string OpenAiModel { get; set; }
    public bool ReloadIgnoreAssistMb { get; set; }
    public string SmallLabelBlodFont { get; set; }
    public string LabelBlodFont { get; set; }
    public string CandiBlodFont { get; set; }
    public string SmallLabelFont { get; set; }
    public string LabelFont { get; set; }
    public string CandiFont { get; set; }
    public int ExpandType { get; set; }
    public bool ShowFullCode { get; set; }
    public int CandiPosX { get; set; }
    public int CandiPosY { get; set; }
    public int CandiPos { get; set; }
    public bool ShiftSpaceChangeQuan { get; set; }
    public string[] DingCode { get; set; }
    public bool ExtendDict { get; set; }
    public bool ExtendCandi { get; set; }
    public int DictPosition { get; set; }
    public float CandiHeight { get; set; }
    public bool EnableHansToHant { get; set; }
    public static MaBiaoItem EmptyMbItem { get => _emptyMbItem; }
    public bool IsMabiaoLading { get => _mbLoading; }
    public bool ShowNexItem { get; set; }
    public bool KeyBoardBlob { get; set; }
    public bool LeadShowHistory { get; set; }
    public bool EnableRegexPrefix { get; set; }
    public bool ShowBackLight { get; set; }
    public bool ShowParticle { get; set; }
    public bool SpaceShowSpeed { get; set; }
    public bool SymbolAutoReturnToMain { get; set; }
    public float LandscapeRawWidth { get;  set; }
    public bool ShowSoftKeyboard { get; set; }
    public int FloatMaxWidth { get; set; }
    public bool FloatCandiFollow { get; set; }
    public float WebViewX { get; set; }
    public float WebViewY { get; set; }
    public float[] MusicVolume { get; set; }
    public int VibratorStrength { get; set; }
    public int VibratorTime { get; set; }
    public int ExpandCount { get; set; }
    public bool EnableSwipe { get; set; }
    public bool EnableLongPress { get; set; }
    public bool EnablePreview { get; set; }
    public int LongPressPushTime { get; set; }
    public int LongPressCancelTime { get; set; }
    public int LongPressTime { get; set; }
    public int SwipCancel { get; set; }
    public float PaddingRight { get; set; }
    public float PaddingLeft { get; set; }
    public float PaddingBottom { get; set; }
    public float PreviewTextSize { get; set; }
    public float SmallTextSize { get; set; }
    public float DefaultSize { get; set; }
    public float LangLabelSize { get; set; }
    public float CandiOrderSize { get; set; }
    public float CandiCodeSize { get; set; }
    public bool IsHardwareKeyboard { get; set; }

    /// <summary>
    /// Rebuilds EN_CN_MAP from scratch, discarding earlier changes, so that ASCII punctuation maps
    /// to full-width Chinese punctuation; "\\" and "/" both map to the same character.
    /// </summary>
    public void ResetEnCnMap()
    {
        EN_CN_MAP = new Dictionary<string, string> { { ";", "；" }, { ":", "：" }, { "\"", "“" }, { "'", "‘" }, { ",", "，" }, { ".", "。" }, { "\\", "、" }, { "[", "【" }, { "]", "】" }, { "/", "、" }, { "?", "？" }, { "<", "《" }, { ">", "》" }, { "!", "！" }, { "$", "￥" }, { "^", "…" }, { "{", "｛" }, { "}", "｝" }, { "(", "（" }, { ")", "）" } };
    }
}
