using System.Windows.Forms;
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
