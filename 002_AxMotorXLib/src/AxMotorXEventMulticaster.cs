/*
 * Implements the MotorXLib._DMotorXEvents callbacks and turns each one into a call on the owning
 * AxMotorX. Each method packs its arguments into the matching _DMotorXEvents_…Event object, or a
 * plain EventArgs for EventLockSource. It then passes that object, with parent as the sender, to
 * the parent's corresponding RaiseOn… method. The only state is the parent reference, set once in
 * the constructor. EventPazia is the one callback that returns a value and passes data back: it
 * returns the parent's int result and copies the event object's text back into its ref parameter.
 */
namespace AxMotorXLib
{
    using System.Windows.Forms;
    using System; // EventArgs

    public class AxMotorXEventMulticaster : MotorXLib._DMotorXEvents
    {
        /// <summary>
        /// Receives every forwarded event and is reported as its sender. It is never reassigned
        /// after construction, and it must be non-null or every callback throws a
        /// NullReferenceException.
        /// </summary>
        AxMotorX parent;

        public AxMotorXEventMulticaster(AxMotorX parent)
        {
            this.parent = parent;
        }

        public virtual void EventPocketVarChanged(string a_sPockNam, string a_sVarNam, string a_sVarTyp, string a_sVal)
        {
            _DMotorXEvents_EventPocketVarChangedEvent e = new _DMotorXEvents_EventPocketVarChangedEvent(a_sPockNam, a_sVarNam, a_sVarTyp, a_sVal);
            // The parent, not this object, is passed as sender, so subscribers see the control
            // that owns the events.
            parent.RaiseOnEventPocketVarChanged(parent, e);
        }

        public virtual void EventErrorInfo(string a_sErrMsg, string a_sXMLPath, string a_sSource, string a_sLine, string a_s5, string a_s6, string a_s7, string a_s8)
        {
            _DMotorXEvents_EventErrorInfoEvent e = new _DMotorXEvents_EventErrorInfoEvent(a_sErrMsg, a_sXMLPath, a_sSource, a_sLine, a_s5, a_s6, a_s7, a_s8);
            parent.RaiseOnEventErrorInfo(parent, e);
        }

        public virtual void EventGetFromSource(string a_s1, string a_s2, string a_s3, string a_s4)
        {
            _DMotorXEvents_EventGetFromSourceEvent e = new _DMotorXEvents_EventGetFromSourceEvent(a_s1, a_s2, a_s3, a_s4);
            parent.RaiseOnEventGetFromSource(parent, e);
        }

        public virtual void EventLockSource()
        {
            // No arguments arrive with this callback, so an empty EventArgs is sent.
            EventArgs e = new EventArgs();
            parent.RaiseOnEventLockSource(parent, e);
        }

        public virtual void EventSetSource(string a_s1, string a_s2, string a_s3, string a_s4, string a_s5, string a_s6, string a_s7, string a_s8)
        {
            _DMotorXEvents_EventSetSourceEvent e = new _DMotorXEvents_EventSetSourceEvent(a_s1, a_s2, a_s3, a_s4, a_s5, a_s6, a_s7, a_s8);
            parent.RaiseOnEventSetSource(parent, e);
        }

        public virtual void EventImport(string a_s1, string a_s2, string a_s3, string a_s4, string a_s5, string a_s6, string a_s7, string a_s8, string a_s9, string a_s10)
        {
            _DMotorXEvents_EventImportEvent e = new _DMotorXEvents_EventImportEvent(a_s1, a_s2, a_s3, a_s4, a_s5, a_s6, a_s7, a_s8, a_s9, a_s10);
            parent.RaiseOnEventImport(parent, e);
        }

        public virtual void EventDBImportPfronMCPO(string a_pStr)
        {
            _DMotorXEvents_EventDBImportPfronMCPOEvent e = new _DMotorXEvents_EventDBImportPfronMCPOEvent(a_pStr);
            parent.RaiseOnEventDBImportPfronMCPO(parent, e);
        }

        public virtual void EventDBImportSumPfronMOBO(string a_pStr)
        {
            _DMotorXEvents_EventDBImportSumPfronMOBOEvent e = new _DMotorXEvents_EventDBImportSumPfronMOBOEvent(a_pStr);
            parent.RaiseOnEventDBImportSumPfronMOBO(parent, e);
        }

        public virtual void EventGetExVar(string a_sExVar)
        {
            _DMotorXEvents_EventGetExVarEvent e = new _DMotorXEvents_EventGetExVarEvent(a_sExVar);
            parent.RaiseOnEventGetExVar(parent, e);
        }

        public virtual void EventDBImportVAT7MCPO(string a_pStr)
        {
            _DMotorXEvents_EventDBImportVAT7MCPOEvent e = new _DMotorXEvents_EventDBImportVAT7MCPOEvent(a_pStr);
            parent.RaiseOnEventDBImportVAT7MCPO(parent, e);
        }

        public virtual void EventDBImportSumVAT7MOPO(string a_pStr)
        {
            _DMotorXEvents_EventDBImportSumVAT7MOPOEvent e = new _DMotorXEvents_EventDBImportSumVAT7MOPOEvent(a_pStr);
            parent.RaiseOnEventDBImportSumVAT7MOPO(parent, e);
        }

        public virtual int EventPazia(ref sbyte a_pszTxt)
        {
            _DMotorXEvents_EventPaziaEvent e = new _DMotorXEvents_EventPaziaEvent(a_pszTxt);
            // Whatever int the parent's raise method returns becomes this callback's return value.
            int rc = parent.RaiseOnEventPazia(parent, e);
            // The copy comes after raising, so any value a handler stored in e.a_pszTxt reaches
            // the caller through the ref parameter. Copied before the raise, it would only echo
            // the input.
            a_pszTxt = e.a_pszTxt;
            return rc;
        }
    }
}
