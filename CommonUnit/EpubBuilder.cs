/*
 * Declares byte-sized enums for conversion state, file format, version and file status, plus
 * structs whose IntPtr fields carry native pointers rather than managed strings.
 */
using System;

namespace CommonUnit
{
	enum ConvertStatus : byte
	{
		csNone,
		csStart,
		csPause,
		csResume,
		csStop
	};

	/// <summary>
	/// Members take implicit values from 0, so ffWord is 0 and ffChm is 13; inserting a member
	/// renumbers every member after it.
	/// </summary>
	public enum FileFormat : byte
	{
		ffWord,
		ffRTF,
		ffXml,
		ffExcel,
		ffPPT,
		ffTiff,
		ffPdf,
		ffHtml,
		ffTxt,
		ffImage,
		ffPWSRemove,
		ffTest,
		ffEpub,
		ffChm,
	};

	enum FileVerision : byte
	{
		fvNull,
		fvWord2003,
		fvWord2007,
		fvWord2002,
		fvPDF17,
		fvAuto,
	};

	public enum FileStatus : byte
	{
		fsNew, 
		fsSkip,
		fsCoverting,
		fsFinish,
		fsError
	};

	public struct TFileAtt
	{
		public int Id;
		public String ExtName;
		public String VersionName;
	};

	public delegate void ProegressEvenHandle(Object Sender, int EvenType, int WParam, int LParam);

	/// <summary>
	/// C# structs default to sequential layout, so field order here is the memory order even
	/// without a StructLayout attribute.
	/// </summary>
	public struct RegisterInfo
	{
		public int mPosX;
		public int mPosY;
		public int mSizeX;
		public int mSizeY;
		public IntPtr mFont;
		public IntPtr Caption;
	};

	public struct EncrypteInfo
	{
		public IntPtr fileName;
		public int mEncrypte;
	};

	public struct TEpubFileInfo
	{
		public IntPtr mTitle;  //标题
		public IntPtr mSubject; //主题
		public IntPtr mAuthor; //作者
		public IntPtr mCreateDate; //日期
		public IntPtr mLanuage;
		public IntPtr mISBN;
		public IntPtr mCover;
		public IntPtr mChapter;
		public IntPtr mPublisher;
		public IntPtr mDescription;
		public UInt32 mTop;
		public UInt32 mBottom;
		public UInt32 mLeft;
		public UInt32 mRight;
		public UInt32 mLineSpacing;
		public UInt32 mPgSpacing;
	};
}
