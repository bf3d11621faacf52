using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CommonUnit;
using WUL.Localization;

namespace EPUBBuilder.Tests
{
    /// <summary>
    /// Starts the shared parts as Program.Main does before its first window, and helps tests wait
    /// for the message loop.
    /// </summary>
    public static class TestProgram
    {
        private static bool Started;

        public static void Start()
        {
            if (!Started)
            {
                Started = true;
                // A program's base folder ends in a separator, which the code relies on; the test
                // runner's folder does not.
                AppDomainSetup Setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain);
                Setup.ApplicationBase = PDFUtils.AddDirChar(Setup.ApplicationBase);
                CHeapLog.HeapLog = new CHeapLog();
                WUL.Engine.SkinEngine.ChangeSkin("Default");
                ML.DefaultLanguagesFolder = "Languages";
                ML.LoadDefaultLanguages("*.dat");
                ML.LoadLangResById("ENU");
                iniConfig.ProductConfig.Load();
            }
            iniConfig.ProductConfig.IsShowStartUp = false;
        }

        private static Control Ui;

        /// <summary>
        /// Runs the test on one UI thread with a message loop, as the program's forms and the
        /// engine's notices need.
        /// </summary>
        public static void Run(Action Test)
        {
            lock (typeof(TestProgram))
            {
                if (Ui == null)
                {
                    ManualResetEvent Ready = new ManualResetEvent(false);
                    Thread Thread = new Thread(() =>
                    {
                        Ui = new Control();
                        Ui.CreateControl();
                        Ready.Set();
                        Application.Run();
                    });
                    Thread.SetApartmentState(ApartmentState.STA);
                    Thread.IsBackground = true;
                    Thread.Start();
                    Ready.WaitOne();
                }
            }
            Exception Error = null;
            Ui.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    Start();
                    Test();
                }
                catch (Exception e)
                {
                    Error = e;
                }
            }));
            if (Error != null)
                ExceptionDispatchInfo.Capture(Error).Throw();
        }

        public static string Data(string Name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", Name);
        }

        public static string TempFolder()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "epubtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        public static void Pump(Func<bool> Done, int Seconds = 30)
        {
            DateTime Until = DateTime.Now.AddSeconds(Seconds);
            while (!Done() && DateTime.Now < Until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The main window as Program opens it, its engine created by the Shown handler.
        /// </summary>
        public static FrmMainEpub OpenMainWindow()
        {
            FrmMainEpub Form = new FrmMainEpub(false);
            Form.Show();
            Pump(() => Form.FConvertObj.DocObjList != null);
            return Form;
        }

        /// <summary>
        /// Answers every modal dialog the action opens, after handing it to OnDialog, and returns
        /// their types' names.
        /// </summary>
        public static List<string> AnswerDialogs(Action Action, DialogResult Answer = DialogResult.OK, Action<Form> OnDialog = null)
        {
            List<string> Seen = new List<string>();
            HashSet<Form> Handled = new HashSet<Form>();
            System.Windows.Forms.Timer Timer = new System.Windows.Forms.Timer { Interval = 100 };
            Timer.Tick += (s, e) =>
            {
                foreach (Form Open in new List<Form>(Application.OpenForms.Cast()))
                {
                    if (Open.Modal && Open.Visible && Handled.Add(Open))
                    {
                        Seen.Add(Open.GetType().Name);
                        Form Dialog = Open;
                        // Answered from the dialog's own loop, so that the timer ticks again for
                        // a dialog that this one opens.
                        Dialog.BeginInvoke(new MethodInvoker(() =>
                        {
                            if (OnDialog != null)
                                OnDialog(Dialog);
                            Dialog.DialogResult = Answer;
                        }));
                    }
                }
            };
            Timer.Start();
            try
            {
                Action();
            }
            finally
            {
                Timer.Dispose();
            }
            return Seen;
        }

        /// <summary>
        /// A private member of the form, as its designer code and handlers reach it.
        /// </summary>
        public static T Field<T>(object Owner, string Name)
        {
            return (T)Owner.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Owner);
        }

        public static void Call(object Owner, string Name, params object[] Arguments)
        {
            Owner.GetType().GetMethod(Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Owner, Arguments);
        }

        private static IEnumerable<Form> Cast(this FormCollection Forms)
        {
            foreach (Form Form in Forms)
                yield return Form;
        }
    }
}
