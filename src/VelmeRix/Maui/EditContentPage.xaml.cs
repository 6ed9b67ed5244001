/*
 * Plain-text file editor page: navigation fills FilePath from the "path" query, loading reads that
 * file as UTF-8, and saving writes the editor text back.
 */
using Microsoft.Maui.Controls;

namespace VelmeRix.Maui;

[QueryProperty(nameof(FilePath), "path")]
public partial class EditContentPage : ContentPage
{
    public string FilePath {get; set; }
    public EditContentPage()
	{
		InitializeComponent();
    }
    private void EditContentPage_OnLoaded(object sender, EventArgs e)
    {
        MainEditor.Text = File.ReadAllText(FilePath, System.Text.Encoding.UTF8);

    }

    private void TabButtonOnClicked(object sender, EventArgs e)
    {
        var idx = MainEditor.CursorPosition;
        // The cursor is put back at its old index: in "ab" with cursor 1, the text becomes "a\tb"
        // and the cursor stays at 1.
        MainEditor.Text = MainEditor.Text.Insert(MainEditor.CursorPosition, "\t");
        MainEditor.CursorPosition = idx;
    }

    private void SaveButtonOnClicked(object sender, EventArgs e)
    {
        File.WriteAllText(FilePath, MainEditor.Text, System.Text.Encoding.UTF8);
    }
}
