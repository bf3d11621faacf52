// Stand-in for the document engine's EPUB writer plug-in (see Engine.cs): it gathers the pages,
// the book information and the unregistered notice, and Close writes an EPUB 2 book.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using wsBusinessFilesLib;

namespace wsBusinessFiles
{
    internal class EpubWriter : Plugin
    {
        private class Chapter
        {
            public string Source;
            public List<Page> Pages = new List<Page>();
        }

        private string Target;
        private bool Aborted;
        private List<Chapter> Chapters = new List<Chapter>();
        private List<string> Notice = new List<string>();
        private Native.EpubFileInfo Info;
        private string[] Names = new string[0];
        private string Title = "", Subject = "", Author = "", CreateDate = "", Language = "", ISBN = "", Cover = "", Publisher = "", Description = "";

        protected override string FileType { get { return ".epub"; } }
        protected override string Version { get { return "epub"; } }
        protected override TCapability Capability { get { return TCapability.emOnlyWrite; } }

        protected override List<Page> Load(string file, string password)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// pages is -1 when the target's folder is missing.
        /// </summary>
        public override void Open(string fn, TCapability mode, out int pages)
        {
            Target = fn;
            Aborted = false;
            Chapters = new List<Chapter>();
            Notice = new List<string>();
            pages = Directory.Exists(Path.GetDirectoryName(fn)) ? 0 : -1;
        }

        public override void Control(uint flag, uint data)
        {
            if (flag == Native.CtrlSetDocumentDocInfo)
            {
                Info = Native.Read<Native.EpubFileInfo>(data);
                Title = Native.Text(Info.mTitle);
                Subject = Native.Text(Info.mSubject);
                Author = Native.Text(Info.mAuthor);
                CreateDate = Native.Text(Info.mCreateDate);
                Language = Native.Text(Info.mLanuage);
                ISBN = Native.Text(Info.mISBN);
                Cover = Native.Text(Info.mCover);
                Publisher = Native.Text(Info.mPublisher);
                Description = Native.Text(Info.mDescription);
                Names = Native.Text(Info.mChapter).Split('|');
            }
            else if (flag == Native.CtrlRegisterInfo)
            {
                Notice.Add(Native.Text(Native.Read<Native.RegisterInfo>(data).Caption));
            }
        }

        /// <summary>
        /// A new chapter starts each time the source document changes.
        /// </summary>
        public override void AddPage(string source, Page page)
        {
            if (Chapters.Count == 0 || Chapters[Chapters.Count - 1].Source != source)
                Chapters.Add(new Chapter { Source = source });
            Chapters[Chapters.Count - 1].Pages.Add(page);
        }

        public override void Abort()
        {
            Aborted = true;
        }

        public override void Close()
        {
            if (Target != null && !Aborted)
                Write(Target);
            Target = null;
        }

