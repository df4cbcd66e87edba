namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventDBImportPfronMCPO: the PfronMCPO data as one string. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventDBImportPfronMCPOEvent
    {
        public string a_pStr;

        public _DMotorXEvents_EventDBImportPfronMCPOEvent(string a_pStr)
        {
            this.a_pStr = a_pStr;
        }
    }
}
