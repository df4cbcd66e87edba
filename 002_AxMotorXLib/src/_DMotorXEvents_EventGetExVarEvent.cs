namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventGetExVar: the name of the external variable asked for; the handler answers with SetEventResult. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventGetExVarEvent
    {
        public string a_sExVar;

        public _DMotorXEvents_EventGetExVarEvent(string a_sExVar)
        {
            this.a_sExVar = a_sExVar;
        }
    }
}
