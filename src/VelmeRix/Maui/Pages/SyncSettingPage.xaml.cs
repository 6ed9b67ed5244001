/*
 * Settings page that edits WebDAV credentials, uploads, downloads or syncs configuration through
 * ConfigManager, toggles the launcher icon, opens folders and starts or restarts an FTP server. On
 * load the fields are filled from ConfigManager and GlobalContext. Each transfer handler first
 * copies the three text fields into ConfigManager.Current, then runs the transfer with Task.Run
 * and hands progress messages and the final result back to the main thread. OpenTreeResult saves a
 * chosen directory tree in the "DirPermission" shared preferences under "uriTree", and it reaches
 * the page's folder cell through the static _textCell.
 */
using Android.OS;
using Android.Util;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using VelmeRix.Maui.Platforms;
using VelmeRix.Maui.Platforms.Android;
using VelmeRix.Maui.Common;
using Microsoft.Maui.Controls;
using System.IO;
using System.Text;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using Java.IO;
using Exception = System.Exception;
using File = System.IO.File;
using Path = System.IO.Path;
using Uri = Android.Net.Uri;

namespace VelmeRix.Maui.Pages;

public partial class SyncSettingPage : ContentPage
{
	public const string TAG = "VelmeRix";

	/// <summary>
	/// Static so the nested OpenTreeResult callback, which holds no page reference, can update the
	/// folder cell. It stays null until a page has loaded and then points at the cell of the page
	/// that loaded last.
	/// </summary>
	private static TextCell? _textCell;

	public SyncSettingPage()
	{
		InitializeComponent();
		this.Title = "高级设置";
		NavigationPage.SetHasBackButton(this, true);
	}

	private void SyncSettingPage_OnLoaded(object? sender, EventArgs e)
	{
		TxtSvrAddr.Text = ConfigManager.Current.WebDavServer;
		TxtUserName.Text = ConfigManager.Current.WebDavUserName;
		TxtPassword.Text = ConfigManager.Current.WebDavPassword;

		LogEntry.Text = "";

		// Disabled means the launcher icon is currently hidden, so the button label offers the
		// opposite action.
		if (GlobalContext.OriginState == Android.Content.PM.ComponentEnabledState.Disabled)
		{
			TxtHideIcon.Text = "显示图标";
		}
		else
		{
			TxtHideIcon.Text = "隐藏图标";
		}

		var sp = Android.App.Application.Context.GetSharedPreferences("DirPermission", Android.Content.FileCreationMode.Private);
		var uriString = "";
		// An empty string here means no directory has been chosen yet, and the cell then shows
		// instructions instead of a path.
		if (sp != null) uriString = sp.GetString("uriTree", "");
		if (string.IsNullOrEmpty(uriString))
		{
			TxtOpenUserFolder.Detail = "先创建好目录，再点击此按钮选择目录";
		}
		else
		{
			var uri = global::Android.Net.Uri.Parse(uriString);
			// Only primary storage tree URIs are rewritten: "/tree/primary:Download/x" becomes
			// "/storage/emulated/0/Download/x", and other volumes keep their raw URI path.
			var path = uri?.Path?.Replace("/tree/primary:", "/storage/emulated/0/");
			TxtOpenUserFolder.Detail = path;
		}

		_textCell = TxtOpenUserFolder;

		// For example, port 2121 with the server running gives "2121端口：正在运行". A null InputService
		// counts as stopped.
		TxtRestartFtpServer.Detail = ConfigManager.Current.FtpPort.ToString() + "端口：" +
									 (GlobalContext.InputService?.FtpServerRunning == true ? "正在运行" : "已停止");
	}

	private void BtnUpload_OnClicked(object sender, EventArgs e)
	{
		ConfigManager.Current.WebDavServer = TxtSvrAddr.Text;
		ConfigManager.Current.WebDavUserName = TxtUserName.Text;
		ConfigManager.Current.WebDavPassword = TxtPassword.Text;

		// The alert is not awaited, so the upload starts while the alert is still on screen.
		DisplayAlert("配置即将上传", "配置即将上传，时间较长，请耐心等候", "关闭");
		Task.Run(() =>
		{
			// The callback runs on the worker thread, so each toast is posted to the main thread
			// instead of being shown directly.
			var result = ConfigManager.Current.UploadConfig((message) =>
			{
				ConfigManager.Logger?.Log(message);
				MainThread.BeginInvokeOnMainThread(() =>
				{
					Toast.Make(message, ToastDuration.Short, 14).Show();
				});
			});
			MainThread.BeginInvokeOnMainThread(() =>
			{
				if (result)
				{
					// After a successful upload, the same credentials are also written into the
					// active scheme's ime.android.ini.
					SetImeValue("webdav", "server", ConfigManager.Current.WebDavServer);
					SetImeValue("webdav", "username", ConfigManager.Current.WebDavUserName);
					SetImeValue("webdav", "password", ConfigManager.Current.WebDavPassword);

					DisplayAlert("上传完成", "配置已经上传", "关闭");
				}
				else
				{
					DisplayAlert("上传失败", "配置上传过程出现异常", "关闭");
				}
			});
		});
	}

