namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventErrorInfo: an engine error: message, script path, source and line. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventErrorInfoEvent
    {
        public string a_sErrMsg;
        public string a_sXMLPath;
        public string a_sSource;
        public string a_sLine;
        public string a_s5;
        public string a_s6;
        public string a_s7;
        public string a_s8;

        public _DMotorXEvents_EventErrorInfoEvent(string a_sErrMsg, string a_sXMLPath, string a_sSource, string a_sLine, string a_s5, string a_s6, string a_s7, string a_s8)
        {
            this.a_sErrMsg = a_sErrMsg;
            this.a_sXMLPath = a_sXMLPath;
            this.a_sSource = a_sSource;
            this.a_sLine = a_sLine;
            this.a_s5 = a_s5;
            this.a_s6 = a_s6;
            this.a_s7 = a_s7;
            this.a_s8 = a_s8;
        }
    }
}
