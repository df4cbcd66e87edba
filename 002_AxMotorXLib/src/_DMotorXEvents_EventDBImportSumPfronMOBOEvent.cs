namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventDBImportSumPfronMOBO: the summed PfronMOBO data as one string. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventDBImportSumPfronMOBOEvent
    {
        public string a_pStr;

        public _DMotorXEvents_EventDBImportSumPfronMOBOEvent(string a_pStr)
        {
            this.a_pStr = a_pStr;
        }
    }
}
