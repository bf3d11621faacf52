using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using WUL.Localization;
using WUL.Reg;

namespace CommonUnit
{
    public static class PDFUtils
    {
        /// <summary>
        /// Only the second-copy branch of Program uses these, and it rests on Windows' shared
        /// named mutex.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        public static string AddDirChar(string Dir)
        {
            if (Dir.EndsWith("\\") || Dir.EndsWith("/"))
                return Dir;
            return Dir + Path.DirectorySeparatorChar;
        }

        public static string GetMyDocumentPath()
        {
            return AddDirChar(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        public static long GetTickCount()
        {
            return Environment.TickCount;
        }

        public static void MsgBox(string Text)
        {
            MessageBox.Show(Text, iniConfig.ProductConfig.AppTitle);
        }

        /// <summary>
        /// Settings stored hidden are returned as stored; nothing is decoded.
        /// </summary>
        public static string ReadEncryString(string Section, string Key)
        {
            return iniConfig.ProductConfig.IniReadValue(Section, Key, "");
        }

        /// <summary>
        /// Does what the Win32 call does: enables or disables the window and its input.
        /// </summary>
        public static void EnableWindow(IntPtr hWnd, bool bEnable)
        {
            Control control = Control.FromHandle(hWnd);
            if (control != null)
                control.Enabled = bEnable;
        }

        /// <summary>
        /// Does what the Win32 call does: the message reaches the window procedure later, through
        /// the message loop.
        /// </summary>
        public static void PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return;
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            control.BeginInvoke(new MethodInvoker(() => wndProc.Invoke(control, new object[] { Message.Create(hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam) })));
        }

        #region Registration
        private static void RegisterDll(string FileName)
        {
            string Dll = AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + FileName;
            if (File.Exists(Dll))
            {
                Process.Start("regsvr32", "/s \"" + Dll + "\"");
            }
        }

        /// <summary>
        /// Registers the maker's diagnostic log server where it ships beside the program.
        /// </summary>
        public static void RegisterHeapLogDll()
        {
            RegisterDll("WSHeapLog.dll");
        }

        /// <summary>
        /// Registers the maker's document engine where it ships beside the program.
        /// </summary>
        public static void RegisterwsBusdocsDll()
        {
            RegisterDll("wsBusinessFiles.dll");
        }

        /// <summary>
        /// Hands the registration stored in Config.ini to the licence check.
        /// </summary>
        public static void InitReg()
        {
            string Name = iniConfig.ReadString(DefineClass.SSystemSec, DefineClass.RegKeyN, "");
            string Key = iniConfig.ReadString(DefineClass.SSystemSec, DefineClass.RegKeyD, "");
            if (Name != "" && Key != "")
            {
                WSProductReg.DoRegistration(Name, "", Key);
            }
        }

        /// <summary>
        /// Hands a key that came with the download (CodeKey2) to the licence check.
        /// </summary>
        public static void CheckDownLoadRegInfo()
        {
            string Key = iniConfig.ProductConfig.CodeKey2;
            if (!string.IsNullOrEmpty(Key) && WSProductReg.DoRegistration(iniConfig.ReadString(DefineClass.SSystemSec, DefineClass.RegKeyN, ""), "", Key))
            {
                WSProductReg.Save();
            }
        }

        public static bool IsExistsDebugFile()
        {
            return File.Exists(AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + "Debug.txt");
        }
        #endregion

        #region Word
        /// <summary>
        /// The installed Word's ProgID version, such as "Word.Application.12"; empty without Word.
        /// </summary>
        public static string GetWordVersion()
        {
            try
            {
                using (RegistryKey Key = Registry.ClassesRoot.OpenSubKey("Word.Application\\CurVer"))
                {
                    return Key == null ? "" : (string)Key.GetValue("") ?? "";
                }
            }
            catch
            {
                return "";
            }
        }

        public static bool IsSetUpWord2003()
        {
            return GetWordVersion() == "Word.Application.11";
        }

        public static bool IsSetUpWord2007()
        {
            return GetWordVersion() == "Word.Application.12";
        }

        public static bool IsSetUpWord2010()
        {
            return GetWordVersion() == "Word.Application.14";
        }
        #endregion

        #region Open
        /// <summary>
        /// The desktop's opener: the shell on Windows, xdg-open elsewhere.
        /// </summary>
        private static Process StartOpener(string Target)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return Process.Start(Target);
            if (!Target.Contains("://"))
                Target = Target.Replace('\\', Path.DirectorySeparatorChar);
            return Process.Start(new ProcessStartInfo("xdg-open", "\"" + Target.Replace("\"", "\\\"") + "\"") { UseShellExecute = false });
        }

