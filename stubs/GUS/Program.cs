// Stand-in for the GUS (REGON) company register that Paka.Services.GetGUSData asks for a company's data.
// POST <base>/Zaloguj with a user key in the body answers a session id (401 for a key firmy.xml lacks);
// GET <base>/DaneSzukaj?nip=<NIP> carrying that id in the "sid" header answers the company's <root> element
// from firmy.xml (404 when the NIP is unknown, 401 without a session it gave).
// Usage: GUSStandIn [port] (default JUPITER_GUS_PORT or 8091) [data file] (default firmy.xml beside it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("JUPITER_GUS_PORT") ?? "8091";
XElement dane = XElement.Load(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "firmy.xml"));
HashSet<string> sesje = new HashSet<string>();
string Cyfry(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

HttpListener http = new HttpListener();
http.Prefixes.Add("http://127.0.0.1:" + port + "/");
http.Start();
Console.WriteLine("GUS stand-in on 127.0.0.1:" + port);
while (true)
{
    HttpListenerContext ctx = http.GetContext();
    HttpListenerRequest req = ctx.Request;
    int status = 200;
    string odp = "";
    string metoda = req.Url.Segments.Last();
    if (metoda == "Zaloguj" && req.HttpMethod == "POST")
    {
        string klucz = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd().Trim();
        if (dane.Elements("klucz").Any(k => k.Value == klucz))
            sesje.Add(odp = Guid.NewGuid().ToString("N"));
        else
            status = 401;
    }
    else if (metoda == "DaneSzukaj")
    {
        string nip = Cyfry(req.QueryString["nip"]);
        XElement firma = dane.Elements("root").FirstOrDefault(f => Cyfry((string)f.Element("nip")) == nip);
        if (!sesje.Contains(req.Headers["sid"] ?? ""))
            status = 401;
        else if (firma == null)
            status = 404;
        else
            odp = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + firma;
    }
    else
        status = 400;
    Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + status);
    byte[] b = Encoding.UTF8.GetBytes(odp);
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = status == 200 && odp.StartsWith("<") ? "text/xml; charset=utf-8" : "text/plain; charset=utf-8";
    ctx.Response.OutputStream.Write(b, 0, b.Length);
    ctx.Response.Close();
}
