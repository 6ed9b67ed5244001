/*
 * Code-behind for an about page that shows the app version and opens web pages in the system
 * browser. When the page loads, it reads the packaged config.ini as key=value lines. Those lines
 * can replace the home button text and the three URLs the click handlers open, and can remove two
 * entries from SectionMain.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui;
using System.IO;

namespace VelmeRix.Maui.Pages;

public partial class AboutPage
{
    /// <summary>
    /// These are default targets, which the matching config.ini keys replace on load.
    /// </summary>
    private string _gwUrl= "https://velmerix.example";
    private string _zfbUrl= "https://velmerix.example/images/donate/alipay.png";
    private string _wxUrl= "https://velmerix.example/images/donate/wechat.png";

    public AboutPage()
    {
        InitializeComponent();
        this.Title = "关于";
        NavigationPage.SetHasBackButton(this, true);

    }

    private void AboutPage_OnLoaded(object? sender, EventArgs e)
    {
        BtnGoHome.Text = "官网:https://velmerix.example";
        BtnVersion.Text = "当前版本:" + AppInfo.VersionString;
        var stream = FileSystem.OpenAppPackageFileAsync("config.ini").Result;
        StreamReader reader = new StreamReader(stream);
        while (!reader.EndOfStream)
        {
            var line = reader.ReadLine();
            // Lines beginning with # are skipped as comments.
            if (!line.StartsWith("#"))
            {
                // A limit of two keeps any later '=' in the value, so "gw_url=a=b" gives key
                // gw_url and value a=b; keys are matched exactly, untrimmed.
                var f = line.Split('=', 2);
                //官网名称
                if (f[0] == "gw_text")
                {
                    BtnGoHome.Text = f[1];
                }
                //官网地址
                if (f[0] == "gw_url")
                {
                    _gwUrl = f[1];
                }
                //支付宝地址
                if (f[0] == "zfb_url")
                {
                    _zfbUrl = f[1];
                }
                //微信地址
                if (f[0] == "wx_url")
                {
                    _wxUrl = f[1];
                }
                //是否显示赞赏
                if (f[0] == "zz_show" && f[1] == "0")
                {
                    // Index 4 goes before index 3 because removing 3 first would shift the old
                    // fourth entry down into slot 3.
                    SectionMain.RemoveAt(4);
                    SectionMain.RemoveAt(3);
                }
            }
        }

        reader.Dispose();
        stream.Dispose();
    }

    private async void BtnGoPageClicked(object? sender, EventArgs e)
    {
        // Each handler reads its field at click time, so it opens whatever config.ini set on load.
        await Browser.Default.OpenAsync(_gwUrl);
    }

    private async void BtnGoZfb_OnClicked(object? sender, EventArgs e)
    {
        await Browser.Default.OpenAsync(_zfbUrl);
    }

    private async void BtnGoWx_OnClicked(object? sender, EventArgs e)
    {
        await Browser.Default.OpenAsync(_wxUrl);
    }
}
