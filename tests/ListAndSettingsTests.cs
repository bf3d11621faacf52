/*
 * Tests that drive the main window and the book settings dialog on TestProgram's single UI thread,
 * with private controls and handlers reached by reflection. They check that book settings and
 * config ini values survive a save and reload, that chapters can be renamed, moved and removed
 * through the file list, and that the settings dialog keeps edits only when answered OK. Each test
 * runs inside TestProgram.Run, which does the shared setup before the test body.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonUnit;
using WUL.Forms;
using Xunit;

namespace EPUBBuilder.Tests
{
    public class ListAndSettingsTests
    {
        [Fact]
        public void BookSettingsAreKeptBetweenRuns()
        {
            TestProgram.Run(() =>
            {
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    // The second window can only read these values back if they were stored when
                    // the first window closed.
                    Form.FProj.BookInfoSetting.Title = "Kept Title";
                    Form.FProj.BookInfoSetting.LineSpacing = 180;
                    Form.Close();
                }
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    Assert.Equal("Kept Title", Form.FProj.BookInfoSetting.Title);
                    // The expected value has the u suffix because LineSpacing is compared as an
                    // unsigned value.
                    Assert.Equal(180u, Form.FProj.BookInfoSetting.LineSpacing);
                }
            });
        }

        [Fact]
        public void ConfigIniValuesAreWrittenAndReadBack()
        {
            TestProgram.Run(() =>
            {
                string Folder = TestProgram.TempFolder();
                iniConfig Config = iniConfig.ProductConfig;
                Config.CustomDir = Folder;
                Config.IniDir = Folder;
                Config.IsShowStartUp = true;
                Config.SaveData();
                // The values are cleared after saving, so the asserts below only pass if Load
                // restores them from the stored data and not from memory.
                Config.CustomDir = "";
                Config.IniDir = "";
                Config.IsShowStartUp = false;

                Config.Load();
                Assert.Equal(Folder, Config.CustomDir);
                Assert.Equal(Folder, Config.IniDir);
                Assert.True(Config.IsShowStartUp);
                // A key that was never stored returns the default that the caller passes in, here
                // 7.
                Assert.Equal(7, iniConfig.ReadInt("OTHER", "Missing", 7));
            });
        }

        [Fact]
        public void ChaptersAreRenamedMovedAndRemovedThroughTheList()
        {
            TestProgram.Run(() =>
            {
                string Folder = TestProgram.TempFolder();
                foreach (string Name in new[] { "A", "B", "C" })
                    File.WriteAllText(Path.Combine(Folder, Name + ".txt"), Name);
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    Form.SetFileExtension(Directory.GetFiles(Folder));
                    WSListView List = TestProgram.Field<WSListView>(Form, "lstFiles");
                    WSEdit Edit = TestProgram.Field<WSEdit>(Form, "edtFile");
                    // These are the bounds of the name column of the second row; clicking 5 pixels
                    // inside them opens the edit box on that cell.
                    Rectangle Name = List.Items[1].SubItems[1].Bounds;
                    TestProgram.Call(Form, "MouseClickListviewItem", List, new MouseEventArgs(MouseButtons.Left, 1, Name.X + 5, Name.Y + 5, 0));
                    Assert.True(Edit.Visible);
                    Edit.Text = "Bad?Name";
                    // A name containing '?' is refused with exactly one dialog, and the chapter
                    // keeps its mark "B".
                    Assert.Single(TestProgram.AnswerDialogs(() => TestProgram.Call(Form, "edtFile_KeyDown", Edit, new KeyEventArgs(Keys.Enter))));
                    Assert.Equal("B", Form.FProj.Files[1].FileMark);

                    TestProgram.Call(Form, "MouseClickListviewItem", List, new MouseEventArgs(MouseButtons.Left, 1, Name.X + 5, Name.Y + 5, 0));
                    Edit.Text = "Renamed";
                    TestProgram.Call(Form, "edtFile_KeyDown", Edit, new KeyEventArgs(Keys.Enter));
                    Assert.False(Edit.Visible);
                    Assert.Equal("Renamed", List.Items[1].SubItems[1].Text);

                    List.Items[0].Selected = false;
                    List.Items[1].Selected = true;
                    // After the rename the order is A, Renamed, C; the first click moves Renamed
                    // to the top, and the asserted order shows the second click leaves it there.
                    TestProgram.Field<ToolStripMenuItem>(Form, "tmMoveUp").PerformClick();
                    TestProgram.Field<ToolStripMenuItem>(Form, "tmMoveUp").PerformClick();
                    Assert.Equal(new[] { "Renamed", "A", "C" }, Form.FProj.Files.Select(f => f.FileMark));

                    List.Items[0].Selected = false;
                    List.Items[2].Selected = true;
                    // The last item is selected, so moving it down leaves C in place.
                    TestProgram.Field<ToolStripMenuItem>(Form, "tmMoveDown").PerformClick();
                    Assert.Equal("C", Form.FProj.Files[2].FileMark);
                    // Removing asks once for confirmation; the dialog is answered OK, which
                    // removes C.
                    Assert.Single(TestProgram.AnswerDialogs(() => TestProgram.Field<ToolStripMenuItem>(Form, "tmRemove").PerformClick()));
                    Assert.Equal(new[] { "Renamed", "A" }, Form.FProj.Files.Select(f => f.FileMark));
                    // The first column is renumbered by position, while the second keeps each
                    // chapter's mark.
                    Assert.Equal(new[] { "Chapter 1", "Chapter 2" }, List.Items.Cast<ListViewItem>().Select(i => i.Text));
                    Assert.Equal(new[] { "Renamed", "A" }, List.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                }
            });
        }

        [Fact]
        public void SettingsDialogKeepsChangesOnlyOnOk()
        {
            TestProgram.Run(() =>
            {
                CEpubBuilderProj Proj = new CEpubBuilderProj();
                Proj.BookInfoSetting.Title = "Old";
                // The first edit box is changed and the dialog is then cancelled, so the title
                // must stay "Old".
                TestProgram.AnswerDialogs(() => FrmBookInfoSetting.ShowBookInfoSettingForm(Proj), DialogResult.Cancel,
                    Dialog => Dialog.Controls.OfType<WSEdit>().First().Text = "New");
                Assert.Equal("Old", Proj.BookInfoSetting.Title);

                TestProgram.AnswerDialogs(() => FrmBookInfoSetting.ShowBookInfoSettingForm(Proj), DialogResult.OK, Dialog =>
                {
                    Dialog.Controls.OfType<WSEdit>().First().Text = "New";
                    // The accept button is clicked as well as the answer being set to OK, so the
                    // edit is applied.
                    Dialog.AcceptButton.PerformClick();
                });
                Assert.Equal("New", Proj.BookInfoSetting.Title);
            });
        }
    }
}
