using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace Paka
{
	/// <summary>
	/// Returns collected for one combined (bulk) declaration.
	/// </summary>
	public class RCollection
	{
		public enum CollectionType { sequence, bulk }

		private ArrayList rozliczenia = new ArrayList();

		public RCollection(CollectionType typ)
		{
		}

		public void Add(Rozliczenie r)
		{
			rozliczenia.Add(r);
		}

		public int Count
		{
			get { return rozliczenia.Count; }
		}

		/// <summary>
		/// The engine data of the combined declaration: the first collected return's data, each
		/// amount summed over all collected returns. "" when none has data.
		/// </summary>
		public string GetBulkMotorData(string nazwaSkryptu)
		{
			XmlDocument suma = null;
			foreach (Rozliczenie r in rozliczenia)
			{
				if (r.Dane == null)
					continue;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(r.Dane);
				if (suma == null)
				{
					suma = doc;
					continue;
				}
				foreach (XmlElement v in suma.SelectNodes("rozl/rozldecldata/decldata/var[@type='money']"))
				{
					XmlNode d = doc.SelectSingleNode("rozl/rozldecldata/decldata/var[@name='" + v.GetAttribute("name") + "']");
					decimal a, b;
					if (d != null && Decimal.TryParse(d.InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out b))
					{
						Decimal.TryParse(v.InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out a);
						v.InnerText = (a + b).ToString("0.00", CultureInfo.InvariantCulture);
					}
				}
			}
			return suma == null ? "" : suma.OuterXml;
		}
	}
}