        private void Write(string target)
        {
            string uid = string.IsNullOrEmpty(ISBN) ? "urn:uuid:" + Guid.NewGuid() : ISBN;
            string title = string.IsNullOrEmpty(Title) ? Path.GetFileNameWithoutExtension(target) : Title;
            StringBuilder manifest = new StringBuilder(), spine = new StringBuilder(), navMap = new StringBuilder(), meta = new StringBuilder();
            StoredZip zip = new StoredZip();
            Entry(zip, "mimetype", "application/epub+zip");
            Entry(zip, "META-INF/container.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
            Entry(zip, "OEBPS/style.css", string.Format("body {{ margin: {0}pt {3}pt {1}pt {2}pt; }}\np {{ line-height: {4}%; margin: 0 0 {5}pt 0; }}\nh1 {{ text-align: center; }}\ndiv.image {{ text-align: center; }}\nimg {{ max-width: 100%; }}\n",
                Info.mTop, Info.mBottom, Info.mLeft, Info.mRight, Info.mLineSpacing == 0 ? 100 : Info.mLineSpacing, Info.mPgSpacing));
            manifest.Append("<item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/><item id=\"css\" href=\"style.css\" media-type=\"text/css\"/>");
            string guide = "";
            if (File.Exists(Cover))
            {
                string href = AddImage(zip, Cover, "cover", manifest);
                meta.Append("<meta name=\"cover\" content=\"cover\"/>");
                Entry(zip, "OEBPS/coverpage.xhtml", Xhtml(title, "<div class=\"image\"><img src=\"" + href + "\" alt=\"" + Escape(title) + "\"/></div>"));
                manifest.Append("<item id=\"coverpage\" href=\"coverpage.xhtml\" media-type=\"application/xhtml+xml\"/>");
                spine.Append("<itemref idref=\"coverpage\"/>");
                guide = "<guide><reference type=\"cover\" title=\"Cover\" href=\"coverpage.xhtml\"/></guide>";
            }
            for (int i = 0; i < Chapters.Count; i++)
            {
                string name = i < Names.Length && Names[i].Trim().Length > 0 ? Names[i] : Path.GetFileNameWithoutExtension(Chapters[i].Source);
                StringBuilder body = new StringBuilder("<h1>" + Escape(name) + "</h1>");
                foreach (Page page in Chapters[i].Pages)
                {
                    if (page.Image != null)
                        body.Append("<div class=\"image\"><img src=\"" + AddImage(zip, page.Image, "image" + (i + 1) + "_" + body.Length, manifest) + "\" alt=\"\"/></div>");
                    foreach (string paragraph in page.Paragraphs)
                        body.Append("<p>" + Escape(paragraph) + "</p>");
                }
                string id = "chapter" + (i + 1);
                Entry(zip, "OEBPS/" + id + ".xhtml", Xhtml(name, body.ToString()));
                manifest.Append("<item id=\"" + id + "\" href=\"" + id + ".xhtml\" media-type=\"application/xhtml+xml\"/>");
                spine.Append("<itemref idref=\"" + id + "\"/>");
                navMap.AppendFormat("<navPoint id=\"nav{0}\" playOrder=\"{0}\"><navLabel><text>{1}</text></navLabel><content src=\"{2}.xhtml\"/></navPoint>", i + 1, Escape(name), id);
            }
            if (Notice.Count > 0)
            {
                Entry(zip, "OEBPS/notice.xhtml", Xhtml(title, string.Concat(Notice.Select(line => "<p>" + Escape(line) + "</p>"))));
                manifest.Append("<item id=\"notice\" href=\"notice.xhtml\" media-type=\"application/xhtml+xml\"/>");
                spine.Append("<itemref idref=\"notice\"/>");
            }
            DateTime date;
            Entry(zip, "OEBPS/content.opf", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"BookId\">"
                + "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:opf=\"http://www.idpf.org/2007/opf\">"
                + "<dc:title>" + Escape(title) + "</dc:title>"
                + "<dc:language>" + Escape(string.IsNullOrEmpty(Language) ? "en" : Language) + "</dc:language>"
                + "<dc:identifier id=\"BookId\"" + (string.IsNullOrEmpty(ISBN) ? "" : " opf:scheme=\"ISBN\"") + ">" + Escape(uid) + "</dc:identifier>"
                + Element("dc:creator", Author, " opf:role=\"aut\"") + Element("dc:subject", Subject, "") + Element("dc:publisher", Publisher, "")
                + (DateTime.TryParse(CreateDate, out date) ? "<dc:date>" + date.ToString("yyyy-MM-dd") + "</dc:date>" : "")
                + Element("dc:description", Description, "") + meta + "</metadata>"
                + "<manifest>" + manifest + "</manifest><spine toc=\"ncx\">" + spine + "</spine>" + guide + "</package>");
            Entry(zip, "OEBPS/toc.ncx", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><head><meta name=\"dtb:uid\" content=\"" + Escape(uid) + "\"/>"
                + "<meta name=\"dtb:depth\" content=\"1\"/><meta name=\"dtb:totalPageCount\" content=\"0\"/><meta name=\"dtb:maxPageNumber\" content=\"0\"/></head>"
                + "<docTitle><text>" + Escape(title) + "</text></docTitle><navMap>" + navMap + "</navMap></ncx>");
            File.WriteAllBytes(target, zip.ToArray());
        }

        /// <summary>
        /// Stores an image under an EPUB media type: JPEG, PNG and GIF as they are, others as PNG.
        /// </summary>
        private static string AddImage(StoredZip zip, string file, string id, StringBuilder manifest)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string type = ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : ext == ".gif" ? "image/gif" : "image/png";
            string href = "images/" + id + (type == "image/jpeg" ? ".jpg" : type == "image/gif" ? ".gif" : ".png");
            using (FileStream input = File.OpenRead(file))
            using (MemoryStream output = new MemoryStream())
            {
                if (ext == ".jpg" || ext == ".jpeg" || ext == ".gif" || ext == ".png")
                    input.CopyTo(output);
                else
                    using (Image image = Image.FromStream(input))
                        image.Save(output, ImageFormat.Png);
                zip.Add("OEBPS/" + href, output.ToArray());
            }
            manifest.Append("<item id=\"" + id + "\" href=\"" + href + "\" media-type=\"" + type + "\"/>");
            return href;
        }

