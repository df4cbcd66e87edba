// Stand-in for the Ministry of Finance's e-Deklaracje gateway (bramka e-Deklaracje, service
// /uslugi/dokumenty), as JupiterPro's EDeklaracjaWizz calls it: SOAP 1.2 requests sendDocument
// (a signed declaration), sendUnsignDocument (one carrying podp:DaneAutoryzujace) and requestUPO
// (a reference number), answered with ns:refId, ns:status, ns:statusOpis and ns:upo.
// A document that is not Base64 of XML, a signature that xmlsec1 does not verify or an unsigned
// document without authorizing data is refused (HTTP 500 with a SOAP fault). An accepted one is
// kept in the data folder under its reference number; requestUPO answers 200 with the UPO built
// from it, or 300 for an unknown number.
// Usage: EDeklaracjeGateway <port> <data folder>
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace EDeklaracjeGateway
{
	static class Program
	{
		const string Ns = "http://e-deklaracje.mf.gov.pl/";
		static string katalog;

		static void Main(string[] args)
		{
			katalog = args.Length > 1 ? args[1] : "data";
			Directory.CreateDirectory(katalog);
			HttpListener http = new HttpListener();
			http.Prefixes.Add("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8092") + "/");
			http.Start();
			Console.WriteLine("e-Deklaracje gateway stand-in on " + string.Join(" ", http.Prefixes));
			while (true)
			{
				HttpListenerContext k = http.GetContext();
				string operacja = "?";
				try
				{
					XmlDocument zadanie = Wczytaj(k.Request.InputStream);
					XmlElement tresc = (XmlElement)zadanie.SelectSingleNode("//*[local-name()='Body']/*");
					operacja = tresc.LocalName;
					string dokument = tresc.SelectSingleNode("*[local-name()='document']").InnerText.Trim();
					Odpowiedz(k, 200, operacja == "requestUPO" ? Upo(dokument) : Przyjmij(operacja, dokument));
				}
				catch (Exception ex)
				{
					Odpowiedz(k, 500, "<soap:Fault><soap:Code><soap:Value>soap:Sender</soap:Value></soap:Code><soap:Reason><soap:Text xml:lang=\"pl\">"
						+ SecurityElement(ex.Message) + "</soap:Text></soap:Reason></soap:Fault>");
				}
				Console.WriteLine(DateTime.Now.ToString("s") + " " + operacja + " " + k.Response.StatusCode);
			}
		}

		static XmlDocument Wczytaj(Stream s)
		{
			XmlDocument doc = new XmlDocument { XmlResolver = null };
			doc.Load(XmlReader.Create(s, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
			return doc;
		}

		static string Przyjmij(string operacja, string base64)
		{
			byte[] dane;
			XmlDocument doc;
			try
			{
				dane = Convert.FromBase64String(base64);
				doc = Wczytaj(new MemoryStream(dane));
			}
			catch (Exception)
			{
				throw new Exception("Złożony dokument nie jest dokumentem w formacie XML");
			}
			string refId = Guid.NewGuid().ToString("N");
			string plik = Path.Combine(katalog, refId + ".xml");
			File.WriteAllBytes(plik, dane);
			if (operacja == "sendDocument" && !Weryfikuj(plik))
			{
				File.Delete(plik);
				throw new Exception("Dokument z niepoprawnym podpisem");
			}
			if (operacja == "sendUnsignDocument" && doc.SelectSingleNode("/*/*[local-name()='DaneAutoryzujace']") == null)
			{
				File.Delete(plik);
				throw new Exception("Dokument bez podpisu nie zawiera danych autoryzujących");
			}
			return Status(operacja, 100, "Rozpoczęto przetwarzanie dokumentu", "<ns:refId>" + refId + "</ns:refId>");
		}

		/// <summary>The enveloped signature checked by xmlsec1 against the certificate it carries.</summary>
		static bool Weryfikuj(string plik)
		{
			// The --insecure flag makes xmlsec1 check the signature against the certificate it
			// carries without validating that certificate, so a self-signed one passes. The real
			// gateway also checks the signer's certificate.
			Process p = Process.Start(new ProcessStartInfo("xmlsec1", new[] { "--verify", "--insecure", plik }) { RedirectStandardError = true, RedirectStandardOutput = true });
			p.StandardError.ReadToEnd();
			p.WaitForExit();
			return p.ExitCode == 0;
		}

		static string Upo(string refId)
		{
			string plik = Path.Combine(katalog, Path.GetFileName(refId) + ".xml");
			if (refId == "" || !File.Exists(plik))
				return Status("requestUPO", 300, "Brak dokumentu", "");
			byte[] dane = File.ReadAllBytes(plik);
			XmlElement deklaracja = Wczytaj(new MemoryStream(dane)).DocumentElement;
			XmlElement naglowek = (XmlElement)deklaracja.SelectSingleNode("*[local-name()='Naglowek']");
			StringBuilder sb = new StringBuilder();
			// The UPO built here carries no signature, whereas the real gateway returns a signed
			// UPO.
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				string p = "http://e-deklaracje.mf.gov.pl/Repozytorium/Definicje/Potwierdzenie/";
				w.WriteStartElement("Potwierdzenie", p);
				w.WriteElementString("NazwaPodmiotuPrzyjmujacego", p, "Ministerstwo Finansów");
				w.WriteElementString("NumerReferencyjny", p, refId);
				w.WriteElementString("SkrotDokumentu", p, Convert.ToHexString(SHA1.HashData(dane)));
				w.WriteElementString("NazwaStrukturyLogicznej", p, deklaracja.NamespaceURI);
				XmlNode kod = naglowek?.SelectSingleNode("*[local-name()='KodFormularza']");
				w.WriteStartElement("KodFormularza", p);
				w.WriteAttributeString("kodSystemowy", kod?.Attributes["kodSystemowy"]?.Value ?? "");
				w.WriteString(kod?.InnerText ?? "");
				w.WriteEndElement();
				w.WriteElementString("DataWplyniecia", p, File.GetCreationTime(plik).ToString("s"));
				w.WriteElementString("KodUrzedu", p, naglowek?.SelectSingleNode("*[local-name()='KodUrzedu']")?.InnerText ?? "");
				w.WriteElementString("StempelCzasu", p, DateTime.Now.ToString("s"));
				w.WriteEndElement();
			}
			return Status("requestUPO", 200, "Przetwarzanie dokumentu zakończone poprawnie, pobierz UPO", "<ns:upo>" + SecurityElement(sb.ToString()) + "</ns:upo>");
		}

		static string Status(string operacja, int status, string opis, string dodatek)
		{
			return "<ns:" + operacja + "Response xmlns:ns=\"" + Ns + "\">" + dodatek + "<ns:status>" + status + "</ns:status><ns:statusOpis>"
				+ opis + "</ns:statusOpis></ns:" + operacja + "Response>";
		}

		static string SecurityElement(string s)
		{
			return System.Security.SecurityElement.Escape(s);
		}

		static void Odpowiedz(HttpListenerContext k, int kod, string tresc)
		{
			byte[] b = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Body>"
				+ tresc + "</soap:Body></soap:Envelope>");
			k.Response.StatusCode = kod;
			k.Response.ContentType = "application/soap+xml; charset=utf-8";
			k.Response.ContentLength64 = b.Length;
			k.Response.OutputStream.Write(b, 0, b.Length);
			k.Response.Close();
		}
	}
}