	private void BtnDownload_OnClicked(object sender, EventArgs e)
	{
		ConfigManager.Current.WebDavServer = TxtSvrAddr.Text;
		ConfigManager.Current.WebDavUserName = TxtUserName.Text;
		ConfigManager.Current.WebDavPassword = TxtPassword.Text;

		// Cleared so the log shows only this download's messages. Unlike upload and sync, download
		// also appends each message to LogEntry.
		LogEntry.Text = "";
		DisplayAlert("配置即将下载", "配置即将下载，时间较长，请耐心等候", "关闭");
		Task.Run(() =>
		{
			var result = ConfigManager.Current.DownloadConfig((message) =>
			{
				ConfigManager.Logger?.Log(message);
				MainThread.BeginInvokeOnMainThread(() =>
				{
					LogEntry.Text += message + "\r\n";
					Toast.Make(message, ToastDuration.Short, 14).Show();
				});
			}, false);
			MainThread.BeginInvokeOnMainThread(() =>
			{
				if (result)
				{
					SetImeValue("webdav", "server", ConfigManager.Current.WebDavServer);
					SetImeValue("webdav", "username", ConfigManager.Current.WebDavUserName);
					SetImeValue("webdav", "password", ConfigManager.Current.WebDavPassword);

					DisplayAlert("下载完成", "配置已经下载", "关闭");
				}
				else
				{
					DisplayAlert("下载失败", "配置下载过程出现异常", "关闭");
				}
			});
		});
	}

