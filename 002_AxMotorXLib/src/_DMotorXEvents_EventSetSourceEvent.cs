/*
 * Carries the eight string values of one EventSetSource call to handlers as public fields. The
 * constructor copies the arguments in order without checks, so a null argument stays null in its
 * field.
 */
namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventSetSource: a source update. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventSetSourceEvent
    {
        public string a_s1;
        public string a_s2;
        public string a_s3;
        public string a_s4;
        public string a_s5;
        public string a_s6;
        public string a_s7;
        public string a_s8;

        public _DMotorXEvents_EventSetSourceEvent(string a_s1, string a_s2, string a_s3, string a_s4, string a_s5, string a_s6, string a_s7, string a_s8)
        {
            this.a_s1 = a_s1;
            this.a_s2 = a_s2;
            this.a_s3 = a_s3;
            this.a_s4 = a_s4;
            this.a_s5 = a_s5;
            this.a_s6 = a_s6;
            this.a_s7 = a_s7;
            this.a_s8 = a_s8;
        }
    }
}
