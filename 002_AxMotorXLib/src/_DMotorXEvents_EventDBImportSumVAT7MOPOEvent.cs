namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventDBImportSumVAT7MOPO: the summed VAT7MOPO data as one string. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventDBImportSumVAT7MOPOEvent
    {
        public string a_pStr;

        public _DMotorXEvents_EventDBImportSumVAT7MOPOEvent(string a_pStr)
        {
            this.a_pStr = a_pStr;
        }
    }
}
