using System;
using System.Collections;
using System.Data.SqlClient;
using System.Xml;

namespace Paka
{
	/// <summary>
	/// One return with the e-declarations stored for it in tEDEKLARACJE: the UPO values read from
	/// the stored receipts and the e-declarations as the Edeklaracje element of a return file.
	/// </summary>
	public class Rozliczenie
	{
		private string id_rozliczenia;
		private bool gotowe = false;
		private string dane = null;
		private ArrayList edeklaracje = new ArrayList();
		private static readonly string[] kolumny = { "sId_edekl", "cTrybRoboczy", "sStatusElfina", "dtUtworzenia", "tDeklaracjaUtworzona",
			"tDeklaracjaWysylka", "sNazwa", "dtModyfikacji", "sNumerReferencyjny", "iStatusNumer", "sStatusOpis", "tTrescUPO" };

		/// <summary>
		/// Loads the return and its e-declarations over the open connection; a return that is not
		/// found leaves the object not ready.
		/// </summary>
		public Rozliczenie(string idRozliczenia, SqlConnection conn)
		{
			id_rozliczenia = idRozliczenia;
			if (conn == null)
				return;
			SqlDataReader dr = null;
			try
			{
				SqlCommand cmd = new SqlCommand("SELECT tDane FROM tRozliczenia WHERE id=@id", conn);
				cmd.Parameters.AddWithValue("@id", Convert.ToInt32(idRozliczenia));
				object o = cmd.ExecuteScalar();
				gotowe = o != null;
				dane = o as string;
				cmd = new SqlCommand("SELECT " + String.Join(",", kolumny) + " FROM tEDEKLARACJE WHERE id_rozliczenia=@id ORDER BY id", conn);
				cmd.Parameters.AddWithValue("@id", Convert.ToInt32(idRozliczenia));
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					Hashtable e = new Hashtable();
					for (int i = 0; i < kolumny.Length; i++)
					{
						if (dr.IsDBNull(i))
							e[kolumny[i]] = "";
						else if (dr.GetValue(i) is DateTime)
							e[kolumny[i]] = dr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss");
						else
							e[kolumny[i]] = Convert.ToString(dr.GetValue(i)).Trim();
					}
					edeklaracje.Add(e);
				}
			}
			catch (SqlException ex)
			{
				gotowe = false;
				DBAccess.Wspolne.HandleException(ex);
			}
			finally
			{
				if (dr != null && !dr.IsClosed)
					dr.Close();
			}
		}

		/// <summary>
		/// The engine data of the return (tRozliczenia.tDane); null when there is none.
		/// </summary>
		public string Dane
		{
			get { return dane; }
		}

		public bool IsReady()
		{
			return gotowe;
		}

		/// <summary>
		/// The value of the element named pole in the stored UPO of the e-declaration with that code
		/// or name; null takes the first e-declaration that has a UPO. "" when there is none.
		/// </summary>
		public string GetUpoVal(string edeklaracja, string pole)
		{
			foreach (Hashtable e in edeklaracje)
			{
				if ((string)e["tTrescUPO"] == "")
					continue;
				if (edeklaracja != null && (string)e["sId_edekl"] != edeklaracja && (string)e["sNazwa"] != edeklaracja)
					continue;
				XmlDocument upo = new XmlDocument();
				upo.XmlResolver = null;
				upo.LoadXml((string)e["tTrescUPO"]);
				XmlNode n = upo.SelectSingleNode("//*[local-name()='" + pole + "']");
				return n != null ? n.InnerText : "";
			}
			return "";
		}

		/// <summary>
		/// The stored e-declarations as the Edeklaracje element of a return file (read back by
		/// OknoMotoru.ZapiszEdeklaracje); never null.
		/// </summary>
		public XmlElement XmlSaveElement
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("Edeklaracje");
				foreach (Hashtable e in edeklaracje)
				{
					bool robocza = (string)e["cTrybRoboczy"] == "t";
					XmlElement ed = doc.CreateElement("Edeklaracja");
					ed.SetAttribute("kod", Kod(e));
					ed.SetAttribute("tryb", robocza ? "roboczy" : "testowy");
					Dodaj(ed, "StatusElfina", e["sStatusElfina"]);
					Dodaj(ed, "DataUtworzenia", e["dtUtworzenia"]);
					Dodaj(ed, "Dane", e["tDeklaracjaUtworzona"]);
					Dodaj(ed, "DaneDoWysylki", e["tDeklaracjaWysylka"]);
					XmlElement wysylka = Dodaj(Dodaj(ed, "Wysylki", null), robocza ? "Robocza" : "Testowa", null);
					Dodaj(wysylka, "DataWysyłki", e["dtModyfikacji"]);
					Dodaj(wysylka, "NumerReferencyjny", e["sNumerReferencyjny"]);
					Dodaj(wysylka, "UPO", e["tTrescUPO"]);
					Dodaj(wysylka, "StatusNumer", e["iStatusNumer"]);
					Dodaj(wysylka, "StatusOpis", e["sStatusOpis"]);
					root.AppendChild(ed);
				}
				return root;
			}
		}

		/// <summary>
		/// The name of the decldata the e-declaration was made from, which the import reads back as
		/// kod: an annual return's part is named by EDeklaracjaWizz.NazwaCzesci; an e-declaration with
		/// no name comes from the return's one form.
		/// </summary>
		private string Kod(Hashtable e)
		{
			if ((string)e["sId_edekl"] != "" || dane == null)
				return (string)e["sId_edekl"];
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(dane);
			foreach (XmlElement d in doc.SelectNodes("rozl/rozldecldata/decldata[var/@name='arkusz_xsl']"))
				if ((string)e["sNazwa"] == "" || (string)e["sNazwa"] == JupiterPro.EDeklaracjaWizz.NazwaCzesci(d))
					return d.GetAttribute("name");
			return "";
		}

		private static XmlElement Dodaj(XmlElement rodzic, string nazwa, object tekst)
		{
			XmlElement el = rodzic.OwnerDocument.CreateElement(nazwa);
			if (tekst != null)
				el.InnerText = (string)tekst;
			rodzic.AppendChild(el);
			return el;
		}
	}
}
