/*
 * Declares sequential-layout structs of native pointers and integers; with no string or char
 * fields, CharSet.Auto leaves their layout unchanged, and field order sets the memory order the
 * receiving side reads.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonUnit
{
	[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Auto)]
	public struct TRegisterInfo
	{
		public int mPosX;
		public int mPosY;
		public int mSizX;
		public int mSizY;
		public IntPtr mFont;
		public IntPtr mString;
	};

	[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Auto)]
	public struct TPdfDocInfo
	{
		public IntPtr mTitle;
		public IntPtr mAuthor;
		public IntPtr mSubject;
		public IntPtr mKeywords;
		public IntPtr mCreator;
		public IntPtr mProducer;
		public IntPtr mCreationDate;
		public IntPtr mModDate;
	};

	[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct TPasswdInfo
	{
		public IntPtr mName;
		public IntPtr mOwerPasswd;
		public IntPtr mUserPasswd;
		public int mPages;
	};
};
