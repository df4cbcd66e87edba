namespace MotorXLib
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// The engine's event sink: the engine calls these on its client, synchronously; a handler
	/// answers a request through _DMotorX.SetEventResult before it returns.
	/// </summary>
	[ComVisible(false)]
	public interface _DMotorXEvents
	{
		void EventPocketVarChanged(string a_sPockNam, string a_sVarNam, string a_sVarTyp, string a_sVal);
		void EventErrorInfo(string a_sErrMsg, string a_sXMLPath, string a_sSource, string a_sLine, string a_s5, string a_s6, string a_s7, string a_s8);
		void EventGetFromSource(string a_s1, string a_s2, string a_s3, string a_s4);
		void EventLockSource();
		void EventSetSource(string a_s1, string a_s2, string a_s3, string a_s4, string a_s5, string a_s6, string a_s7, string a_s8);
		void EventImport(string a_s1, string a_s2, string a_s3, string a_s4, string a_s5, string a_s6, string a_s7, string a_s8, string a_s9, string a_s10);
		void EventDBImportPfronMCPO(string a_pStr);
		void EventDBImportSumPfronMOBO(string a_pStr);
		void EventGetExVar(string a_sExVar);
		void EventDBImportVAT7MCPO(string a_pStr);
		void EventDBImportSumVAT7MOPO(string a_pStr);
		int EventPazia(ref sbyte a_pszTxt);
	}
}
