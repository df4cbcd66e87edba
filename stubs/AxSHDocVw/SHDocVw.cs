// Stand-in for SHDocVw, the type library of Internet Explorer's WebBrowser control: the interface of
// the browser that AxSHDocVw.AxWebBrowser wraps, with the members the program calls.
namespace SHDocVw
{
    public interface IWebBrowser2
    {
        object Document { get; }
        bool Silent { get; set; }
        void Navigate(string URL);
    }
}
