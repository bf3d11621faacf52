/*
 * Holds the application's shared constants as compile-time values: list column indexes, sizes,
 * relative resource paths, file-dialog filters, extension lists, message codes and numeric product
 * identifiers. Because they are const, each value is copied into every caller when that caller is
 * compiled, so a changed value needs those callers rebuilt.
 */
namespace CommonUnit
{
    public static class DefineClass
    {
        /// <summary>
        /// Column indexes and sub-item indexes form separate sets; SubTotalPageIdx and
        /// SubSelPagesIdx both equal 3, so they name one position.
        /// </summary>
        public const int ColFileNameIdx = 1;
        public const int ColSelPagesIdx = 4;
        public const int ColStatusIdx = 5;
        public const int SubTotalPageIdx = 3;
        public const int SubSelPagesIdx = 3;
        public const int SubStatusIdx = 5;
        public const int ItemHeight = 24;
        public const int DisplayCount = 100;

        public const string RegKeyN = "REG_KEY_N_PLACEHOLDER";
        public const string RegKeyD = "REG_KEY_D_PLACEHOLDER";

        public const string SSystemSec = "System";
        public const string SCodeKey2Ident = "CodeKey2";

        //文件名最长
        public const int FileNameMaxLength = 230;

        /// <summary>
        /// Skin paths are relative and use escaped backslashes, so each "\\" in source becomes one
        /// separator at run time.
        /// </summary>
        public const string SKINPATH = "Skin\\Default\\";
        
        public const string GUIDEIMAGE = "Skin\\Default\\\\Guide.png";
        public const string FILEIMAGE = "Skin\\Default\\\\FileImage.png";
        public const string LOGOIMAGE = "Skin\\Default\\Logo.png";
        public const string ABOUTIMAGE = "Skin\\Default\\About.png";

        public const string SAMPLEPATH = "Sample\\";
        public const string SAMPLEIMAGE = "Sample.bmp";

        /// <summary>
        /// Unlike the other skin paths this one begins with a separator, so it suits appending to a
        /// folder path that has no trailing backslash.
        /// </summary>
        public const string AppIcon = "\\Skin\\Default\\pdf.ico";
        public const string PDFImage1 = "Skin\\Default\\PDFDocument1.bmp";
        public const string PDFImage2 = "Skin\\Default\\PDFDocument2.bmp";
        public const string ArrowImage = "Skin\\Default\\Arrow.png";
        public const string ExcelImage1 = "Skin\\Default\\ExcelEffect1.bmp";
        public const string ExcelImage2 = "Skin\\Default\\ExcelEffect2.bmp";

        public const string ADDFILEFILTER = "Adobe PDF Files (*.pdf)|*.pdf";
        /// <summary>
        /// In the file-dialog filter format, shown descriptions alternate with their patterns, all
        /// joined by '|', with ';' between patterns; the last pair offers every listed pattern at
        /// once.
        /// </summary>
        public const string ADDMULTIFILEFILTER = "Word文档(*.docx, *.doc)|*.docx;*.doc|html文档(*.html, *.htm, *.xhtml)|*.html; *.htm; *.xhtml|纯文本文件(*.txt)|*.txt|EPUB格式(*.epub)|*.epub|Chm格式(*.chm)|*.chm|Adobe PDF Files (*.pdf)|*.pdf|图片格式(*.JPG;*.PNG;*.BMP;*.GIF;*.TIFF;*.TIF;*.JPEG)|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tiff;*.tif|所有格式(*.*)|*.docx; *.doc; *.txt;*.html;*.htm; *.xhtml; *.epub;*.chm;*.pdf;*.jpg;*.png;*.bmp;*.gif;*.tiff;*.tif;*.jpeg";

        /// <summary>
        /// Extensions are listed with leading dots and separated by a comma and a space.
        /// </summary>
        public const string CANADDFILEEXTNAME = ".pdf, .doc, .docx, .html, .htm, .xhtml, .txt, .epub, .chm, .jpg, .jpeg, .png, .bmp, .gif, .tiff";
        public const string ImageExtName = ".jpg, .bmp, .png, .gif, .tiff, .jpeg, .tif";

        public const string USERGUIDE = "User Guide.chm::/' + 'index.htm";
        public const string USERMETHODGUIDE = "User Guide.chm::/' + 'merging-method.htm";
        public const int IMPORTMAXNUM = 200;
        public const string DEFAULTLANG = "English";
        public const string ExtPDF = ".pdf";
        public const string CONFIG_XML = "Configure.xml";

        public const string DefaultConverPath = "Skin\\Default\\DefaultCover.jpg";
        public const string CovertPathTmp = "Temp\\CoverTemp.jpg";

	    /// <summary>
	    /// The message codes take the distinct values 0 to 3, so a receiver can tell them apart.
	    /// </summary>
	    public const int MsgProc = 0;
        public const int MsgFinish = 1;
        public const int MsgError = 2;
        public const int MsgFinishProc = 3;
        /// <summary>
        /// Equals the Win32 tooltip message TTM_SETMAXTIPWIDTH, which is WM_USER (1024) plus 24.
        /// </summary>
        public const int TTM_SETMAXTIPWIDTH = 1048;
        public const string Unregistered = "(Unregistered)";
        public const string EPUBProjectName = "EPUBBuilder.epb";
        public const string InvalidFileChar = "\\ /: * ? \" < > |";

        public const int PROD_PDFTOWORD_CYROLIX = 417;
        public const int PROD_PDFTOWORD_PELREBEX = 418;
        public const int PROD_PDFTOWORD_SYROMEX = 533;
        public const int PROD_PDFTOTEXT = 486;
        public const int PROD_PDFTOHTML = 485;
        public const int PROD_PDFCONVERTER = 524;
		public const int PROD_PDFCONVERTER_SYROMEX = 536;
		public const int PROD_PDFTOPPT = 509;
		public const int PROD_PDFTOPPT_SYROMEX = 534;
		public const int PROD_PASSREMOVE = 526;
		public const int PROD_PASSREMOVE_SYROMEX = 535;
        public const int PROD_MERGER_CYROLIX = 553;
        public const int PROD_SPLITER_CYROLIX = 550;
        public const int PROD_PDFTOEXCEL = 551;
        public const int PROD_PDFTOWORD_SYROMEX_GERMAN = 537;
        public const int PROD_PDFCONVERTER_SYROMEX_GERMAN = 544;
        public const int PROD_PDFTOPPT_SYROMEX_GERMAN = 545;
        public const int PROD_PDFTOEPUB = 616;
        public const int PROD_EPUBBUILDER = 750;
    }
}
