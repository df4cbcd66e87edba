/*
 * Carries the ten string values of one EventImport call to its handlers. The fields are public, so
 * a handler can read or overwrite any of them. The constructor copies its arguments in order
 * without checks, so a null stays null.
 */
namespace AxMotorXLib
{

    /// <summary>
    /// Arguments of EventImport: an import request; the handler answers with SetEventResult. The fields are writable.
    /// </summary>
    public class _DMotorXEvents_EventImportEvent
    {
        public string a_s1;
        public string a_s2;
        public string a_s3;
        public string a_s4;
        public string a_s5;
        public string a_s6;
        public string a_s7;
        public string a_s8;
        public string a_s9;
        public string a_s10;

        public _DMotorXEvents_EventImportEvent(string a_s1, string a_s2, string a_s3, string a_s4, string a_s5, string a_s6, string a_s7, string a_s8, string a_s9, string a_s10)
        {
            this.a_s1 = a_s1;
            this.a_s2 = a_s2;
            this.a_s3 = a_s3;
            this.a_s4 = a_s4;
            this.a_s5 = a_s5;
            this.a_s6 = a_s6;
            this.a_s7 = a_s7;
            this.a_s8 = a_s8;
            this.a_s9 = a_s9;
            this.a_s10 = a_s10;
        }
    }
}