        private static void Entry(StoredZip zip, string name, string text)
        {
            zip.Add(name, new UTF8Encoding(false).GetBytes(text));
        }

        private static string Xhtml(string title, string body)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.1//EN\" \"http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd\">\n"
                + "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>" + Escape(title) + "</title><link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\"/></head><body>"
                + body + "</body></html>";
        }

        private static string Element(string name, string value, string attributes)
        {
            return string.IsNullOrEmpty(value) ? "" : "<" + name + attributes + ">" + Escape(value) + "</" + name + ">";
        }

        private static string Escape(string text)
        {
            return SecurityElement.Escape(Regex.Replace(text, "[\\x00-\\x08\\x0B\\x0C\\x0E-\\x1F]", ""));
        }
    }

    /// <summary>
    /// A ZIP archive of stored entries: the EPUB's mimetype must come first, uncompressed, which
    /// mono's ZipArchive does not write.
    /// </summary>
    internal class StoredZip
    {
        private readonly MemoryStream Data = new MemoryStream();
        private readonly MemoryStream Directory = new MemoryStream();
        private int Count;
        private static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public void Add(string name, byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            crc ^= 0xFFFFFFFF;
            byte[] fileName = Encoding.UTF8.GetBytes(name);
            int offset = (int)Data.Length;
            Header(new BinaryWriter(Data), 0x04034b50, crc, bytes.Length, fileName, -1);
            Data.Write(bytes, 0, bytes.Length);
            Header(new BinaryWriter(Directory), 0x02014b50, crc, bytes.Length, fileName, offset);
            Count++;
        }

        /// <summary>
        /// A local header (offset -1) or a central directory record, UTF-8 names, no time.
        /// </summary>
        private static void Header(BinaryWriter w, uint signature, uint crc, int size, byte[] name, int offset)
        {
            w.Write(signature);
            if (offset >= 0)
                w.Write((ushort)20);
            w.Write((ushort)20);
            w.Write((ushort)0x0800);
            w.Write((ushort)0);
            w.Write(0x00210000);
            w.Write(crc);
            w.Write(size);
            w.Write(size);
            w.Write((ushort)name.Length);
            w.Write((ushort)0);
            if (offset >= 0)
            {
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write(0);
                w.Write(offset);
            }
            w.Write(name);
            w.Flush();
        }

        public byte[] ToArray()
        {
            MemoryStream result = new MemoryStream();
            Data.WriteTo(result);
            Directory.WriteTo(result);
            BinaryWriter w = new BinaryWriter(result);
            w.Write(0x06054b50);
            w.Write(0);
            w.Write((ushort)Count);
            w.Write((ushort)Count);
            w.Write((int)Directory.Length);
            w.Write((int)Data.Length);
            w.Write((ushort)0);
            w.Flush();
            return result.ToArray();
        }
    }
}
