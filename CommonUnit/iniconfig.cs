/*
 * Holds product settings that are read from and written to INI files through the kernel32
 * private-profile API. A single static instance, ProductConfig, is built for Config.ini in the
 * application directory. The static Read helpers always read through that instance, and SaveData
 * writes ProductConfig's values. Load fills the fields section by section, starting with
 * GetAppInfo, because the default output folder is built from AppTitle. Booleans are stored as 1
 * or 0, and each reader falls back to its default when a key is missing or cannot be parsed.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace CommonUnit
{
    public class iniConfig
    {
        private string FAppTitle;
        
        private string FCompanyName;

        private string FHomePage;

        private string FBrandPage;

        private string FSupportPage;

        private int FProductID;

        private string FOrderPage;

        private bool FSupportUpdate;

        private string FSurveyPage;

        private string FCustomDir;

        private string FIniDir;

        private bool FCustomPath;

        private string FBetaEmail;

        private FileFormat FInFileItr;

        private FileFormat FOutFileItr;

        private string FHelpPage;

        private bool FHintPassword;

        private string FValue1;

        private string FValue2;

        private string FProId;

        private string FMutexName;

        private string FCodeKey2;

        private string FContextPage;

        private bool FIsShowStartUp;

        public static string IniFormat = "Format";

        public static string IniUrl = "URL";
        
        public static string iniOther = "OTHER";

        public static string IniOutPut = "OUTPUT";

        public static string IniSystem = "SYSTEM";

        /// <summary>
        /// Static initializers run in textual order, so strpath is set before ProductConfig's
        /// constructor, which reads it.
        /// </summary>
        public static string strpath = PDFUtils.AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + "Config.ini";
        
        /// <summary>
        /// Created when the class is first used. Its constructor creates an empty Config.ini if
        /// none exists, so reads then return their defaults.
        /// </summary>
        public static iniConfig ProductConfig = new iniConfig(strpath);

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// GetPrivateProfileString copies at most size minus one characters into retVal, and copies
        /// def when the key or file is missing.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        
        public string AppTitle
        {
            get { return FAppTitle; }
            set { FAppTitle = value; }
        }

        public string CompanyName
        {
            get { return FCompanyName; }
            set { FCompanyName = value; }
        }

        public string HomePage
        {
            get { return FHomePage; }
            set { FHomePage = value; }
        }

        public string BrandPage
        {
            get { return FBrandPage; }
            set { FBrandPage = value; }
        }

        public string SupportPage
        {
            get { return FSupportPage; }
            set { FSupportPage = value; }
        }

        public int ProductID
        {
            get { return FProductID; }
            set { FProductID = value; }
        }
        
        public string OrderPage
        {
            get { return FOrderPage; }
            set { FOrderPage = value; }
        }

        public bool SupportUpdate
        {
            get { return FSupportUpdate; }
            set { FSupportUpdate = value; }
        }

        public string SurveyPage
        {
            get { return FSurveyPage; }
            set { FSurveyPage = value; }
        }

        public string CustomDir
        {
            get { return FCustomDir; }
            set { FCustomDir = value; }
        }

        public string IniDir
        {
            get { return FIniDir; }
            set { FIniDir = value; }

        }

        public bool CustomPath
        {
            get { return FCustomPath; }
            set { FCustomPath = value; }
        }

        public string BetaEmail
        {
            get { return FBetaEmail; }
            set { FBetaEmail = value; }
        }
        
        public FileFormat OutFileItr
        {
            get { return FOutFileItr; }
            set { FOutFileItr = value; }
        }

        public FileFormat InFileItr
        {
            get { return FInFileItr; }
            set { FInFileItr = value; }
        }

        public string HelpPage
        {
            get { return FHelpPage; }
            set { FHelpPage = value; }
        }
        
        public bool HintPassword
        {
            get { return FHintPassword; }
            set { FHintPassword = value; }
        }

        /// <summary>
        /// Value1, Value2, ProId, MutexName and CodeKey2 have no setters; only LoadSystem and
        /// LoadOther assign them.
        /// </summary>
        public string Value1
        {
            get { return FValue1; }
        }

        public string Value2
        {
            get { return FValue2; }
        }

        public string ProId
        {
            get { return FProId; }
        }

        public string MutexName
        {
            get { return FMutexName; }
        }

        public string CodeKey2
        {
            get { return FCodeKey2; }
        }

        public string ContextPage
        {
            get { return FContextPage; }
            set { FContextPage = value; }
        }

        /// <summary>
        /// 系统启动时是否启动弹出窗口的标记
        /// </summary>
        public bool IsShowStartUp
        {
            get { return FIsShowStartUp; }
            set { FIsShowStartUp = value; }
        }
        
        private string FiniPath;

        private FileFormat GetFileFormat(String format)
        {
            // The parse ignores case, so "FFPDF" and "ffpdf" match the same member. A name that is
            // not a FileFormat member throws ArgumentException, which LoadFormat does not catch,
            // so the exception leaves Load.
            return (FileFormat)Enum.Parse(typeof(FileFormat),format, true);
        }

        private void LoadOther()
        {            
            FSupportUpdate = ReadBool(iniOther, "SupportUpdate", true);
            FProductID = ReadInt(iniOther, "ProductID", DefineClass.PROD_PDFTOWORD_CYROLIX);
            FIniDir = ReadString(iniOther, "InitDir", "");
            FBetaEmail = ReadString(iniOther, "BetaEmail", "");
            FMutexName = ReadString(iniOther, "MutexName", "MutexName");
            FIsShowStartUp = ReadBool(iniOther, "IsShowStartUp", true);

            // FHintPassword is set to true on every load; no INI key controls it.
            FHintPassword = true;
        }

        private void LoadUrl()
        {
            // URL and SYSTEM values are read through PDFUtils.ReadEncryString rather than
            // IniReadValue, and get no default here.
            FHomePage = PDFUtils.ReadEncryString(IniUrl, "HomePage");
            FSupportPage = PDFUtils.ReadEncryString(IniUrl, "SupportPage");
            FOrderPage = PDFUtils.ReadEncryString(IniUrl, "OrderPage");
            FSurveyPage = PDFUtils.ReadEncryString(IniUrl, "SurveyPage");
            FHelpPage = PDFUtils.ReadEncryString(IniUrl, "HelpPage");
            FContextPage = PDFUtils.ReadEncryString(IniUrl, "ContactPage");
            FBrandPage = PDFUtils.ReadEncryString(IniUrl, "BrandPage");

        }
        /// <summary>
        /// Reads RegisterPage from the WSURL section of PdfCBSConfig.ws in the application
        /// directory. It returns an empty string when that file is absent or the key is missing,
        /// whereas GetCBSString falls back to HomePage instead.
        /// </summary>
        public string GetCBSReg()
        {
            StringBuilder temp = new StringBuilder(500);
            string strpath = AppDomain.CurrentDomain.BaseDirectory + "PdfCBSConfig.ws";
            if (File.Exists(strpath))
            {
                GetPrivateProfileString("WSURL", "RegisterPage", "", temp, 500, strpath);
                return temp.ToString();
            }
            return "";

        }
        private void LoadOutPut()
        {
            // The documents-based folder serves as the default argument. A stored path that no
            // longer exists is also replaced by it, so a custom folder that was removed resets to
            // that default.
            FCustomDir = ReadString(IniOutPut, "CustomDir", GetOutPutDir());
            FCustomPath = ReadBool(IniOutPut, "CustomPath", true);
            if (!Directory.Exists(FCustomDir))
                FCustomDir = GetOutPutDir();
        }

        private void LoadFormat()
        {
            // The formats are stored as enum names, written by SaveFormat. Missing keys default to
            // ffpdf and ffword.
            FInFileItr = GetFileFormat(ProductConfig.IniReadValue(IniFormat, "InFormat", "ffpdf"));
            FOutFileItr = GetFileFormat(ProductConfig.IniReadValue(IniFormat, "OutFormat", "ffword"));
        }

        private void LoadSystem()
        {
            FProId = PDFUtils.ReadEncryString(IniSystem, "ProID");
            FValue1 = PDFUtils.ReadEncryString(IniSystem, "Value1");
            FValue2 = PDFUtils.ReadEncryString(IniSystem, "Value2");
            FCodeKey2 = ProductConfig.IniReadValue(IniSystem, "CodeKey2", "");
        }

        public void Load()
        {
            // GetAppInfo must run first, because LoadOutPut calls GetOutPutDir, which builds the
            // default folder from ProductConfig.AppTitle.
            GetAppInfo();
            LoadOther();
            LoadUrl();
            LoadOutPut();
            LoadFormat();
            LoadSystem();
        }

        public void GetAppInfo()
        {
            FCompanyName = "Syromex";
            FAppTitle = FCompanyName + " " + WUL.Localization.ML.GetText("AppName");
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="INIPATH">要使用的INI文件</param>
        public iniConfig(string INIPATH)
        {
            FiniPath = INIPATH;
            // The existence check and the file creation use the static strpath (Config.ini),
            // whatever INIPATH is.
            if (!File.Exists(strpath))
            {
                FileInfo fi = new FileInfo(strpath);
                fi.Create().Close();
            }
        }

        /// <summary>
        /// 写INI文件
        /// </summary>
        /// <param name="Section">片段</param>
        /// <param name="Key">KEY</param>
        /// <param name="Value">VALUE</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {       
            // A write error is neither reported nor thrown to the caller, and the API's return
            // value is not checked.
            try
            {
                WritePrivateProfileString(Section, Key, Value, this.FiniPath);
            }
            catch
            { 
            }
        }

        /// <summary>
        /// 读取INI文件的值
        /// </summary>
        /// <param name="Section">片段</param>
        /// <param name="Key">KEY</param>
        /// <param name="DefValue">缺省值，找不到时返回</param>
        /// <returns>返回字符串</returns>
        public string IniReadValue(string Section, string Key, string DefValue)
        {
            // Values longer than 499 characters come back cut to that length, because the
            // 500-character buffer also holds the terminator.
            StringBuilder temp = new StringBuilder(500);
            
            try
            {
                GetPrivateProfileString(Section, Key,DefValue, temp, 500, this.FiniPath);
                return temp.ToString();
            }
            catch
            {
                return DefValue;
            }
 

        }

        private void SaveOther()
        {
            IniWriteValue(iniOther, "InitDir", ProductConfig.IniDir);
            IniWriteValue(iniOther, "BetaEmail", ProductConfig.BetaEmail);
            // Booleans are written as 1 or 0, the form ReadBool parses.
            IniWriteValue(iniOther, "SupportUpdate", Convert.ToUInt16(ProductConfig.SupportUpdate).ToString());            
            IniWriteValue(iniOther, "IsShowStartUp", Convert.ToUInt16(ProductConfig.IsShowStartUp).ToString());
                
        }

        public static bool GetIsAgentVer()
        {
            // IsAgentVer is not kept in a field, so each call reads Config.ini again.
            return ReadBool(iniOther, "IsAgentVer", false);            
        }

        /// <summary>
        /// 默认为"我的文档"下以程序标题命名的目录，当没有我的文档时取安装目录下的OutPut
        /// </summary>
        public static string GetOutPutDir()
        {
            string MyDocPath = PDFUtils.GetMyDocumentPath();
            string Result = MyDocPath + ProductConfig.AppTitle;
            // When the documents folder exists, the result is that path plus AppTitle, and it is
            // not created here. Otherwise OutPut under the application directory is created and
            // returned.
            if (!Directory.Exists(MyDocPath))
            {
                Result = AppDomain.CurrentDomain.BaseDirectory + "OutPut";
                Directory.CreateDirectory(Result);
            }
            return Result;
        }

        private void SaveOutPut()
        {
            IniWriteValue(IniOutPut, "CustomDir", ProductConfig.CustomDir);
            WriteBool(IniOutPut, "CustomPath", ProductConfig.CustomPath);
        }

        public void WriteBool(string Section, string Ident, bool Value)
        { 
             IniWriteValue(Section, Ident, Convert.ToInt32(Value).ToString());
        }

        public void SaveData()
        {
            // Writes ProductConfig's values whichever instance the method is called on. The URL
            // and SYSTEM sections and ProductID are not saved.
            ProductConfig.SaveOutPut();
            ProductConfig.SaveOther();
            ProductConfig.SaveFormat();
        }

        public void SaveFormat()
        { 
            IniWriteValue(IniFormat, "OutFormat", ProductConfig.OutFileItr.ToString());
            IniWriteValue(IniFormat, "InFormat", ProductConfig.InFileItr.ToString());
        }

        public static string GetCBSString()
        {
            iniConfig CBSConfig = new iniConfig(AppDomain.CurrentDomain.BaseDirectory + "PdfCBSConfig.ws");
            // Reads from PdfCBSConfig.ws with HomePage as the default, so a missing key yields the
            // home page value.
            return CBSConfig.IniReadValue("WSURL","RegisterPage",ProductConfig.HomePage);
        }

        public static string ReadString(string Section, string Ident, string Default)
        {
            String Str;
            try
            {
                Str = ProductConfig.IniReadValue(Section, Ident, Default);
            }
            catch 
            {
                // IniReadValue already returns Default on its own failures; this catch returns an
                // empty string instead.
                return "";
            }
           
            return Str;
        }

        /// <summary>
        /// 读取布尔数值
        /// </summary>
        public static bool ReadBool(string Section, string Ident, bool Default)
        {
            // The default is passed in as "1" or "0", so a missing key parses like a stored value.
            // Any nonzero integer reads as true, so "2" gives true, while non-numeric text such as
            // "yes" falls back to Default.
            string S = ProductConfig.IniReadValue(Section, Ident, Convert.ToInt16(Default).ToString());
            bool Result;
            try
            {
                Result = Convert.ToBoolean(Convert.ToInt32(S));
            }
            catch
            {
                Result = Default;
            }
            return Result;
        }

        /// <summary>
        /// 读取浮点数值
        /// </summary>
        public static float ReadFloat(string Section, string Ident, float Default)
        {
            try
            {
                // Default is formatted and parsed with the current culture, so a missing key
                // round-trips. Text that cannot be parsed returns Default.
                string S = ProductConfig.IniReadValue(Section, Ident, Convert.ToString(Default));
                return float.Parse(S);
            }
            catch
            { 
                return Default; 
            }
        }

        /// <summary>
        /// 读取整形数值
        /// </summary>
        public static int ReadInt(string Section, string Ident, int Default)
        {
            try
            {
                string S = ProductConfig.IniReadValue(Section, Ident, Default.ToString());
                // Text that is not an integer, or is outside the Int32 range, makes int.Parse
                // throw, and Default is returned.
                return int.Parse(S);
            }
            catch
            { 
                return Default; 
            }
        }
    }
}
