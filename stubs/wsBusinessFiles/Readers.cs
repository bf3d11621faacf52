// Stand-in for the document engine's reader plug-ins (see Engine.cs): each loads one format into
// pages of paragraphs or an image.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Exceptions;
using wsBusinessFilesLib;

namespace wsBusinessFiles
{
    /// <summary>
    /// Reader plug-ins that each load one file format into a list of Page objects, where a page
    /// holds either paragraph strings or an image file path. Open and the CtrlSetPasswd branch of
    /// Control both call Load through TryLoad, which turns any exception into null and so into a
    /// page count of -1. Open keeps the loaded pages, and ReadPage indexes them from 1. Control's
    /// password branch stores the password for later loads and reports the page count it got. The
    /// text readers share Lines, which collapses whitespace and drops empty lines, and HtmlPage,
    /// which strips tags before calling Lines.
    /// </summary>
    internal class Page
    {
        public List<string> Paragraphs = new List<string>();
        public string Image;
    }

    internal abstract class Plugin : DocObject
    {
        public string FileName;
        protected string Password = "";
        private List<Page> Pages;

        protected abstract string FileType { get; }
        protected virtual string Version { get { return "1.0"; } }
        protected virtual TCapability Capability { get { return TCapability.emOnlyRead; } }

        /// <summary>
        /// Reads the whole document; throws when it can't be read.
        /// </summary>
        protected abstract List<Page> Load(string file, string password);

        protected virtual bool NeedsPassword(string file)
        {
            return false;
        }

        public virtual void AddPage(string source, Page page)
        {
            throw new NotSupportedException();
        }

        public virtual void Abort()
        {
        }

        public void GetInfo(out TFileObjectInfo info)
        {
            info = new TFileObjectInfo
            {
                mName = GetType().Name,
                mFileType = FileType,
                mFileVersion = Version,
                mAccessCapability = (__MIDL___MIDL_itf_wsBusinessFiles_0000_0000_0001)Capability,
                mVersion = 1
            };
        }

        /// <summary>
        /// pages is the page count, or -1 when the file can't be opened with the password given.
        /// </summary>
        public virtual void Open(string fn, TCapability mode, out int pages)
        {
            FileName = fn;
            Pages = TryLoad(fn);
            pages = Pages == null ? -1 : Pages.Count;
        }

        public virtual void Close()
        {
            Pages = null;
        }

        public Page ReadPage(int page)
        {
            return Pages[page - 1];
        }

        private List<Page> TryLoad(string file)
        {
            try
            {
                return Load(file, Password);
            }
            catch
            {
                return null;
            }
        }

        public virtual void Control(uint flag, uint data)
        {
            if (flag == Native.CtrlConfine)
            {
                Native.EncrypteInfo info = Native.Read<Native.EncrypteInfo>(data);
                info.mEncrypte = NeedsPassword(Native.Text(info.fileName)) ? 4 : 0;
                Native.Write(data, info);
            }
            else if (flag == Native.CtrlSetPasswd)
            {
                Native.PasswdInfo info = Native.Read<Native.PasswdInfo>(data);
                Password = Native.Text(info.mUserPasswd);
                List<Page> pages = TryLoad(Native.Text(info.mName));
                info.mPages = pages == null ? -1 : pages.Count;
                Native.Write(data, info);
            }
        }

        protected static List<string> Lines(string text)
        {
            return text.Split('\n').Select(line => Regex.Replace(line, @"\s+", " ").Trim()).Where(line => line.Length > 0).ToList();
        }

        protected static Page TextPage(string text)
        {
            return new Page { Paragraphs = Lines(text) };
        }

        protected static Page HtmlPage(string html)
        {
            html = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<(br|/p|/div|/h[1-6]|/li|/tr|/title|/blockquote)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            return TextPage(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")));
        }
    }

    internal class TextReader : Plugin
    {
        protected override string FileType { get { return ".txt"; } }

        protected override List<Page> Load(string file, string password)
        {
            return new List<Page> { TextPage(File.ReadAllText(file)) };
        }
    }

    internal class HtmlReader : Plugin
    {
        protected override string FileType { get { return ".html;.htm;.xhtml"; } }

        protected override List<Page> Load(string file, string password)
        {
            return new List<Page> { HtmlPage(File.ReadAllText(file)) };
        }
    }

    internal class ImageReader : Plugin
    {
        protected override string FileType { get { return ".jpg;.jpeg;.png;.bmp;.gif;.tiff;.tif"; } }

