/*
 * Lists the folders and files under the path from the Shell "path" query, and lets the user delete
 * an entry after confirming, open a subfolder, or open .ini and .txt files in the editor.
 * LoadFiles reads the disk under BasePath when the page loads and again after each delete, so the
 * query must set BasePath before loading.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Controls;

namespace VelmeRix.Maui;

[QueryProperty(nameof(BasePath), "path")]
public partial class FileExplorerPage : ContentPage
{
    public FileExplorerPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Set from the "path" query; a null value makes Directory.GetFiles throw in LoadFiles.
    /// </summary>
    public string BasePath { get; set; }

    private async void DeleteItem_OnClicked(object sender, EventArgs e)
    {
        // The row's FileModel comes in as the menu item's CommandParameter; any other sender does
        // nothing.
        if ((sender as MenuItem)?.CommandParameter is FileModel file)
        {
            if (await this.DisplayAlert(
                    "是否删除该文件?",
                    "是否删除该文件，删除后无法恢复?",
                    "是",
                    "否"
                ))
            {
                // Type 1 marks a folder, and a recursive delete also removes everything inside it.
                if (file.Type == 1)
                {
                    Directory.Delete(file.RawPath, true);
                }
                else
                {
                    File.Delete(file.RawPath);
                }

                // The list is read again from disk instead of removing the one row.
                FolderView.ItemsSource = LoadFiles();
            }
        }
    }

    private async void FileExplorerPage_OnLoaded(object sender, EventArgs e)
    {
        FolderView.ItemsSource = LoadFiles();
    }

    private List<FileModel> LoadFiles()
    {
        var files = Directory.GetFiles(BasePath);
        var dirs = Directory.GetDirectories(BasePath);

        var res = new List<FileModel>();

        // Folders come first, in the order the file system returns them, and only files are
        // sorted.
        foreach (var item in dirs)
        {
            var dir = new FileModel
            {
                Name = Path.GetFileName(item),
                RawPath = item,
                Type = 1,
                ImageSource = "folder.png"
            };
            res.Add(dir);
        }

        // All entries share one directory, so sorting by full path gives the same order as sorting
        // by name.
        foreach (var item in files.OrderBy(item => item).ToArray())
        {
            var filemodel = new FileModel()
            {
                Name = Path.GetFileName(item),
                RawPath = item,
                Type = 0
            };
            var extension = Path.GetExtension(item);
            var iconfile = "";
            // The match is case-sensitive, so ".PNG" gets no icon, and unlisted extensions leave
            // ImageSource null.
            switch (extension)
            {
                case ".txt":
                    iconfile = "text.png";
                    break;
                case ".ini":
                    iconfile = "config.png";
                    break;
                case ".png":
                case ".ico":
                case ".jpg":
                    iconfile = "img.png";
                    break;
                case ".ogg":
                    iconfile = "music.png";
                    break;
            }

            if (!string.IsNullOrEmpty(iconfile))
            {
                filemodel.ImageSource = iconfile;
            }

            res.Add(filemodel);
        }

        return res;
    }

    private async void FolderView_OnItemSelected(object? sender, SelectedItemChangedEventArgs e)
    {
    }

    private async void FolderView_OnItemTapped(object? sender, ItemTappedEventArgs e)
    {
        var listView = sender as ListView;
        if (listView != null)
        {
            // The item comes from SelectedItem, not from e.Item, and the method stops when nothing
            // is selected.
            var item = listView.SelectedItem as FileModel;
            if (item == null)
            {
                return;
            }

            if (item.Type == 1)
            {
                // Each folder pushes another explorer page for its own path onto the navigation
                // stack. Shell unescapes the query twice (the URI, then the query property, where
                // '+' becomes a space), so the path is escaped twice to arrive intact.
                await Shell.Current.GoToAsync($"./explorer?path={Uri.EscapeDataString(Uri.EscapeDataString(item.RawPath))}");
            }
            else
            {
                var extension = Path.GetExtension(item.RawPath);
                // Only these two extensions open in the editor, again case-sensitive; every other
                // file gets a toast.
                if (extension == ".ini" || extension == ".txt")
                {
                    await Shell.Current.GoToAsync($"./edit?path={Uri.EscapeDataString(Uri.EscapeDataString(item.RawPath))}");
                }
                else
                {
                    Toast.Make("该文件类型不能编辑!").Show();
                }
            }
        }
    }

    /// <summary>
    /// One row of the list; Type is 1 for a folder and 0 for a file.
    /// </summary>
    private class FileModel
    {
        public string Name { get; set; }

        public string RawPath { get; set; }

        public int Type { get; set; }

        public string ImageSource { get; set; }
    }
}
