using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace CommonUnit
{
    /// <summary>
    /// Converts every chapter into the one book that the project's book settings describe.
    /// </summary>
    public class CEpubBookInfoConverter : CConverter
    {
        public CEpubBuilderProj FEpubProj;

        public CEpubBookInfoConverter(CEpubBuilderProj AProj) : base(AProj)
        {
            FEpubProj = AProj;
        }

        /// <summary>
        /// Every chapter is written into the book's file.
        /// </summary>
        public override void AppGlobalSetting()
        {
            foreach (CFileInfo FileInfo in FEpubProj.Files)
            {
                FileInfo.OutFile = FEpubProj.BookInfoSetting.OutFile;
            }
        }

        /// <summary>
        /// Hands the book's information to the writer; mChapter holds the names of the chapters
        /// that will be converted, in order, separated by '|', which no name may hold.
        /// </summary>
        public override void EpubGlobalSetting()
        {
            CEpubBookInfoSetting Setting = FEpubProj.BookInfoSetting;
            string Chapters = string.Join("|", FEpubProj.Files.Where(f => f.TotalPage > 0 && f.IsPassLock() && File.Exists(f.Source)).Select(f => f.FileMark));
            List<IntPtr> Strings = new List<IntPtr>();
            Func<string, IntPtr> Bstr = s => { IntPtr p = Marshal.StringToBSTR(s ?? ""); Strings.Add(p); return p; };
            TEpubFileInfo Info = new TEpubFileInfo
            {
                mTitle = Bstr(Setting.Title),
                mSubject = Bstr(Setting.Subject),
                mAuthor = Bstr(Setting.Author),
                mCreateDate = Bstr(Setting.CreateDate),
                mLanuage = Bstr(Setting.Language),
                mISBN = Bstr(Setting.ISBN),
                mCover = Bstr(Setting.ImageFile),
                mChapter = Bstr(Chapters),
                mPublisher = Bstr(Setting.Publisher),
                mDescription = Bstr(Setting.Description),
                mTop = Setting.Top,
                mBottom = Setting.Bottom,
                mLeft = Setting.Left,
                mRight = Setting.Right,
                mLineSpacing = Setting.LineSpacing,
                mPgSpacing = Setting.PgSpacing
            };
            IntPtr buff = Marshal.AllocHGlobal(Marshal.SizeOf(Info));
            Marshal.StructureToPtr(Info, buff, false);
            FOutDoc.Control(emCtrlSetDocumentDocInfo, (uint)(int)buff);
            Marshal.FreeHGlobal(buff);
            Strings.ForEach(Marshal.FreeBSTR);
        }
    }
}