        /// <summary>
        /// Starts the desktop's opener on the address; an empty address does nothing.
        /// </summary>
        public static void OpenUrl(string Url)
        {
            if (string.IsNullOrEmpty(Url))
                return;
            try
            {
                StartOpener(Url);
            }
            catch (Exception e)
            {
                CHeapLog.HeapLog.Log("Open failed: " + e.Message);
            }
        }

        public static void OpenDir(string Dir)
        {
            OpenUrl(Dir);
        }

        public static void OpenFile(string FileName, bool bWait)
        {
            if (!File.Exists(FileName))
                return;
            try
            {
                Process Opener = StartOpener(FileName);
                if (bWait && Opener != null)
                    Opener.WaitForExit();
            }
            catch (Exception e)
            {
                CHeapLog.HeapLog.Log("Open failed: " + e.Message);
            }
        }

        /// <summary>
        /// Opens the user guide beside the program, or else the help page.
        /// </summary>
        public static void OpenHelp()
        {
            string Guide = AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + DefineClass.USERGUIDE.Substring(0, DefineClass.USERGUIDE.IndexOf("::"));
            if (File.Exists(Guide))
                OpenUrl(Guide);
            else
                OpenUrl(iniConfig.ProductConfig.HelpPage);
        }
        #endregion

        #region Text
        public static string TrunStr(string Text, int Length)
        {
            if (Text.Length <= Length)
                return Text;
            return Text.Substring(0, Length) + "...";
        }

        /// <summary>
        /// Breaks the text into lines of at most Width characters.
        /// </summary>
        public static string MultiShowStr(string Text, int Width)
        {
            StringBuilder Result = new StringBuilder();
            for (int i = 0; i < Text.Length; i += Width)
            {
                if (i > 0)
                    Result.Append("\n");
                Result.Append(Text.Substring(i, Math.Min(Width, Text.Length - i)));
            }
            return Result.ToString();
        }

        public static bool CheckFileNameValid(string FileName)
        {
            return FileName.Trim() != "" && FileName.IndexOfAny("\\/:*?\"<>|".ToCharArray()) < 0;
        }
        #endregion

        #region Output
        /// <summary>
        /// The output folder must exist or be creatable, and be writable.
        /// </summary>
        public static bool CheckOutputDirValid(string Dir)
        {
            try
            {
                Directory.CreateDirectory(Dir);
                string Probe = AddDirChar(Dir) + Guid.NewGuid().ToString("N");
                File.WriteAllText(Probe, "");
                File.Delete(Probe);
                return true;
            }
            catch
            {
                MsgBox(string.Format(ML.GetText("sOutputDirInvalid"), Dir));
                return false;
            }
        }

        public static string GetOutputFileName(string Name, string ExtName)
        {
            return AddDirChar(iniConfig.ProductConfig.CustomDir) + Name + ExtName;
        }

        /// <summary>
        /// Draws the title and author on the default cover and saves it as Temp\CoverTemp.jpg;
        /// true when drawn.
        /// </summary>
        public static bool DrawConver(string ImageFile, string Title, string Author)
        {
            try
            {
                string Folder = AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + "Temp";
                Directory.CreateDirectory(Folder);
                using (FileStream Input = File.OpenRead(ImageFile))
                using (Image Source = Image.FromStream(Input))
                using (Bitmap Cover = new Bitmap(Source))
                using (Graphics g = Graphics.FromImage(Cover))
                using (Font TitleFont = new Font("Tahoma", Math.Max(Cover.Width / 14, 8), FontStyle.Bold, GraphicsUnit.Pixel))
                using (Font AuthorFont = new Font("Tahoma", Math.Max(Cover.Width / 24, 6), FontStyle.Regular, GraphicsUnit.Pixel))
                using (StringFormat Center = new StringFormat { Alignment = StringAlignment.Center })
                {
                    int Margin = Cover.Width / 10;
                    g.DrawString(Title ?? "", TitleFont, Brushes.Black, new RectangleF(Margin, Cover.Height / 4, Cover.Width - 2 * Margin, Cover.Height / 3), Center);
                    g.DrawString(Author ?? "", AuthorFont, Brushes.Black, new RectangleF(Margin, Cover.Height * 2 / 3, Cover.Width - 2 * Margin, Cover.Height / 4), Center);
                    using (FileStream Output = File.Create(AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + DefineClass.CovertPathTmp))
                    {
                        Cover.Save(Output, ImageFormat.Jpeg);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                CHeapLog.HeapLog.Log("Draw cover failed: " + e.Message);
                return false;
            }
        }
        #endregion
    }
}
