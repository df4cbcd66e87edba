using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace Paka
{
	/// <summary>
	/// Client of the GUS (REGON) company register. The service address is the GUSUrl setting of
	/// the program's .config. The client logs in with POST {GUSUrl}/Zaloguj (body: the GUSKey setting),
	/// which answers a session id, then asks GET {GUSUrl}/DaneSzukaj?nip=... carrying the id in the
	/// "sid" header; the service answers the company's XML (root/prefix ...), 404 when the NIP is
	/// unknown and 401/403 when the login is refused.
	/// </summary>
	public class Services
	{
		public string GetGUSData(string nip)
		{
			try
			{
				string url = ConfigurationManager.AppSettings["GUSUrl"];
				string sid = new WebClient().UploadString(url + "/Zaloguj", ConfigurationManager.AppSettings["GUSKey"]);
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "/DaneSzukaj?nip=" + Uri.EscapeDataString(nip ?? ""));
				request.Headers["sid"] = sid;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
			catch (WebException ex)
			{
				HttpWebResponse response = ex.Response as HttpWebResponse;
				if (response != null && response.StatusCode == HttpStatusCode.NotFound)
					return "Nie znaleziono danych";
				if (response != null && (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden))
					return "Błąd logowania";
				return "Nie udało się pobrać danych z serwisu";
			}
		}
	}
}