	/// <summary>
	/// Writes one key only when the active scheme's ime.android.ini already exists, and does
	/// nothing otherwise. The static IniTools is loaded, changed and saved in that order for every
	/// call.
	/// </summary>
	public static void SetImeValue(string section, string keyName, string keyVal)
	{
		var iniPath = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, "ime.android.ini");
		if (File.Exists(iniPath))
		{
			IniTools.Init(iniPath);
			IniTools.WriteValue(section, keyName, keyVal);
			IniTools.Save();
		}
	}

	private void BtnHideIconTaped(object? sender, EventArgs e)
	{
		// Disabling the MainActivity component removes its launcher entry. DontKillApp keeps the
		// running process alive while the setting changes.
		var pm = global::Android.App.Application.Context.PackageManager;
		var activityName = new global::Android.Content.ComponentName(global::Android.App.Application.Context, Java.Lang.Class.FromType(typeof(MainActivity)));
		if (GlobalContext.OriginState != Android.Content.PM.ComponentEnabledState.Disabled)
		{
			TxtHideIcon.Text = "显示图标";
			pm.SetComponentEnabledSetting(activityName,
			                              Android.Content.PM.ComponentEnabledState.Disabled,
			                              Android.Content.PM.ComponentEnableOption.DontKillApp);
			// OriginState is updated by hand so the next tap and the label set on load follow the
			// new state.
			GlobalContext.OriginState = Android.Content.PM.ComponentEnabledState.Disabled;
		}
		else
		{
			TxtHideIcon.Text = "隐藏图标";
			pm.SetComponentEnabledSetting(activityName,
			                              Android.Content.PM.ComponentEnabledState.Enabled,
			                              Android.Content.PM.ComponentEnableOption.DontKillApp);
			GlobalContext.OriginState = Android.Content.PM.ComponentEnabledState.Enabled;
		}
	}

	private void BtnSync_OnClicked(object sender, EventArgs e)
	{
		ConfigManager.Current.WebDavServer = TxtSvrAddr.Text;
		ConfigManager.Current.WebDavUserName = TxtUserName.Text;
		ConfigManager.Current.WebDavPassword = TxtPassword.Text;

		DisplayAlert("配置即将同步", "配置即将同步，时间较长，请耐心等候", "关闭");
		Task.Run(() =>
		{
			// Unlike upload and download, a successful sync does not write the credentials back
			// into ime.android.ini.
			var result = ConfigManager.Current.SyncConfig((message) =>
			{
				ConfigManager.Logger?.Log(message);
				MainThread.BeginInvokeOnMainThread(() =>
				{
					Toast.Make(message, ToastDuration.Short, 14).Show();
				});
			}, false);
			MainThread.BeginInvokeOnMainThread(() =>
			{
				if (result)
				{
					DisplayAlert("同步完成", "配置已经同步", "关闭");
				}
				else
				{
					DisplayAlert("同步失败", "配置同步过程出现异常", "关闭");
				}
			});
		});

	}

	private void BtnOpenSystemFolder(object sender, EventArgs e)
	{
		// Opens ConfigManager.BASE_PATH in an external viewer with an ACTION_VIEW intent.
		var folder = ConfigManager.BASE_PATH;
		try
		{
			global::Android.Net.Uri uri = global::Android.Net.Uri.Empty;
			// From API 24 a FileProvider content URI is used. Its authority is the lower-cased
			// package name plus ".fileProvider".
			if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
			{
				// GetUriForFile throws if no provider with this authority is registered or if the
				// folder lies outside its configured paths. The catch below turns that failure
				// into a toast.
				uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context,
				                                                       AppInfo.Current.PackageName.ToLower() + ".fileProvider",
				                                                       new Java.IO.File(folder));
			}
			else
			{
				// Below API 24 a plain file URI is passed instead.
				uri = global::Android.Net.Uri.FromFile(new Java.IO.File(folder));
			}

			Log.Error(TAG, "打开文件夹:" + folder);
			var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
			intent.AddCategory(Android.Content.Intent.CategoryDefault);
			intent.SetData(uri);
			// Grants this package read and write access to the URI before the view intent is sent.
			GlobalContext.CurrentActivity
			  .GrantUriPermission(GlobalContext.CurrentActivity.PackageName, uri,
			                      Android.Content.ActivityFlags.GrantReadUriPermission | Android.Content.ActivityFlags.GrantWriteUriPermission);
			// ExtraInitialUri suggests a start location to document pickers that honour it.
			intent.PutExtra(Android.Provider.DocumentsContract.ExtraInitialUri, uri);
			// NewTask is set because the intent may be started from a non-activity context. The
			// grant flags pass URI access to the receiving app.
			intent.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.GrantReadUriPermission | Android.Content.ActivityFlags.GrantWriteUriPermission);
			GlobalContext.CurrentActivity.StartActivity(intent);
		}
		catch (Exception ex)
		{
			Toast.Make("打开文件夹:" + folder + "失败,原因:" + ex.Message, ToastDuration.Short, 14).Show();
		}
	}

	private void BtnOpenUserFolder(object sender, EventArgs e)
	{
		// Nothing happens if no launcher has been registered in GlobalContext.
		GlobalContext.OpenTreeLauncher?.Launch(null);
	}

	public class OpenTreeResult : Java.Lang.Object, IActivityResultCallback
	{
		/// <summary>
		/// Receives the tree URI picked by the user. The result is null when the picker is
		/// cancelled, and the method then returns without changes.
		/// </summary>
		public void OnActivityResult(Java.Lang.Object? result)
		{
			var uri = result as Android.Net.Uri;
			if (uri == null) return;
			var flags = Android.Content.ActivityFlags.GrantReadUriPermission | Android.Content.ActivityFlags.GrantWriteUriPermission;
			// Taking a persistable permission keeps access to the tree after the app restarts,
			// which the saved "uriTree" value depends on.
			GlobalContext.CurrentActivity?.ContentResolver?.TakePersistableUriPermission(uri, flags);
			//保存授权目录
			var editor =
				GlobalContext.CurrentActivity?.GetSharedPreferences("DirPermission", Android.Content.FileCreationMode.Private)
				            .Edit();
			editor.PutString("uriTree", uri.ToString());
			// Apply writes the preference asynchronously. The next page load reads it back to fill
			// the folder cell.
			editor.Apply();
			var path = uri.Path.Replace("/tree/primary:", "/storage/emulated/0/");
			if (_textCell != null) _textCell.Detail = path;
		}
	}

	private void BtnRestartFtpServer(object? sender, EventArgs e)
	{
		// Without an input service there is no server to control, so the tap returns without
		// feedback.
		if (GlobalContext.InputService == null) return;
		// A stopped server is started and a running one is restarted. In both cases the server
		// messages are appended to LogEntry on the main thread.
		if (!GlobalContext.InputService.FtpServerRunning)
		{
			GlobalContext.InputService.StartFtpServer((msg) =>
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					LogEntry.Text += msg + "\r\n";
				});
			});
		}
		else
		{
			GlobalContext.InputService.ReStartFtpServer((msg) =>
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					LogEntry.Text += msg + "\r\n";
				});
			});
		}
	}
}
