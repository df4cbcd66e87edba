namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventPazia: the text byte; a handler may replace it. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventPaziaEvent
    {
        public sbyte a_pszTxt;

        public _DMotorXEvents_EventPaziaEvent(sbyte a_pszTxt)
        {
            this.a_pszTxt = a_pszTxt;
        }
    }
}
