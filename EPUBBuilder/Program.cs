/*
 * Starts the desktop app by setting up logging, exception handlers, skin, language and product
 * config. A named mutex then lets only the first running copy open FrmMainEpub, while later copies
 * bring the existing window forward and quit.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using WUL.Localization;
using WUL.Engine;
using CommonUnit;
using static CommonUnit.iniConfig;

namespace EPUBBuilder {
	internal static class Program {
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			PDFUtils.RegisterHeapLogDll();
			PDFUtils.RegisterwsBusdocsDll();
			// Created before the handlers are hooked, since both handlers write through
			// CHeapLog.HeapLog.
			CHeapLog.HeapLog = new CHeapLog();

			// CatchException routes UI-thread exceptions to ApplicationUIException, which logs the
			// stack trace and exits.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new ThreadExceptionEventHandler(ApplicationUIException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyHandler);
			

			// Apply the default skin
			WUL.Engine.SkinEngine.ChangeSkin("Default");
			// Set the language files folder. The default setting is \Languages
			ML.DefaultLanguagesFolder = "Languages";

			ML.LoadDefaultLanguages("*.dat");
			ML.LoadLangResById("ENU");

			// Must run before the mutex is created, because MutexName and AppTitle come from it.
			ProductConfig.Load();
			PDFUtils.InitReg();
			PDFUtils.CheckDownLoadRegInfo();

            Mutex mutex;
			bool bCreatedNew;
			// Owning the named mutex marks this as the first copy; a second copy gets bCreatedNew
			// false and only brings the existing window forward.
			mutex = new Mutex(true, ProductConfig.MutexName, out bCreatedNew);
			if (bCreatedNew) {
				string sLog = string.Format("-----------{0} Start Version:[{1}]-----------", ProductConfig.AppTitle, Application.ProductVersion.Substring(0, 5));

				CHeapLog.HeapLog.Log("");
				CHeapLog.HeapLog.Log(sLog);
				

				int nRet = 0;
				bool bReged = FrmReg.CheckRegForm(null, ref nRet);
				// Startup stops only when CheckRegForm returns false and sets nRet to 1; any other
				// result opens the main form with bReged passed on.
				if (!bReged && nRet==1) {
					string sLogRet = string.Format("-------------------{0} End.------------------------", ProductConfig.AppTitle);

					CHeapLog.HeapLog.Log(sLogRet);
					CHeapLog.HeapLog.Log("");
                    
					return;
				}

				Application.Run(new FrmMainEpub(bReged));
				mutex.ReleaseMutex();
			} else {
				IntPtr hwnd;

				hwnd = PDFUtils.FindWindow(null, ProductConfig.AppTitle);
				if (hwnd == IntPtr.Zero)
				{
					// Retries with the DefineClass.Unregistered suffix when no window has the
					// plain title.
					hwnd = PDFUtils.FindWindow(null, ProductConfig.AppTitle + DefineClass.Unregistered);
				}

				// Show command 1 restores a minimized window before it is brought to the front.
				PDFUtils.ShowWindowAsync(hwnd, 1);
				PDFUtils.SetForegroundWindow(hwnd);
				
				Application.Exit();
			}
		}

		private static void ApplicationUIException(object sender, ThreadExceptionEventArgs t){			
			CHeapLog.HeapLog.Log(t.Exception.StackTrace);
			Application.Exit();
		}
		
		/// <summary>
		/// Logs the stack trace only, without calling Application.Exit.
		/// </summary>
		static void MyHandler(object sender, UnhandledExceptionEventArgs args){
			Exception e = (Exception)args.ExceptionObject;
			CHeapLog.HeapLog.Log(e.StackTrace);
		}
	}
}
