// Stand-in for WSHeapLogLib, the maker's diagnostic log server: each line is appended to
// Log/Log.txt beside the program.
using System;
using System.IO;

namespace WSHeapLogLib
{
    public class HeapLogFactoryClass
    {
        private readonly string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Log.txt");

        public void Log(string text)
        {
            lock (FileName)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                File.AppendAllText(FileName, (text.Length == 0 ? "" : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text) + Environment.NewLine);
            }
        }

        /// <summary>
        /// Every line is already on disk, so there is no heap to save or pop.
        /// </summary>
        public void SaveHeap()
        {
        }

        public void Pop()
        {
        }
    }
}
