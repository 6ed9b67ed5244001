/*
 * Settings page for the keyboard's basic options. When it loads, it copies the values from
 * ConfigManager.Current into its switches. It then renames switch cells using "base_text_N"
 * entries read from the packaged config.ini. Each toggle handler reads its switch's On property
 * instead of the event args. It saves the new state in two places: as a "1"/"0" string through
 * UtilTools.SetImeValue under a section and key, and as a typed value on ConfigManager.Current.
 */
using System.Collections.Immutable;
using VelmeRix.Maui.Common;
using Microsoft.Maui.Controls;
using static System.String;

namespace VelmeRix.Maui.Pages;

public partial class BaseSettingPage : ContentPage
{
    public BaseSettingPage()
    {
        InitializeComponent();
        Title = "基础设置";
        Microsoft.Maui.Controls.NavigationPage.SetHasBackButton(this, true);
    }

    private void ZdChanged(object sender, ToggledEventArgs e)
    {
        // Vibrator is kept on the config as an int 1/0, unlike the boolean settings around it.
        var kb_zd = KeyZdSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "vibrator", kb_zd);
        ConfigManager.Current.Vibrator = KeyZdSwitch.On ? 1 : 0;
    }

    private void MusicChanged(object sender, ToggledEventArgs e)
    {
        var kb_music = KeyMusicSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "keymusic", kb_music);
        ConfigManager.Current.KeyMusic = KeyMusicSwitch.On;
        // This is the only handler that also asks the page to lay out its children again.
        UpdateChildrenLayout();
    }

    private void BaseSettingPage_OnLoaded(object sender, EventArgs e)
    {
        // The whole load runs inside one try. Any failure, such as a missing file, a base_text
        // line without '=', or an index past the end of SectionMain, ends the loop silently.
        // Switches already set keep their values, and later labels are not applied.
        try
        {
            KeyMusicSwitch.On = ConfigManager.Current.KeyMusic;
            KeyZdSwitch.On = ConfigManager.Current.Vibrator == 1;
            KeyPreviewSwitch.On = ConfigManager.Current.EnablePreview;
            SwipeSwitch.On = ConfigManager.Current.EnableSwipe;
            LongPressSwitch.On = ConfigManager.Current.EnableLongPress;
            CandiSwitch.On = ConfigManager.Current.ShowCandiWin;
            Hans2HantSwitch.On = ConfigManager.Current.EnableHansToHant;
            AssocSwitch.On = ConfigManager.Current.EnableAssoc;
            DualSwitch.On = ConfigManager.Current.EnableDual;
            KeyShowCandiSwitch.On = ConfigManager.Current.KeyShowCandi;
            CnUseEngSymbolSwitch.On = ConfigManager.Current.CnUseEnSymbol;
            QuanBanSwitch.On = ConfigManager.Current.EnableQuan;
            KeyBlob.On = ConfigManager.Current.KeyBoardBlob;
            KeyParticleSwitch.On = ConfigManager.Current.ShowParticle;
            KeyBackLightSwitch.On = ConfigManager.Current.ShowBackLight;
            using Stream fileStream = FileSystem.OpenAppPackageFileAsync("config.ini").Result;
            // The stream above is opened by blocking on the async call's Result. Reader and stream
            // are both disposed when the method exits.
            using var reader = new StreamReader(fileStream);
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                // Blank lines and lines starting with '#' are skipped as comments.
                if (IsNullOrEmpty(line) || line.StartsWith('#')) continue;
                // Only the first two pieces are used, so any text after a second '=' in a value is
                // dropped.
                var ss = line.Split('=');
                // base_text_1,base_text_2
                if (ss[0].StartsWith("base_text"))
                {
                    // For "base_text_2=Sound", splitting on '_' gives "base", "text", "2", so sid
                    // is 2 and idx is 1. The second cell of SectionMain is then relabelled
                    // "Sound".
                    var sid = ss[0].Split('_')[2].ToInt32();
                    var idx = sid - 1;
                    // Ids of 0 or below are ignored, while ids past the section's size throw and
                    // end up in the catch.
                    if (idx >= 0)
                    {
                        // Cells that are not SwitchCell make the cast null and are left unchanged.
                        var sw = SectionMain.ToImmutableList()[idx] as SwitchCell;
                        if (sw != null) sw.Text = ss[1];
                    }
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    private void PreviewChanged(object sender, ToggledEventArgs e)
    {
        var swValue = KeyPreviewSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "preview", swValue);
        ConfigManager.Current.EnablePreview = KeyPreviewSwitch.On;
    }

    private void LongPressChanged(object sender, ToggledEventArgs e)
    {
        var swValue = LongPressSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "longpress", swValue);
        ConfigManager.Current.EnableLongPress = LongPressSwitch.On;
    }

    private void SwipeChanged(object sender, ToggledEventArgs e)
    {
        var swValue = SwipeSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "swipe", swValue);
        ConfigManager.Current.EnableSwipe = SwipeSwitch.On;
    }

    private void CandiChanged(object sender, ToggledEventArgs e)
    {
        // One switch controls both the candidate window and the status window. The same value is
        // written to both INI keys and both config properties.
        var swValue = CandiSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("ime", "candiwin", swValue);
        UtilTools.SetImeValue("ime", "statuswin", swValue);
        ConfigManager.Current.ShowCandiWin = CandiSwitch.On;
        ConfigManager.Current.ShowStatusWin = CandiSwitch.On;
        // Keyboards for the active skin are reloaded using the Android application context, so
        // this handler depends on the Android platform.
        KeyboardLoader.LoadKeyboards(Android.App.Application.Context, ConfigManager.ActiveSkinName, true);
    }

    private void Hans2HantChanged(object sender, ToggledEventArgs e)
    {
        var swValue = Hans2HantSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("ime", "hans2hant", swValue);
        ConfigManager.Current.EnableHansToHant = Hans2HantSwitch.On;
    }

    private void AssocSwitch_Changed(object sender, ToggledEventArgs e)
    {
        var swValue = AssocSwitch.On ? "1" : "0";
        // Association settings live in their own "assoc" section, apart from "kb" and "ime".
        UtilTools.SetImeValue("assoc", "enable", swValue);
        ConfigManager.Current.EnableAssoc = AssocSwitch.On;
    }

    private void DualSwitch_Changed(object sender, ToggledEventArgs e)
    {
        var swValue = DualSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("assoc", "dual", swValue);
        ConfigManager.Current.EnableDual = DualSwitch.On;
    }

    private void KeyShowCandiChanged(object sender, ToggledEventArgs e)
    {
        var swValue = KeyShowCandiSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "keyshowcandi", swValue);
        ConfigManager.Current.KeyShowCandi = KeyShowCandiSwitch.On;
    }

    private void CnUseEngSymbolSwitch_OnOnChanged(object sender, ToggledEventArgs e)
    {
        var swValue = CnUseEngSymbolSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("ime", "cnuseensymbol", swValue);
        ConfigManager.Current.CnUseEnSymbol = CnUseEngSymbolSwitch.On;
    }

    private void QuanBanSwitch_OnOnChanged(object sender, ToggledEventArgs e)
    {
        var swValue = QuanBanSwitch.On ? "1" : "0";
        // The INI key names do not always match the property names. For example, "quanjiao" feeds
        // EnableQuan, "blob" feeds KeyBoardBlob and "vibrator" feeds Vibrator.
        UtilTools.SetImeValue("ime", "quanjiao", swValue);
        ConfigManager.Current.EnableQuan = QuanBanSwitch.On;
    }

    private void KeyBlobChanged(object sender, ToggledEventArgs e)
    {
        var swValue = KeyBlob.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "blob", swValue);
        ConfigManager.Current.KeyBoardBlob = KeyBlob.On;
    }

    private void KeyParticleChanged(object sender, ToggledEventArgs e)
    {
        var swValue = KeyParticleSwitch.On ? "1" : "0";
        UtilTools.SetImeValue("kb", "showparticle", swValue);
        ConfigManager.Current.ShowParticle = KeyParticleSwitch.On;
    }

    private void KeyBackLightChanged(object sender, ToggledEventArgs e)
    {
        var swValue = KeyBackLightSwitch.On ? "1" : "0";
        // Like the other keyboard visuals, backlight is stored under the "kb" section.
        UtilTools.SetImeValue("kb", "showbacklight", swValue);
        ConfigManager.Current.ShowBackLight = KeyBackLightSwitch.On;
    }
}
