namespace MotorXLib
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// The engine's dispatch interface: the methods the hosts call on the form engine (motorx.ocx).
	/// A result of 0 means failure for InitByFile, OpenUserData, SaveUserData and PrintEx.
	/// </summary>
	[ComVisible(false)]
	public interface _DMotorX
	{
		int InitByFile(string a_sPath, string a_sPass, string a_sWizard, string a_sImgDir, string a_s5);
		void SelectWizard(string a_sName);
		int OpenUserData(string a_sData);
		int SaveUserData();
		string GetUserData();
		string GetExport();
		void SetEventResult(string a_sResult);
		int IsModified(int a_iMask);
		void SetModified(int a_iMask, int a_iValue);
		void SetActiveForms(bool a_bActive);
		void SetWizardPagesReadOnly(bool a_bReadOnly);
		void HideTabs(int a_iHide);
		void SwitchToTab(int a_iTab);
		void HideWizardList(int a_iHide);
		void Print();
		int PrintEx(int a_iDlgNo, string a_sHeader, string a_sFooter);
		void SetAutoPrint(bool a_bAuto);
		void Reset();
		void GoNextWizardPage();
		string GetMotorVersion();
		string GetScriptVersion();
		void InterceptErrors(int a_iIntercept);
	}
}
