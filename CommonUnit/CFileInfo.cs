using System.Collections.Generic;

namespace CommonUnit
{
    /// <summary>
    /// One chapter file: its source, chapter name, pages and password state.
    /// </summary>
    public class CFileInfo
    {
        public string Source;
        public string FileMark;
        public string OutFile = "";
        public int TotalPage;
        public string PageScore = "All";
        public List<int> PageList = new List<int>();
        public FileStatus FileStatus = FileStatus.fsNew;
        /// <summary>
        /// True when the file needs a user password to open.
        /// </summary>
        public bool UserPass;
        public string UserPassWord = "";
        public bool PasswdRight;

        /// <summary>
        /// PageScore "All" selects the pages 1..TotalPage.
        /// </summary>
        public void ReCalcPageList()
        {
            if (PageScore == "All")
            {
                PageList.Clear();
                for (int i = 1; i <= TotalPage; i++)
                {
                    PageList.Add(i);
                }
            }
        }

        /// <summary>
        /// True when the file can be read: it needs no user password, or the one given was right.
        /// </summary>
        public bool IsPassLock()
        {
            return !UserPass || PasswdRight;
        }
    }
}
