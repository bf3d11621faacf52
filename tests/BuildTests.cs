/*
 * xUnit tests that run a whole book build through Form.ConvertFile and check its result. Each test
 * watches the notices that FConvertObj raises on OnProgress and calls TestProgram.Pump until the
 * awaited notice arrives, sometimes with a limit of 10. The tests cover the archive layout and
 * metadata of a finished book, cancelling a build, an output folder that does not exist, a chapter
 * that no plug-in reads, and the output path length limit. WindowWithChapters prepares a form with
 * the eight sample chapters, and each caller disposes that form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CommonUnit;
using Xunit;

namespace EPUBBuilder.Tests
{
    public class BuildTests
    {
        /// <summary>
        /// Returns an open form that the caller owns. It turns off the finished hint so the build
        /// can end without showing it.
        /// </summary>
        private static FrmMainEpub WindowWithChapters(string OutFile)
        {
            FrmMainEpub Form = TestProgram.OpenMainWindow();
            Form.SetFileExtension(AddChapterTests.Chapters(TestProgram.TempFolder()));
            Form.FProj.BookInfoSetting.OutFile = OutFile;
            Form.FProj.BookInfoSetting.IsShowFinishedHint = false;
            return Form;
        }

        /// <summary>
        /// ZipArchive.GetEntry returns null for a name it doesn't hold, so a missing entry makes
        /// this throw and the test fail.
        /// </summary>
        private static string Read(ZipArchive Zip, string Name)
        {
            using (StreamReader Reader = new StreamReader(Zip.GetEntry(Name).Open()))
                return Reader.ReadToEnd();
        }

        [Fact]
        public void BuildsOneBookOfAllChaptersInListOrder()
        {
            TestProgram.Run(() =>
            {
                string OutFile = Path.Combine(TestProgram.TempFolder(), "Test Book.epub");
                // An older file already sits at the output path, so the build must replace it with
                // a valid archive.
                File.WriteAllText(OutFile, "an older file");
                using (FrmMainEpub Form = WindowWithChapters(OutFile))
                {
                    List<CFileInfo> Files = Form.FProj.Files;
                    // Moves the last chapter to the front. Insert shifts the old index 7 to 8, and
                    // RemoveAt(8) drops that copy, turning [Bitmap … Paper, Picture] into
                    // [Picture, Bitmap … Paper]. Files[1] is then Bitmap, which is renamed.
                    Files.Insert(0, Files[7]);
                    Files.RemoveAt(8);
                    Files[1].FileMark = "Renamed";
                    CEpubBookInfoSetting Book = Form.FProj.BookInfoSetting;
                    Book.Title = "Test Book";
                    Book.Author = "Ann Author";
                    Book.Publisher = "A Publisher";
                    Book.ISBN = "9780000000002";
                    Book.CreateDate = "2026-12-01";
                    // Draws the title and author onto the default cover. The next line points the
                    // book at Temp\CoverTemp.jpg, which the test expects to hold that cover.
                    Assert.True(PDFUtils.DrawConver(AppDomain.CurrentDomain.BaseDirectory + "Skin\\Default\\DefaultCover.jpg", Book.Title, Book.Author));
                    Book.ImageFile = AppDomain.CurrentDomain.BaseDirectory + "Temp\\CoverTemp.jpg";

                    bool Finished = false;
                    // Finished is set by a ConvertFileFinish notice whose last argument is 1. The
                    // |= keeps it true once set.
                    Form.FConvertObj.OnProgress += (s, type, w, l) => Finished |= type == PostType.ConvertFileFinish && l == 1;
                    Form.FConvertObj.VirtualProgress += (s, type, w, l) => { };
                    Form.ConvertFile();
                    // There is no time limit here, so the pump waits until the build finishes.
                    TestProgram.Pump(() => Finished);

                    using (ZipArchive Zip = ZipFile.OpenRead(OutFile))
                    {
                        // EPUB requires mimetype as the first entry and stored uncompressed, which
                        // is why its length must equal its compressed length.
                        Assert.Equal("mimetype", Zip.Entries[0].FullName);
                        Assert.Equal(Zip.Entries[0].Length, Zip.Entries[0].CompressedLength);
                        XNamespace Ncx = "http://www.daisy.org/z3986/2005/ncx/";
                        // The first text element of toc.ncx is the document title and is skipped.
                        // The remaining ones must follow the list order, with "Picture" first and
                        // "Renamed" second.
                        Assert.Equal(Files.Select(f => f.FileMark), XDocument.Parse(Read(Zip, "OEBPS/toc.ncx")).Descendants(Ncx + "text").Skip(1).Select(t => t.Value));
                        string Opf = Read(Zip, "OEBPS/content.opf");
                        // The ISBN is matched together with its angle brackets, so it must be the
                        // whole content of an element.
                        foreach (string Value in new[] { "Test Book", "Ann Author", "A Publisher", ">9780000000002<", "2026-12-01", "images/cover.jpg" })
                            Assert.Contains(Value, Opf);
                        // After the move the html chapter "Page" is seventh in the list, so its
                        // content lands in chapter7.xhtml.
                        Assert.Contains("An html chapter.", Read(Zip, "OEBPS/chapter7.xhtml"));
                        Assert.Contains("unregistered", Read(Zip, "OEBPS/notice.xhtml"));
                    }
                    // The closing step's interval comes from this build's time per page, well
                    // under the 720 ms that lengthens it.
                    Assert.Equal(0, typeof(CConverter).GetField("InterValTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form.FConvertObj));
                }
                // Runs epubcheck on the finished book. An exit code of 0 means the book passed,
                // and on failure its output is shown as the assertion message.
                Process Check = Process.Start(new ProcessStartInfo("java", "-jar /usr/bin/epubcheck \"" + OutFile + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                string Report = Check.StandardOutput.ReadToEnd() + Check.StandardError.ReadToEnd();
                Check.WaitForExit();
                Assert.True(Check.ExitCode == 0, Report);
            });
        }

        [Fact]
        public void CancelStopsTheBuildAndWritesNothing()
        {
            TestProgram.Run(() =>
            {
                string OutFile = Path.Combine(TestProgram.TempFolder(), "Cancelled.epub");
                using (FrmMainEpub Form = WindowWithChapters(OutFile))
                {
                    List<int> Notices = new List<int>();
                    Form.FConvertObj.OnProgress += (s, type, w, l) => Notices.Add(type);
                    Form.FConvertObj.VirtualProgress += (s, type, w, l) => { };
                    Form.ConvertFile();
                    // Pauses and then stops the build at once, before any file can be written.
                    Form.FConvertObj.Pause();
                    Form.FConvertObj.Stop();
                    TestProgram.Pump(() => Notices.Contains(PostType.ConvertCancel), 10);

                    Assert.Contains(PostType.ConvertCancel, Notices);
                    Assert.DoesNotContain(PostType.ConvertFileFinish, Notices);
                    Assert.False(File.Exists(OutFile));
                }
            });
        }

        [Fact]
        public void AnOutputThatCannotBeWrittenEndsTheBuildWithAnError()
        {
            TestProgram.Run(() =>
            {
                // The "missing" folder is never created, so the output can't be written.
                string OutFile = Path.Combine(TestProgram.TempFolder(), "missing", "Book.epub");
                using (FrmMainEpub Form = WindowWithChapters(OutFile))
                {
                    List<int> Notices = new List<int>();
                    Form.FConvertObj.OnProgress += (s, type, w, l) => Notices.Add(type);
                    Form.FConvertObj.VirtualProgress += (s, type, w, l) => { };
                    Form.ConvertFile();
                    TestProgram.Pump(() => Notices.Count > 0, 10);

                    // The file error must be the only notice, with nothing reported before it.
                    Assert.Equal(new[] { (int)EvenType.etFileError }, Notices);
                    Assert.Equal(-1, Form.FConvertObj.ErrorCode);
                }
            });
        }

        [Fact]
        public void AChapterThatNoPlugInReadsEndsTheBuildWithAnError()
        {
            TestProgram.Run(() =>
            {
                string OutFile = Path.Combine(TestProgram.TempFolder(), "Book.epub");
                using (FrmMainEpub Form = WindowWithChapters(OutFile))
                {
                    // Without Word no plug-in reads a .doc file.
                    string Doc = Path.Combine(TestProgram.TempFolder(), "Old.doc");
                    File.WriteAllText(Doc, "a Word file");
                    // Added straight to the list, because SetFileExtension refuses .doc files, as
                    // AddChapterTests shows.
                    Form.FProj.Files.Add(new CFileInfo { Source = Doc, FileMark = "Old", TotalPage = 1 });
                    bool Finished = false, Failed = false;
                    // Failed is set by ConvertFinish. The test expects that notice without the
                    // ConvertFileFinish that a successful build sends.
                    Form.FConvertObj.OnProgress += (s, type, w, l) => { Finished |= type == PostType.ConvertFileFinish && l == 1; Failed |= type == PostType.ConvertFinish; };
                    Form.FConvertObj.VirtualProgress += (s, type, w, l) => { };
                    Form.ConvertFile();
                    TestProgram.Pump(() => Finished || Failed, 10);

                    Assert.True(Failed);
                    Assert.False(Finished);
                    Assert.False(File.Exists(OutFile));
                }
            });
        }

        [Fact]
        public void AnOutputPathOver230CharactersIsRefused()
        {
            TestProgram.Run(() =>
            {
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    // "/" plus 229 characters makes 230, which is accepted without a dialog. One
                    // more character is refused with one dialog.
                    Form.FProj.BookInfoSetting.OutFile = "/" + new string('a', 229);
                    Assert.Empty(TestProgram.AnswerDialogs(() => Assert.True(Form.CheckLongFileName())));
                    Form.FProj.BookInfoSetting.OutFile += "a";
                    Assert.Single(TestProgram.AnswerDialogs(() => Assert.False(Form.CheckLongFileName())));
                }
            });
        }
    }
}
