/*
 * Describes a conversion run page by page. Each CConvertPageInfo pairs a chapter file with an
 * input and an output CAdapterInfo, named from the file's Source and OutFile when the page is
 * built. PageList keeps the pages in order with the cursor CurIndex, and its boundary tests
 * compare neighbours: the same CFileInfo object for input files, and equal names for output files.
 * Pages built after CEpubBookInfoConverter.AppGlobalSetting all share one output name.
 */
using System.Collections.Generic;
using System.IO;
using wsBusinessFilesLib;

namespace CommonUnit
{
    public class CDocObjectInfo
    {
        public string ExtName;
        public string Versioname;
        public DocObject DocObj;
    }

    /// <summary>
    /// One side of a page's conversion: the file, the page and the engine object that reads or
    /// writes it.
    /// </summary>
    public class CAdapterInfo
    {
        public string FileName;
        public string ExtName;
        public string Versioname = "";
        public int FileIndex;
        public int PageIndex;
        public int PageValue;
        public DocObject AdapterObj;

        public CAdapterInfo(string FileName)
        {
            this.FileName = FileName;
            // Path.GetExtension keeps the dot, as in ".pdf", and gives "" for a name without an
            // extension.
            ExtName = Path.GetExtension(FileName);
        }
    }

    public class CConvertPageInfo
    {
        public CFileInfo FileInfo;
        public CAdapterInfo InAdapterInfo;
        public CAdapterInfo OutAdapterInfo;

        public CConvertPageInfo(CFileInfo FileInfo)
        {
            this.FileInfo = FileInfo;
            InAdapterInfo = new CAdapterInfo(FileInfo.Source);
            // OutFile is read once here, so a later change to the file's OutFile does not reach
            // this page.
            OutAdapterInfo = new CAdapterInfo(FileInfo.OutFile);
        }
    }

    /// <summary>
    /// Every page to convert, in order; CurIndex is the page being converted.
    /// </summary>
    public class PageList : List<CConvertPageInfo>
    {
        public int CurIndex;

        public CConvertPageInfo CurPage
        {
            // There is no range check: CurIndex must lie in 0..Count-1.
            get { return this[CurIndex]; }
        }

        public bool IsStartPageInFile(int Index)
        {
            // CFileInfo references are compared, so a file's pages must stand together; for files
            // [A, A, B], indexes 0 and 2 start a file.
            return Index == 0 || this[Index - 1].FileInfo != this[Index].FileInfo;
        }

        public bool IsInStartPage()
        {
            return IsStartPageInFile(CurIndex);
        }

        public bool IsInEndPage()
        {
            // IsAllEnd is tested first so the last page never reads this[CurIndex + 1].
            return IsAllEnd() || this[CurIndex + 1].FileInfo != CurPage.FileInfo;
        }

        public bool IsOutStartPage()
        {
            // Output boundaries compare file names as strings, not CFileInfo objects.
            return CurIndex == 0 || this[CurIndex - 1].OutAdapterInfo.FileName != CurPage.OutAdapterInfo.FileName;
        }

        public bool IsOutEndPage()
        {
            return IsAllEnd() || this[CurIndex + 1].OutAdapterInfo.FileName != CurPage.OutAdapterInfo.FileName;
        }

        public bool IsAllEnd()
        {
            return CurIndex == Count - 1;
        }

        public void CloseCurPageInAdaptor()
        {
            // The CurIndex < Count test keeps this from reading past the list once the cursor has
            // moved beyond the last page; a null AdapterObj is skipped.
            if (CurIndex < Count && CurPage.InAdapterInfo.AdapterObj != null)
                CurPage.InAdapterInfo.AdapterObj.Close();
        }

        public void CloseCurPageOutAdaptor()
        {
            if (CurIndex < Count && CurPage.OutAdapterInfo.AdapterObj != null)
                CurPage.OutAdapterInfo.AdapterObj.Close();
        }
    }
}
