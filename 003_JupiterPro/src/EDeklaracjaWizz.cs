/*
 * Takes one e-declaration through a Windows Forms wizard from start to filing. It turns a stored
 * annual return into declaration XML through XSLT, then signs it or adds authorising data. It
 * posts the result to the e-declaration gateway in a SOAP envelope and then fetches the official
 * receipt (UPO). PrepareWizzard must run first: it fills the shared step table and maps the stored
 * status to a step, and SetStep then decides which controls show and which status the form holds.
 * btnAkcja_Click dispatches on that status to one worker method per stage, and each worker reads
 * its input with PobierzDane and records its result in the spEDEKLARACJA procedure through
 * ZapiszDoBazy.
 */
using System;

using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;

using DBAccess;

namespace JupiterPro
{
	public class EDeklaracjaWizz : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblOkres;
		private System.Windows.Forms.Label lblDeklaracja;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnAnuluj;
		private System.Windows.Forms.Button btnAkcja;
		private System.Windows.Forms.Panel pnlHeader;
		private System.Windows.Forms.Label lblInfo;
		/// <summary>
		/// Key of the current row in h_step, such as "4a"; while the status is still "utworzona",
		/// btnAkcja_Click and btnBezPodpisu_Click read it to tell the signing path (2, 3, 3a) from
		/// the authorising path (4, 4a).
		/// </summary>
		private string wizzard_step;
		private System.Windows.Forms.Button btnBezPodpisu;
		private System.Windows.Forms.Label lblPezPodpisu1;
		private System.Windows.Forms.Label lblPezPodpisu2;
		private System.Windows.Forms.TextBox txtKwota;
		private System.Windows.Forms.Button btnPokazXML;
		private System.Windows.Forms.Panel pnlFooter;
		/// <summary>
		/// Static, so the last gateway answer is shared by every instance of the form; each worker
		/// method clears both fields before it starts, and SetStep adds them to the info text only
		/// when send_status is not empty.
		/// </summary>
		private static string send_status = "";
		private static string send_status_opis = "";
		
		/// <summary>
		/// Status text that btnAkcja_Click and btnPokazXML_Click switch on; SetStep overwrites it
		/// with the StatusElfina of the new step, so it follows the wizard's step rather than the
		/// database row.
		/// </summary>
		private string status_edeklaracji;
		/// <summary>
		/// Step table keyed by step id; PrepareWizzard clears it before refilling it, because
		/// Hashtable.Add throws on a key that is already present.
		/// </summary>
		private static Hashtable h_step = new Hashtable();

		private PomocFrm pomoc;
		private string id_rozliczenia;
		/// <summary>
		/// Kept as a string and sent to SQL as an Int; the value "-1" is sent as NULL, and the
		/// transactional ZapiszDoBazy replaces it with the id that the procedure returns.
		/// </summary>
		private string id_edeklaracji;
		private string plik_xslt;
		private string nazwa_edeklaracji;
		private string okres_edeklaracji;
		/// <summary>
		/// Only its year is used, to choose the help file in ShowHelp.
		/// </summary>
		private DateTime data_kontekstowa;
		/// <summary>
		/// "tak" selects the production gateway and any other value the test one; chkTryb and the
		/// "złożona" branch of btnAkcja_Click switch it between "tak" and "nie", and ZapiszDoBazy
		/// stores "tak" as 't' and anything else as NULL.
		/// </summary>
		private string tryb_roboczy;
		/// <summary>
		/// "t" after digital signing and "n" after authorisation; it chooses step 3 over step 2 and
		/// picks the SOAP method for a production resend from step 8.
		/// </summary>
		private string podpis_cyfrowy;
		/// <summary>
		/// Base address for both SOAP calls and the To header of the envelope; PrepareWizzard,
		/// chkTryb_CheckedChanged and btnAkcja_Click keep it in line with tryb_roboczy.
		/// </summary>
		private string url;
		// The gateway addresses are settings of the program's .config (appSettings url_testowy,
		// url_roboczy); these are the defaults.
		private string url_testowy = System.Configuration.ConfigurationManager.AppSettings["url_testowy"] ?? "https://test-bramka.edeklaracje.gov.pl";
		private string url_roboczy = System.Configuration.ConfigurationManager.AppSettings["url_roboczy"] ?? "https://bramka.e-deklaracje.mf.gov.pl";

		private System.Windows.Forms.Button btnValiduj;
		private System.Windows.Forms.CheckBox chkTryb;
		private System.Windows.Forms.Button btnWyslij;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button button1;


