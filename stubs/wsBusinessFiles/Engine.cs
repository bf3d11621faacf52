// Stand-in for the maker's wsBusinessFiles document engine (a COM server with one plug-in per
// document format), which can't be had here. CConverter creates EnumCtrlEngine by its ProgID; the
// plug-ins read the chapter formats and write the EPUB, and OperationCtrlEngine converts pages
// from one plug-in into another, reporting through IRevNotify on the UI thread's message loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using wsBusinessFilesLib;

namespace wsBusinessFiles
{
    [ProgId("wsBusinessFiles.EnumCtrl")]
    public class EnumCtrlEngine : EnumCtrl
    {
        /// <summary>
        /// Readers come before the writer, so the first plug-in whose type holds an extension is
        /// its reader. Keys are 1-based: CConverter takes 0 for "none found".
        /// </summary>
        private static readonly Func<Plugin>[] Plugins =
        {
            () => new TextReader(), () => new HtmlReader(), () => new ImageReader(), () => new EpubReader(),
            () => new DocxReader(), () => new PdfReader(), () => new ChmReader(), () => new EpubWriter()
        };

        public void Reset(string path, out uint count)
        {
            count = (uint)Plugins.Length;
        }

        public void EnumDocuments(out IEnumerator objs)
        {
            objs = Enumerable.Range(1, Plugins.Length).Select(i => (object)(uint)i).ToList().GetEnumerator();
        }

        public void Attrib(uint key, out TFileObjectInfo info)
        {
            Plugins[key - 1]().GetInfo(out info);
        }

        public void DocObject(uint key, out DocObject obj)
        {
            obj = Plugins[key - 1]();
        }

        public void Convert(DocObject objIn, DocObject objOut, out OperationCtrl octrl)
        {
            octrl = new OperationCtrlEngine();
            octrl.Bind(objIn, objOut);
        }
    }

    /// <summary>
    /// Start returns at once; the pages are converted later, posted to the synchronization context
    /// current at Start (the UI thread's message loop), as a COM server's notices arrive.
    /// </summary>
    public class OperationCtrlEngine : OperationCtrl
    {
        private readonly Dictionary<int, IRevNotify> Sinks = new Dictionary<int, IRevNotify>();
        private readonly Queue<SendOrPostCallback> Held = new Queue<SendOrPostCallback>();
        private int LastId;
        private int Pending;
        private bool Paused;
        private bool Cancelled;
        private Plugin Input;
        private Plugin Output;
        private SynchronizationContext Context;

        public event IRevNotify_RevEventHandler Rev;

        public void Connect(IRevNotify rev, out int revID)
        {
            revID = ++LastId;
            Sinks[revID] = rev;
        }

        public void Disconnect(int revID)
        {
            Sinks.Remove(revID);
        }

        public void Bind(DocObject AdaIn, DocObject AdaOut)
        {
            Input = (Plugin)AdaIn;
            Output = (Plugin)AdaOut;
        }

        public void Start(uint ps, uint pe)
        {
            Plugin input = Input, output = Output;
            Context = SynchronizationContext.Current ?? new SynchronizationContext();
            Pending++;
            Context.Post(state => Run(input, output, ps, pe), null);
        }

        private void Run(Plugin input, Plugin output, uint ps, uint pe)
        {
            if (Paused && !Cancelled)
            {
                Held.Enqueue(state => Run(input, output, ps, pe));
                return;
            }
            Pending--;
            if (Cancelled)
            {
                Notify(TNoteType.emInfos, 0, __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002.emInfoCancelTarget);
                return;
            }
            try
            {
                for (uint page = ps; page <= pe; page++)
                {
                    output.AddPage(input.FileName, input.ReadPage((int)page));
                    Notify(TNoteType.emProcess, (page - ps + 1) * 100 / (pe - ps + 1), 0);
                }
            }
            catch
            {
                Notify(TNoteType.emError, (uint)__MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002.emErrorAdapterReading, __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002.emErrorAdapterReading);
                return;
            }
            Notify(TNoteType.emInfos, 100, __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002.emInfoDoneTarget);
        }

        private void Notify(TNoteType type, uint level, __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002 info)
        {
            TNotify notify = new TNotify { mLevel = level, mInfo = info };
            foreach (IRevNotify sink in Sinks.Values.ToList())
            {
                sink.Rev(type, ref notify);
            }
            if (Rev != null)
                Rev(type, ref notify);
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
            while (Held.Count > 0)
                Context.Post(Held.Dequeue(), null);
        }

        /// <summary>
        /// Work still queued answers with the cancel notice; the target being written is dropped.
        /// </summary>
        public void Cancel()
        {
            Cancelled = true;
            if (Output != null)
                Output.Abort();
            if (Pending == 0 && Context != null)
            {
                Pending++;
                Context.Post(state => Run(Input, Output, 1, 0), null);
            }
            Resume();
        }

        public void State(out TRunState State)
        {
            State = Cancelled ? TRunState.emOCSExiting : Paused ? TRunState.emOCSPause : Pending > 0 ? TRunState.emOCSRUN : TRunState.emOCSNull;
        }
    }

    /// <summary>
    /// The caller's structures, laid out as the caller lays them out.
    /// </summary>
    internal static class Native
    {
        public const uint CtrlConfine = 101;
        public const uint CtrlSetPasswd = 103;
        public const uint CtrlRegisterInfo = 104;
        public const uint CtrlSetDocumentDocInfo = 5001;

        [StructLayout(LayoutKind.Sequential)]
        public struct EncrypteInfo
        {
            public IntPtr fileName;
            public int mEncrypte;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PasswdInfo
        {
            public IntPtr mName;
            public IntPtr mOwerPasswd;
            public IntPtr mUserPasswd;
            public int mPages;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RegisterInfo
        {
            public int mPosX;
            public int mPosY;
            public int mSizeX;
            public int mSizeY;
            public IntPtr mFont;
            public IntPtr Caption;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EpubFileInfo
        {
            public IntPtr mTitle;
            public IntPtr mSubject;
            public IntPtr mAuthor;
            public IntPtr mCreateDate;
            public IntPtr mLanuage;
            public IntPtr mISBN;
            public IntPtr mCover;
            public IntPtr mChapter;
            public IntPtr mPublisher;
            public IntPtr mDescription;
            public uint mTop;
            public uint mBottom;
            public uint mLeft;
            public uint mRight;
            public uint mLineSpacing;
            public uint mPgSpacing;
        }

        /// <summary>
        /// The caller hands over only the low 32 bits of an address it allocated; the high bits
        /// are those of an address allocated here on the same thread.
        /// </summary>
        public static IntPtr Address(uint data)
        {
            if (IntPtr.Size == 4)
                return new IntPtr((int)data);
            IntPtr probe = Marshal.AllocHGlobal(16);
            long high = probe.ToInt64() & unchecked((long)0xFFFFFFFF00000000);
            Marshal.FreeHGlobal(probe);
            return new IntPtr(high | data);
        }

        public static T Read<T>(uint data)
        {
            return (T)Marshal.PtrToStructure(Address(data), typeof(T));
        }

        public static void Write<T>(uint data, T value)
        {
            Marshal.StructureToPtr(value, Address(data), false);
        }

        public static string Text(IntPtr bstr)
        {
            return bstr == IntPtr.Zero ? "" : Marshal.PtrToStringBSTR(bstr);
        }
    }
}
