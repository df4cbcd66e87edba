/*
 * Wraps a form engine, loaded by reflection, in a Windows Forms control. CreateSink finds the
 * engine assembly and builds its _DMotorX implementation, passing an AxMotorXEventMulticaster
 * bound to this control. If the engine is a Control, it is docked inside this control. CreateSink
 * runs once, either from EndInit or on first use through the Motor property. Every public method
 * forwards to the engine. The internal RaiseOn* methods pass an event on to this control's
 * subscribers.
 */
namespace AxMotorXLib
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Hosts the form engine. The engine is loaded from motorx.ocx beside the program: its type
    /// implementing _DMotorX is made with the event sink (AxMotorXEventMulticaster) as the one
    /// constructor argument, and when it is a Control it is shown filling this control. Every call
    /// is forwarded to it. A plain UserControl, not an AxHost: Mono cannot host ActiveX.
    /// </summary>
    public class AxMotorX : UserControl, ISupportInitialize
    {
        /// <summary>
        /// The engine instance; it stays null until CreateSink finds a matching type, and it is set
        /// only once.
        /// </summary>
        private MotorXLib._DMotorX ocx;
        /// <summary>
        /// Created together with ocx and bound to this control.
        /// </summary>
        private AxMotorXEventMulticaster eventMulticaster;

        public event _DMotorXEvents_EventPocketVarChangedEventHandler EventPocketVarChanged;
        public event _DMotorXEvents_EventErrorInfoEventHandler EventErrorInfo;
        public event _DMotorXEvents_EventGetFromSourceEventHandler EventGetFromSource;
        public event EventHandler EventLockSource;
        public event _DMotorXEvents_EventSetSourceEventHandler EventSetSource;
        public event _DMotorXEvents_EventImportEventHandler EventImport;
        public event _DMotorXEvents_EventDBImportPfronMCPOEventHandler EventDBImportPfronMCPO;
        public event _DMotorXEvents_EventDBImportSumPfronMOBOEventHandler EventDBImportSumPfronMOBO;
        public event _DMotorXEvents_EventGetExVarEventHandler EventGetExVar;
        public event _DMotorXEvents_EventDBImportVAT7MCPOEventHandler EventDBImportVAT7MCPO;
        public event _DMotorXEvents_EventDBImportSumVAT7MOPOEventHandler EventDBImportSumVAT7MOPO;
        /// <summary>
        /// Unlike the other events, its handler returns an int, which RaiseOnEventPazia passes
        /// back. With several subscribers, only the last one's value comes back, as with any
        /// multicast delegate.
        /// </summary>
        public event _DMotorXEvents_EventPaziaEventHandler EventPazia;

        /// <summary>
        /// The designer's saved ActiveX state; the engine keeps none, so any value (null too) is taken and ignored.
        /// </summary>
        public AxHost.State OcxState { get; set; }

        public ContainerControl ContainingControl { get; set; }

        /// <summary>
        /// Nothing is needed before designer initialisation; all set-up waits for EndInit.
        /// </summary>
        public void BeginInit() { }

        /// <summary>
        /// A control set up by the designer gets its engine at the end of InitializeComponent
        /// rather than on its first forwarded call.
        /// </summary>
        public void EndInit() { CreateSink(); }

        /// <summary>
        /// Every forwarding method uses this lazy accessor, so a control made in code without
        /// EndInit loads the engine on its first call.
        /// </summary>
        private MotorXLib._DMotorX Motor
        {
            get { if (ocx == null) CreateSink(); return ocx; }
        }

        private void CreateSink()
        {
            // Repeated calls (EndInit and then Motor) build only one engine and add only one child
            // control.
            if (ocx != null) return;
            string plik = Path.Combine(Path.GetDirectoryName(new Uri(typeof(AxMotorX).Assembly.CodeBase).LocalPath), "motorx.ocx");
            // Falls back to the program's start-up folder; if the file is in neither place,
            // Assembly.LoadFrom below throws for the missing path.
            if (!File.Exists(plik)) plik = Path.Combine(Application.StartupPath, "motorx.ocx");
            // Only the first exported type that implements _DMotorX is used; the break ends the
            // search.
            foreach (Type t in Assembly.LoadFrom(plik).GetExportedTypes())
                if (typeof(MotorXLib._DMotorX).IsAssignableFrom(t))
                {
                    eventMulticaster = new AxMotorXEventMulticaster(this);
                    // Activator.CreateInstance needs a public constructor taking one argument
                    // compatible with AxMotorXEventMulticaster; without one it throws
                    // MissingMethodException.
                    ocx = (MotorXLib._DMotorX)Activator.CreateInstance(t, eventMulticaster);
                    break;
                }
            // An engine that is not a Control still takes calls but shows nothing. If no type
            // matched, ocx is null, the cast gives null and nothing is added.
            Control widok = ocx as Control;
            if (widok != null)
            {
                // Fill docking makes the engine follow this control's size.
                widok.Dock = DockStyle.Fill;
                Controls.Add(widok);
            }
        }

        /// <summary>
        /// This and the methods below pass their arguments and the engine's result through
        /// unchanged, always via Motor so the engine is loaded first.
        /// </summary>
        public int InitByFile(string a_sPath, string a_sPass, string a_sWizard, string a_sImgDir, string a_s5) { return Motor.InitByFile(a_sPath, a_sPass, a_sWizard, a_sImgDir, a_s5); }
        public void SelectWizard(string a_sName) { Motor.SelectWizard(a_sName); }
        public int OpenUserData(string a_sData) { return Motor.OpenUserData(a_sData); }
        public int SaveUserData() { return Motor.SaveUserData(); }
        public string GetUserData() { return Motor.GetUserData(); }
        public string GetExport() { return Motor.GetExport(); }
        public void SetEventResult(string a_sResult) { Motor.SetEventResult(a_sResult); }
        public int IsModified(int a_iMask) { return Motor.IsModified(a_iMask); }
        public void SetModified(int a_iMask, int a_iValue) { Motor.SetModified(a_iMask, a_iValue); }
        public void SetActiveForms(bool a_bActive) { Motor.SetActiveForms(a_bActive); }
        public void SetWizardPagesReadOnly(bool a_bReadOnly) { Motor.SetWizardPagesReadOnly(a_bReadOnly); }
        public void HideTabs(int a_iHide) { Motor.HideTabs(a_iHide); }
        public void SwitchToTab(int a_iTab) { Motor.SwitchToTab(a_iTab); }
        public void HideWizardList(int a_iHide) { Motor.HideWizardList(a_iHide); }
        public void Print() { Motor.Print(); }
        public int PrintEx(int a_iDlgNo, string a_sHeader, string a_sFooter) { return Motor.PrintEx(a_iDlgNo, a_sHeader, a_sFooter); }
        public void SetAutoPrint(bool a_bAuto) { Motor.SetAutoPrint(a_bAuto); }
        public void Reset() { Motor.Reset(); }
        public void GoNextWizardPage() { Motor.GoNextWizardPage(); }
        public string GetMotorVersion() { return Motor.GetMotorVersion(); }
        public string GetScriptVersion() { return Motor.GetScriptVersion(); }
        public void InterceptErrors(int a_iIntercept) { Motor.InterceptErrors(a_iIntercept); }

        /// <summary>
        /// Each RaiseOn* checks for subscribers first, so an engine event with no handler is
        /// dropped instead of throwing; sender and arguments are passed on as given.
        /// </summary>
        internal void RaiseOnEventPocketVarChanged(object sender, _DMotorXEvents_EventPocketVarChangedEvent e) { if (EventPocketVarChanged != null) EventPocketVarChanged(sender, e); }
        internal void RaiseOnEventErrorInfo(object sender, _DMotorXEvents_EventErrorInfoEvent e) { if (EventErrorInfo != null) EventErrorInfo(sender, e); }
        internal void RaiseOnEventGetFromSource(object sender, _DMotorXEvents_EventGetFromSourceEvent e) { if (EventGetFromSource != null) EventGetFromSource(sender, e); }
        internal void RaiseOnEventLockSource(object sender, EventArgs e) { if (EventLockSource != null) EventLockSource(sender, e); }
        internal void RaiseOnEventSetSource(object sender, _DMotorXEvents_EventSetSourceEvent e) { if (EventSetSource != null) EventSetSource(sender, e); }
        internal void RaiseOnEventImport(object sender, _DMotorXEvents_EventImportEvent e) { if (EventImport != null) EventImport(sender, e); }
        internal void RaiseOnEventDBImportPfronMCPO(object sender, _DMotorXEvents_EventDBImportPfronMCPOEvent e) { if (EventDBImportPfronMCPO != null) EventDBImportPfronMCPO(sender, e); }
        internal void RaiseOnEventDBImportSumPfronMOBO(object sender, _DMotorXEvents_EventDBImportSumPfronMOBOEvent e) { if (EventDBImportSumPfronMOBO != null) EventDBImportSumPfronMOBO(sender, e); }
        internal void RaiseOnEventGetExVar(object sender, _DMotorXEvents_EventGetExVarEvent e) { if (EventGetExVar != null) EventGetExVar(sender, e); }
        internal void RaiseOnEventDBImportVAT7MCPO(object sender, _DMotorXEvents_EventDBImportVAT7MCPOEvent e) { if (EventDBImportVAT7MCPO != null) EventDBImportVAT7MCPO(sender, e); }
        internal void RaiseOnEventDBImportSumVAT7MOPO(object sender, _DMotorXEvents_EventDBImportSumVAT7MOPOEvent e) { if (EventDBImportSumVAT7MOPO != null) EventDBImportSumVAT7MOPO(sender, e); }
        /// <summary>
        /// With no subscriber, the engine gets 0 back.
        /// </summary>
        internal int RaiseOnEventPazia(object sender, _DMotorXEvents_EventPaziaEvent e) { return EventPazia != null ? EventPazia(sender, e) : 0; }
    }
}