		public EDeklaracjaWizz()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Resets the shared gateway status, rebuilds the step table and stores the declaration's
		/// data. It then picks the gateway and the starting step from the stored status, with an
		/// unknown status starting at step 1 and so showing as "nowa".
		/// </summary>
		public void PrepareWizzard(string id_rozl, string id_edekl, string xslt, string nazwa, string okres, string status, string podpis, DateTime dk, string tryb)
		{
			send_status = "";
			send_status_opis = "";

			h_step.Clear();

			// As SetStep reads them, each Step holds its status, the first and second parts of the
			// info text, and captions for btnAkcja, btnBezPodpisu and btnPokazXML; keys ending in
			// "a" are the error variant of a step, and the middle caption is empty on every step
			// where btnBezPodpisu is hidden.
			h_step.Add("1", new Step("nowa", "", "", new String[] {"Utwórz e-deklarację", "", ""}));
			h_step.Add("1a", new Step("nowa", "Wystąpił błąd podczas generowania e-deklaracji. ", "", new String[] {"Utwórz e-deklarację", "", ""}));
			h_step.Add("2", new Step("utworzona", "Utworzono plik e-deklaracji. ", "Aby zobaczyć plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Podpisz cyfrowo", "Autoryzuj", "Pokaż XML"}));
			h_step.Add("3", new Step("utworzona", "Utworzono plik e-deklaracji. ", "Aby zobaczyć plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Podpisz cyfrowo", "", "Pokaż XML"}));
			h_step.Add("3a", new Step("utworzona", "Błąd podpisu. ", "Aby zobaczyć plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Podpisz cyfrowo", "", "Pokaż XML"}));
			h_step.Add("4", new Step("utworzona", "Utworzono plik e-deklaracji. ", "Aby zobaczyć plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Autoryzuj", "Sprawdź jaką wartość należy wpisać", "Pokaż XML"}));
			h_step.Add("4a", new Step("utworzona", "Błąd autoryzacji. ", "Aby zobaczyć plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Autoryzuj", "Sprawdź jaką wartość należy wpisać", "pokaż XML"}));
			h_step.Add("5", new Step("podpisana", "Podpisano plik e-deklaracji. ", "Aby zobaczyć podpisany plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Wyślij podpisaną deklarację", "", "Pokaż dokument"}));
			h_step.Add("5a", new Step("podpisana", "Błąd wysyłki podpisanego pliku e-deklaracji. ", "Aby zobaczyć podpisany plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Wyślij podpisaną deklarację", "", "Pokaż dokument"}));
			h_step.Add("6", new Step("autoryzowana", "Autoryzowano plik e-deklaracji. ", "Aby zobaczyć autoryzowany plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Wyślij autoryzowaną deklarację", "", "Pokaż dokument"}));
			h_step.Add("6a", new Step("autoryzowana", "Błąd wysyłki autoryzowanego pliku  e-deklaracji. ", "Aby zobaczyć autoryzowany plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Wyślij autoryzowaną deklarację", "", "Pokaż dokument"}));
			h_step.Add("7", new Step("przetwarzana", "Wysłano plik  e-deklaracji. ", "Aby zobaczyć plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Pobierz UPO", "", "Pokaż dokument"}));
			h_step.Add("7a", new Step("przetwarzana", "Błąd pobrania UPO wysłanej e-deklaracji. ", "Aby zobaczyć plik e-deklaracji kliknij przycisk poniżej: ", new String[] {"Pobierz UPO", "", "Pokaż dokument"}));
			h_step.Add("8", new Step("złożona", "Dokument złożony. ", "Aby zobaczyć urzędowe potwierdzenie odbioru (UPO) kliknij przycisk poniżej: ", new String[] {"Wyślij w trybie roboczym", "", "Pokaż UPO"}));

			id_rozliczenia = id_rozl;
			id_edeklaracji = id_edekl;
			plik_xslt = xslt;
			nazwa_edeklaracji = nazwa;
			okres_edeklaracji = okres;
			status_edeklaracji = status;
			podpis_cyfrowy = podpis;
			data_kontekstowa = dk;
			tryb_roboczy = tryb;

			// Any value other than "tak", null included, selects the test gateway.
			if (tryb_roboczy == "tak")
				url = url_roboczy;
			else
				url = url_testowy;

			switch(status_edeklaracji)
			{
				case "nowa":
					SetStep("1");
					break;
				case "utworzona":
					// A created declaration reopens on signing step 3 once podpis_cyfrowy is "t";
					// otherwise it opens on step 2, which also offers sending without a signature.
					if (podpis_cyfrowy == "t")
						SetStep("3");
					else
						SetStep("2");
					break;
				case "podpisana":
					SetStep("5");
					break;
				case "autoryzowana":
					SetStep("6");
					break;
				case "przetwarzana":
					SetStep("7");
					break;
				case "złożona":
					SetStep("8");
					break;
				default:
					SetStep("1");
					break;
			}

			lblDeklaracja.Text = nazwa_edeklaracji;
			lblOkres.Text = okres_edeklaracji;
			lblStatus.Text = status_edeklaracji;


		}

		/// <summary>
		/// Makes str_step the current step: it shows or hides the controls for it, copies the
		/// step's status into status_edeklaracji and lblStatus, sets the button captions, and
		/// rebuilds the info text from the time, the first text, any gateway status and the second
		/// text closed by the quoted btnPokazXML caption.
		/// </summary>
		public void SetStep(string str_step)
		{
			wizzard_step = str_step;

			lblInfo.Visible = str_step != "1" ? true : false;
			btnPokazXML.Visible = str_step == "1" || str_step == "1a" ? false : true;
			// On final step 8 the action button, captioned for a production resend, stays visible
			// only while tryb_roboczy is "nie", that is, after a test filing.
			btnAkcja.Visible = str_step == "8" && tryb_roboczy != "nie" ? false : true;

			btnBezPodpisu.Visible = (str_step == "2" || str_step == "4" || str_step == "4a") ? true : false;
			lblPezPodpisu1.Visible = str_step == "2" ? true : false;
			lblPezPodpisu2.Visible = (str_step == "4" || str_step == "4a") ? true : false;
			txtKwota.Visible = (str_step == "4" || str_step == "4a") ? true : false;

			// The test-mode box is visible on steps 5, 5a, 6 and 6a but can only be changed on 5
			// and 6, so after a failed send the mode stays as it was.
			chkTryb.Enabled = (str_step == "5" || str_step == "6") ? true : false;
			chkTryb.Visible = (str_step.StartsWith("5") || str_step.StartsWith("6")) ? true : false;

			// Checked means test mode; when the value actually changes, chkTryb_CheckedChanged
			// runs and sets url to match.
			chkTryb.Checked = (tryb_roboczy == "nie");

			// Info
			// str_step must be one of the keys added in PrepareWizzard; any other key yields null
			// and the next line throws.
			Step so_step = (Step)h_step[str_step];

			// From here status_edeklaracji is the step's own status, so the next click in
			// btnAkcja_Click runs the stage that follows this step.
			this.status_edeklaracji = so_step.StatusElfina;
			this.lblStatus.Text = this.status_edeklaracji;

			this.btnAkcja.Text = so_step.Labels[0];
			this.btnBezPodpisu.Text = so_step.Labels[1];
			this.btnPokazXML.Text = so_step.Labels[2];
			

			string sTresc = this.Now()+"\n"+so_step.Info1;

			// After a failed send, for example, the text holds the time, the error text, the
			// status and description lines, and then the prompt to show the document.
			if (!send_status.Equals(""))
				sTresc += "\nStatus dokumentu: " + send_status + "\n" + send_status_opis + "\n";

			sTresc += so_step.Info2 + "„" + btnPokazXML.Text + "”";

			this.lblInfo.Text = sTresc;


		}

		#region Handlers
		/// <summary>
		/// Runs the stage that follows the current status. Success moves on to the next step and
		/// failure to the "a" variant of the step that failed. The worker methods show their own
		/// errors, so this handler only chooses steps.
		/// </summary>
		private void btnAkcja_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			switch (status_edeklaracji)
			{
 				case "nowa":
					// After creating, the step depends on podpis_cyfrowy in the same way as in
					// PrepareWizzard.
					if (!UtworzEdeklaracje())
						SetStep("1a");
					else if (podpis_cyfrowy == "t")
						SetStep("3");
					else
						SetStep("2");

					break;

 				case "utworzona":

					// While the status is "utworzona", the step tells signing (2, 3, 3a) from
					// authorising (4, 4a); on any other step the click does nothing.
					if (wizzard_step == "2" || wizzard_step == "3" || wizzard_step == "3a")
					{
						if (PodpiszEdeklaracje())
						{
							podpis_cyfrowy = "t";
							SetStep("5");
						}
						else
							SetStep("3a");
					}					
					else if (wizzard_step == "4" || wizzard_step == "4a")
					{
						if (Autoryzuj(this.txtKwota.Text))
						{
							// Remembered so that a later production resend from step 8 goes out as
							// sendUnsignDocument.
							podpis_cyfrowy = "n";
							SetStep("6");
						}
						else
							SetStep("4a");
					}
						
					break;

 				// Signed documents go out as sendDocument and authorised ones as
 				// sendUnsignDocument; both reach step 7 on success.
 				case "podpisana":
					if (WyslijEdeklaracje("sendDocument"))
						SetStep("7");
					else
						SetStep("5a");
					break;

 				case "autoryzowana":
					if (WyslijEdeklaracje("sendUnsignDocument"))
						SetStep("7");
					else
						SetStep("6a");
					break;

 				case "przetwarzana":
					// A UPO reply whose status is not 200 also lands on 7a, and the same button
					// asks again.
					if (PobierzUPO())
						SetStep("8");
					else
						SetStep("7a");
					break;
				case "złożona":
					// Resending a filed test declaration: mode and gateway switch to production
					// before the send, so both the request and its stored record use production,
					// and the SOAP method follows how the declaration was approved; when
					// tryb_roboczy is not "nie" the click does nothing.
					if (this.tryb_roboczy == "nie")
					{
						this.url = url_roboczy;
						this.tryb_roboczy = "tak";
 
						if (this.podpis_cyfrowy == "t")
						{
							if (WyslijEdeklaracje("sendDocument"))
								SetStep("7");
							else
								SetStep("5a");
						}
						else
						{
							if (WyslijEdeklaracje("sendUnsignDocument"))
								SetStep("7");
							else
								SetStep("6a");
						}
					}
					break;
			}

			this.Cursor = Cursors.Default;
		}

		
		
		#endregion

		#region WS Methods
		
		/// <summary>
		/// Builds the declaration XML from the stored annual return and saves it with action
		/// "utworz" in one transaction. For "rozliczenie roczne", each decldata that has an
		/// arkusz_xsl var becomes a part of its own, transformed by that sheet and stored under its
		/// NazwaCzesci name. Other declarations use plik_xslt and store no name. The method returns
		/// false on the first failure after showing a message.
		/// </summary>
		private bool UtworzEdeklaracje()
		{
			send_status = "";
			send_status_opis = "";

			string xstr;
			string dane_rozliczenia;
			string nazwa_cz;
			string lista = "";
			string komunikat_single = "We wskazanym rozliczeniu rocznym została znaleziona następująca deklaracja:\n";
			string komunikat_multi = "We wskazanym rozliczeniu rocznym zostały znalezione następujące deklaracje:\n";
			string komunikat_single2 = "Zostanie dla niej wykonana e-deklaracja.";
			string komunikat_multi2 = "Zostaną dla nich wykonane e-deklaracje.";
			string komunikat_brak = "W pliku rozliczenia rocznego nie znaleziono wystarczających informacji potrzebnych do wygenerowania e-deklaracji.";
			string title = "Generowanie e-deklaracji.";

			int form_counter = 0;
			
			Hashtable  h_ident = new Hashtable();

			try
			{
				// The return is read again from tRozliczenia on every attempt.
				dane_rozliczenia = PobierzDane("elfina");
				if (dane_rozliczenia.Length == 0)
				{
					MessageBox.Show("Błąd pobierania danych rozliczenia.","Pobieranie danych rozliczenia");
					return false;
				}

				// The return counts as finished only when its page queue holds a pgref named End;
				// returns for period 2010 skip this check.
				string xp = "rozl/wizpgqueue/pgref[@name='End']";

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(dane_rozliczenia);
				XmlNode node = doc.SelectSingleNode(xp);
				XmlNode nr = doc.SelectSingleNode("rozl/@name");
				int pos = nr.InnerText.IndexOf("seria");
				
				if(node == null && !okres_edeklaracji.Equals("2010"))
				{
					MessageBox.Show("Otwierane rozliczenie nie zostało dokończone - proszę wypełnić rozliczenie do ostatniej planszy i zapisać.","Pobieranie danych rozliczenia");
					btnAkcja.Enabled = false;
					doc = null;
					node = null;

					return false;
				}

				// BeginTransaction needs an open connection, so the one returned here must already
				// be open.
				SqlConnection conn = Wspolne.GetConnection();
				if(conn == null)
				{
					return false;
				}

				SqlTransaction myTran = conn.BeginTransaction();

				if (this.nazwa_edeklaracji.Equals("rozliczenie roczne"))
				{
					XmlDocument dane = new XmlDocument();
					dane.LoadXml(dane_rozliczenia);
					// Each child of rozldecldata is a candidate part; a child without an
					// arkusz_xsl var is skipped.
					XmlNodeList xd_list = dane.DocumentElement.SelectSingleNode("rozldecldata").ChildNodes;
					for (int i = 0; i < xd_list.Count; i++)
					{
						XmlNode arkusz = xd_list[i].SelectSingleNode("var[@name='arkusz_xsl']");
						if (arkusz != null)
						{
							form_counter++;
							// The suffix of NazwaCzesci keeps the joint and spouse variants of one
							// form apart as Hashtable keys, since Add throws on a duplicate.
							nazwa_cz = NazwaCzesci(xd_list[i]);
							// The sheet file is the arkusz_xsl text plus ".xsl", which Transform
							// looks for in the xsl folder.
							h_ident.Add(nazwa_cz, arkusz.InnerText + ".xsl");
							lista += "\t- " + nazwa_cz + "\n";
						}
					}

					if (form_counter > 0)
					{
						// The count picks singular or plural wording: one part gives the
						// komunikat_single texts, two or more give komunikat_multi.
						MessageBox.Show(form_counter > 1 ? komunikat_multi + lista + komunikat_multi2 : komunikat_single + lista + komunikat_single2, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						// With no parts, nothing has been written yet; the action button is
						// disabled until the form is opened again.
						MessageBox.Show(komunikat_brak, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
						btnAkcja.Enabled = false;
						return false;
					}


					// Hashtable enumeration does not follow the order of the parts in the return,
					// so they may be transformed and stored in any order.
					foreach(DictionaryEntry de in h_ident)
					{

						xstr = Transform(dane_rozliczenia, (string)de.Value);

						if (xstr.Length == 0)
						{
							MessageBox.Show("Błąd transformacji danych rozliczenia.","Transformacja danych rozliczenia");
							myTran.Rollback();
							return false;
						}

						// Korekta returns empty on a parse error, on a missing CelZlozenia or on a
						// cancelled reason dialog; all three end the run with the same message.
						xstr = Korekta(xstr);

						if (xstr.Length == 0)
						{
							MessageBox.Show("Nie podano przyczyny korekty.","Transformacja danych rozliczenia");
							myTran.Rollback();
							return false;
						}

						// InnerXml carries no XML declaration, so one is prefixed; this stored
						// text is what PobierzDane("transformowane") later returns.
						xstr = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"+xstr;

						// Passing the connection and transaction makes all parts commit or roll
						// back together; each call also sets id_edeklaracji to the procedure's
						// output id.
						if(!ZapiszDoBazy(xstr, "utworz", "", -1, "", "", tryb_roboczy, (string)de.Key, conn, myTran))
						{
							MessageBox.Show("Błąd zapisu danych rozliczenia.","Zapis danych rozliczenia");
							myTran.Rollback();
							return false;
						}
					}

					myTran.Commit();
					// The form closes once every part is committed, and the method still returns
					// true to btnAkcja_Click.
					Close();
				}
				else
				{
					xstr = Transform(dane_rozliczenia, plik_xslt);

					if (xstr.Length == 0)
					{
						MessageBox.Show("Błąd transformacji danych rozliczenia.","Transformacja danych rozliczenia");
						myTran.Rollback();
						return false;
					}

					xstr = Korekta(xstr);

					if (xstr.Length == 0)
					{
						MessageBox.Show("Nie podano przyczyny korekty.","Transformacja danych rozliczenia");
						myTran.Rollback();
						return false;
					}

					xstr = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"+xstr;

					if(!ZapiszDoBazy(xstr, "utworz", "", -1, "", "", tryb_roboczy, "", conn, myTran))
					{
						MessageBox.Show("Błąd zapisu danych rozliczenia.","Zapis danych rozliczenia");
						myTran.Rollback();
						return false;
					}

					myTran.Commit();
				}
			}
			catch ( Exception ex )
			{
				Wspolne.HandleException( ex ) ;
				return false;
			}

			return true;

		}

		/// <summary>
		/// Signs the created declaration with EC2Xades and stores the signed document, which it
		/// gets back as Base64, with action "podpisz". The stored text is turned into UTF-8 bytes
		/// and handed to SetXMLToSign as Base64.
		/// </summary>
		private bool PodpiszEdeklaracje()
		{
			// Info
			send_status = "";
			send_status_opis = "";


			string content;
			content = PobierzDane("transformowane");

			if (content.Length == 0)
			{
				MessageBox.Show("Błąd pobierania danych do podpisu.","Pobieranie danych");
				return false;
			}

			EC2Xades xades = new EC2Xades();

			// The UTF-8 bytes are made in two steps: the string is first encoded with
			// Encoding.Default, the ANSI code page, and those bytes are then converted to UTF-8.
			byte[] b_ansi = System.Text.Encoding.Default.GetBytes(content);
			byte[] b_utf = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.UTF8, b_ansi);

			if (!xades.SetXMLToSign(2, "", System.Convert.ToBase64String(b_utf)))
			{
				xades.GetErrorCode();
				MessageBox.Show(xades.GetErrorDescription());
				return false;
			}
			
			// The action button is off while Sign runs and comes back on whichever way it ends.
			btnAkcja.Enabled = false;
			
			if (!xades.Sign(0))
			{
				MessageBox.Show(xades.GetErrorDescription());
				btnAkcja.Enabled = true;
				return false;
			}
			btnAkcja.Enabled = true;
			
			String sigstring = xades.GetBase64Signed();
			if(!ZapiszDoBazy(sigstring, "podpisz", "", -1, "", "", tryb_roboczy))
			{
				MessageBox.Show("Błąd zapisu podpisanych danych.","Zapis danych rozliczenia");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Authorises an unsigned declaration. It checks the entered income, reads PESEL or NIP,
		/// first name, surname and birth date from Podmiot1/OsobaFizyczna, and appends a
		/// DaneAutoryzujace element with those and the amount to the root. The whole document is
		/// stored with action "autoryzuj" as Base64 of its UTF-8 text.
		/// </summary>
		private bool Autoryzuj(string kwota_wprowadzona)
		{			
			if (!IsNumeric(kwota_wprowadzona))
			{
				MessageBox.Show("Błędna kwota.\nSuma przychodów powinna być liczbą dodatnią z maksimum dwoma miejscami dziesiętnymi.", "Autoryzowanie danych");
				return false;
			}

			XmlDocument doc = new XmlDocument();
			XmlDocumentFragment xmlDOF = doc.CreateDocumentFragment();

			string dokument = PobierzDane("transformowane");

			if (dokument.Length == 0)
			{
				MessageBox.Show("Błąd pobierania danych do autoryzacji.","Pobieranie danych");
				return false;
			}

			try
			{
				XmlTextReader rdr = new XmlTextReader(dokument, XmlNodeType.Document, null);
				doc.Load(rdr);

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				return false;
			}

			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			string defaultNS = doc.DocumentElement.NamespaceURI;
			// XPath has no default namespace, so the document's own namespace is given the prefix
			// x; etd is the namespace of the person fields.
			nsmgr.AddNamespace("x", defaultNS);
			nsmgr.AddNamespace("etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/06/21/eD/DefinicjeTypy/");

			XmlNode nip = doc.SelectSingleNode("x:Deklaracja/x:Podmiot1/etd:OsobaFizyczna/etd:NIP", nsmgr);
			XmlNode pesel = doc.SelectSingleNode("x:Deklaracja/x:Podmiot1/etd:OsobaFizyczna/etd:PESEL", nsmgr);
			XmlNode firstName = doc.SelectSingleNode("x:Deklaracja/x:Podmiot1/etd:OsobaFizyczna/etd:ImiePierwsze", nsmgr);
			XmlNode surname = doc.SelectSingleNode("x:Deklaracja/x:Podmiot1/etd:OsobaFizyczna/etd:Nazwisko", nsmgr);
			XmlNode birthDate = doc.SelectSingleNode("x:Deklaracja/x:Podmiot1/etd:OsobaFizyczna/etd:DataUrodzenia", nsmgr);

			// Missing person fields become empty elements in the authorising data rather than
			// errors.
			string nipStr = (nip == null) ? "" : nip.InnerText;
			string peselStr = (pesel == null) ? "" : pesel.InnerText;
			string firstNameStr = (firstName == null) ? "" : firstName.InnerText;
			string surnameStr = (surname == null) ? "" : surname.InnerText;
			string birthDateStr = (birthDate == null) ? "" : birthDate.InnerText;
			// The amount is stored with a dot: "1234,56" entered under a comma culture gives
			// "1234.56".
			string kwota = kwota_wprowadzona.Replace(DecimalSeparator().ToString(), ".");

			string identytyfikator = "";
			
			// PESEL is used when present, NIP only without it, and with neither the method fails.
			if(!peselStr.Equals(""))
				identytyfikator = "<podp:PESEL>"+peselStr+"</podp:PESEL>";
			else if(!nipStr.Equals(""))
				identytyfikator = "<podp:NIP>"+nipStr+"</podp:NIP>";
			else
			{
				MessageBox.Show("Błąd zapisu autoryzowanych danych.","Zapis danych rozliczenia");
				return false;
			}

			xmlDOF.InnerXml = 
			"<podp:DaneAutoryzujace xmlns:podp=\"http://e-deklaracje.mf.gov.pl/Repozytorium/Definicje/Podpis/\">" +
				identytyfikator + 
				"<podp:ImiePierwsze>" + firstNameStr + "</podp:ImiePierwsze>" +
				"<podp:Nazwisko>" + surnameStr + "</podp:Nazwisko>" +
				"<podp:DataUrodzenia>" + birthDateStr +"</podp:DataUrodzenia>" +
				"<podp:Kwota>" +kwota+"</podp:Kwota>" +
			"</podp:DaneAutoryzujace>";

			// The fragment becomes the last child of the root, after all the declaration's
			// content.
			doc.DocumentElement.AppendChild(xmlDOF);

			string autoryzuj = stringToBase64(doc.InnerXml);

			if(!ZapiszDoBazy(autoryzuj, "autoryzuj", "", -1, "", "", tryb_roboczy))
			{
				MessageBox.Show("Błąd zapisu autoryzowanych danych.","Zapis danych rozliczenia");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the declaration unchanged unless its Naglowek/CelZlozenia is 2. In that case it
		/// asks for the correction reason and appends an ORD-ZU attachment holding it in P_13 under
		/// Zalaczniki, creating that element when absent. It returns an empty string on a parse
		/// error, a missing CelZlozenia or a cancelled dialog.
		/// </summary>
		private string Korekta(string dane_in)
		{
			string komentarz = "";

			XmlDocument doc_dane_in = new XmlDocument();

			try
			{
				XmlTextReader rdr = new XmlTextReader(dane_in, XmlNodeType.Document, null);
				doc_dane_in.Load(rdr);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				return "";
			}

			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc_dane_in.NameTable);
			string defaultNS = doc_dane_in.DocumentElement.NamespaceURI;
			nsmgr.AddNamespace("x", defaultNS);

			XmlNode xn_cel_zlozenia;

			// The // search finds a CelZlozenia under a Naglowek anywhere in the document.
			xn_cel_zlozenia = doc_dane_in.SelectSingleNode("//x:Naglowek/x:CelZlozenia", nsmgr);

			if (xn_cel_zlozenia == null)
			{
				MessageBox.Show("Brak pola 'CelZlozenia'","Błąd składni");
				return "";
			}

			if (xn_cel_zlozenia.InnerText.Equals("2"))
			{
				PodajPrzyczyneKorekty form_zalacznik_ORD_ZU = new PodajPrzyczyneKorekty();

				DialogResult its_ok = form_zalacznik_ORD_ZU.ShowDialog();

				if (its_ok == DialogResult.OK)
				{
					komentarz = form_zalacznik_ORD_ZU.txtPrzyczyna.Text;
				}
				else
				{
					return "";
				}
			}
			else
				return dane_in;

			// The attachment elements are built in the ORD-ZU namespace rather than the
			// declaration's, and the form code, system code, schema version and variant are fixed
			// values.
			XmlElement element_ORD_ZU = doc_dane_in.CreateElement("Zalacznik_ORD-ZU", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/10/07/eD/ORDZU/");

			XmlElement element_ORD_ZU_Naglowek = doc_dane_in.CreateElement("Naglowek", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/10/07/eD/ORDZU/");
			XmlElement element_ORD_ZU_KodFormularza = doc_dane_in.CreateElement("KodFormularza", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/10/07/eD/ORDZU/");
			element_ORD_ZU_KodFormularza.SetAttribute("kodSystemowy", "ORD-ZU (2)");
			element_ORD_ZU_KodFormularza.SetAttribute("wersjaSchemy", "2-0E");
			element_ORD_ZU_KodFormularza.InnerText = "ORD-ZU";
			XmlElement element_ORD_ZU_WariantFormularza = doc_dane_in.CreateElement("WariantFormularza", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/10/07/eD/ORDZU/");
			element_ORD_ZU_WariantFormularza.InnerText = "2";
			element_ORD_ZU_Naglowek.AppendChild(element_ORD_ZU_KodFormularza);
			element_ORD_ZU_Naglowek.AppendChild(element_ORD_ZU_WariantFormularza);
			element_ORD_ZU.AppendChild(element_ORD_ZU_Naglowek);
			
			XmlElement element_dodatkowe_informacje = doc_dane_in.CreateElement("PozycjeSzczegolowe", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/10/07/eD/ORDZU/");
			XmlElement element_P_13 = doc_dane_in.CreateElement("P_13", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/10/07/eD/ORDZU/");
			element_P_13.InnerText = komentarz;
			element_dodatkowe_informacje.AppendChild(element_P_13);
			element_ORD_ZU.AppendChild(element_dodatkowe_informacje);

			XmlElement xnz;
			//jesli nie ma elementu zalaczniki to stworz go
			if (doc_dane_in.SelectSingleNode("x:Deklaracja/x:Zalaczniki", nsmgr) == null)
			{
				// A new Zalaczniki is made in the declaration's own namespace and appended as the
				// root's last child.
				xnz = doc_dane_in.CreateElement("Zalaczniki",doc_dane_in.DocumentElement.NamespaceURI);
				xnz.AppendChild(element_ORD_ZU);
				doc_dane_in.DocumentElement.AppendChild(xnz);
			}
			else
				//dokladajac zalaczniki
				doc_dane_in.SelectSingleNode("x:Deklaracja/x:Zalaczniki", nsmgr).AppendChild(element_ORD_ZU);

			return doc_dane_in.InnerXml;

		}

		/// <summary>
		/// Posts the stored send text to the gateway's document service inside a SOAP envelope
		/// whose body element is named by request_method. It reads status, statusOpis and any refId
		/// from the reply and stores them with action "wyslij". It returns false after showing a
		/// network error, or when the save fails.
		/// </summary>
		private bool WyslijEdeklaracje(string request_method)
		{
			// Info
			send_status = "";
			send_status_opis = "";
			
			XmlDocument doc = new XmlDocument();

			string ref_id = "";
			string content;
			content = PobierzDane("do_wysylki");

			if (content.Length == 0)
			{
				MessageBox.Show("Błąd pobierania danych do wysyłki.","Pobieranie danych");
				return false;
			}

			// Form SOAP request
			content = CreateSoapEnvelope(request_method, content).InnerXml;
			
			
			try
			{
				// Send request
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url+"/uslugi/dokumenty?wsdl");
				// application/soap+xml is the SOAP 1.2 content type, which matches the SOAP 1.2
				// envelope that CreateSoapEnvelope builds.
				request.ContentType = "application/soap+xml";
				request.Method = "POST";
				
				// Add content to HTTP request
				StreamWriter requestWriter = new StreamWriter(request.GetRequestStream());
				requestWriter.Write(content);
				requestWriter.Close();

				// Read and load response
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (Stream responseStream = response.GetResponseStream())
				{
					XmlTextReader r = new XmlTextReader(responseStream);
					// With no resolver, the reader fetches no DTD or other external resource that
					// the reply names.
					r.XmlResolver = null;
					doc.Load(r);

					// Lookup is by the literal qualified name, so it only matches elements written
					// with the prefix ns.
					send_status = doc.GetElementsByTagName("ns:status").Item(0).InnerText;
					send_status_opis = doc.GetElementsByTagName("ns:statusOpis").Item(0).InnerText;

					// Some answers don't have refIds
					if (doc.GetElementsByTagName("ns:refId").Count > 0)
						ref_id = doc.GetElementsByTagName("ns:refId").Item(0).InnerText;
				}




			}
			catch (WebException webex)
			{
				// A certificate trust failure gets an extra hint that points to the help file; any
				// response body the server sent is shown after it.
				if (webex.Status == WebExceptionStatus.TrustFailure)
					MessageBox.Show("Serwer z którym aplikacja się łączy ma prawdopodobnie problemy z certyfikatem zabezpieczeń. \nWyjaśnienie znajduje się w pliku aplikacji pomocy pod hasłem:\n 'Połączenie z serwerem testowym Ministerstwa Finansów'.","Wysyłanie e-deklaracji");

				if (webex.Response != null && webex.Response.ContentLength != 0)
				{
					using (Stream stream = webex.Response.GetResponseStream())
					using (StreamReader reader = new StreamReader(stream))
					{
						MessageBox.Show(reader.ReadToEnd());
					}
				}
				return false;
			}

			// The record keeps the gateway's status number and text and the reference number that
			// PobierzUPO reads back; a status of 0 or less is stored as NULL.
			if(!ZapiszDoBazy("", "wyslij", ref_id, int.Parse(send_status), send_status_opis, "", tryb_roboczy))
			{
				MessageBox.Show("Błąd wysyłki danych.","Wysyłanie danych");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Asks the gateway for the receipt of the stored reference number with a requestUPO call
		/// and stores status, description and any UPO text with action "pobierz UPO". It returns
		/// true only for status 200; other statuses are still stored and later shown by SetStep.
		/// </summary>
		public bool PobierzUPO()
		{
			// Info
			send_status = "";
			send_status_opis = "";
			
			XmlDocument doc = new XmlDocument();

			string upo = "";

			string ref_id;
			ref_id = PobierzDane("numer_referencyjny");
			// Trimmed before use, so a value made only of spaces counts as missing.
			ref_id = ref_id.Trim();

			if (ref_id.Length == 0)
			{
				MessageBox.Show("Błąd pobierania numeru referencyjnego.","Pobieranie danych");
				return false;
			}

			// Form SOAP request
			string content = CreateSoapEnvelope("requestUPO", ref_id).InnerXml;
			
			// Send request
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url+"/uslugi/dokumenty?wsdl");
				request.ContentType = "application/soap+xml";                                                                                                     
				request.Method = "POST";
				
				// Add content to HTTP request
				StreamWriter requestWriter = new StreamWriter(request.GetRequestStream());
				requestWriter.Write(content);
				requestWriter.Close();

				// Read and load response
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (Stream responseStream = response.GetResponseStream())
				{
					XmlTextReader r = new XmlTextReader(responseStream);
					r.XmlResolver = null;
					doc.Load(r);

					// The upo element may be absent from the reply; then tTrescUPO is stored as
					// NULL.
					if (doc.GetElementsByTagName("ns:upo").Count > 0)
						upo = doc.GetElementsByTagName("ns:upo").Item(0).InnerText;

					send_status_opis = doc.GetElementsByTagName("ns:statusOpis").Item(0).InnerText;
					send_status = doc.GetElementsByTagName("ns:status").Item(0).InnerText;
				}
			}
			catch (WebException webex)
			{
				if (webex.Status == WebExceptionStatus.TrustFailure)
					MessageBox.Show("Serwer z którym aplikacja się łączy ma prawdopodobnie problemy z certyfikatem zabezpieczeń. \nWyjaśnienie znajduje się w pliku aplikacji pomocy pod hasłem:\n 'Połączenie z serwerem testowym Ministerstwa Finansów'.","Wysyłanie e-deklaracji");

				if (webex.Response != null && webex.Response.ContentLength != 0)
				{
					using (Stream stream = webex.Response.GetResponseStream())
					using (StreamReader reader = new StreamReader(stream))
					{
						MessageBox.Show(reader.ReadToEnd());
					}
				}
				return false;
			}

			if(!ZapiszDoBazy("", "pobierz UPO", "", int.Parse(send_status), send_status_opis, upo, tryb_roboczy))
			{
				MessageBox.Show("Błąd pobierania UPO.","Wysyłanie danych");
				return false;
			}
			if (send_status.Trim() == "200")
				return true;
			return false;
		}
		#endregion

		#region Data handling

		/// <summary>
		/// Reads one text column of one row by id: "elfina" reads the return from tRozliczenia by
		/// id_rozliczenia, and the other modes read a column of tEDEKLARACJE by id_edeklaracji. It
		/// returns an empty string when there is no connection, no row or any error, and callers
		/// treat empty as failure.
		/// </summary>
		private string PobierzDane(string mode)
		{
			string sql_string = "";
			string id_param = "";
			string ret_val = "";

			switch(mode)
			{
				case "elfina":
					sql_string = "select tDane from tRozliczenia where id=@id";
					id_param = id_rozliczenia;
					break;
				case "transformowane":
					sql_string = "select tDeklaracjaUtworzona from tEDEKLARACJE where id=@id";
					id_param = id_edeklaracji;
					break;
				case "do_wysylki":
					sql_string = "select tDeklaracjaWysylka from tEDEKLARACJE where id=@id";
					id_param = id_edeklaracji;
					break;
				case "numer_referencyjny":
					sql_string = "select sNumerReferencyjny from tEDEKLARACJE where id=@id";
					id_param = id_edeklaracji;
					break;
				case "UPO":
					sql_string = "select tTrescUPO from tEDEKLARACJE where id=@id";
					id_param = id_edeklaracji;
					break;
			}
			
			SqlConnection conn = Wspolne.GetConnection();

			if(conn == null)
			{
				return "";
			}

			SqlCommand select = new SqlCommand(sql_string, conn);
			// A null id is sent as an empty string rather than as NULL.
			select.Parameters.AddWithValue("@id", id_param != null ? id_param : "");
			
			SqlDataReader reader = null;
			try
			{
				reader = select.ExecuteReader();
					
				if (reader.Read())
					ret_val = reader.GetString(0); 
				else
					return "";

			}
			catch ( Exception ex )
			{
				Wspolne.HandleException( ex ) ;
				return "";
			}
			finally 
			{
				// Only the reader is closed here; the connection is left as GetConnection returned
				// it.
				if (reader != null && !reader.IsClosed)
					reader.Close();
			}

			return ret_val;
		}

		private bool ZapiszDoBazy(string dane, string akcja, string numer_referencyjny, int status_numer, string status_opis, string tresc_UPO, string tryb_roboczy, string nazwa_cz, SqlConnection conn, SqlTransaction myTran)
		{
			try 
			{
				SqlCommand cmd = new SqlCommand("spEDEKLARACJA", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Transaction = myTran;

				SqlParameter param;
				
				param = cmd.Parameters.Add("@id_rozliczenia",SqlDbType.Int);
				param.Value = id_rozliczenia;

				param = cmd.Parameters.Add("@id_edeklaracji",SqlDbType.Int);
				if (id_edeklaracji != "-1")
					param.Value = id_edeklaracji;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@tdane",SqlDbType.NText);
				if (dane != "")
					param.Value = dane;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@sAkcja", SqlDbType.VarChar);
				param.Value = akcja;

				param = cmd.Parameters.Add("@sNazwa", SqlDbType.VarChar);
				if (nazwa_cz != "")
					param.Value = nazwa_cz;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@sNumerReferencyjny", SqlDbType.VarChar);
				if (numer_referencyjny != "")
					param.Value = numer_referencyjny;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@iStatusNumer", SqlDbType.Int);
				if (status_numer > 0)
					param.Value = status_numer;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@sStatusOpis",SqlDbType.VarChar);
				if (status_opis != "")
					param.Value = status_opis;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@tTrescUPO", SqlDbType.NText);
				if (tresc_UPO != "")
					param.Value = tresc_UPO;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@cTrybRoboczy", SqlDbType.Char);
				// Only "tak" is stored, as 't'; test mode is stored as NULL.
				if (tryb_roboczy == "tak")
					param.Value = 't';
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@idout", SqlDbType.Int);
				param.Direction = ParameterDirection.Output;

				cmd.ExecuteNonQuery();
	
				// When the procedure leaves @idout NULL, DBNull.ToString makes id_edeklaracji an
				// empty string.
				id_edeklaracji = param.Value.ToString();
				
				return true;

			}
			catch ( SqlException Sqlerr )
			{
				Wspolne.HandleException( Sqlerr ) ;
				return false;
			}
		}

		private bool ZapiszDoBazy(string dane, string akcja, string numer_referencyjny, int status_numer, string status_opis, string tresc_UPO, string tryb_roboczy)
		{
			SqlConnection conn = Wspolne.GetConnection();
			if(conn == null)
			{
				return false;
			}

			try 
			{
				SqlCommand cmd = new SqlCommand("spEDEKLARACJA", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				SqlParameter param;
				
				param = cmd.Parameters.Add("@id_rozliczenia",SqlDbType.Int);
				param.Value = id_rozliczenia;

				param = cmd.Parameters.Add("@id_edeklaracji",SqlDbType.Int);
				if (id_edeklaracji != "-1")
					param.Value = id_edeklaracji;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@tdane",SqlDbType.NText);
				if (dane != "")
					param.Value = dane;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@sAkcja", SqlDbType.VarChar);
				param.Value = akcja;

				param = cmd.Parameters.Add("@sNumerReferencyjny", SqlDbType.VarChar);
				if (numer_referencyjny != "")
					param.Value = numer_referencyjny;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@iStatusNumer", SqlDbType.Int);
				if (status_numer > 0)
					param.Value = status_numer;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@sStatusOpis",SqlDbType.VarChar);
				if (status_opis != "")
					param.Value = status_opis;
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@tTrescUPO", SqlDbType.NText);
				if (tresc_UPO != "")
					param.Value = tresc_UPO;
				else
					param.Value = DBNull.Value;


				param = cmd.Parameters.Add("@cTrybRoboczy", SqlDbType.Char);
				if (tryb_roboczy == "tak")
					param.Value = 't';
				else
					param.Value = DBNull.Value;

				param = cmd.Parameters.Add("@idout", SqlDbType.Int);
				param.Direction = ParameterDirection.Output;

				cmd.ExecuteNonQuery();
				
			}
			catch ( SqlException Sqlerr )
			{
				Wspolne.HandleException( Sqlerr ) ;
				return false;
			}

			return true;
		}


		#endregion

		/// <summary>
		/// The name of an annual return's part (stored as the e-declaration's sNazwa): the text of its
		/// arkusz_xsl before the first "(", so "ABC(1)" gives "ABC" (a value without "(" makes Substring
		/// throw), with " wspólne" or " małżonka" when the decldata's name holds "wsp" or "mal" anywhere
		/// except at its very start.
		/// </summary>
		public static string NazwaCzesci(XmlNode decldata)
		{
			string arkusz = decldata.SelectSingleNode("var[@name='arkusz_xsl']").InnerText;
			string nazwa = arkusz.Substring(0, arkusz.IndexOf("("));
			// A name containing both "wsp" and "mal" gets both suffixes, " wspólne" first.
			if (decldata.Attributes["name"].Value.IndexOf("wsp") > 0)
				nazwa += " wspólne";
			if (decldata.Attributes["name"].Value.IndexOf("mal") > 0)
				nazwa += " małżonka";
			return nazwa;
		}

		/// <summary>
		/// Loads the sheet from the xsl folder under the program's start folder and applies it to
		/// dane_in with no arguments and no resolver. It returns the result as a single XML string;
		/// any error is shown and gives an empty string.
		/// </summary>
		private string Transform(string dane_in, string plik_xslt)
		{
			string ret_val;

			XmlDocument doc_src = new XmlDocument();
			XmlDocument doc_out = new XmlDocument();

			try
			{
				XmlTextReader rdr = new XmlTextReader(dane_in, XmlNodeType.Document, null);
				doc_src.Load(rdr);

				XslTransform xslt=new XslTransform();
				xslt.Load(Application.StartupPath+"\\xsl\\"+plik_xslt);
					
				doc_out.Load(xslt.Transform(doc_src , null, (XmlResolver)null));

				ret_val = doc_out.InnerXml;

				rdr.Close();
				return ret_val;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				return "";
			}

		}

		/// <summary>
		/// Builds a SOAP 1.2 envelope with addressing headers: To is url, Action is "urn:" plus
		/// request_method, and MessageID is "urn:uuid:" plus the seconds since 1970 in UTC. content
		/// is pasted as raw text into the empty ns1:document element before the whole string is
		/// parsed, so content must keep the envelope well-formed.
		/// </summary>
		private XmlDocument CreateSoapEnvelope(string request_method, string content)
		{
			TimeSpan timeElapsed = DateTime.UtcNow - new DateTime(1970, 1, 1);
			double secondsElapsed = timeElapsed.TotalSeconds;
			// The number is formatted with the current culture, so 1234.5 seconds can print as
			// "1234,5" under Polish settings.
			string secondsStr = secondsElapsed.ToString();

			string soapOpenTags =	"<?xml version=\"1.0\" encoding=\"UTF-8\"?><soapenv:Envelope xmlns:soapenv=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">"+
				"<soapenv:Header><wsa:To>"+url+"</wsa:To><wsa:MessageID>urn:uuid:"+secondsStr+"</wsa:MessageID><wsa:Action>urn:" + request_method + "</wsa:Action></soapenv:Header>"+
				"<soapenv:Body><ns1:"+request_method+" xmlns:ns1=\""+url+"//xsd\"><ns1:document></ns1:document></ns1:" + request_method + "></soapenv:Body></soapenv:Envelope>";

			StringBuilder docStr = new StringBuilder(soapOpenTags);
			// Inserting at the index of the closing tag puts content between <ns1:document> and
			// </ns1:document>.
			docStr.Insert( docStr.ToString().IndexOf("</ns1:document>"), content);

			XmlDocument result = new XmlDocument();
			result.LoadXml(docStr.ToString());

			return result;
		}
		
		/// <summary>
		/// Shows txt modally in an XMLOutput window titled name.
		/// </summary>
		public void ShowOutput(string txt, string name)
		{
			XMLOutput xmlo = new XMLOutput();
			xmlo.test_output.Text = txt;
			xmlo.Text = name;
			xmlo.ShowDialog();
		}

		/// <summary>
		/// Parses the XML and writes it back indented; malformed or empty input throws from LoadXml
		/// to the caller.
		/// </summary>
		private string FormatXml(string sUnformattedXml)
		{
			XmlDocument xd = new XmlDocument();
			xd.LoadXml(sUnformattedXml);

			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			XmlTextWriter xtw = null;

			try
			{
				xtw = new XmlTextWriter(sw);
				xtw.Formatting = Formatting.Indented;
				xd.WriteTo(xtw);
			}
			finally
			{
				if (xtw != null)
					xtw.Close();
			}
			return sb.ToString();
		}

		public string Now()
		{
			// In a .NET custom format, "/" is the culture's date separator, so under some cultures
			// the slashes print as another character.
			return string.Format("{0:yyyy/MM/dd HH:mm:ss}",DateTime.Now);
		}

		/// <summary>
		/// After the culture's decimal separator is turned into a dot, it accepts digits, at most
		/// one dot, then up to two digits; under a comma culture "12,5" and "12," pass, while "-3",
		/// ",5" and "1,234" fail.
		/// </summary>
		private static bool IsNumeric(String number)
		{
			number = number.Replace(DecimalSeparator().ToString(), ".");
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^\\d+\\.?\\d{0,2}$");
			return regex.Match(number).Success;
		}

		/// <summary>
		/// Lets a key through when it is an ASCII digit (48 to 57), backspace (8) or the culture's
		/// decimal separator; txtKwota_KeyPress swallows anything else.
		/// </summary>
		private static bool CheckForNumeric(char ch)
		{
			int chInt;
 
			chInt = (int)ch;

			if (((chInt < 48) || (chInt > 57)) && chInt != 8 && ch != DecimalSeparator())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// First character of the current UI culture's decimal separator: ',' under Polish settings
		/// and '.' under English (US).
		/// </summary>
		public static char  DecimalSeparator() 
		{
			char  decSep;
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture ;
			System.Globalization.NumberFormatInfo numInfo = (System.Globalization.NumberFormatInfo) ci.NumberFormat.Clone();
			decSep = numInfo.NumberDecimalSeparator.ToCharArray()[0];
			return decSep;
		}

		/// <summary>
		/// Base64 of the UTF-8 bytes of s, so "ab" gives "YWI="; a null s throws, and the error is
		/// rethrown as a plain Exception with a prefixed message.
		/// </summary>
		public string stringToBase64(string s) 
		{
			try 
			{        
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes( s ); 
				return Convert.ToBase64String( bytes ); 
			} 
			catch (Exception ex) 
			{ 
				throw new Exception("stringToBase64 error: " + ex.Message); 
			} 
		}

	

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnAnuluj = new System.Windows.Forms.Button();
			this.pnlHeader = new System.Windows.Forms.Panel();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblOkres = new System.Windows.Forms.Label();
			this.lblDeklaracja = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnAkcja = new System.Windows.Forms.Button();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnBezPodpisu = new System.Windows.Forms.Button();
			this.lblPezPodpisu1 = new System.Windows.Forms.Label();
			this.lblPezPodpisu2 = new System.Windows.Forms.Label();
			this.txtKwota = new System.Windows.Forms.TextBox();
			this.btnPokazXML = new System.Windows.Forms.Button();
			this.pnlFooter = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.btnWyslij = new System.Windows.Forms.Button();
			this.chkTryb = new System.Windows.Forms.CheckBox();
			this.btnValiduj = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.pnlHeader.SuspendLayout();
			this.pnlFooter.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnAnuluj
			// 
			this.btnAnuluj.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnAnuluj.Location = new System.Drawing.Point(496, 38);
			this.btnAnuluj.Name = "btnAnuluj";
			this.btnAnuluj.Size = new System.Drawing.Size(72, 24);
			this.btnAnuluj.TabIndex = 0;
			this.btnAnuluj.Text = "Anuluj";
			this.btnAnuluj.Click += new System.EventHandler(this.btnAnuluj_Click);
			// 
			// pnlHeader
			// 
			this.pnlHeader.BackColor = System.Drawing.Color.White;
			this.pnlHeader.Controls.Add(this.lblStatus);
			this.pnlHeader.Controls.Add(this.lblOkres);
			this.pnlHeader.Controls.Add(this.lblDeklaracja);
			this.pnlHeader.Controls.Add(this.label4);
			this.pnlHeader.Controls.Add(this.label3);
			this.pnlHeader.Controls.Add(this.label2);
			this.pnlHeader.Location = new System.Drawing.Point(8, 4);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(568, 58);
			this.pnlHeader.TabIndex = 2;
			// 
			// lblStatus
			// 
			this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblStatus.Location = new System.Drawing.Point(92, 38);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(162, 16);
			this.lblStatus.TabIndex = 5;
			// 
			// lblOkres
			// 
			this.lblOkres.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblOkres.Location = new System.Drawing.Point(92, 22);
			this.lblOkres.Name = "lblOkres";
			this.lblOkres.Size = new System.Drawing.Size(162, 16);
			this.lblOkres.TabIndex = 4;
			// 
			// lblDeklaracja
			// 
			this.lblDeklaracja.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblDeklaracja.Location = new System.Drawing.Point(92, 6);
			this.lblDeklaracja.Name = "lblDeklaracja";
			this.lblDeklaracja.Size = new System.Drawing.Size(162, 16);
			this.lblDeklaracja.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(10, 38);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 16);
			this.label4.TabIndex = 2;
			this.label4.Text = "Status";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(10, 22);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 1;
			this.label3.Text = "Za okres:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(10, 6);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Deklaracja:";
			// 
			// btnAkcja
			// 
			this.btnAkcja.Location = new System.Drawing.Point(336, 8);
			this.btnAkcja.Name = "btnAkcja";
			this.btnAkcja.Size = new System.Drawing.Size(232, 24);
			this.btnAkcja.TabIndex = 3;
			this.btnAkcja.Text = "Utwórz e-deklarację";
			this.btnAkcja.Click += new System.EventHandler(this.btnAkcja_Click);
			// 
			// lblInfo
			// 
			this.lblInfo.BackColor = System.Drawing.Color.White;
			this.lblInfo.Location = new System.Drawing.Point(14, 128);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(560, 90);
			this.lblInfo.TabIndex = 4;
			// 
			// btnBezPodpisu
			// 
			this.btnBezPodpisu.Location = new System.Drawing.Point(376, 100);
			this.btnBezPodpisu.Name = "btnBezPodpisu";
			this.btnBezPodpisu.Size = new System.Drawing.Size(196, 24);
			this.btnBezPodpisu.TabIndex = 5;
			this.btnBezPodpisu.Text = "Autoryzuj";
			this.btnBezPodpisu.Visible = false;
			this.btnBezPodpisu.Click += new System.EventHandler(this.btnBezPodpisu_Click);
			// 
			// lblPezPodpisu1
			// 
			this.lblPezPodpisu1.Location = new System.Drawing.Point(12, 64);
			this.lblPezPodpisu1.Name = "lblPezPodpisu1";
			this.lblPezPodpisu1.Size = new System.Drawing.Size(562, 32);
			this.lblPezPodpisu1.TabIndex = 6;
			this.lblPezPodpisu1.Text = "Przygotowana deklaracja może być przesłana bez podpisu cyfrowego.  Aby wysłać e-d" +
				"eklarację bez podpisu cyfrowego wybierz przycisk poniżej.";
			this.lblPezPodpisu1.Visible = false;
			// 
			// lblPezPodpisu2
			// 
			this.lblPezPodpisu2.Location = new System.Drawing.Point(12, 102);
			this.lblPezPodpisu2.Name = "lblPezPodpisu2";
			this.lblPezPodpisu2.Size = new System.Drawing.Size(246, 19);
			this.lblPezPodpisu2.TabIndex = 7;
			this.lblPezPodpisu2.Text = "Suma przychodów w rozliczeniu za rok ubiegły:";
			this.lblPezPodpisu2.Visible = false;
			// 
			// txtKwota
			// 
			this.txtKwota.Location = new System.Drawing.Point(266, 100);
			this.txtKwota.Name = "txtKwota";
			this.txtKwota.TabIndex = 8;
			this.txtKwota.Text = "";
			this.txtKwota.Visible = false;
			this.txtKwota.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtKwota_KeyPress);
			// 
			// btnPokazXML
			// 
			this.btnPokazXML.Location = new System.Drawing.Point(12, 36);
			this.btnPokazXML.Name = "btnPokazXML";
			this.btnPokazXML.Size = new System.Drawing.Size(98, 24);
			this.btnPokazXML.TabIndex = 9;
			this.btnPokazXML.Text = "Pokaż XML";
			this.btnPokazXML.Visible = false;
			this.btnPokazXML.Click += new System.EventHandler(this.btnPokazXML_Click);
			// 
			// pnlFooter
			// 
			this.pnlFooter.Controls.Add(this.button1);
			this.pnlFooter.Controls.Add(this.btnWyslij);
			this.pnlFooter.Controls.Add(this.chkTryb);
			this.pnlFooter.Controls.Add(this.btnValiduj);
			this.pnlFooter.Controls.Add(this.btnAnuluj);
			this.pnlFooter.Controls.Add(this.btnAkcja);
			this.pnlFooter.Controls.Add(this.btnPokazXML);
			this.pnlFooter.Location = new System.Drawing.Point(4, 228);
			this.pnlFooter.Name = "pnlFooter";
			this.pnlFooter.Size = new System.Drawing.Size(576, 66);
			this.pnlFooter.TabIndex = 10;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(352, 36);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(110, 24);
			this.button1.TabIndex = 13;
			this.button1.Text = "Pobierz UPO (test)";
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// btnWyslij
			// 
			this.btnWyslij.Location = new System.Drawing.Point(244, 36);
			this.btnWyslij.Name = "btnWyslij";
			this.btnWyslij.Size = new System.Drawing.Size(104, 24);
			this.btnWyslij.TabIndex = 12;
			this.btnWyslij.Text = "Wyślij (test)";
			this.btnWyslij.Visible = false;
			this.btnWyslij.Click += new System.EventHandler(this.btnWyslij_Click);
			// 
			// chkTryb
			// 
			this.chkTryb.Checked = true;
			this.chkTryb.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkTryb.Location = new System.Drawing.Point(232, 10);
			this.chkTryb.Name = "chkTryb";
			this.chkTryb.Size = new System.Drawing.Size(90, 20);
			this.chkTryb.TabIndex = 11;
			this.chkTryb.Text = "Tryb testowy";
			this.chkTryb.CheckedChanged += new System.EventHandler(this.chkTryb_CheckedChanged);
			// 
			// btnValiduj
			// 
			this.btnValiduj.Location = new System.Drawing.Point(122, 36);
			this.btnValiduj.Name = "btnValiduj";
			this.btnValiduj.Size = new System.Drawing.Size(118, 24);
			this.btnValiduj.TabIndex = 10;
			this.btnValiduj.Text = "Zapisz do pliku (test)";
			this.btnValiduj.Visible = false;
			this.btnValiduj.Click += new System.EventHandler(this.btnValiduj_Click);
			// 
			// EDeklaracjaWizz
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 298);
			this.ControlBox = false;
			this.Controls.Add(this.pnlFooter);
			this.Controls.Add(this.txtKwota);
			this.Controls.Add(this.lblPezPodpisu2);
			this.Controls.Add(this.lblPezPodpisu1);
			this.Controls.Add(this.btnBezPodpisu);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.pnlHeader);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EDeklaracjaWizz";
			this.Text = "E-Deklaracja";
			this.pnlHeader.ResumeLayout(false);
			this.pnlFooter.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// On step 2 the button moves to authorising step 4; on steps 4 and 4a, the only other
		/// steps where it shows, it opens help on what income amount to enter.
		/// </summary>
		private void btnBezPodpisu_Click(object sender, System.EventArgs e)
		{
			if (wizzard_step == "2")
				SetStep("4");
			else
				ShowHelp("suma_przychodow");
			
		}


		

		# region Help

		/// <summary>
		/// Finds the komunikat with the given id in the help file named with data_kontekstowa's
		/// year minus one. When it has text, its inner XML is shown in a non-modal help window
		/// titled by its tytul attribute or "Pomoc". A missing file or any other error is shown as
		/// a message.
		/// </summary>
		private void ShowHelp(string id)
		{

			try
			{
				XmlDocument doc = new XmlDocument();

				String xp = "//komunikaty/komunikat[(@id='" + id + "')]";
                
				doc.Load(Application.StartupPath+"\\skrypty\\rozliczenie_pomoc_"+(data_kontekstowa.Year-1)+".xml");
				XmlNode xn = doc.SelectSingleNode(xp);
			
				if (xn != null)
				{
					if (xn.InnerText != "")
					{

						string tytul = "Pomoc";
						if (xn.Attributes.GetNamedItem("tytul") != null)
							tytul = xn.Attributes.GetNamedItem("tytul").InnerText;

						// Each call creates a new window, and the field keeps only the last one.
						pomoc = new PomocFrm();
						pomoc.Text = tytul;
	
						pomoc.ShowHelp(xn.InnerXml);
						pomoc.Show();
					}
				}
				
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}

		}

		#endregion

		/// <summary>
		/// Shows the document that fits the status: the created XML indented, the stored send text
		/// unchanged for signed, authorised and processing declarations, and the UPO indented once
		/// filed; "nowa" shows nothing.
		/// </summary>
		private void btnPokazXML_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			switch (status_edeklaracji)
			{
				case "utworzona":
					ShowOutput(FormatXml(PobierzDane("transformowane")), "Edeklaracja");
					break;

				case "podpisana":
					ShowOutput(PobierzDane("do_wysylki"), "Edeklaracja");
					break;
 
				case "autoryzowana":
					ShowOutput(PobierzDane("do_wysylki"), "Edeklaracja");
					break;		
					
				case "przetwarzana":
					ShowOutput(PobierzDane("do_wysylki"), "Edeklaracja");
					break;

				case "złożona":
					ShowOutput(FormatXml(PobierzDane("UPO")), "Edeklaracja");
					break;
			}

			this.Cursor = Cursors.Default;
		}

		private void btnValiduj_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Checked gives test mode ("nie" and the test gateway) and unchecked gives production
		/// ("tak" and the production gateway); the change applies to the next send and to what
		/// ZapiszDoBazy stores.
		/// </summary>
		private void chkTryb_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkTryb.Checked)
			{
				tryb_roboczy = "nie";
				url = url_testowy;
			}
			else
			{
				tryb_roboczy = "tak";
				url = url_roboczy;
			}
		}

		private void btnWyslij_Click(object sender, System.EventArgs e)
		{
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
		}

		private void btnAnuluj_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Keys that CheckForNumeric rejects are marked handled so the text box ignores them;
		/// Autoryzuj still checks the whole text with IsNumeric.
		/// </summary>
		private void txtKwota_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (!CheckForNumeric(e.KeyChar))
				e.Handled = true;
		}

		
	}
}
