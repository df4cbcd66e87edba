using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace Paka
{
	/// <summary>
	/// Client of the GUS (REGON) company register. The service address is the GUSUrl setting of
	/// the program's .config; the service answers GET {GUSUrl}?nip=... with the company's XML
	/// (root/prefix ...), 404 when the NIP is unknown and 401/403 when the login is refused.
	/// </summary>
	public class Services
	{
		public string GetGUSData(string nip)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["GUSUrl"] + "?nip=" + Uri.EscapeDataString(nip));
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
