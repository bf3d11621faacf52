/*
 * Exposes a COM type library to managed code. It declares the coclasses EnumCtrlClass,
 * DocObjectClass and OperationCtrlClass, whose extern methods are dispatched to the COM object. It
 * also declares their interfaces and the structs and enums passed across the boundary. EnumCtrl is
 * reset on a path, then hands out documents, their attributes and DocObject instances, and Convert
 * takes an input and an output DocObject and returns an OperationCtrl. Notifications arrive
 * through the IRevNotify callback interface. IRevNotify_EventProvider turns that connection point
 * into a .NET event by advising one IRevNotify_SinkHelper per handler and keeping each cookie for
 * Unadvise.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace wsBusinessFilesLib
{
	/// <summary>
	/// Managed IRevNotify implementation handed to the connection point. Each subscribed delegate
	/// gets its own instance, so each subscription has its own cookie.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IRevNotify_SinkHelper : IRevNotify
	{
		/// <summary>
		/// Delegate invoked on each callback; the provider assigns it only after Advise has
		/// returned.
		/// </summary>
		public IRevNotify_RevEventHandler m_RevDelegate;
		/// <summary>
		/// Cookie returned by Advise; the provider passes it to Unadvise when this sink's delegate
		/// is removed or during Finalize.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Forwards the callback to the stored delegate; with no delegate assigned the call does
		/// nothing.
		/// </summary>
		public void Rev(TNoteType a, ref TNotify b)
		{
			// Copied to a local so the null check and the invocation use the same reference even
			// if the field is changed meanwhile.
			IRevNotify_RevEventHandler rev = this.m_RevDelegate;
			if (rev != null)
			{
				rev(a, ref b);
				return;
			}
		}

		internal IRevNotify_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_RevDelegate = null;
		}
	}

	/// <summary>
	/// Runtime-callable wrapper for the COM class; its DispIds match IDocObject member for member.
	/// Open passes a file name and a TCapability mode and receives an int named pages.
	/// </summary>
	[ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType((short)2), Guid("7F035161-0553-47B6-A17E-71EF55F55C6E")]
	public class DocObjectClass : IDocObject, DocObject
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		public virtual extern void GetInfo(out TFileObjectInfo info);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		public virtual extern void Open([MarshalAs(UnmanagedType.BStr), In] string fn, [ComAliasName("wsBusinessFilesLib.TCapability"), In] TCapability mode, out int pages);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		public virtual extern void Close();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		public virtual extern void Control([In] uint flag, [In] uint data);
	}

	internal sealed partial class IRevNotify_EventProvider : IRevNotify_Event, IDisposable
	{
		/// <summary>
		/// Source object supplied to the constructor; it is queried for the connection point only
		/// when a handler is added.
		/// </summary>
		private ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Sink helpers currently advised, in subscription order; set to null together with the
		/// connection point when the last one is removed or during Finalize.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		private ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Looks up the connection point for the GUID built from the byte array and starts an empty
		/// sink list. A failing HRESULT from FindConnectionPoint surfaces as an exception before
		/// either field is set.
		/// </summary>
		private void Init()
		{
			ComTypes.IConnectionPoint connectionPoint = null;
			Guid guid = new Guid(new byte[] { 115, 82, 153, 108, 210, 88, 223, 72, 157, 211, 222, 13, 250, 23, 90, 76 });
			this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public event IRevNotify_RevEventHandler Rev
		{
			add
			{
				// Locks on the provider itself so add, remove and Finalize never interleave their
				// changes to the connection point and the sink list.
				System.Threading.Monitor.Enter(this);
				try
				{
					// After the last handler is removed the connection point is null, so the next
					// add looks it up again through Init.
					if (this.m_ConnectionPoint == null)
					{
						this.Init();
					}
					IRevNotify_SinkHelper iRevNotify_SinkHelper = new IRevNotify_SinkHelper();
					int cookie = 0;
					// Advise runs before the helper is stored, so if it throws, nothing is added
					// to the list.
					this.m_ConnectionPoint.Advise(iRevNotify_SinkHelper, out cookie);
					iRevNotify_SinkHelper.m_dwCookie = cookie;
					iRevNotify_SinkHelper.m_RevDelegate = value;
					this.m_aEventSinkHelpers.Add(iRevNotify_SinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove
			{
				System.Threading.Monitor.Enter(this);
				try
				{
					// Null when no handler was ever added or after the last was removed, which
					// makes remove a no-op.
					if (this.m_aEventSinkHelpers != null)
					{
						int count = this.m_aEventSinkHelpers.Count;
						// count is taken before any removal; the loop breaks right after RemoveAt,
						// so the shifted list is never indexed with the old bound.
						for (int i = 0; i < count; i++)
						{
							IRevNotify_SinkHelper iRevNotify_SinkHelper = (IRevNotify_SinkHelper)this.m_aEventSinkHelpers[i];
							// Delegate equality compares target and method, so only the first
							// matching sink is unadvised; a handler added twice needs two
							// removals.
							if (iRevNotify_SinkHelper.m_RevDelegate != null && iRevNotify_SinkHelper.m_RevDelegate.Equals(value))
							{
								this.m_aEventSinkHelpers.RemoveAt(i);
								this.m_ConnectionPoint.Unadvise(iRevNotify_SinkHelper.m_dwCookie);
								// count <= 1 means the removed sink was the only one. For example,
								// count 1 leaves an empty list, so the connection point is
								// released and both fields reset, letting the next add call Init.
								if (count <= 1)
								{
									Marshal.ReleaseComObject(this.m_ConnectionPoint);
									this.m_ConnectionPoint = null;
									this.m_aEventSinkHelpers = null;
								}
								break;
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}

		/// <summary>
		/// The container must implement IConnectionPointContainer, otherwise the cast throws
		/// InvalidCastException. No COM call is made until the first handler is added.
		/// </summary>
		public IRevNotify_EventProvider(object container)
		{
			this.m_ConnectionPointContainer = (ComTypes.IConnectionPointContainer)container;
		}

		/// <summary>
		/// Runs the same teardown as Finalize, then removes the object from the finalization queue.
		/// </summary>
		public void Dispose()
		{
			this.Finalize();
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Unadvises every sink still registered and releases the connection point.
		/// </summary>
		public void Finalize()
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Skipped when no handler is active, so a second call, or a call with no
				// subscriptions, does nothing.
				if (this.m_ConnectionPoint != null)
				{
					// Each remaining sink is unadvised with its own cookie before the connection
					// point itself is released.
					foreach (IRevNotify_SinkHelper sink in this.m_aEventSinkHelpers)
					{
						this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
					}
					Marshal.ReleaseComObject(this.m_ConnectionPoint);
					this.m_ConnectionPoint = null;
					this.m_aEventSinkHelpers = null;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
	}

	/// <summary>
	/// ComEventInterface ties this event interface to IRevNotify and tells the runtime to use
	/// IRevNotify_EventProvider when Rev is subscribed on a COM object.
	/// </summary>
	[ComEventInterface(typeof(IRevNotify), typeof(IRevNotify_EventProvider)), TypeLibType((short)16), ComVisible(false)]
	public interface IRevNotify_Event
	{
		event IRevNotify_RevEventHandler Rev;
	}

	/// <summary>
	/// CoClass lets code write new DocObject(), which creates a DocObjectClass instance.
	/// </summary>
	[ComImport, Guid("C7A892D8-9798-4A19-A63D-E413EE1B3EB8"), CoClass(typeof(DocObjectClass))]
	public interface DocObject : IDocObject
	{
	}

	[ComImport, Guid("49865331-96B6-4D82-8F71-2775EA0438E6"), CoClass(typeof(EnumCtrlClass))]
	public interface EnumCtrl : IEnumCtrl
	{
	}

	/// <summary>
	/// Besides the operation methods, OperationCtrl exposes the Rev event through IRevNotify_Event.
	/// </summary>
	[ComImport, Guid("D1976728-3913-4C77-A3C2-E16D5A757942"), CoClass(typeof(OperationCtrlClass))]
	public interface OperationCtrl : IOperationCtrl, IRevNotify_Event
	{
	}

	[ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType((short)2), Guid("0E2071A3-84F8-4202-97DE-4EF8F1A47013")]
	public class EnumCtrlClass : IEnumCtrl, EnumCtrl
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		public virtual extern void Reset([MarshalAs(UnmanagedType.BStr), In] string path, out uint count);
		/// <summary>
		/// The custom marshaler converts the returned COM enumerator into a managed IEnumerator.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		public virtual extern void EnumDocuments([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")] out System.Collections.IEnumerator objs);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		public virtual extern void Attrib([In] uint key, out TFileObjectInfo info);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		public virtual extern void DocObject([In] uint key, [MarshalAs(UnmanagedType.Interface)] out DocObject obj);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		public virtual extern void Convert([MarshalAs(UnmanagedType.Interface), In] DocObject objIn, [MarshalAs(UnmanagedType.Interface), In] DocObject objOut, [MarshalAs(UnmanagedType.Interface)] out OperationCtrl octrl);
	}
	
	[ComImport, TypeLibType((short)4288), Guid("C7A892D8-9798-4A19-A63D-E413EE1B3EB8")]
	public interface IDocObject
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void GetInfo(out TFileObjectInfo info);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void Open([MarshalAs(UnmanagedType.BStr), In] string fn, [ComAliasName("wsBusinessFilesLib.TCapability"), In] TCapability mode, out int pages);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void Close();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		void Control([In] uint flag, [In] uint data);
	}
	
	/// <summary>
	/// ComSourceInterfaces names IRevNotify as the outgoing interface, which is what backs the Rev
	/// event with a connection point.
	/// </summary>
	[ComImport, TypeLibType((short)2), Guid("0181FAE9-B86B-4D15-AC7D-433C215D160A"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("wsBusinessFilesLib.IRevNotify\0\0")]
	public class OperationCtrlClass : IOperationCtrl, OperationCtrl, IRevNotify_Event
	{
		/// <summary>
		/// Rev is handled through the runtime's event provider; Connect and Disconnect are a
		/// separate, explicit way to register an IRevNotify and receive an int id.
		/// </summary>
		public virtual extern event IRevNotify_RevEventHandler Rev;

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		public virtual extern void Connect([MarshalAs(UnmanagedType.Interface), In] IRevNotify Rev, out int revID);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		public virtual extern void Disconnect([In] int revID);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		public virtual extern void Start([In] uint ps, [In] uint pe);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		public virtual extern void Pause();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		public virtual extern void Resume();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
		public virtual extern void Cancel();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
		public virtual extern void State([ComAliasName("wsBusinessFilesLib.TRunState")] out TRunState State);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
		public virtual extern void Bind([MarshalAs(UnmanagedType.Interface), In] DocObject AdaIn, [MarshalAs(UnmanagedType.Interface), In] DocObject AdaOut);
	}
	
	[ComImport, TypeLibType((short)4288), Guid("49865331-96B6-4D82-8F71-2775EA0438E6")]
	public interface IEnumCtrl
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void Reset([MarshalAs(UnmanagedType.BStr), In] string path, out uint count);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void EnumDocuments([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")] out System.Collections.IEnumerator objs);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void Attrib([In] uint key, out TFileObjectInfo info);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		void DocObject([In] uint key, [MarshalAs(UnmanagedType.Interface)] out DocObject obj);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		void Convert([MarshalAs(UnmanagedType.Interface), In] DocObject objIn, [MarshalAs(UnmanagedType.Interface), In] DocObject objOut, [MarshalAs(UnmanagedType.Interface)] out OperationCtrl octrl);
	}
	
	[ComImport, TypeLibType((short)4288), Guid("D1976728-3913-4C77-A3C2-E16D5A757942")]
	public interface IOperationCtrl
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void Connect([MarshalAs(UnmanagedType.Interface), In] IRevNotify Rev, out int revID);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void Disconnect([In] int revID);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void Start([In] uint ps, [In] uint pe);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		void Pause();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		void Resume();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
		void Cancel();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
		void State([ComAliasName("wsBusinessFilesLib.TRunState")] out TRunState State);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
		void Bind([MarshalAs(UnmanagedType.Interface), In] DocObject AdaIn, [MarshalAs(UnmanagedType.Interface), In] DocObject AdaOut);
	}
	
	/// <summary>
	/// InterfaceType 1 is InterfaceIsIUnknown, so Rev is called through the vtable rather than
	/// through IDispatch.
	/// </summary>
	[ComImport, InterfaceType((short)1), Guid("6C995273-58D2-48DF-9DD3-DE0DFA175A4C")]
	public interface IRevNotify
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Rev([In, ComAliasName("wsBusinessFilesLib.TNoteType")] TNoteType __MIDL__IRevNotify0000, [In] ref TNotify __MIDL__IRevNotify0001);
	}

	[ComVisible(false)]
	public delegate void IRevNotify_RevEventHandler([In, ComAliasName("wsBusinessFilesLib.TNoteType")] TNoteType __MIDL__IRevNotify0000, [In] ref TNotify __MIDL__IRevNotify0001);

	public enum TCapability
	{
		emNullCapability,
		emOnlyRead,
		emOnlyWrite,
		emReadWrite
	}

	/// <summary>
	/// Sequential layout with Pack 4 matches the native struct, and the three strings are marshaled
	/// as BSTRs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TFileObjectInfo
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string mName;
		[MarshalAs(UnmanagedType.BStr)]
		public string mFileType;
		[MarshalAs(UnmanagedType.BStr)]
		public string mFileVersion;
		/// <summary>
		/// Uses the generated enum whose members mirror TCapability value for value (0 to 3), so a
		/// cast between the two keeps its meaning.
		/// </summary>
		public __MIDL___MIDL_itf_wsBusinessFiles_0000_0000_0001 mAccessCapability;
		public uint mVersion;
	}

	public enum TNoteType
	{
		emReserve,
		emError,
		emWarn,
		emInfos,
		emProcess
	}

	/// <summary>
	/// Passed by ref to IRevNotify.Rev alongside a TNoteType.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TNotify
	{
		public uint mLevel;
		/// <summary>
		/// Holds one of the codes listed in the generated enum below.
		/// </summary>
		public __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002 mInfo;
	}

	public enum TRunState
	{
		emOCSNull,
		emOCSRUN,
		emOCSPause,
		emOCSExiting
	}

	public enum __MIDL___MIDL_itf_wsBusinessFiles_0000_0000_0001
	{
		emNullCapability,
		emOnlyRead,
		emOnlyWrite,
		emReadWrite
	}

	public enum __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0001
	{
		emReserve,
		emError,
		emWarn,
		emInfos,
		emProcess
	}

	/// <summary>
	/// The codes are sparse and declared out of numeric order (0x300000 sits before 0x210), so
	/// compare against members rather than ranges.
	/// </summary>
	public enum __MIDL___MIDL_itf_wsBusinessFiles_0000_0001_0002
	{
		emInfoUnknownError = 0x0,
		emInfoTestReseve = 0x110,
		emMaskError = 0x300000,
		emInfoPageFromDocument = 0x210,
		emInfoPageToDocument = 0x220,
		emInfoDonePage = 0x230,
		emInfoDoneTarget = 0x240,
		emInfoCancelTarget = 0x250,
		emInfoErrorTarget = 0x260,
		emErrorDocItrNoReady = 0x310,
		emErrorPageRange = 0x320,
		emInfoCallCOMError = 0x330,
		emErrotDocItrRights = 0x340,
		emErrorAdapterReading = 0x360,
		emErrorAdapterWriting = 0x380,
		emErrorReadPdf = 0x4001,
		emErrorWritePdf = 0x4002,
		emErrorWriteWord = 0x6001,
		emErrorReadWord = 0x6002,
		emErrorReadRtf = 0x7001,
		emErrorWriteRtf = 0x7002,
		emErrorReadPpt = 0x8001,
		emErrorWritePpt = 0x8002,
		emErrorReadTxt = 0x9001,
		emErrorWriteTxt = 0x9002,
		emErrorReadHtml = 0xa001,
		emErrorWriteHtml = 0xa002
	}

	public enum __MIDL___MIDL_itf_wsBusinessFiles_0000_0002_0001
	{
		emOCSNull,
		emOCSRUN,
		emOCSPause,
		emOCSExiting
	}
}
