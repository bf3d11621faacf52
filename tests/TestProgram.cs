using System;
using System.Reflection;
using CommonUnit;
using WUL.Localization;

namespace EPUBBuilder.Tests
{
    /// <summary>
    /// Starts the shared parts as Program.Main does before its first window.
    /// </summary>
    public static class TestProgram
    {
        private static bool Started;

        public static void Start()
        {
            if (Started)
                return;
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
            iniConfig.ProductConfig.IsShowStartUp = false;
        }
    }
}
