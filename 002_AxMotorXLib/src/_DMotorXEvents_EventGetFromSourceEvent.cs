namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventGetFromSource: a data source request. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventGetFromSourceEvent
    {
        public string a_s1;
        public string a_s2;
        public string a_s3;
        public string a_s4;

        public _DMotorXEvents_EventGetFromSourceEvent(string a_s1, string a_s2, string a_s3, string a_s4)
        {
            this.a_s1 = a_s1;
            this.a_s2 = a_s2;
            this.a_s3 = a_s3;
            this.a_s4 = a_s4;
        }
    }
}
