using System.Collections.Generic;

namespace CommonUnit
{
    /// <summary>
    /// FileName, its number among Total, and Finish 1 when adding is over.
    /// </summary>
    public delegate void ProjProgressHandle(string FileName, int Index, int Total, int Finish);

    /// <summary>
    /// A document format: the engine's plug-in whose type and version match is chosen.
    /// </summary>
    public class CFileItr
    {
        public FileFormat Format;
        public string ExtName;
        public string VersionName;
    }

    public class CProjSetting
    {
        public CFileItr InFileItr = new CFileItr();
        public CFileItr OutFileItr = new CFileItr();
    }

    public class CPDFProj
    {
        public List<CFileInfo> Files = new List<CFileInfo>();
        public CProjSetting Setting = new CProjSetting();
        public ProjProgressHandle OnProgress;
    }

    /// <summary>
    /// Chapters of any readable format are written into one EPUB book.
    /// </summary>
    public class CEpubBuilderProj : CPDFProj
    {
        public CEpubBookInfoSetting BookInfoSetting = new CEpubBookInfoSetting();

        public CEpubBuilderProj()
        {
            Setting.InFileItr = new CFileItr { Format = FileFormat.ffPdf, ExtName = ".pdf", VersionName = "1.0" };
            Setting.OutFileItr = new CFileItr { Format = FileFormat.ffEpub, ExtName = ".epub", VersionName = "epub" };
        }
    }
}
