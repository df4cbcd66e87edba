// Stand-in for the MotorX form engine (motorx.ocx, an ActiveX form renderer), written from its
// callers (shared/notes/motorx.md §4). It reads plain XML form scripts:
//   <script name version> <page name/>* <action label exvar|import [var] [fill="field .."]/>*
//     <decl name> <var name type="text|money|int" [page] [input=label shown] [value] [exvar] [import="a1|a2|.."] [calc]/>* </decl>+
//   (an import part {name} is the value of field name)
//     <export> <var name type ref|calc|value/>* </export> </script>
// asks the host for the exvar/import fields through the event sink (the answer comes back by
// SetEventResult), computes calc fields with DataTable.Compute and shows the fields as labelled
// text boxes. It needs no window handle: printing writes the filled form to a file.
namespace MotorX
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using System.Xml;

	public class Silnik : UserControl, MotorXLib._DMotorX
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static int wydruki;

		MotorXLib._DMotorXEvents zdarzenia;
		XmlDocument skrypt;
		string sciezka = "", kreator = "", wynik = "";
		List<XmlElement> pola = new List<XmlElement>();
		Dictionary<string, string> wartosci = new Dictionary<string, string>();
		Dictionary<string, string> typy = new Dictionary<string, string>();
		Dictionary<string, TextBox> edycje = new Dictionary<string, TextBox>();
		HashSet<string> wpisane = new HashSet<string>();
		List<string> strony = new List<string>();
		int strona, flagi;
		bool aktywne = true, stronyTylkoDoOdczytu, odswiezanie;
		Panel panelKreatora;
		Label lblStrona;
		Button btnDalej;

		public Silnik(MotorXLib._DMotorXEvents zdarzenia)
		{
			this.zdarzenia = zdarzenia;
		}

		public int InitByFile(string a_sPath, string a_sPass, string a_sWizard, string a_sImgDir, string a_s5)
		{
			if (!string.IsNullOrEmpty(a_sWizard)) kreator = a_sWizard;
			sciezka = a_sPath.Replace('\\', '/');
			XmlDocument doc = new XmlDocument();
			try { doc.Load(sciezka); }
			catch (Exception ex) { doc = null; Blad("MotorX: nie można odczytać skryptu: " + ex.Message); }
			if (doc == null || doc.DocumentElement.Name != "script")
			{
				if (doc != null) Blad("MotorX: nieznany format pliku skryptu");
				return 0;
			}
			skrypt = doc;
			pola.Clear();
			typy.Clear();
			foreach (XmlElement pole in skrypt.SelectNodes("script/decl/var"))
			{
				pola.Add(pole);
				typy[pole.GetAttribute("name")] = pole.GetAttribute("type");
			}
			strony.Clear();
			foreach (XmlElement s in skrypt.SelectNodes("script/page")) strony.Add(s.GetAttribute("name"));
			if (strony.Count == 0) strony.AddRange(new string[] { "Start", "End" });
			Buduj();
			Reset();
			return 1;
		}

		/// <summary>
		/// A blank document on the first page (the last one when the script has no pages), filled
		/// from the host.
		/// </summary>
		public void Reset()
		{
			if (skrypt == null) return;
			wartosci.Clear();
			wpisane.Clear();
			foreach (XmlElement pole in pola) wartosci[pole.GetAttribute("name")] = pole.GetAttribute("value");
			strona = skrypt.SelectSingleNode("script/page") == null ? strony.Count - 1 : 0;
			Wypelnij(strony[0]);
		}

		public void GoNextWizardPage()
		{
			if (skrypt == null || strona >= strony.Count - 1) return;
			strona++;
			Wypelnij(strony[strona]);
		}

		/// <summary>
		/// Asks the host for the exvar/import fields of a page (fields with no page belong to the
		/// first), in script order, then recomputes.
		/// </summary>
		void Wypelnij(string nazwaStrony)
		{
			foreach (XmlElement pole in pola)
			{
				string s = pole.GetAttribute("page");
				if (s == "" ? nazwaStrony == strony[0] : s == nazwaStrony) Pobierz(pole);
			}
			Przelicz();
			Odswiez();
		}

		/// <summary>Asks the host for the field; an empty answer keeps what the user typed there.</summary>
		void Pobierz(XmlElement pole)
		{
			string nazwa = pole.GetAttribute("name");
			string odp = pole.HasAttribute("exvar") ? Zapytaj(pole.GetAttribute("exvar")) : pole.HasAttribute("import") ? Importuj(pole.GetAttribute("import")) : null;
			if (odp != null && (odp != "" || !wpisane.Contains(nazwa))) Ustaw(nazwa, odp);
		}

		string Zapytaj(string token)
		{
			wynik = "";
			zdarzenia.EventGetExVar(token);
			return wynik ?? "";
		}

		string Importuj(string zapytanie)
		{
			string[] a = new string[10];
			string[] czesci = Regex.Replace(zapytanie, @"\{(\w+)\}", m => wartosci.ContainsKey(m.Groups[1].Value) ? wartosci[m.Groups[1].Value] : m.Value).Split('|');
			for (int i = 0; i < 10; i++) a[i] = i < czesci.Length ? czesci[i] : "";
			wynik = "";
			zdarzenia.EventImport(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9]);
			return wynik ?? "";
		}

		void Blad(string komunikat)
		{
			wynik = "";
			zdarzenia.EventErrorInfo(komunikat, sciezka, "", "", "", "", "", "");
		}

		void Ustaw(string nazwa, string wartosc)
		{
			if (wartosci[nazwa] == wartosc) return;
			wartosci[nazwa] = wartosc;
			flagi |= 1;
		}

		void Przelicz()
		{
			foreach (XmlElement pole in pola)
				if (pole.HasAttribute("calc"))
					wartosci[pole.GetAttribute("name")] = Oblicz(pole.GetAttribute("calc"), pole.GetAttribute("type"));
		}

		/// <summary>
		/// Puts the fields' values into the expression (numbers invariant, text quoted) and lets
		/// DataTable.Compute evaluate it.
		/// </summary>
		string Oblicz(string wyrazenie, string typ)
		{
			string w = Regex.Replace(wyrazenie, @"'[^']*'|[A-Za-z_]\w*", m => !wartosci.ContainsKey(m.Value) ? m.Value
				: typy[m.Value] == "text" ? "'" + wartosci[m.Value].Replace("'", "''") + "'" : "(" + Liczba(wartosci[m.Value]).ToString(Inv) + ")");
			try { return Format(Convert.ToString(new DataTable().Compute(w, null), Inv), typ); }
			catch (Exception ex) { Blad("MotorX: błąd wyrażenia " + wyrazenie + ": " + ex.Message); return ""; }
		}

		static decimal Liczba(string v)
		{
			decimal d;
			return decimal.TryParse(v.Replace(" ", "").Replace(',', '.'), NumberStyles.Number, Inv, out d) ? d : 0;
		}

		static string Format(string v, string typ)
		{
			if (typ == "money") return Liczba(v).ToString("0.00", Inv);
			if (typ == "int") return decimal.Round(Liczba(v)).ToString("0", Inv);
			return v;
		}

		string Nazwa()
		{
			return kreator != "" ? kreator : skrypt.DocumentElement.GetAttribute("name");
		}

		public string GetUserData()
		{
			StringBuilder sb = new StringBuilder();
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				w.WriteStartElement("rozl");
				w.WriteAttributeString("name", skrypt == null ? "" : Nazwa());
				w.WriteStartElement("wizpgqueue");
				for (int i = 0; skrypt != null && i <= strona; i++)
				{
					w.WriteStartElement("pgref");
					w.WriteAttributeString("name", strony[i]);
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteStartElement("rozldecldata");
				if (skrypt != null)
					foreach (XmlElement decl in skrypt.SelectNodes("script/decl"))
					{
						w.WriteStartElement("decldata");
						w.WriteAttributeString("name", decl.GetAttribute("name"));
						foreach (XmlElement pole in decl.SelectNodes("var"))
							Zmienna(w, pole.GetAttribute("name"), pole.GetAttribute("type"), wartosci[pole.GetAttribute("name")]);
						w.WriteEndElement();
					}
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return sb.ToString();
		}

		static void Zmienna(XmlWriter w, string nazwa, string typ, string wartosc)
		{
			w.WriteStartElement("var");
			w.WriteAttributeString("name", nazwa);
			w.WriteAttributeString("type", typ);
			w.WriteString(Format(wartosc, typ));
			w.WriteEndElement();
		}

		public string GetExport()
		{
			StringBuilder sb = new StringBuilder();
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				w.WriteStartElement("Export");
				if (skrypt != null)
					foreach (XmlElement v in skrypt.SelectNodes("script/export/var"))
						Zmienna(w, v.GetAttribute("name"), v.GetAttribute("type"), v.HasAttribute("ref") ? wartosci[v.GetAttribute("ref")]
							: v.HasAttribute("calc") ? Oblicz(v.GetAttribute("calc"), v.GetAttribute("type")) : v.GetAttribute("value"));
				w.WriteEndElement();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Takes back what GetUserData gave, into the loaded script; the host is asked again only for
		/// the fields from UPO_Start to UPO_End (the UPO of the stored return is not user data).
		/// </summary>
		public int OpenUserData(string a_sData)
		{
			XmlDocument doc = new XmlDocument();
			try { doc.LoadXml(a_sData); }
			catch (XmlException) { doc = null; }
			if (skrypt == null || doc == null || doc.DocumentElement.Name != "rozl")
			{
				Blad("MotorX: data not compatible with current engine");
				return 0;
			}
			foreach (XmlElement v in doc.SelectNodes("rozl/rozldecldata/decldata/var"))
				if (wartosci.ContainsKey(v.GetAttribute("name"))) wartosci[v.GetAttribute("name")] = v.InnerText;
			bool upo = false;
			foreach (XmlElement pole in pola)
			{
				if (pole.GetAttribute("exvar") == "UPO_Start") upo = true;
				if (upo) Pobierz(pole);
				if (pole.GetAttribute("exvar") == "UPO_End") upo = false;
			}
			int n = doc.SelectNodes("rozl/wizpgqueue/pgref").Count;
			if (n > 0) strona = Math.Min(n, strony.Count) - 1;
			Przelicz();
			Odswiez();
			return 1;
		}

		public int SaveUserData()
		{
			if (skrypt == null) return 0;
			Przelicz();
			return 1;
		}

		public void SetEventResult(string a_sResult) { wynik = a_sResult; }

		public int IsModified(int a_iMask) { return flagi & a_iMask; }

		public void SetModified(int a_iMask, int a_iValue) { flagi = (flagi & ~a_iMask) | (a_iValue & a_iMask); }

		public void SelectWizard(string a_sName) { kreator = a_sName ?? ""; }

		public void SetActiveForms(bool a_bActive) { aktywne = a_bActive; Odswiez(); }

		public void SetWizardPagesReadOnly(bool a_bReadOnly) { stronyTylkoDoOdczytu = a_bReadOnly; Odswiez(); }

		// One view for the wizard and the forms: there are no tabs to hide or switch.
		public void HideTabs(int a_iHide) { }
		public void SwitchToTab(int a_iTab) { }

		public void HideWizardList(int a_iHide) { if (panelKreatora != null) panelKreatora.Visible = a_iHide == 0; }

		// Errors always go to EventErrorInfo; printing never shows a dialog, so autoprint changes nothing.
		public void InterceptErrors(int a_iIntercept) { }
		public void SetAutoPrint(bool a_bAuto) { }

		public void Print() { PrintEx(2, "", ""); }

		/// <summary>
		/// Writes the filled form as text to MOTORX_PRINT_DIR (the temp folder when not set);
		/// 0 when no script is loaded.
		/// </summary>
		public int PrintEx(int a_iDlgNo, string a_sHeader, string a_sFooter)
		{
			if (skrypt == null) return 0;
			string katalog = Environment.GetEnvironmentVariable("MOTORX_PRINT_DIR");
			if (string.IsNullOrEmpty(katalog)) katalog = Path.GetTempPath();
			StringBuilder sb = new StringBuilder(a_sHeader + Environment.NewLine + Nazwa() + Environment.NewLine);
			foreach (XmlElement pole in pola)
				if (pole.HasAttribute("input"))
					sb.AppendLine(pole.GetAttribute("input") + ": " + Format(wartosci[pole.GetAttribute("name")], pole.GetAttribute("type")));
			sb.AppendLine(a_sFooter);
			Directory.CreateDirectory(katalog);
			File.WriteAllText(Path.Combine(katalog, string.Format("{0}_{1:yyyyMMdd_HHmmss}_{2}.txt", Nazwa(), DateTime.Now, ++wydruki)), sb.ToString(), Encoding.UTF8);
			return 1;
		}

		public string GetMotorVersion()
		{
			return ((AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(typeof(Silnik).Assembly, typeof(AssemblyFileVersionAttribute))).Version;
		}

		public string GetScriptVersion() { return skrypt == null ? "" : skrypt.DocumentElement.GetAttribute("version"); }

		/// <summary>
		/// The view: the script's action buttons, a text box per field labelled by its input
		/// attribute (fields without one are not shown), and the wizard bar with the page and "Dalej".
		/// </summary>
		void Buduj()
		{
			SuspendLayout();
			while (Controls.Count > 0) Controls[0].Dispose();
			edycje.Clear();
			Panel panelPol = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
			int y = 8;
			foreach (XmlElement pole in pola)
			{
				string nazwa = pole.GetAttribute("name");
				if (!pole.HasAttribute("input")) continue;
				panelPol.Controls.Add(new Label { Text = pole.GetAttribute("input"), Location = new Point(8, y + 3), Size = new Size(260, 20) });
				TextBox tb = new TextBox { Tag = nazwa, Location = new Point(272, y), Size = new Size(220, 20) };
				tb.TextChanged += new EventHandler(Pole_TextChanged);
				panelPol.Controls.Add(tb);
				edycje[nazwa] = tb;
				y += 26;
			}
			FlowLayoutPanel panelAkcji = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			foreach (XmlElement akcja in skrypt.SelectNodes("script/action"))
			{
				Button b = new Button { Text = akcja.GetAttribute("label"), Tag = akcja, AutoSize = true };
				b.Click += new EventHandler(Akcja_Click);
				panelAkcji.Controls.Add(b);
			}
			panelKreatora = new Panel { Dock = DockStyle.Bottom, Height = 32 };
			lblStrona = new Label { Location = new Point(8, 8), Size = new Size(260, 20) };
			btnDalej = new Button { Text = "Dalej >", Location = new Point(272, 4) };
			btnDalej.Click += delegate { GoNextWizardPage(); };
			panelKreatora.Controls.Add(lblStrona);
			panelKreatora.Controls.Add(btnDalej);
			Controls.Add(panelPol);
			Controls.Add(panelAkcji);
			Controls.Add(panelKreatora);
			ResumeLayout();
		}

		void Odswiez()
		{
			if (skrypt == null || btnDalej == null) return;
			odswiezanie = true;
			foreach (XmlElement pole in pola)
			{
				TextBox tb;
				if (!edycje.TryGetValue(pole.GetAttribute("name"), out tb)) continue;
				if (tb.Text != wartosci[(string)tb.Tag]) tb.Text = wartosci[(string)tb.Tag];
				tb.ReadOnly = !aktywne || pole.HasAttribute("calc");
			}
			odswiezanie = false;
			lblStrona.Text = strony[strona];
			btnDalej.Enabled = !stronyTylkoDoOdczytu && strona < strony.Count - 1;
		}

		void Pole_TextChanged(object sender, EventArgs e)
		{
			if (odswiezanie) return;
			TextBox tb = (TextBox)sender;
			wpisane.Add((string)tb.Tag);
			Ustaw((string)tb.Tag, tb.Text);
			Przelicz();
			Odswiez();
		}

		/// <summary>
		/// An action asks the host (usually a picker), stores the answer in its var if it names one,
		/// and asks again for the fields its fill lists (space-separated names).
		/// </summary>
		void Akcja_Click(object sender, EventArgs e)
		{
			XmlElement akcja = (XmlElement)((Button)sender).Tag;
			string odp = akcja.HasAttribute("exvar") ? Zapytaj(akcja.GetAttribute("exvar")) : Importuj(akcja.GetAttribute("import"));
			if (akcja.HasAttribute("var")) Ustaw(akcja.GetAttribute("var"), odp);
			string fill = " " + akcja.GetAttribute("fill") + " ";
			foreach (XmlElement pole in pola)
				if (fill.Contains(" " + pole.GetAttribute("name") + " ")) Pobierz(pole);
			Przelicz();
			Odswiez();
		}
	}
}