        protected override List<Page> Load(string file, string password)
        {
            using (FileStream stream = File.OpenRead(file))
            using (Image.FromStream(stream))
            {
            }
            return new List<Page> { new Page { Image = file } };
        }
    }

    /// <summary>
    /// The pages are the documents of the book's spine.
    /// </summary>
    internal class EpubReader : Plugin
    {
        protected override string FileType { get { return ".epub"; } }

        protected override List<Page> Load(string file, string password)
        {
            using (ZipArchive zip = ZipFile.OpenRead(file))
            {
                XNamespace container = "urn:oasis:names:tc:opendocument:xmlns:container";
                string opfPath = Read(zip, "META-INF/container.xml").Descendants(container + "rootfile").First().Attribute("full-path").Value;
                XDocument opf = Read(zip, opfPath);
                XNamespace ns = opf.Root.Name.Namespace;
                string folder = opfPath.Contains("/") ? opfPath.Substring(0, opfPath.LastIndexOf('/') + 1) : "";
                Dictionary<string, string> hrefs = opf.Descendants(ns + "item").ToDictionary(i => i.Attribute("id").Value, i => i.Attribute("href").Value);
                List<Page> pages = new List<Page>();
                foreach (XElement itemref in opf.Descendants(ns + "itemref"))
                {
                    ZipArchiveEntry entry = zip.GetEntry(folder + Uri.UnescapeDataString(hrefs[itemref.Attribute("idref").Value]));
                    if (entry != null)
                    {
                        using (StreamReader reader = new StreamReader(entry.Open()))
                            pages.Add(HtmlPage(reader.ReadToEnd()));
                    }
                }
                return pages;
            }
        }

        private static XDocument Read(ZipArchive zip, string name)
        {
            using (Stream stream = zip.GetEntry(name).Open())
                return XDocument.Load(stream);
        }
    }

    /// <summary>
    /// One page holding the paragraphs of word/document.xml.
    /// </summary>
    internal class DocxReader : Plugin
    {
        protected override string FileType { get { return ".docx"; } }

        protected override List<Page> Load(string file, string password)
        {
            XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            using (ZipArchive zip = ZipFile.OpenRead(file))
            using (Stream stream = zip.GetEntry("word/document.xml").Open())
            {
                Page page = new Page();
                foreach (XElement paragraph in XDocument.Load(stream).Descendants(w + "p"))
                {
                    string text = string.Concat(paragraph.Descendants(w + "t").Select(t => t.Value)).Trim();
                    if (text.Length > 0)
                        page.Paragraphs.Add(text);
                }
                return new List<Page> { page };
            }
        }
    }

    internal class PdfReader : Plugin
    {
        protected override string FileType { get { return ".pdf"; } }

        protected override bool NeedsPassword(string file)
        {
            try
            {
                using (PdfDocument.Open(file))
                    return false;
            }
            catch (PdfDocumentEncryptedException)
            {
                return true;
            }
            catch
            {
                return false;
            }
        }

        protected override List<Page> Load(string file, string password)
        {
            using (PdfDocument document = PdfDocument.Open(file, new ParsingOptions { Password = password }))
            {
                return document.GetPages().Select(page => TextPage(ContentOrderTextExtractor.GetText(page))).ToList();
            }
        }
    }

    /// <summary>
    /// The pages are the help file's topics in the order of its table of contents, extracted with
    /// Debian's 7z.
    /// </summary>
    internal class ChmReader : Plugin
    {
        protected override string FileType { get { return ".chm"; } }

        protected override List<Page> Load(string file, string password)
        {
            string folder = Path.Combine(Path.GetTempPath(), "chm_" + Guid.NewGuid().ToString("N"));
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("7z", "x -y \"-o" + folder + "\" \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                using (Process process = Process.Start(start))
                {
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                string[] topics = Directory.GetFiles(folder, "*.htm*", SearchOption.AllDirectories);
                string toc = Directory.GetFiles(folder, "*.hhc", SearchOption.AllDirectories).FirstOrDefault();
                if (toc != null)
                {
                    topics = Regex.Matches(File.ReadAllText(toc), "name=\"Local\"\\s+value=\"([^\"#]+)", RegexOptions.IgnoreCase).Cast<Match>()
                        .Select(m => Path.Combine(folder, m.Groups[1].Value.Replace('\\', '/'))).Where(File.Exists).Distinct().ToArray();
                }
                else
                {
                    Array.Sort(topics, StringComparer.Ordinal);
                }
                if (topics.Length == 0)
                    throw new InvalidDataException(file);
                return topics.Select(topic => HtmlPage(File.ReadAllText(topic))).ToList();
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
