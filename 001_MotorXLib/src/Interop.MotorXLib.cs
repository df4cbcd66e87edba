/*
 * Declares delegate types whose signatures match events raised through a COM event interface, so
 * managed methods can be attached as handlers. The COM side supplies the arguments when it raises
 * each event. Every delegate returns void and takes only strings, except the Pazia handler.
 */
namespace MotorXLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// ComVisible(false) keeps them from being exported back to COM. Every string parameter is
	/// marshaled as a BSTR.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DMotorXEvents_EventErrorInfoEventHandler([MarshalAs(UnmanagedType.BStr)] string A_sErrMsg, [MarshalAs(UnmanagedType.BStr)] string A_sXMLPath, [MarshalAs(UnmanagedType.BStr)] string A_sSource, [MarshalAs(UnmanagedType.BStr)] string A_sLine, [MarshalAs(UnmanagedType.BStr)] string A_s5, [MarshalAs(UnmanagedType.BStr)] string A_s6, [MarshalAs(UnmanagedType.BStr)] string A_s7, [MarshalAs(UnmanagedType.BStr)] string A_s8);

	/// <summary>
	/// Receives one string argument.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DMotorXEvents_EventGetExVarEventHandler([MarshalAs(UnmanagedType.BStr)] string A_sExVar);

	/// <summary>
	/// Takes four strings that are distinguished only by their position.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DMotorXEvents_EventGetFromSourceEventHandler([MarshalAs(UnmanagedType.BStr)] string A_s1, [MarshalAs(UnmanagedType.BStr)] string A_s2, [MarshalAs(UnmanagedType.BStr)] string A_s3, [MarshalAs(UnmanagedType.BStr)] string A_s4);

	/// <summary>
	/// This is the widest signature here, with ten strings. Arguments bind by position, so the
	/// parameter order must match the event source's order.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DMotorXEvents_EventImportEventHandler([MarshalAs(UnmanagedType.BStr)] string A_s1, [MarshalAs(UnmanagedType.BStr)] string A_s2, [MarshalAs(UnmanagedType.BStr)] string A_s3, [MarshalAs(UnmanagedType.BStr)] string A_s4, [MarshalAs(UnmanagedType.BStr)] string A_s5, [MarshalAs(UnmanagedType.BStr)] string A_s6, [MarshalAs(UnmanagedType.BStr)] string A_s7, [MarshalAs(UnmanagedType.BStr)] string A_s8, [MarshalAs(UnmanagedType.BStr)] string A_s9, [MarshalAs(UnmanagedType.BStr)] string A_s10);

	/// <summary>
	/// Carries no data, so only the fact that the event was raised reaches the handler.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DMotorXEvents_EventLockSourceEventHandler();

	/// <summary>
	/// Its one argument is a reference to a single sbyte rather than a BSTR, so the handler can
	/// read or overwrite that byte in place. The handler's int result is returned to the raiser.
	/// </summary>
	[ComVisible(false)]
	public delegate int _DMotorXEvents_EventPaziaEventHandler(ref sbyte A_pszTxt);

	[ComVisible(false)]
	public delegate void _DMotorXEvents_EventPocketVarChangedEventHandler([MarshalAs(UnmanagedType.BStr)] string A_sPockNam, [MarshalAs(UnmanagedType.BStr)] string A_sVarNam, [MarshalAs(UnmanagedType.BStr)] string A_sVarTyp, [MarshalAs(UnmanagedType.BStr)] string A_sVal);

	/// <summary>
	/// Has eight positional strings.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DMotorXEvents_EventSetSourceEventHandler([MarshalAs(UnmanagedType.BStr)] string A_s1, [MarshalAs(UnmanagedType.BStr)] string A_s2, [MarshalAs(UnmanagedType.BStr)] string A_s3, [MarshalAs(UnmanagedType.BStr)] string A_s4, [MarshalAs(UnmanagedType.BStr)] string A_s5, [MarshalAs(UnmanagedType.BStr)] string A_s6, [MarshalAs(UnmanagedType.BStr)] string A_s7, [MarshalAs(UnmanagedType.BStr)] string A_s8);
}
