/*
 * Converts the project's files page by page through COM plugin objects found in the Plugins folder
 * and reports progress to the caller through events. Init creates the plugin enumerator and picks
 * the input and output document objects. Start flattens every file's page list into FPageList and
 * converts the first page. The converter then calls back into Rev, and a finished page goes
 * through ProcFinishTarge, StartVirtualProgress and CloseFinish, which moves CurIndex on and calls
 * ConvertPage again, so the run advances through callbacks rather than a loop. FConvertStatus,
 * FPageList and the single reused FConvertor are the state these steps share, and Init must run
 * before Start.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using wsBusinessFilesLib;
using System.Runtime.InteropServices;

namespace CommonUnit
{
    /// <summary>
    /// Implements IRevNotify so that, once Connect registers this instance with the converter,
    /// progress, error and done or cancel notifications arrive in Rev.
    /// </summary>
    public class CConverter : IRevNotify
    {
        #region -------------CONST DEFINITION------------
        /// <summary>
        /// 32bit define
        /// </summary>
        public const int WM_USER = 0x0400;
        /// <summary>
        /// PostProgress message type
        /// </summary>
        public const int WM_PostProgress = WM_USER + 0x79;


        /// <summary>
        /// Common operation
        /// </summary>
        public const int emCtrlCommon = 100;
        /// <summary>
        /// Set Confine of color change
        /// </summary>
        public const int emCtrlConfine = 101;
        /// <summary>
        ///  Qure password
        /// </summary>
        public const int emCtrlQurePasswd = 102;
        /// <summary>
        ///  Set :password
        /// </summary>
        public const int emCtrlSetPasswd = 103;
        /// <summary>
        ///Qure register information
        /// </summary>
        public const int emCtrlRegisterInfo = 104;
        /// <summary>
        /// Cancel close without register
        /// </summary>
        public const int emCtrlCancelClose = 105;
        /// <summary>
        ///Modify register information
        /// </summary>
        public const int emCtrlRegModify = 106;
        /// <summary>
        ///Define register for savable or only display
        /// </summary>
        public const int emCtrlRegisterType = 108;
        /// <summary>
        /// Adapter for HTML
        /// </summary>
        public const int emCtrlAdapterHTML = 1000;
        /// <summary>
        /// Set jpeg/png for html pic conversion
        /// </summary>
        public const int emCtrlJpegRatio = 1001;
        /// <summary>
        /// Generate HTML link
        /// </summary>
        public const int emCtrlGenLink = 1002;
        /// <summary>
        /// Generate HTML image
        /// </summary>
        public const int emCtrlGenImage = 1003;
        /// <summary>
        /// Set HTML background color
        /// </summary>
        public const int emCtrlSetBKColor = 1004;
        /// <summary>
        /// Save review
        /// </summary>
        public const int emCtrlSetReview = 1005;
        /// <summary>
        /// Set text color
        /// 设置文本颜色
        /// </summary>
        public const int emCtrlTxtColor = 1006;
        /// <summary>
        /// Custom color
        /// </summary>
        public const int emCtrlCustomizeColor = 1007;
        /// <summary>
        /// PDF to image
        /// </summary>
        public const int emCtrlPdfToImg = 2009;
        /// <summary>
        /// Set PDF document information
        /// </summary>
        public const int emCtrlSetPdfDocInfo = 2004;
        /// <summary>
        /// Get PDF document information
        /// </summary>
        public const int emCtrlGetPdfDocInfo = 2005;
        /// <summary>
        /// Set word document information
        /// </summary>
        public const int emCtrlSetDocumentDocInfo = 5001;
        /// <summary>
        /// Excel process tactics
        /// </summary>
        public const int emCtrlSetExcelTactics = 3001;

        /// <summary>
        /// Forms recognition
        /// </summary>
        public const int emCtrlFormsRecognition = 111;
        /// <summary>
        /// Adapter for PDF
        /// </summary>
        public const int emCtrlAdapterPDF = 2000;
        /// <summary>
        /// Set context usage type
        /// </summary>
        public const int emCtrlPdfAdapterUsageType = 2001;

        public const int MsgError = 1;

        public const int MsgNormal = 0;

        /// <summary>
        /// Folder from which FEnumCtrl.Reset enumerates plugin objects, built from the application
        /// base directory through PDFUtils.AddDirChar.
        /// </summary>
        public string Plugins = PDFUtils.AddDirChar(System.AppDomain.CurrentDomain.BaseDirectory) + @"\Plugins\";

        /// <summary>
        /// Base period in milliseconds for the virtual-progress timer, and part of the per-page
        /// threshold (this value plus 600) used in StartVirtualProgress.
        /// </summary>
        private const int ClosePerPageTime = 120;
        #endregion
        #region private variant
        /// <summary>
        /// File index used by the per-file path (StartFile, StartFilePage, IsEndPage, IsEndFile)
        /// and not by the page-list path.
        /// </summary>
        private int FCurFileIndex;
        /// <summary>
        /// Page position within the current file; StartFilePage and StartFile set it, and it is
        /// sent as the index argument of VirtualProgress.
        /// </summary>
        private int FCurPageIndex;
        /// <summary>
        /// Plugin enumerator created by CreateEnumCtrl; Reset must run before EnumDocuments, Attrib
        /// and DocObject are used on it.
        /// </summary>
        private EnumCtrl FEnumCtrl;
        /// <summary>
        /// Second object taken from the same plugin index as FInDoc in GetDocObject.
        /// </summary>
        private DocObject FileInfoDocObj;
        /// <summary>
        /// Converter created by FEnumCtrl.Convert on the first page of a run. Later pages reuse it
        /// through Bind, and FreeComObj clears it so each Start gets a new one.
        /// </summary>
        private OperationCtrl FConvertor;
        /// <summary>
        /// Receiver id returned by the converter's Connect and needed by Disconnect.
        /// </summary>
        internal int FRevId;
        /// <summary>
        /// Plugin object whose type and version match the project's input setting; StartFile opens
        /// source files with it.
        /// </summary>
        public DocObject FInDoc;
        /// <summary>
        /// Plugin object matching the output setting; ConvertPage makes it the output adapter of
        /// every page.
        /// </summary>
        public DocObject FOutDoc;
        /// <summary>
        /// file List
        /// </summary>
        public List<CFileInfo> FileList;

        internal CPDFProj FProj;
        /// <summary>
        /// Registration flag set by Start. When false, AddRegisterInfo stamps text into the output
        /// and StartFilePage limits the number of pages.
        /// </summary>
        protected bool FReg;

        /// <summary>
        /// Run state read by Rev, CloseFinish, ProcFinishTarge and StartFilePage to tell a pause or
        /// stop from normal flow.
        /// </summary>
        private ConvertStatus FConvertStatus;
        /// <summary>
        /// Tick count taken at Start; StartVirtualProgress subtracts it to get the time the run has
        /// taken.
        /// </summary>
        private long FConvertStartTime;
        private long FConvertTotalTime;
        #endregion

        #region Public variant
        /// <summary>
        /// True once Connect(true) has run, so the converter is connected only once per run.
        /// </summary>
        public bool FHasConnect;

        /// <summary>
        /// Close the convert form after ex-convert
        /// </summary>
        public bool FCloseForm;

        /// <summary>
        /// CRLF-separated text; AddRegisterInfo reads its first four lines, one per label.
        /// </summary>
        public string FNoRegString;
        /// <summary>
        /// Struct reused for all four labels; each Control call changes only its position, size and
        /// caption.
        /// </summary>
        public RegisterInfo RegInfo;

        private IntPtr FMsgHandle;

        /// <summary>
        /// Set when a done-target notification arrives while paused, so Resume can run the deferred
        /// ProcFinishTarge.
        /// </summary>
        private bool FHasRevFinishPage;
        #endregion

        #region PRIVATE FUNCTION

        /// <summary>
        /// Set to -1 when the output document cannot be opened in ConvertPage.
        /// </summary>
        private int FErrorCode;

        #endregion

        public bool HasRevFinishPage
        {
            get { return FHasRevFinishPage; }
            set { FHasRevFinishPage = value; }
        }


        public IntPtr MsgHandle
        {
            get { return FMsgHandle; }
            set { FMsgHandle = value; }
        }

        /// <summary>
        /// One entry for each enumerated plugin, filled by GetDocObject and searched by
        /// IndexOfDocObject and GetDocObj.
        /// </summary>
        public List<CDocObjectInfo> DocObjList { get; set; }


        public string NoRegString
        {
            get { return FNoRegString; }
            set { FNoRegString = value; }
        }
        /// <summary>
        /// Raised with a PostType and two integers for progress, completion, failure and cancel;
        /// most call sites check it for null first.
        /// </summary>
        public event ProegressEvenHandle OnProgress;
        /// <summary>
        /// Raised from the virtual-progress timer tick; that call does not check it for null.
        /// </summary>
        public event ProegressEvenHandle VirtualProgress;

        public PageList FPageList { get; set; }

        public bool CloseForm
        {
            get { return FCloseForm; }
            set { FCloseForm = value; }
        }
        public int ErrorCode
        {
            get { return FErrorCode; }
            set { FErrorCode = value; }
        }
        /// <summary>
        /// Page limit for an unregistered run. StartFilePage stops when the file page index reaches
        /// this value minus one, so with 4 only pages 0 to 2 are converted.
        /// </summary>
        public int NOREG_CONVERT_PAGE = 4;
        /// <summary>
        /// Stores the project and picks the virtual-progress starting point from the output format.
        /// Init must still be called before Start.
        /// </summary>
        public CConverter(CPDFProj AProj)
        {
            FProj = AProj;
            SetProgress();
        }

        /// <summary>
        /// Flattens the project into one entry per page to convert. Files with TotalPage -1 are
        /// left out. For example, file 0 with pages [1,2] and file 1 with [5] give three entries
        /// with FileIndex 0,0,1 and PageIndex 0,1,0. The caller must make sure FPageList exists, as
        /// Start does.
        /// </summary>
        public virtual void InitPageList()
        {
            FPageList.Clear();
            for (int i = 0; i <= FProj.Files.Count - 1; i++)
            {
                CFileInfo FileInfo = FProj.Files[i];
                if (FileInfo.TotalPage != -1)
                {
                    // Recomputes the file's page list from its current settings, so the entries
                    // match them.
                    FileInfo.ReCalcPageList();
                    if (FileInfo.PageList.Count > 0)
                    {
                        for (int j = 0; j <= FileInfo.PageList.Count - 1; j++)
                        {
                            CConvertPageInfo Convertpage = new CConvertPageInfo(FileInfo);
                            Convertpage.FileInfo = FileInfo;
                            Convertpage.InAdapterInfo.FileIndex = i;
                            Convertpage.InAdapterInfo.PageValue = FileInfo.PageList[j];
                            Convertpage.InAdapterInfo.PageIndex = j;
                            Convertpage.OutAdapterInfo.PageValue = FileInfo.PageList[j];
                            Convertpage.OutAdapterInfo.FileName = FileInfo.OutFile;
                            FPageList.Add(Convertpage);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Releases each COM reference that is still held; the catch swallows any exception so the
        /// finalizer never throws.
        /// </summary>
        ~CConverter()
        {
            try
            {
                if (DocObjList.Count > 0)
                {
                    DocObjList.Clear();
                }
                if (FConvertor != null)
                {
                    Marshal.ReleaseComObject(FConvertor);
                }
                if (FileInfoDocObj != null)
                {
                    Marshal.ReleaseComObject(FileInfoDocObj);
                }
                if (FInDoc != null)
                {
                    Marshal.ReleaseComObject(FInDoc);
                }
                if (FOutDoc != null)
                {
                    Marshal.ReleaseComObject(FOutDoc);
                }
                if (FEnumCtrl != null)
                {
                    Marshal.ReleaseComObject(FEnumCtrl);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Creates the enumerator and then the plugin objects, and logs which of the input and
        /// output objects failed. It also prepares the timer callback that StartVirtualProgress
        /// uses later.
        /// </summary>
        public void Init()
        {
            CreateEnumCtrl();
            if (GetDocObject() == true)
            {
                CHeapLog.HeapLog.Log("FInDocObj and FOutDocObj Create Success.");
            }
            else
            {
                if (FInDoc == null)
                {
                    CHeapLog.HeapLog.Log("FInDocObj Create Faild");
                }
                if (FOutDoc == null)
                {
                    CHeapLog.HeapLog.Log("FOutDocObj Create Faild");
                }
            }
            TimCallConvert = new System.Threading.TimerCallback(TimConvert_Tick);
        }
        public void InitObject()
        {
            Init();
        }
        /// <summary>
        /// Resets the enumerator and returns the first plugin whose type and version match the page
        /// file's CAdapterInfo, or null when none match. The loop stops after the number of plugins
        /// that Reset reported.
        /// </summary>
        private DocObject GetInPageAdapter(int index)
        {
            CAdapterInfo InAdapter = new CAdapterInfo(FPageList[index].InAdapterInfo.FileName);
            uint FileCount = 0;
            DocObject AdapterObj = null;
            FEnumCtrl.Reset(Plugins, out FileCount);
            System.Collections.IEnumerator pEnum;
            FEnumCtrl.EnumDocuments(out pEnum);
            TFileObjectInfo objInfo = new TFileObjectInfo();
            string extname = InAdapter.ExtName;
            string verioname = InAdapter.Versioname;
            uint index2 = 0;
            while (pEnum.MoveNext() && FileCount > 0)
            {
                index2 = (uint)pEnum.Current;
                FEnumCtrl.Attrib(index2, out objInfo);
                if (objInfo.mFileType == extname && objInfo.mFileVersion == verioname)
                {
                    FEnumCtrl.DocObject(index2, out AdapterObj);
                    break;
                }
                FileCount--;
            }

            return AdapterObj;
        }

        public virtual void EpubGlobalSetting()
        {

        }

        /// <summary>
        /// Converts the page at Index. The first call assigns input and output adapters to every
        /// page. The file's input document is opened at its first page, the output at its output's
        /// first page, and the shared converter is bound and started for this page's values. The
        /// result arrives later through Rev. Failures send ConvertFinish, and a locked or
        /// wrong-password file skips ahead through CloseFinish.
        /// </summary>
        private void ConvertPage(int Index)
        {
            if (FPageList.Count == 0)
            {
                CHeapLog.HeapLog.Log("Initialize page list error");
                return;
            }
            // A file whose lock check fails is not converted; CloseFinish moves on as if the page
            // were done.
            if (FPageList[Index].FileInfo.IsPassLock() == false)
            {
                CloseFinish();
                return;
            }

            // Adapters are assigned once for the whole list. The object is looked up by extension
            // at each file's first page and reused for the pages after it, so a two-file list of
            // .pdf then .doc gets two lookups.
            if (FPageList[Index].InAdapterInfo.AdapterObj == null)
            {
                DocObject FileInObj = IndexOfDocObject(System.IO.Path.GetExtension(FPageList[0].InAdapterInfo.FileName));
                for (int i = 0; i < FPageList.Count; i++)
                {
                    if (FPageList.IsStartPageInFile(i))
                    {
                        FileInObj = IndexOfDocObject(System.IO.Path.GetExtension(FPageList[i].InAdapterInfo.FileName));
                    }
                    if (FPageList[i].InAdapterInfo.AdapterObj == null)
                    {
                        FPageList[i].InAdapterInfo.AdapterObj = FileInObj;
                    }
                }
            }
            // All pages write through the same output object.
            if (FPageList[Index].OutAdapterInfo.AdapterObj == null)
            {
                for (int i = 0; i < FPageList.Count; i++)
                {
                    FPageList[i].OutAdapterInfo.AdapterObj = FOutDoc;
                }
            }

            // Reads CurPage and not Index; Start and CloseFinish set CurIndex to Index just before
            // the call, so they agree.
            DocObject InObj = FPageList.CurPage.InAdapterInfo.AdapterObj;
            DocObject OutObj = FPageList.CurPage.OutAdapterInfo.AdapterObj;
            if (InObj == null || OutObj == null)
            {
                CHeapLog.HeapLog.Log("DocObject create failed");
                if (OnProgress != null)
                {
                    OnProgress(null, PostType.ConvertFinish, 0, 0);
                }
                return;
            }

            CFileInfo CurFile = FPageList.CurPage.FileInfo;
            // The input is opened only at a file's first page; a page count of -1 from Open is
            // treated as a wrong password, and the whole file is marked skipped.
            if (FPageList.IsInStartPage())
            {
                SetPasswordinfo(CurFile, FPageList.CurPage.InAdapterInfo.AdapterObj);
                int pageCount;
                InObj.Open(FPageList.CurPage.InAdapterInfo.FileName, TCapability.emOnlyRead, out pageCount);
                if (pageCount == -1)
                {
                    CHeapLog.HeapLog.Log("Password error.");
                    CurFile.PageScore = "All";
                    CurFile.FileStatus = FileStatus.fsSkip;
                    CloseFinish();
                    return;
                }
                CurFile.TotalPage = pageCount;
            }
            // The output is opened only where a new output starts. A negative count aborts the
            // run: the input is closed and ConvertFinish is reported.
            if (FPageList.IsOutStartPage())
            {
                int TPageCount = CurFile.TotalPage;
                string outFile = FPageList.CurPage.OutAdapterInfo.FileName;
                OutObj.Open(outFile, TCapability.emOnlyWrite, out TPageCount);
                if (TPageCount < 0)
                {
                    CHeapLog.HeapLog.Log(WUL.Localization.ML.GetText("sFileconvertFaild"));
                    FErrorCode = -1;
                    FPageList.CloseCurPageInAdaptor();
                    if (OnProgress != null)
                    {
                        OnProgress(null, PostType.ConvertFinish, 0, 0);
                    }
                    else
                    {
                        CHeapLog.HeapLog.Log("OnProgress is null");
                    }

                    return;
                }
                EpubGlobalSetting();
            }
            // The converter is created once from the first input and output pair; later pages only
            // rebind it.
            if (InObj != null && OutObj != null && FConvertor == null)
            {
                FEnumCtrl.Convert(InObj, OutObj, out FConvertor);
            }
            if (FConvertor != null)
            {
                if (!FHasConnect)
                {
                    Connect(true);
                }
                CurFile.FileStatus = FileStatus.fsCoverting;
                FConvertor.Bind(InObj, OutObj);
                // Starts with the input page value and the output page value; the notifications
                // for this page come back through Rev.
                FConvertor.Start((uint)FPageList.CurPage.InAdapterInfo.PageValue, (uint)FPageList.CurPage.OutAdapterInfo.PageValue);
            }
            else
            {
                CHeapLog.HeapLog.Log("ConvertCtrl Faild.");
                if (OnProgress != null)
                {
                    OnProgress(null, PostType.ConvertFinish, 0, 0);
                }
                else
                {
                    CHeapLog.HeapLog.Log("OnProgress is null");
                }

            }
        }

        /// <summary>
        /// Creates the enumerator by COM ProgID through late binding; CreateObject throws if the
        /// class cannot be created.
        /// </summary>
        public void CreateEnumCtrl()
        {
            FEnumCtrl = (EnumCtrl)Microsoft.VisualBasic.Interaction.CreateObject("wsBusinessFiles.EnumCtrl");
        }

        public virtual void CheckBeforeStart()
        {

        }
        /// <summary>
        /// FConvertProgress is where the virtual progress starts after the last page: 90 for Word
        /// and Excel output and 100 otherwise, which leaves no virtual step.
        /// </summary>
        private void SetProgress()
        {
            switch (FProj.Setting.OutFileItr.Format)
            {
                case FileFormat.ffWord:
                    FConvertProgress = 90;
                    break;
                case FileFormat.ffExcel:
                    FConvertProgress = 90;
                    break;
                default:
                    FConvertProgress = CConverter.emCtrlCommon;
                    break;
            }
        }


        public virtual void AddRegisterInfo(DocObject DocObj)
        {
            if (FReg) return;
            Regex r = new Regex("\r\n");
            string[] FNoRegInfo = r.Split(FNoRegString);
            RegInfo.mFont = Marshal.StringToBSTR("Tahoma");
            RegInfo.mSizeX = 3600;
            try
            {
                RegInfo.mPosX = 50;
                RegInfo.mPosY = 50;
                RegInfo.mSizeY = 30;
                IntPtr bstrTemp = Marshal.StringToBSTR(FNoRegInfo[0]);
                RegInfo.Caption = bstrTemp;
                // Each label's struct is copied into unmanaged memory, its address is passed as
                // the Control parameter, and the memory and caption BSTR are freed right after the
                // call.
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(RegInfo));
                Marshal.StructureToPtr(RegInfo, ptr, false);
                uint Param = (uint)(int)(IntPtr)ptr;
                DocObj.Control(emCtrlRegisterInfo, Param);
                Marshal.FreeBSTR(bstrTemp);
                Marshal.FreeHGlobal(ptr);
                RegInfo.mSizeY = 18;
                int row = 0;
                row++;
                RegInfo.mPosX = 180;
                RegInfo.mPosY = 50 + row * 60;
                IntPtr bstrTemp1 = Marshal.StringToBSTR(FNoRegInfo[row]);
                RegInfo.Caption = bstrTemp1;
                IntPtr ptr1 = Marshal.AllocHGlobal(Marshal.SizeOf(RegInfo));
                Marshal.StructureToPtr(RegInfo, ptr1, false);
                uint Param1 = (uint)(int)(IntPtr)ptr1;
                DocObj.Control(emCtrlRegisterInfo, Param1);
                Marshal.FreeBSTR(bstrTemp1);
                Marshal.FreeHGlobal(ptr1);
                row++;
                RegInfo.mPosX = 100;
                RegInfo.mPosY = 50 + row * 60;
                IntPtr bstrTemp2 = Marshal.StringToBSTR(FNoRegInfo[row]);
                RegInfo.Caption = bstrTemp2;
                IntPtr ptr2 = Marshal.AllocHGlobal(Marshal.SizeOf(RegInfo));
                Marshal.StructureToPtr(RegInfo, ptr2, false);
                uint Param2 = (uint)(int)(IntPtr)ptr2;
                DocObj.Control(emCtrlRegisterInfo, Param2);
                Marshal.FreeBSTR(bstrTemp2);
                Marshal.FreeHGlobal(ptr2);
                row++;
                RegInfo.mPosX = 180;
                RegInfo.mPosY = 50 + row * 60;
                IntPtr bstrTemp3 = Marshal.StringToBSTR(FNoRegInfo[row]);
                RegInfo.Caption = bstrTemp3;
                IntPtr ptr3 = Marshal.AllocHGlobal(Marshal.SizeOf(RegInfo));
                Marshal.StructureToPtr(RegInfo, ptr3, false);
                uint Param3 = (uint)(int)(IntPtr)ptr3;
                DocObj.Control(emCtrlRegisterInfo, Param3);
                Marshal.FreeBSTR(bstrTemp3);
                Marshal.FreeHGlobal(ptr3);
            }
            catch
            {
                CHeapLog.HeapLog.Log("Invoke function AddRegisterInfo Faild.");
            }
        }
        /// <summary>
        /// Enumerates the plugins. The first one matching the input type and version becomes FInDoc
        /// and FileInfoDocObj, and the first matching the output setting becomes FOutDoc. Every
        /// plugin is also added to DocObjList with its own object. It returns true whenever
        /// enumeration finishes, whether or not a match was found.
        /// </summary>
        public bool GetDocObject()
        {
            uint FileCount = 0;
            string inFileVersioname = FProj.Setting.InFileItr.VersionName;
            string inFileExtname = FProj.Setting.InFileItr.ExtName;
            string outFileVersioname = FProj.Setting.OutFileItr.VersionName;
            string outFileExtname = FProj.Setting.OutFileItr.ExtName;
            uint inid = 0;
            uint outid = 0;
            // The list is cleared on reuse so that calling Init again does not duplicate entries.
            if (DocObjList == null)
            {
                DocObjList = new List<CDocObjectInfo>();
            }
            else
            {
                DocObjList.Clear();
            }
            TFileObjectInfo objInfo = new TFileObjectInfo();
            try
            {
                FEnumCtrl.Reset(Plugins, out FileCount);
                CHeapLog.HeapLog.Log(string.Format("EnumCtrl count: {0}", FileCount));
                System.Collections.IEnumerator pEnum;
                FEnumCtrl.EnumDocuments(out pEnum);
                pEnum.Reset();
                while (pEnum.MoveNext() && FileCount > 0)
                {
                    uint index = (uint)pEnum.Current;
                    FEnumCtrl.Attrib(index, out objInfo);
                    CHeapLog.HeapLog.Log(string.Format("FileType:{0:s} Version:{1:s}", objInfo.mFileType, objInfo.mFileVersion));
                    // Because of the else-if, a plugin of the input type is not tested against the
                    // output setting while no input has been chosen.
                    if (objInfo.mFileType.Equals(inFileExtname) && inid == 0)
                    {
                        if (objInfo.mFileVersion.Equals(inFileVersioname))
                        {
                            inid = index;
                            FEnumCtrl.DocObject(index, out FInDoc);
                            FEnumCtrl.DocObject(index, out FileInfoDocObj);
                        }
                    }
                    else if (objInfo.mFileType.Equals(outFileExtname) && outid == 0)
                    {
                        if (objInfo.mFileVersion.Equals(outFileVersioname))
                        {
                            outid = index;
                            FEnumCtrl.DocObject(index, out FOutDoc);
                        }
                    }
                    CDocObjectInfo info = new CDocObjectInfo();
                    info.ExtName = objInfo.mFileType;
                    info.Versioname = objInfo.mFileVersion;
                    FEnumCtrl.DocObject(index, out info.DocObj);
                    DocObjList.Add(info);
                    FileCount--;
                }
            }
            catch (Exception e)
            {
                PDFUtils.MsgBox("Enum dll failed" + e.ToString());
                // A failed enumeration returns false, so Init checks FInDoc and FOutDoc itself.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only acts when a converter exists. csPause makes ProcFinishTarge return early and Rev
        /// defer a done-target.
        /// </summary>
        public void Pause()
        {
            CHeapLog.HeapLog.Log("Pause Convert");
            if (FConvertor != null)
            {
                FConvertor.Pause();
                FConvertStatus = ConvertStatus.csPause;
            }
        }
        /// <summary>
        /// Resumes the converter and replays a done-target that arrived during the pause, then
        /// clears the flag.
        /// </summary>
        public void Resume()
        {
            if (FConvertor != null)
            {
                FConvertor.Resume();
                FConvertStatus = ConvertStatus.csResume;
                if (FHasRevFinishPage == true)
                {
                    ProcFinishTarge();
                    FHasRevFinishPage = false;
                }
            }
        }

        public virtual void AfterStop()
        {

        }
        /// <summary>
        /// Sets csStop before cancelling, so callbacks that arrive afterwards skip progress and
        /// CloseFinish goes to ProCancelTarget. The current input and output adapters are closed,
        /// and AfterStop runs even when closing throws.
        /// </summary>
        public void Stop()
        {
            FConvertStatus = ConvertStatus.csStop;
            try
            {
                CHeapLog.HeapLog.Log("Stop convert");
                if (FConvertor != null)
                {
                    FConvertor.Cancel();
                }
                FPageList.CloseCurPageInAdaptor();
                FPageList.CloseCurPageOutAdaptor();
            }
            catch
            {
                if (OnProgress != null)
                    OnProgress(null, PostType.ConvertFinish, 0, 0);
                CHeapLog.HeapLog.Log("Stop convert error");
            }
            AfterStop();
        }
        /// <summary>
        /// Registers or unregisters this receiver with the converter. FHasConnect takes the
        /// requested value even when there is no converter.
        /// </summary>
        private void Connect(bool bConnected)
        {
            if (FConvertor != null)
            {
                if (bConnected)
                {
                    FConvertor.Connect(this, out FRevId);
                    CHeapLog.HeapLog.Log("Connect Notify");
                }
                else
                {
                    FConvertor.Disconnect(FRevId);
                    CHeapLog.HeapLog.Log("Disconnect Notify");
                }
            }
            FHasConnect = bConnected;
        }
        private bool IsReadyConvert()
        {
            if (FEnumCtrl != null && FInDoc != null && FOutDoc != null)
                return true;
            else
                return false;
        }

        public virtual void AppGlobalSetting()
        {

        }
        /// <summary>
        /// True when FCurPageIndex is the last entry of the current file's page list, with
        /// FCurFileIndex choosing the file.
        /// </summary>
        private bool IsEndPage()
        {
            return FCurPageIndex == FProj.Files[FCurFileIndex].PageList.Count - 1;
        }
        private bool IsEndFile()
        {
            return FCurFileIndex == FProj.Files.Count - 1;
        }

        /// <summary>
        /// Resets the current file to fsNew and reports ConvertCancel with its file index and 3. It
        /// disconnects only when CloseForm is set.
        /// </summary>
        private void ProCancelTarget()
        {
            if (CloseForm)
            {
                Connect(false);
            }
            FPageList.CurPage.FileInfo.FileStatus = FileStatus.fsNew;
            if (OnProgress != null)
                OnProgress(null, PostType.ConvertCancel, FPageList.CurPage.InAdapterInfo.FileIndex, 3);
            else
                CHeapLog.HeapLog.Log("OnProgress is null!");
        }

        /// <summary>
        /// Runs after each page. On the last page of the whole list it reports ConvertComplete,
        /// marks the file finished, sends ConvertFileFinish with 1 and closes the input. Otherwise
        /// it reports completion and marks the file finished unless it was skipped. At a file's
        /// last page it sends ConvertFileFinish with 0 and closes the input. It then cancels if
        /// stopped, or converts the next index.
        /// </summary>
        private void CloseFinish()
        {
            if (FPageList.IsInEndPage() && FPageList.IsAllEnd())
            {
                if (OnProgress != null)
                {
                    OnProgress(null, PostType.ConvertComplete, 1, 0);
                }
                FPageList.CurPage.FileInfo.FileStatus = FileStatus.fsFinish;
                if (OnProgress != null)
                {
                    OnProgress(null, PostType.ConvertFileFinish, FPageList.CurPage.InAdapterInfo.FileIndex, 1);
                }
                FPageList.CloseCurPageInAdaptor();
            }
            else
            {
                if (OnProgress != null)
                {
                    OnProgress(null, PostType.ConvertComplete, 1, 0);
                }
                if (FPageList.CurPage.FileInfo.FileStatus != FileStatus.fsSkip)
                {
                    FPageList.CurPage.FileInfo.FileStatus = FileStatus.fsFinish;
                }
                if (FPageList.IsInEndPage())
                {
                    if (OnProgress != null)
                    {
                        OnProgress(null, PostType.ConvertFileFinish, FPageList.CurPage.InAdapterInfo.FileIndex, 0);
                    }
                    FPageList.CloseCurPageInAdaptor();

                }
                if (FConvertStatus == ConvertStatus.csStop)
                {
                    ProCancelTarget();
                }
                else
                {
                    // Moving CurIndex on before ConvertPage matters because ConvertPage reads
                    // CurPage.
                    FPageList.CurIndex = FPageList.CurIndex + 1;
                    ConvertPage(FPageList.CurIndex);
                }
            }
        }

        #region TimeCountFunc
        private int FOnTimeCount = 0;
        private int FProgress = 0;
        private System.Threading.TimerCallback TimCallConvert;
        private System.Threading.Timer TimConvert;
        private int InterValTime = 0;
        bool FCloseing = false;
        private int FConvertProgress;
        /// <summary>
        /// Adds a virtual step while closing is under way. For example, with FConvertProgress 90
        /// and 3 pages, the first tick gives 90 + (10*1)/3 = 93 under integer division. Once
        /// closing ends or progress reaches 100, the timer is disposed.
        /// </summary>
        private void TimConvert_Tick(object obj)
        {
            if (FProgress < CConverter.emCtrlCommon && FCloseing)
            {
                FOnTimeCount++;
                int Count = FPageList.Count;
                FProgress = FConvertProgress + Convert.ToInt32(((CConverter.emCtrlCommon - FConvertProgress) * FOnTimeCount) / Count);
                VirtualProgress(null, PostType.VirtualProgress, FCurPageIndex, FProgress);
            }
            else
            {
                TimConvert.Dispose();
            }
        }
        /// <summary>
        /// Calls the tick every 500 ms for as long as FCloseing stays true.
        /// </summary>
        private void VirtulTime(object state)
        {
            while (FCloseing)
            {
                TimConvert_Tick(null);
                System.Threading.Thread.Sleep(500);
            }
        }
        /// <summary>
        /// Works out the average time per page and from it the timer period. For 3000 ms over 3
        /// pages, 1000 is not below 720, so InterValTime = (1000-720)/20 = 14 and the period is 120
        /// + 60*14 = 960 ms. Below 720 the period stays at 120 ms. It then closes the output at its
        /// last page and calls CloseFinish.
        /// </summary>
        private void StartVirtualProgress()
        {
            // The elapsed time since Start stored the run's start tick.
            FConvertTotalTime = PDFUtils.GetTickCount() - FConvertStartTime;
            long CountPerPageTime = FConvertTotalTime / FPageList.Count;
            FOnTimeCount = 0;
            FProgress = 0;
            FCloseing = true;
            if (CountPerPageTime < ClosePerPageTime + 20 * 30)
            {
                InterValTime = 0;
            }
            else
            {
                InterValTime = Convert.ToInt32((CountPerPageTime - (ClosePerPageTime + 20 * 30)) / 20);
            }
            int countTime = (ClosePerPageTime + 60 * InterValTime);
            TimConvert = new System.Threading.Timer(TimCallConvert, null, 10, countTime);

            // The output is closed only at the last page of the current output.
            if (FPageList.IsOutEndPage())
            {
                FPageList.CloseCurPageOutAdaptor();
            }
            FCloseing = false;
            if (TimConvert != null)
            {
                TimConvert.Dispose();
            }

            CloseFinish();
        }

        #endregion
        /// <summary>
        /// Handles a finished page unless paused. At the last page of the whole list it stamps the
        /// registration text if the file is still converting, reports ConvertSuccfuly and closes
        /// through StartVirtualProgress. At the end of an output it stamps and closes the same way.
        /// Any other page goes straight to CloseFinish.
        /// </summary>
        private void ProcFinishTarge()
        {
            if (FConvertStatus == ConvertStatus.csPause)
            {
                return;
            }
            if (FPageList.IsInEndPage() && FPageList.IsAllEnd())//go to end page
            {
                if (FPageList.CurPage.FileInfo.FileStatus == FileStatus.fsCoverting)
                {
                    AddRegisterInfo(FPageList.CurPage.OutAdapterInfo.AdapterObj);
                }
                if (OnProgress != null)
                {
                    OnProgress(null, PostType.ConvertSuccfuly, 0, 0);
                }
                StartVirtualProgress();
                return;
            }

            if (FPageList.IsOutEndPage())
            {
                if (FPageList.CurPage.FileInfo.FileStatus == FileStatus.fsCoverting)
                {
                    AddRegisterInfo(FPageList.CurPage.OutAdapterInfo.AdapterObj);
                }
                StartVirtualProgress();
            }
            else
            {
                CloseFinish();
            }
        }

        /// <summary>
        /// Per-file path. A stop reports ConvertCancel, with OnProgress called without a null
        /// check. An unregistered run that reaches page NOREG_CONVERT_PAGE-1 jumps FCurPageIndex to
        /// the last page and finishes. Otherwise the converter gets the same page value as both
        /// start and end.
        /// </summary>
        private void StartFilePage(int FileIndex, int CurFilePage)
        {
            if (FConvertStatus == ConvertStatus.csStop)
            {
                OnProgress(null, PostType.ConvertCancel, FCurFileIndex, 3);
                return;
            }
            if (FReg == false && CurFilePage == NOREG_CONVERT_PAGE - 1)//un register version, convert pages:NOREG_COVERT_PAGE
            {
                FCurPageIndex = FProj.Files[FileIndex].PageList.Count - 1;
                ProcFinishTarge();
                return;
            }
            uint optPage = Convert.ToUInt32(FProj.Files[FileIndex].PageList[CurFilePage]);
            if (FConvertor != null)
                FConvertor.Start(optPage, optPage);
        }

        /// <summary>
        /// Per-file path. It returns when objects are missing, when stopped, or when the index is
        /// past the file count. A missing source is marked fsError and reports ConvertFinish with 0
        /// for the last file and 1 otherwise. An already finished file goes to CloseFinish.
        /// Otherwise it creates the output folder, applies the password and opens the input.
        /// </summary>
        private void StartFile(int CurFileIndex)
        {
            if (FInDoc == null) return;
            if (FOutDoc == null) return;
            if (FConvertStatus == ConvertStatus.csStop) return;
            if (CurFileIndex > FProj.Files.Count) return;
            if (System.IO.File.Exists(FProj.Files[CurFileIndex].Source) == false)
            {
                FProj.Files[CurFileIndex].FileStatus = FileStatus.fsError;
                if (IsEndFile())
                {
                    OnProgress(null, PostType.ConvertFinish, CurFileIndex, 0);
                }
                else
                {
                    OnProgress(null, PostType.ConvertFinish, CurFileIndex, 1);
                }
                return;
            }

            CFileInfo fileInfo = FProj.Files[CurFileIndex];
            if (fileInfo.FileStatus == FileStatus.fsFinish)
            {
                FCurPageIndex = FProj.Files[FCurFileIndex].PageList.Count - 1;
                CloseFinish();
                return;
            }

            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(FProj.Files[FCurFileIndex].OutFile)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FProj.Files[FCurFileIndex].OutFile));
            }
            SetPasswordinfo(fileInfo, FInDoc);
            int inPageCount;
            FInDoc.Open(fileInfo.Source, TCapability.emOnlyRead, out inPageCount);
            // An input count of -1 marks the file skipped with its page list emptied; counts below
            // -1 mark it as an error.
            if (inPageCount == -1)
            {
                FCurPageIndex = -1;
                fileInfo.PageScore = "All";
                fileInfo.FileStatus = FileStatus.fsSkip;
                if (FProj.Files[FCurFileIndex].PageList.Count > 0)
                {
                    FProj.Files[FCurFileIndex].PageList.Clear();
                }
                CloseFinish();
                return;
            }
            //convert error 
            if (inPageCount < -1)
            {
                FCurPageIndex = -1;
                fileInfo.PageScore = "All";
                fileInfo.FileStatus = FileStatus.fsError;
                if (FProj.Files[FCurFileIndex].PageList.Count > 0)
                {
                    FProj.Files[FCurFileIndex].PageList.Clear();
                }
                switch (FProj.Setting.OutFileItr.Format)
                {
                    case FileFormat.ffExcel:
                        System.IO.Directory.Delete("");
                        break;
                    case FileFormat.ffHtml:
                        System.IO.Directory.Delete("");
                        break;
                }
                CloseFinish();
                return;
            }
            // When the opened document's page count differs from the stored one, the count is
            // updated and PageScore becomes "All".
            if (inPageCount != fileInfo.TotalPage)
            {
                fileInfo.TotalPage = inPageCount;
                fileInfo.PageScore = "All";
            }

            // Opens the output, recomputes the page list from the new count, creates and connects
            // the converter if needed, and starts at page 0.
            int outPageCount = 0;
            FOutDoc.Open(fileInfo.OutFile, TCapability.emOnlyWrite, out outPageCount);
            fileInfo.ReCalcPageList();
            if (FInDoc != null && FOutDoc != null && FConvertor == null)
            {
                FEnumCtrl.Convert(FInDoc, FOutDoc, out FConvertor);
            }
            if (FConvertor != null)
            {
                if (FHasConnect == false)
                {
                    Connect(true);
                }
                FCurPageIndex = 0;
                fileInfo.FileStatus = FileStatus.fsCoverting;
                FConvertTotalTime = PDFUtils.GetTickCount();
                StartFilePage(CurFileIndex, FCurPageIndex);
            }
        }

        public virtual void AppFileSetting()
        {

        }
        /// <summary>
        /// Disconnects and drops the converter reference so the next ConvertPage or StartFile
        /// creates a new one.
        /// </summary>
        public void FreeComObj()
        {
            Connect(false);
            FConvertor = null;
        }

        /// <summary>
        /// Order matters: registration flag, a new converter, csStart, start tick, the
        /// AppGlobalSetting hook, then the page list. It returns false when there are no pages.
        /// Otherwise it returns whether the first page got a converter; the pages then continue
        /// through callbacks.
        /// </summary>
        public bool Start(bool bReg)
        {
            CHeapLog.HeapLog.Log("Start Convert");
            FReg = bReg;
            FreeComObj();
            FConvertStatus = ConvertStatus.csStart;
            FConvertStartTime = PDFUtils.GetTickCount();
            AppGlobalSetting();
            if (FPageList == null)
            {
                FPageList = new PageList();
            }
            InitPageList();
            if (FPageList.Count < 1)
            {
                return false;
            }
            FPageList.CurIndex = 0;
            ConvertPage(FPageList.CurIndex);
            return FConvertor != null;
        }

        /// <summary>
        /// Callback from the converter.
        /// </summary>
        public void Rev(TNoteType NoteType, ref TNotify Notify)
        {
            switch (NoteType)
            {
                #region  Progress
                // Overall percent is ceil((100*CurIndex + mLevel)/Count). With 4 pages at index 1
                // and mLevel 50 it is ceil(37.5) = 38. Values above 100 are dropped, and nothing
                // is reported after a stop.
                case TNoteType.emProcess:
                    {
                        if (FConvertStatus != ConvertStatus.csStop)
                        {
                            int Count = FPageList.Count;
                            double exactProgress = ((double)CConverter.emCtrlCommon * FPageList.CurIndex + Notify.mLevel) / Count;
                            int progress = (int)Math.Ceiling(exactProgress);
                            if (progress <= CConverter.emCtrlCommon)
                            {
                                if (OnProgress != null)
                                {
                                    OnProgress(null, PostType.ConvertProgress, FPageList.CurPage.InAdapterInfo.FileIndex, progress);
                                }
                            }
                        }
                        break;
                    }
                // Reports ConvertFailed with the converter's level value as the second argument.
                case TNoteType.emError:
                    {
                        if (OnProgress != null)
                        {
                            OnProgress(null, PostType.ConvertFailed, FPageList.CurPage.InAdapterInfo.FileIndex, (int)Notify.mLevel);
                        }
                        break;
                    }
                case TNoteType.emInfos:
                    {
                        switch (Notify.mInfo)
                        {
                            // A done-target that arrives during a pause is only recorded, and
                            // Resume replays it.
                            case __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002.emInfoDoneTarget:
                                {
                                    if (FConvertStatus == ConvertStatus.csPause)
                                    {
                                        FHasRevFinishPage = true;
                                    }
                                    else
                                        ProcFinishTarge();
                                    break;
                                }
                            case __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002.emInfoCancelTarget:
                                ProCancelTarget();
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
                    #endregion

            }
        }

        /// <summary>
        /// Sends the file name with mEncrypte 0 through emCtrlConfine and reads the struct back.
        /// UserPass is set only when the returned mEncrypte is 4, and then TotalPage becomes -1.
        /// The BSTR and buffer are freed after the read-back.
        /// </summary>
        public void GetPasswdinfo(ref CFileInfo FileInfo, IDocObject DocObject)
        {
            EncrypteInfo Info;
            IntPtr bstrTemp = Marshal.StringToBSTR(FileInfo.Source);
            Info.fileName = bstrTemp;
            Info.mEncrypte = 0;
            IntPtr buff = Marshal.AllocHGlobal(Marshal.SizeOf(Info));
            Marshal.StructureToPtr(Info, buff, false);
            uint Param = (uint)buff.ToInt32();
            DocObject.Control(CConverter.emCtrlConfine, Param);
            EncrypteInfo RsInfo = (EncrypteInfo)Marshal.PtrToStructure(buff, typeof(EncrypteInfo));
            FileInfo.UserPass = RsInfo.mEncrypte == 4;
            if (FileInfo.UserPass == true)
            {
                FileInfo.TotalPage = -1;
            }
            Marshal.FreeBSTR(bstrTemp);
            Marshal.FreeHGlobal(buff);
        }
        /// <summary>
        /// Sends the file name, an empty owner password, the stored user password and mPages -1
        /// through emCtrlSetPasswd, then copies the returned mPages into TotalPage. PasswdRight is
        /// false only when the file needs a user password and the count stays -1. Memory is freed
        /// after the read-back.
        /// </summary>
        public void SetPasswordinfo(CFileInfo FileInfo, IDocObject DocObject)
        {
            TPasswdInfo PasswdInfo;
            IntPtr name = Marshal.StringToBSTR(FileInfo.Source);
            IntPtr ownerPass = Marshal.StringToBSTR("");
            IntPtr userPass = Marshal.StringToBSTR(FileInfo.UserPassWord);
            PasswdInfo.mName = name;
            PasswdInfo.mOwerPasswd = ownerPass;
            PasswdInfo.mUserPasswd = userPass;
            PasswdInfo.mPages = -1;
            IntPtr buff = Marshal.AllocHGlobal(Marshal.SizeOf(PasswdInfo));
            Marshal.StructureToPtr(PasswdInfo, buff, false);
            uint Param = (uint)(int)buff;
            DocObject.Control(CConverter.emCtrlSetPasswd, Param);
            TPasswdInfo RsPasswdInfo = (TPasswdInfo)Marshal.PtrToStructure(buff, typeof(TPasswdInfo));
            FileInfo.TotalPage = RsPasswdInfo.mPages;
            if (FileInfo.UserPass && FileInfo.TotalPage == -1)
            {
                FileInfo.PasswdRight = false;
            }
            else
            {
                FileInfo.PasswdRight = true;
            }
            Marshal.FreeBSTR(name);
            Marshal.FreeBSTR(ownerPass);
            Marshal.FreeBSTR(userPass);
            Marshal.FreeHGlobal(buff);
        }
        /// <summary>
        /// Returns null for an empty list, and sends ".doc" to GetDocObj to choose by version.
        /// Otherwise the first entry wins whose ExtName equals the lowercased extension ignoring
        /// case, or contains it through a case-sensitive substring test, so ".htm" would also match
        /// ".html".
        /// </summary>
        public DocObject IndexOfDocObject(string extname)
        {
            if (DocObjList.Count < 1)
            {
                return null;
            }
            string tmpExtName = extname.ToLower();
            if (string.Compare(tmpExtName, ".doc") == 0)
            {
                return GetDocObj();
            }
            for (int i = 0; (i <= DocObjList.Count - 1); i++)
            {
                if (string.Compare(DocObjList[i].ExtName, tmpExtName, true) == 0 || DocObjList[i].ExtName.IndexOf(tmpExtName) > -1)
                {
                    return DocObjList[i].DocObj;
                }
            }
            return null;
        }

        /// <summary>
        /// Goes through the ".doc" entries in list order and returns the first whose version names
        /// an installed Word (2010, 2007 or 2003). List order, not version order, decides among
        /// matches; it returns null if none match.
        /// </summary>
        public DocObject GetDocObj()
        {
            for (int i = 0; i < DocObjList.Count; i++)
            {
                if (string.Compare(DocObjList[i].ExtName, ".doc", true) == 0)
                {
                    if (PDFUtils.IsSetUpWord2010() && string.Compare(DocObjList[i].Versioname, "word2010", true) == 0)
                    {
                        return DocObjList[i].DocObj;
                    }
                    if (PDFUtils.IsSetUpWord2007() && string.Compare(DocObjList[i].Versioname, "word2007", true) == 0)
                    {
                        return DocObjList[i].DocObj;
                    }
                    if (PDFUtils.IsSetUpWord2003() && string.Compare(DocObjList[i].Versioname, "word2003", true) == 0)
                    {
                        return DocObjList[i].DocObj;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a plugin for the source extension, checks its encryption unless a user password is
        /// already known, and applies the password to get the page count. It returns false for no
        /// plugin, for 0 pages, or for -1 pages on a file without a user password.
        /// </summary>
        public bool GetFileInfo(CFileInfo FileInfo)
        {
            DocObject InDoc = IndexOfDocObject(System.IO.Path.GetExtension(FileInfo.Source));
            if (InDoc == null)
            {
                return false;
            }
            if (!FileInfo.UserPass)
            {
                GetPasswdinfo(ref FileInfo, InDoc);
            }
            SetPasswordinfo(FileInfo, InDoc);
            if (FileInfo.TotalPage == 0)
            {
                return false;
            }
            if (!FileInfo.UserPass && FileInfo.TotalPage == -1)
            {
                return false;
            }
            return true;
        }
    }
}
