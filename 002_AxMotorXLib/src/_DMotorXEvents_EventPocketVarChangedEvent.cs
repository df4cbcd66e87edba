namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventPocketVarChanged: a changed variable: pocket, name, type and new value. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventPocketVarChangedEvent
    {
        public string a_sPockNam;
        public string a_sVarNam;
        public string a_sVarTyp;
        public string a_sVal;

        public _DMotorXEvents_EventPocketVarChangedEvent(string a_sPockNam, string a_sVarNam, string a_sVarTyp, string a_sVal)
        {
            this.a_sPockNam = a_sPockNam;
            this.a_sVarNam = a_sVarNam;
            this.a_sVarTyp = a_sVarTyp;
            this.a_sVal = a_sVal;
        }
    }
}
