namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventDBImportVAT7MCPO: the VAT7MCPO data as one string. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventDBImportVAT7MCPOEvent
    {
        public string a_pStr;

        public _DMotorXEvents_EventDBImportVAT7MCPOEvent(string a_pStr)
        {
            this.a_pStr = a_pStr;
        }
    }
}
