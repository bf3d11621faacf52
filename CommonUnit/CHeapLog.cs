using System;
using WSHeapLogLib;

namespace CommonUnit
{
    /// <summary>
    /// Optional wrapper around the heap-log COM object; when the object cannot be created, every
    /// method does nothing.
    /// </summary>
    public class CHeapLog
    {
        public static CHeapLog HeapLog;
        public HeapLogFactoryClass HLog;

        public CHeapLog()
        {
            // Creation failure is swallowed so conversion can run without the diagnostics
            // component installed.
            try
            {
                HLog = new HeapLogFactoryClass();
            }
            catch
            {                
            }
        }

        /// <summary>
        /// The finalizer releases the COM reference because nothing else here frees it; a log that is
        /// not a COM object has none.
        /// </summary>
        ~CHeapLog()
        {
            if (HLog != null && System.Runtime.InteropServices.Marshal.IsComObject(HLog))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(HLog);
            }
        }


        public void Log(String strlog)
        {
            if (HLog != null)
            {
                HLog.Log(strlog);
            }
        }

        public void SaveHeap()
        {
            if (HLog != null)
            {
                HLog.SaveHeap();
            }
        }

        public void Pop()
        {
            if (HLog != null)
            {
                HLog.Pop();
            }
        }
    }
}
