/*
 * xUnit tests that add chapter files to the main window through SetFileExtension and then check
 * the project's file list in Form.FProj.Files: its names, page counts, password state and the
 * dialogs raised for refused files. Each test body runs inside TestProgram.Run.
 * TestProgram.AnswerDialogs runs an action and returns the dialogs it showed, so an empty result
 * means no file was refused. Chapters builds a folder with one file of every supported format, and
 * BuildTests reuses it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonUnit;
using Xunit;

namespace EPUBBuilder.Tests
{
    public class AddChapterTests
    {
        /// <summary>
        /// Writes the text and html chapters and copies six sample files, which gives eight files.
        /// It returns them in the order Directory.GetFiles lists the folder.
        /// </summary>
        internal static string[] Chapters(string Folder)
        {
            File.WriteAllText(Path.Combine(Folder, "Notes.txt"), "A text chapter.\nIts second paragraph.");
            File.WriteAllText(Path.Combine(Folder, "Page.html"), "<html><body><p>An html chapter.</p></body></html>");
            foreach (string Name in new[] { "Bitmap.bmp", "Book.epub", "Document.docx", "Help.chm", "Paper.pdf", "Picture.png" })
                File.Copy(TestProgram.Data(Name), Path.Combine(Folder, Name));
            return Directory.GetFiles(Folder);
        }

        [Fact]
        public void DroppedFilesOfEveryFormatBecomeChapters()
        {
            TestProgram.Run(() =>
            {
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    List<string> Dialogs = TestProgram.AnswerDialogs(() => Form.SetFileExtension(Chapters(TestProgram.TempFolder())));

                    Assert.Empty(Dialogs);
                    // FileMark is the file name without its extension, as the expected names show.
                    Assert.Equal(new[] { "Bitmap", "Book", "Document", "Help", "Notes", "Page", "Paper", "Picture" }, Form.FProj.Files.Select(f => f.FileMark));
                    // The text, html, docx and image readers always give one page. The sample
                    // epub, chm and pdf are expected to give two pages each.
                    Assert.Equal(new[] { 1, 2, 1, 2, 1, 1, 2, 1 }, Form.FProj.Files.Select(f => f.TotalPage));
                    // IsPassLock is true for a file that can be read. The next test shows it false
                    // while a password is still missing.
                    Assert.All(Form.FProj.Files, f => Assert.True(f.IsPassLock()));
                }
            });
        }

        [Fact]
        public void ProtectedPdfIsLockedUntilItsPasswordIsGiven()
        {
            TestProgram.Run(() =>
            {
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    Form.SetFileExtension(new[] { TestProgram.Data("Locked.pdf") });
                    CFileInfo Info = Form.FProj.Files.Single();
                    // UserPass marks the pdf as protected, and it stays locked until a password is
                    // accepted.
                    Assert.True(Info.UserPass);
                    Assert.False(Info.IsPassLock());
                    // Every icon in the form's image list must be fully opaque at pixel (8, 8).
                    Assert.All(TestProgram.Field<ImageList>(Form, "imageList1").Images.Cast<Bitmap>(), Image => Assert.Equal(255, Image.GetPixel(8, 8).A));

                    Info.UserPassWord = "wrong";
                    // A wrong password still makes GetFileInfo return true, but the file stays
                    // locked.
                    Assert.True(Form.FConvertObj.GetFileInfo(Info));
                    Assert.False(Info.IsPassLock());

                    Info.UserPassWord = "secret";
                    Assert.True(Form.FConvertObj.GetFileInfo(Info));
                    Assert.True(Info.IsPassLock());
                    Info.ReCalcPageList();
                    // With the right password the two pages become readable and are both listed.
                    Assert.Equal(new[] { 1, 2 }, Info.PageList);
                }
            });
        }

        [Fact]
        public void UnreadableDuplicateAndDocFilesAreRefusedWithAMessage()
        {
            TestProgram.Run(() =>
            {
                string Folder = TestProgram.TempFolder();
                File.WriteAllText(Path.Combine(Folder, "Fake.pdf"), "not a pdf");
                File.WriteAllText(Path.Combine(Folder, "Old.doc"), "no word here");
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    Form.SetFileExtension(new[] { TestProgram.Data("Paper.pdf") });
                    // The unreadable pdf, the second copy of Paper.pdf and the .doc file are all
                    // refused. Between them they raise two dialogs.
                    List<string> Dialogs = TestProgram.AnswerDialogs(() => Form.SetFileExtension(new[] { Path.Combine(Folder, "Fake.pdf"), TestProgram.Data("Paper.pdf"), Path.Combine(Folder, "Old.doc") }));

                    Assert.Equal(2, Dialogs.Count);
                    Assert.Equal("Paper", Form.FProj.Files.Single().FileMark);
                }
            });
        }

        [Fact]
        public void NoMoreThanAHundredChapters()
        {
            TestProgram.Run(() =>
            {
                string Folder = TestProgram.TempFolder();
                // The "000" format pads the names so their text order matches their numeric order;
                // for example, 7 becomes "007.txt" and 101 becomes "101.txt".
                string[] Files = Enumerable.Range(1, 101).Select(i => Path.Combine(Folder, i.ToString("000") + ".txt")).ToArray();
                foreach (string File in Files)
                    System.IO.File.WriteAllText(File, "text");
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    List<string> Dialogs = TestProgram.AnswerDialogs(() => Form.SetFileExtension(Files));

                    // The 101st file is refused with a single dialog. The first hundred are kept,
                    // so the last mark is "100".
                    Assert.Single(Dialogs);
                    Assert.Equal(100, Form.FProj.Files.Count);
                    Assert.Equal("100", Form.FProj.Files.Last().FileMark);
                }
            });
        }
    }
}
