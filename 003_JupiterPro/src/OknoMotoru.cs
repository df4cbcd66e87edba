/*
 * Hosts a scripted settlement editor (the AxMotorX control) and stores what it produces in SQL
 * Server. A caller sets the ids, dates and flags through the properties and public fields, then
 * calls InitMotor. InitMotor finds the script file and password through GetCurrentScriptName,
 * starts the control, and loads stored data through PobierzDane when a settlement id is set.
 * Zapisz pulls the user data and export XML out of the control and derives the period dates and
 * the correction flag. ZapiszRozliczenie then writes the settlement row, its e-declarations and
 * its exported values in one transaction. The CheckArch methods look for earlier settlements and
 * leave the chosen id in id_arch.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using AxMotorXLib;
using DBAccess;
using System.Collections.Specialized;
using System.Xml;
using System.Data;
using System.Text;
using System.IO;


namespace JupiterPro
{
  /// <summary>
  /// Summary description for OknoMotoru.
  /// </summary>
  public class OknoMotoru : System.Windows.Forms.Form
  {
    public int readOnly = 0;   //jakby nie było powinien wyzerowac sie zaraz po zmianie
    
    private System.Windows.Forms.ToolBar toolBar5;
    private System.Windows.Forms.ToolBarButton Nowy;
    private System.Windows.Forms.ToolBarButton zapisz;
    private System.Windows.Forms.ToolBarButton drukuj;
    private System.Windows.Forms.MainMenu mainMenu2;
    private System.Windows.Forms.MenuItem menuItem4;
    private AxMotorXLib.AxMotorX axMotorX1;
    private System.ComponentModel.IContainer components;
    private MenuItem menuPlik;
    private MenuItem menuPlikZapisz;
    private MenuItem menuPlikZapiszJako;
    private MenuItem menuPlikDrukuj;
    private MenuItem menuPlikZamknij;
    private MenuItem menuWidok;
    private MenuItem menuWidokRozliczenie;
    private MenuItem menuWidokFormularze;
    private System.Windows.Forms.ImageList imageList2;
    private MenuItem menuPlikNowy;
    /// <summary>
    /// Raised by Zapisz, with this form as sender, only after ZapiszRozliczenie succeeds and the
    /// control's modified state is reset. A failed or cancelled save never raises it.
    /// </summary>
    public System.EventHandler AfterSave;

    private DateTime dt;
    /// <summary>
    /// Period start and end. PobierzDane fills them, and Zapisz replaces both when the export
    /// carries two parseable dates. DateTime.MinValue means unknown, and both save procedures send
    /// it as NULL.
    /// </summary>
    private DateTime dt_od;
    private DateTime dt_do;
    private string kod_okresu;
    private string indywidualne_wspolne = "1";
    /// <summary>
    /// SetNew sets this to "1" and SetRO sets it to "0". Inside the form it is read only through
    /// the RozliczenieNowe property.
    /// </summary>
    private string rozliczenie_nowe = "0";

    public string sRokSkryptu;
    private string sKatalogObrazow;

    /// <summary>
    /// Left empty until CheckArch takes the chooser's selection or CheckArchVat finds a matching
    /// earlier settlement.
    /// </summary>
    public string id_arch = "";
    /// <summary>
    /// -1 means the settlement is not stored yet. It decides whether GetCurrentScriptName looks up
    /// the version directly, whether InitMotor loads data, and whether ZapiszRozliczenie inserts or
    /// updates.
    /// </summary>
    private int id_rozliczenia = -1;
    /// <summary>
    /// Script password read with the script name and passed to InitByFile.
    /// </summary>
    private string sHasloSkryptu;
    public string sNazwaRozliczenia = "Bez nazwy";
    public string sKomentarz = "";
    public string wersjaXml;
    private int id_klienta = -1;
    private int id_firmy = -1;
    private string nazwa_modulu = "";
    private string nazwa_wizzarda = "";
    private int id_rodzaju = -1;
    private int id_wersji = -1;
    private bool korekta = false;
    /// <summary>
    /// Becomes the window title. SetMotorMode compares it with "rozliczenie roczne", and
    /// PobierzDane overwrites it with the stored script name.
    /// </summary>
    private string sNazwaWersji = "";
    /// <summary>
    /// A null value after GetCurrentScriptName tells InitMotor there is no script. After InitMotor
    /// it holds the full path.
    /// </summary>
    private string sPlikSkryptu = "";

    public bool isStarted = false;
    public StringDictionary zal = new StringDictionary();
    /// <summary>
    /// Export XML taken from the control by the last Zapisz. ExportXML2db turns its var elements
    /// into rows.
    /// </summary>
    private string export = "";
    private string t_dane = "";
    /// <summary>
    /// Set from outside. Its Edeklaracja children are stored only when DodajRozliczenie inserts a
    /// new settlement.
    /// </summary>
    public XmlElement edeklaracje;
    /// <summary>
    /// Holds the control's modified state from UPO_Start until UPO_End restores it; -1 before the
    /// first UPO_Start.
    /// </summary>
    private int MotorState = -1;
    public bool RozliczenieIsLoading = false;
    /// <summary>
    /// SetRO clears this and SetNew sets it. InitMotor applies it to the wizard pages and forms,
    /// and when it is false, closing skips the save prompt.
    /// </summary>
    public bool bCzy_Formularze_Aktywne = true;

    /// <summary>
    /// Created in OknoMotoru_Load. OknoMotoru_Closing saves through it, so the form must have
    /// loaded before it is closed.
    /// </summary>
    private FormSettingStore formSettings = null; 


    public OknoMotoru()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    
    //Properties
    public DateTime DataKontekstowa
    {
      get{ return dt; }
      set{ dt = value; }
    }

    public DateTime DataOd
    {
      get{ return dt_od; }
      set{ dt_od = value; }
    }

    public DateTime DataDo
    {
      get{ return dt_do; }
      set{ dt_do = value; }
    }
    public string KodOkresu
    {
      get{ return kod_okresu; }
      set{ kod_okresu = value; }
    }

    public int IdKlienta
    {
      get{ return id_klienta; }
      set{ id_klienta = value; }
    }

    public int IdFirmy
    {
      get{ return id_firmy; }
      set{ id_firmy = value; }
    }

    public int IdRodzaju
    {
      get{ return id_rodzaju; }
      set{ id_rodzaju = value; }
    }

    public int IdWersji
    {
      get{ return id_wersji; }
      set{ id_wersji = value; }
    }

    public string NazwaModulu
    {
      get{ return nazwa_modulu; }
      set{ nazwa_modulu = value; }
    }

    /// <summary>
    /// Set this before InitMotor. A value other than -1 makes InitMotor look up the script through
    /// the stored settlement and load that settlement's data.
    /// </summary>
    public int IdRozliczenia
    {
      get{ return id_rozliczenia; }
      set{ id_rozliczenia = value; }
    }

    public StringDictionary IloscZalacznikow
    {
      get{ return zal; }
      set{ zal = value; }
    }

    public string IndywidualneWspolne
    {
      get{ return indywidualne_wspolne; }
      set{ indywidualne_wspolne = value; }
    }

    public string RozliczenieNowe
    {
      get{ return rozliczenie_nowe; }
      set{ rozliczenie_nowe = value; }
    }

    /// <summary>
    /// Callers should check isStarted afterwards. On a missing script row, a query failure or a
    /// missing script file, the form disposes itself and returns with isStarted false.
    /// </summary>
    public void InitMotor(string sNazwaWizzarda)
    {
      nazwa_wizzarda = sNazwaWizzarda;
      // A new MotorEvents is made on each call, so starting a new settlement also replaces the
      // handler object used by the control events.
      me = new MotorEvents();
      try
      {
        // When no version row exists, the plain Exception thrown there is not caught by
        // GetCurrentScriptName's SqlException handler and ends up in the catch below, which shows
        // its message.
        GetCurrentScriptName();
        if(sPlikSkryptu==null)
        {
          isStarted=false;
          this.Dispose();
          return;
        }
      }
      catch(Exception e)
      {
        System.Windows.Forms.MessageBox.Show(e.Message,"Błąd podczas otwierania rozliczenia",MessageBoxButtons.OK,MessageBoxIcon.Warning);
        isStarted=false;
        this.Dispose();
        return;
      }
      // The database holds a name relative to the program folder; a stored "x.skr" becomes
      // StartupPath\skrypty\x.skr.
      sPlikSkryptu = Application.StartupPath + "\\skrypty\\" + sPlikSkryptu;
      // The year text is appended directly to "emf"; a year of "2013" gives
      // StartupPath\obrazy\emf2013, and an empty year gives just emf.
      sKatalogObrazow = Application.StartupPath + "\\obrazy\\emf" + sRokSkryptu;

      // A null wizard name, as passed by the New commands, selects the empty name.
      axMotorX1.SelectWizard((nazwa_wizzarda!=null && nazwa_wizzarda!="")?nazwa_wizzarda:"");

      if(File.Exists(sPlikSkryptu))
      {
        axMotorX1.InitByFile(sPlikSkryptu,sHasloSkryptu,nazwa_wizzarda,sKatalogObrazow,"");
      }
      else
      {
        MessageBox.Show("Nie można otworzyć bardzo istotnego pliku!\nNazwa bardzo istotnego pliku:"+sPlikSkryptu);
        this.isStarted = false;
        this.Dispose();
        return;
      }
      // For a new settlement no data is loaded. If PobierzDane fails for a stored one, the script
      // still starts without the stored data.
      if(id_rozliczenia != -1)
      {
        if(PobierzDane())
        {
          axMotorX1.OpenUserData(t_dane);
          isStarted = true;
        }
      }
      // Runs after PobierzDane because that method can replace sNazwaWersji, which SetMotorMode
      // tests.
      SetMotorMode();
      axMotorX1.SetWizardPagesReadOnly(!bCzy_Formularze_Aktywne);
      axMotorX1.SetActiveForms(bCzy_Formularze_Aktywne);      
      this.isStarted = true;
      // The same call follows a successful save; the IsModified checks in the New and Closing
      // handlers rely on this reset state.
      axMotorX1.SetModified(3,0);
      this.Text = sNazwaWersji;
    }

    public void GetCurrentScriptName()
    {
      string sSQL;
      // A script name from an earlier open is not kept: without a row read here InitMotor stops.
      sPlikSkryptu = null;
      SqlConnection conn = Wspolne.GetConnection();
      if(conn==null)
        return;
      // A new settlement takes its version straight from id_wersji. A stored one takes the version
      // recorded on its row in vRozliczenia.
      if(id_rozliczenia==-1)
        sSQL = "select id, t_skrypt, t_skrypt_pass, t_nazwa, sRokAplikacji from tWersja_Rozliczen where id=" + id_wersji;
      else
        sSQL = "select id, t_skrypt, t_skrypt_pass, t_nazwa, sRokAplikacji from tWersja_Rozliczen where id=(select top 1 wersja_skryptu from vRozliczenia where id=" + Convert.ToString(id_rozliczenia)+")";

      SqlCommand myCommand = new SqlCommand(sSQL, conn);
      SqlDataReader myReader=null;
      try
      { 
        myReader = myCommand.ExecuteReader();
        if(myReader.Read())
        {
          // A NULL script column leaves the name null, which InitMotor treats the same as a
          // missing row.
          sPlikSkryptu       = myReader.IsDBNull(1) ? null : myReader.GetString(1);
          sHasloSkryptu      = myReader.IsDBNull(2) ? null : myReader.GetString(2);
          sNazwaWersji       = myReader.IsDBNull(3) ? null : myReader.GetString(3);
          sRokSkryptu        = myReader.IsDBNull(4)?null:myReader.GetString(4);
        }
        else
          throw new Exception("Za ten okres rozliczeniowy nie można przygotować rozliczenia.");
      }
      catch(SqlException e)
      { 
        // A SQL error is reported here and leaves sPlikSkryptu null, so InitMotor disposes the
        // form without a further message.
        Wspolne.HandleException(e);
      }
      finally
      {
        if(myReader!=null && !myReader.IsClosed)
          myReader.Close();
      }
    }


    /// <summary>
    /// Returns false with nothing loaded when there is no id, no connection or no row, and after
    /// any exception. On success it overwrites the data, version, year, period dates, script name,
    /// settlement name and comment.
    /// </summary>
    public bool PobierzDane()
    {
      if(id_rozliczenia==-1)
        return false;

      string sSQL;
      SqlConnection conn = Wspolne.GetConnection();
      if(conn==null)
        return false;
      //Dodane vRozliczenia.nazwa_skryptu, vRozliczenia.nazwa, vRozliczenia.komentarz
      sSQL = "SELECT dane, wersja_skryptu, rok, cast(OkresOd as datetime), cast(OkresDo as datetime),nazwa_skryptu, nazwa, komentarz from vROZLICZENIA where id=" + id_rozliczenia;
      SqlCommand myCommand = new SqlCommand(sSQL, conn);
      SqlDataReader myReader=null;
      try
      {
        myReader = myCommand.ExecuteReader();
        if(myReader.Read())
        {
          // There is no NULL check on dane: a NULL makes GetString throw, and the catch below
          // reports it and returns false.
          t_dane            = myReader.GetString(0);
          id_wersji         = myReader.IsDBNull(1)?-1:myReader.GetInt32(1);
          // The script's year is an int column; it is kept as text because it also names the
          // image folder and feeds @irok.
          sRokSkryptu       = myReader.IsDBNull(2)?"":myReader.GetInt32(2).ToString();
          // NULL dates become DateTime.MinValue, which both save procedures turn back into NULL.
          dt_od             = myReader.IsDBNull(3)?DateTime.MinValue:myReader.GetDateTime(3);
          dt_do             = myReader.IsDBNull(4)?DateTime.MinValue:myReader.GetDateTime(4);
          //Dodane sNazwaWersji, sNazwaRozliczenia, sKomentarz
          sNazwaWersji      = myReader.IsDBNull(5)?"":myReader.GetString(5);
          sNazwaRozliczenia = myReader.IsDBNull(6)?"":myReader.GetString(6);
          sKomentarz        = myReader.IsDBNull(7)?"":myReader.GetString(7);
          #region REKORD_11
          // For this script version the stored XML text is rewritten so that the listed f11
          // variables are declared int instead of money before the control opens it. The match is
          // exact text, so a tag written with other spacing or attribute order is left as it is.
          if (id_wersji.Equals(87))
          {//wersja PITREK_2012
            t_dane = t_dane.Replace("<var name=\"f11_p39\" type=\"money\">",
                                    "<var name=\"f11_p39\" type=\"int\">"); //rek A
            t_dane = t_dane.Replace("<var name=\"f11_p44\" type=\"money\">",
                                    "<var name=\"f11_p44\" type=\"int\">"); //rek B 
            t_dane = t_dane.Replace("<var name=\"f11_p48\" type=\"money\">",
                                    "<var name=\"f11_p48\" type=\"int\">"); //rek C 
            t_dane = t_dane.Replace("<var name=\"f11_p51\" type=\"money\">",
                                    "<var name=\"f11_p51\" type=\"int\">"); //rek D 
            t_dane = t_dane.Replace("<var name=\"f11_p54\" type=\"money\">",
                                    "<var name=\"f11_p54\" type=\"int\">"); //rek E 
            t_dane = t_dane.Replace("<var name=\"f11_p58\" type=\"money\">",
                                    "<var name=\"f11_p58\" type=\"int\">"); //rek F 
            t_dane = t_dane.Replace("<var name=\"f11_p62\" type=\"money\">",
                                    "<var name=\"f11_p62\" type=\"int\">"); //rek G 
            t_dane = t_dane.Replace("<var name=\"f11_p66\" type=\"money\">",
                                    "<var name=\"f11_p66\" type=\"int\">"); //rek H 
            t_dane = t_dane.Replace("<var name=\"f11_p70\" type=\"money\">",
                                    "<var name=\"f11_p70\" type=\"int\">"); //rek I 
            t_dane = t_dane.Replace("<var name=\"f11_p74\" type=\"money\">",
                                    "<var name=\"f11_p74\" type=\"int\">"); //rek J 
          }
          #endregion
        }
        else
          return false;
      }
      catch(Exception e)
      {
        Wspolne.HandleException(e);
        return false;
      }  
      finally
      {
        if(myReader!=null && !myReader.IsClosed)
          myReader.Close();
      }
      return true;
    }

    private void SetMotorMode()
    {
      // Only the exact name "rozliczenie roczne" enables the view menu. Any other version fixes
      // the menu on the forms view with both items disabled. Only menu state changes here, not the
      // control's tabs.
      if(this.sNazwaWersji.Equals("rozliczenie roczne"))
      {
        this.menuWidokRozliczenie.Checked = true;
        this.menuWidokFormularze.Checked = false;
        this.menuWidokRozliczenie.Enabled = true;
        this.menuWidokFormularze.Enabled = true;
      }
      else
      {
        this.menuWidokFormularze.Checked = true;
        this.menuWidokRozliczenie.Checked = false;
        this.menuWidokRozliczenie.Enabled = false;
        this.menuWidokFormularze.Enabled = false;
      }
    }

    /// <summary>
    /// Marks the forms view in the menu, hides the tabs and the wizard list, and switches the
    /// control to tab 1; it always returns 1.
    /// </summary>
    public int HideWizzard()
    {
      this.menuWidokRozliczenie.Checked = false;
      this.menuWidokFormularze.Checked = true;
      this.axMotorX1.HideTabs(1);
      this.axMotorX1.SwitchToTab(1);
      axMotorX1.HideWizardList(1);
      return 1;
    }
    
    /// <summary>
    /// Mirror of HideWizzard with argument 0; it always returns 1.
    /// </summary>
    public int ShowWizzard()
    {
      this.menuWidokRozliczenie.Checked = true;
      this.menuWidokFormularze.Checked = false;
      this.axMotorX1.HideTabs(0);
      this.axMotorX1.SwitchToTab(0);
      axMotorX1.HideWizardList(0);
      return 1;
    }

    public void Zapisz()
    {
      // The export dates are accepted in either order of parts, such as "2013-03-31" or
      // "31-03-2013".
      string[] dat = {"yyyy-MM-dd","dd-MM-yyyy"};
      DateTime    nowa_dt_od = this.dt_od;
      DateTime    nowa_dt_do = this.dt_do;
      bool        ok_od=false;
      bool        ok_do=false;

      // A zero result from SaveUserData ends the save silently, with nothing stored and the
      // modified state unchanged.
      if(axMotorX1.SaveUserData()!=0)
      {
        t_dane = axMotorX1.GetUserData();
        export = axMotorX1.GetExport();
        string      xpath_exod="Export/var[@name='exDataOD']";    //rozliczenia od
        string      xpath_exdo="Export/var[@name='exDataDO']";    //rozliczenia do

        XmlDocument exdoc = new XmlDocument();
        // An empty export (ExportXML2db stores nothing for it) reads as one without variables.
        exdoc.LoadXml(String.IsNullOrEmpty(export) ? "<Export/>" : export);
        XmlNode     el_exod=exdoc.SelectSingleNode(xpath_exod);
        XmlNode     el_exdo=exdoc.SelectSingleNode(xpath_exdo);
        // The period changes only when both dates parse. If only the start parses, both old dates
        // are kept.
        if(el_exod!=null && el_exdo!=null)
        {
          try
          {
            nowa_dt_od=System.DateTime.ParseExact (el_exod.InnerText.Trim(), dat, System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None);
            ok_od = true;
          }
          catch(Exception)
          {
          }
          try
          {
            nowa_dt_do=System.DateTime.ParseExact (el_exdo.InnerText.Trim(), dat, System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None);
            ok_do = true;
          }
          catch(Exception)
          {
          }
          if(ok_od)
          {
            if(ok_do)
            {
              this.dt_od=nowa_dt_od;
              this.dt_do=nowa_dt_do;
            }
          }
        }
        //Sprawdzanie czy rozliczenie jest korektą
        string      xpath_charakter="Export/var[@name='korekta' and .='k']";    //charakter
        XmlDocument exdoc2 = new XmlDocument();
        exdoc2.LoadXml(String.IsNullOrEmpty(export) ? "<Export/>" : export);
        XmlNode     el_charakter=exdoc2.SelectSingleNode(xpath_charakter);
        string      xpath_charakter2="//var[@name='fCel_zlozenia']";    //charakter
        XmlDocument exdoc3 = new XmlDocument();
        exdoc3.LoadXml(t_dane);
        XmlNode     el_charakter2=exdoc3.SelectSingleNode(xpath_charakter2);
        
        // An export variable korekta equal to "k" wins. Otherwise fCel_zlozenia in the user data
        // decides: "2" sets the correction flag and any other value clears it.
        if (el_charakter!=null) 
        {
          korekta= (el_charakter.InnerText=="k")?true:false;
        }
        else if (el_charakter2!=null)
        {
          korekta= (el_charakter2.InnerText=="2")?true:false;
        }

        exdoc2=null;
        el_charakter=null;
        exdoc3=null;
        el_charakter2=null;
        //Sprawdzanie czy rozliczenie jest korektą - Koniec

        if(ZapiszRozliczenie())
        {
          // Only a committed save clears the modified state, so the callers that check IsModified
          // after Zapisz can tell a failed or cancelled save from a good one.
          axMotorX1.SetModified(3,0);
          if(AfterSave!=null)
          {
            AfterSave(this,new EventArgs());
          }
        }
      }
    }

   
    public bool ZapiszRozliczenie()
    {
      // A null shared connection returns false without opening a transaction or showing the
      // rollback message.
      SqlConnection conn = Wspolne.GetConnection();
      if(conn==null)
        return false;
      
      // The settlement row, its e-declarations and its exported values are committed together or
      // not at all. Every false result from the steps below rolls back and tells the user nothing
      // was saved; a new settlement then has no id again.
      int id_przed = id_rozliczenia;
      // The transaction is on the shared connection, so every command in the steps below must have
      // this transaction set to run on it.
      SqlTransaction myTran = conn.BeginTransaction();
      try
      {
        if(id_rozliczenia==-1)
        {
          if(!DodajRozliczenie(conn,myTran))
          {
            rollbackOcured(myTran);
            id_rozliczenia = id_przed;
            return false;
          }
        }
        else
        {
          if(!ZmienRozliczenie(conn,myTran))
          {
            rollbackOcured(myTran);
            id_rozliczenia = id_przed;
            return false;
          }
        }
        if(!ExportXML2db(conn,myTran))
        {
          rollbackOcured(myTran);
          id_rozliczenia = id_przed;
          return false;
        }

        // Commit happens only after the settlement row and the export rows are both written.
        myTran.Commit();
        return true;
      }
      catch(Exception e)
      { 
        Wspolne.HandleException(e);
        rollbackOcured(myTran);
        id_rozliczenia = id_przed;
      }
      return false;
    }
    

    /// <summary>
    /// Returns false when the user cancels the name dialog, which makes ZapiszRozliczenie roll back
    /// and report nothing saved. Exceptions other than SqlException, such as a bad version string
    /// or year, propagate to ZapiszRozliczenie's catch.
    /// </summary>
    private bool DodajRozliczenie(SqlConnection conn, SqlTransaction myTran)
    {
      try
      {
        //id  -  id z bazy danych (nadawane przez program)
        //idklient  -  id Klienta (nadawane przez program)
        //idfirma  -  id Firmy (nadawane przez program)
        //imotorv  -  wersja motora
        //iskryptv  -  wersja skryptu
        //swizzard  -  nazwa wizardu
        //irok  -  rok skryptu
        //snazwa  -  nazwa rozliczenia
        //skomentarz  -  komentarz do rozliczenia
        //dtOkresOd  -  od (tylko dla rocznego)
        //dtOkresDo  -  do (tylko dla rocznego)
        //tdane  -  dane przechowywane w skrypcie

        PodajNazwe name = new PodajNazwe();
        // The dialog starts with the current name and comment, "Bez nazwy" and empty for a new
        // settlement.
        name.textBox1.Text=sNazwaRozliczenia;
        name.textBox2.Text=sKomentarz;
        
        DialogResult res = name.ShowDialog();
        if(res==DialogResult.OK)
        {
          sNazwaRozliczenia=name.textBox1.Text;
          sKomentarz=name.textBox2.Text;
          
          //Sprawdzanie wielkości nazwy i komentarza
          if(sNazwaRozliczenia.Length > 127)
            sNazwaRozliczenia=sNazwaRozliczenia.Substring(0,127);
          // Name and comment are cut to 127 and 2000 characters before they are sent.
          if(sKomentarz.Length > 2000)
            sKomentarz=sKomentarz.Substring(0,2000);
          //Sprawdzanie wielkości nazwy i komentarza - KONIEC
        }
        else
          return false;

        SqlCommand sp = new SqlCommand("spRozliczenie",conn);
        sp.Transaction = myTran;
        sp.CommandType = CommandType.StoredProcedure;
        SqlParameter param = sp.Parameters.Add("@id",SqlDbType.Int);
        param.Value = DBNull.Value;

        param = sp.Parameters.Add("@idklient",SqlDbType.Int);
        param.Value = id_klienta;
        param = sp.Parameters.Add("@idfirma",SqlDbType.Int);
        param.Value = id_firmy;
        param = sp.Parameters.Add("@imotorv",SqlDbType.Int);

        //Obsługa wersji rozliczenia
        string wersja = axMotorX1.GetMotorVersion();
        string[] sVersion = wersja.Split(new char[]{'.'},4);
        param.Value = (Convert.ToInt32(sVersion[0]) * 256*256*256)+(Convert.ToInt32(sVersion[1])) * 256*256 + (Convert.ToInt32(sVersion[2])) * 256 + (Convert.ToInt32(sVersion[3]));

        param = sp.Parameters.Add("@iskryptv",SqlDbType.Int);
        param.Value = id_wersji;

        param = sp.Parameters.Add("@swizzard",SqlDbType.VarChar);
        if(nazwa_wizzarda==null)
          param.Value = DBNull.Value;
        else
          param.Value = nazwa_wizzarda;

        param = sp.Parameters.Add("@irok",SqlDbType.Int);
        // Convert.ToInt32 returns 0 for a null year and throws a FormatException for an empty one,
        // which rolls back the whole save.
        param.Value = Convert.ToInt32(sRokSkryptu);
        
        param = sp.Parameters.Add("@snazwa",SqlDbType.VarChar);
        param.Value = this.sNazwaRozliczenia;

        param = sp.Parameters.Add("@skomentarz",SqlDbType.VarChar);
        param.Value = this.sKomentarz;

        param = sp.Parameters.Add("@c_charakter",SqlDbType.VarChar);
        // A char value sent through a VarChar parameter, 'k' for a correction and 'p' otherwise.
        param.Value = korekta?'k':'p';

        param = sp.Parameters.Add("@dtOkresOd",SqlDbType.DateTime);
        if(this.dt_od==DateTime.MinValue)
          param.Value=DBNull.Value;
        else
          param.Value=this.dt_od;

        param = sp.Parameters.Add("@dtOkresDo",SqlDbType.DateTime);
        if(this.dt_do==DateTime.MinValue)
          param.Value=DBNull.Value;
        else
          param.Value=this.dt_do;

        param = sp.Parameters.Add("@tdane",SqlDbType.Text);
        param.Value = this.t_dane;
        
        param = sp.Parameters.Add("@idout",SqlDbType.Int);
        param.Direction = ParameterDirection.Output;
        
        sp.ExecuteNonQuery();
        // The new id from @idout is what ExportXML2db and ZapiszEdeklaracje write as the
        // settlement id.
        this.id_rozliczenia = Convert.ToInt32(param.Value);

        //edeklaracje
        if(edeklaracje != null)
        {
          // The just-saved user data is parsed again to find rozl/rozldecldata, from which
          // ZapiszEdeklaracje takes each declaration's details.
          XmlDocument docdane = new XmlDocument();
          XmlTextReader reader = new XmlTextReader(t_dane, XmlNodeType.Document, null);
          docdane.Load (reader);
          XmlNode eldane=docdane.SelectSingleNode("rozl/rozldecldata");

          XmlNodeList nodelist = edeklaracje.SelectNodes("Edeklaracja");
          if(nodelist.Count>0)
          {
            foreach(XmlNode nd in nodelist)
            {
              // Only e-declarations with a non-empty DataUtworzenia are stored. One failed insert
              // returns false, and the whole transaction rolls back.
              if(nd.SelectSingleNode("DataUtworzenia") != null && nd.SelectSingleNode("DataUtworzenia").InnerText != "")
                if(!ZapiszEdeklaracje(conn, myTran, nd, eldane))
                  return false;
            }
          }
        }
      }
      catch(SqlException e)
      { 
        // A SQL error shows the full exception text before the usual handling, and then the method
        // falls through to the id test below.
        MessageBox.Show(e.ToString());
        Wspolne.HandleException(e);
      }
      // Success is judged by whether the procedure produced an id for the settlement.
      if (id_rozliczenia == -1)
	      return false;
      return true;
    }

    /// <summary>
    /// Reuses spRozliczenie with the existing id. Only the data, the correction flag and the period
    /// dates carry values; client, firm, versions, wizard, year, name and comment are sent as NULL.
    /// E-declarations are not written on this path.
    /// </summary>
    private bool ZmienRozliczenie(SqlConnection conn, SqlTransaction myTran)
    {
      try
      {
        SqlCommand sp = new SqlCommand("spRozliczenie",conn);
        sp.CommandType = CommandType.StoredProcedure;
        sp.Transaction = myTran;

        SqlParameter param = sp.Parameters.Add("@id",SqlDbType.Int);
        param.Value=this.id_rozliczenia;

        param = sp.Parameters.Add("@tdane",SqlDbType.NText);
        param.Value = this.t_dane;

        param = sp.Parameters.Add("@idklient",SqlDbType.Int);
        param.Value = DBNull.Value;
        param = sp.Parameters.Add("@idfirma",SqlDbType.Int);
        param.Value = DBNull.Value;
        param = sp.Parameters.Add("@imotorv",SqlDbType.Int);
        param.Value = DBNull.Value;
        param = sp.Parameters.Add("@iskryptv",SqlDbType.Int);
        param.Value = DBNull.Value;
        param = sp.Parameters.Add("@swizzard",SqlDbType.VarChar);
        param.Value = DBNull.Value;
        param = sp.Parameters.Add("@irok",SqlDbType.Int);
        param.Value = DBNull.Value;
        param = sp.Parameters.Add("@snazwa",SqlDbType.VarChar);
        param.Value = DBNull.Value;
        param = sp.Parameters.Add("@skomentarz",SqlDbType.VarChar);
        param.Value = DBNull.Value;

        param = sp.Parameters.Add("@c_charakter",SqlDbType.VarChar);
        param.Value = korekta?'k':'p';

        param = sp.Parameters.Add("@dtOkresOd",SqlDbType.DateTime);
        if(this.dt_od==DateTime.MinValue)
          param.Value=DBNull.Value;
        else
          param.Value=this.dt_od;

        param = sp.Parameters.Add("@dtOkresDo",SqlDbType.DateTime);
        if(this.dt_do==DateTime.MinValue)
          param.Value=DBNull.Value;
        else
          param.Value=this.dt_do;

        param = sp.Parameters.Add("@idout",SqlDbType.Int);
        param.Direction = ParameterDirection.Output;

        sp.ExecuteNonQuery();      
      }
      catch(SqlException e)
      { 
        Wspolne.HandleException(e);
        return false;
      }
     
      return true;
    }

    //Export2DBXML
    //------------------------------------------------------------
    public bool ExportXML2db(SqlConnection conn, SqlTransaction myTran)
    {
      // An empty export succeeds without touching the rows already stored for this settlement.
      if(export==null || export=="")
        return true;

      XmlDocument doc;
      XmlNode	node;
      ArrayList wiersze = new ArrayList();

      try
      {
        doc = new XmlDocument();
        doc.LoadXml(export);
        node = doc.SelectSingleNode("Export");

        // Each var becomes one row of name, type letter, text, int and money values. A var without
        // a name or type attribute, or with an empty type, throws and the export fails.
        foreach (XmlElement element in node.SelectNodes("var"))
        {
          string n = element.Attributes["name"].Value;
          char t = element.Attributes["type"].Value[0];
          string v = element.InnerText;
          object i=DBNull.Value;
          object m=DBNull.Value;
          object s=DBNull.Value;
          if(v!=null)
          {
            if(t=='m' || t=='M')
            {
              // Money text loses its apostrophes, so "1'234.50" is sent as "1234.50" and converted
              // by convert(money) in the insert.
              if(v!="")
                m=v.Replace("'","");
            }
            else if(t=='i' || t=='I')
            {
              if(v!="")
              {
                try
                {
                  // Integers may come with six zero decimals: "15.000000" becomes 15. Any other
                  // format shows a message and fails the save.
                  v = v.Trim().Replace(".000000","");
                  i=int.Parse(v);
                }
                catch 
                {							
                  MessageBox.Show("Znaleziono liczbę zapisaną w błędnym formacie.","Uwaga!",MessageBoxButtons.OK,MessageBoxIcon.Error);
					        return false;
                }
              }
            }
            else
              s=v;
          }

          // Letter types are stored in their own case, so 'M' stays 'M'. Any other type character,
          // such as '1', is stored as 't', and that row's value goes in the text column.
          if(t>='a' && t<='z'){}
          else
            if(t>='A' && t<='Z'){}
            else
              t='t';
          wiersze.Add(new object[]{n, t.ToString(), s, i, m});
        }  
      }
      catch(Exception e)
      { 
        Wspolne.HandleException(e);
        return false;
      }

      //Zapisanie danych
      SqlCommand myCommand= null;
      try
      {
        // All earlier rows of this settlement are deleted and every var is inserted again. Inside
        // the transaction, a rollback brings the old rows back.
        myCommand = new SqlCommand("delete from tDaneRozliczenia where id_rozl=@id_rozl",conn);
        myCommand.Transaction = myTran;
        myCommand.CommandType = CommandType.Text;
        myCommand.Parameters.AddWithValue("@id_rozl",id_rozliczenia);
        myCommand.ExecuteNonQuery();

        foreach(object[] wiersz in wiersze)
        {
          myCommand = new SqlCommand("INSERT INTO tDaneRozliczenia (id_rozl,s_nazwa,c_typ,s_wartosc,i_wartosc,m_wartosc)" +
            " VALUES (@id_rozl,@s_nazwa,@c_typ,@s_wartosc,@i_wartosc,convert(money,@m_wartosc))",conn);
          myCommand.Transaction = myTran;
          myCommand.CommandType = CommandType.Text;
          myCommand.Parameters.AddWithValue("@id_rozl",id_rozliczenia);
          myCommand.Parameters.AddWithValue("@s_nazwa",wiersz[0]);
          myCommand.Parameters.AddWithValue("@c_typ",wiersz[1]);
          myCommand.Parameters.AddWithValue("@s_wartosc",wiersz[2]);
          myCommand.Parameters.AddWithValue("@i_wartosc",wiersz[3]);
          myCommand.Parameters.AddWithValue("@m_wartosc",wiersz[4]);
          myCommand.ExecuteNonQuery();
        }
      }
      catch(SqlException e)
      { 
        Wspolne.HandleException(e);
        return false;
      }
      return true;
    }
    //==============================================================


    public bool ZapiszEdeklaracje(SqlConnection conn, SqlTransaction myTran, XmlNode nde, XmlNode ndr)
    {
      // Creation and send dates carry a time, such as "2013-04-30 12:05:00". A value in another
      // format throws a FormatException, which is not caught here and rolls back the save.
      string[] dat = {"yyyy-MM-dd HH:mm:ss","dd-MM-yyyy HH:mm:ss"};

      XmlNode decldata = null;
      string kod = null;

      if(nde.Attributes["kod"]!=null && nde.Attributes["kod"].Value!="")
      {
        // Both conditions are needed for the decldata lookup, while sId_edekl below takes kod even
        // when it is empty.
        kod = nde.Attributes["kod"].Value;
        // The kod attribute picks the matching decldata element under rozl/rozldecldata. Without
        // kod, every field read from decldata below stays null.
        decldata=ndr.SelectSingleNode("decldata[@name=\""+kod+"\"]");
      }

      try
      {
        SqlCommand myCommand = new SqlCommand();
        myCommand.Transaction = myTran;
        myCommand.CommandType = CommandType.Text;
        myCommand.Connection = conn;

        myCommand.CommandText = "INSERT INTO " +
          "tEDEKLARACJE " +
          "(" +
          "id_rozliczenia, " +
          "sId_edekl, " +
          "cTrybRoboczy, " +
          "sStatusElfina, " +
          "dtUtworzenia, " +
          "tDeklaracjaUtworzona, " +
          "tDeklaracjaWysylka, " +
          "sNazwa, " +
          "sXSLT, " +
          "sOkres, " +
          "sPodatnik, " +
          "sCharakter, " +
          "cPodpis_cyfrowy, " +
          "dtModyfikacji, " +
          "sNumerReferencyjny, " +
          "iStatusNumer, " +
          "sStatusOpis, " +
          "tTrescUPO)" +
          "VALUES (" +
          "@id_rozliczenia, " +
          "@sId_edekl, " +
          "@cTrybRoboczy, " +
          "@sStatusElfina, " +
          "@dtUtworzenia, " +
          "@tDeklaracjaUtworzona, " +
          "@tDeklaracjaWysylka, " +
          "@sNazwa, " +
          "@sXSLT, " +
          "@sOkres, " +
          "@sPodatnik, " +
          "@sCharakter, " +
          "@cPodpis_cyfrowy, " +
          "@dtModyfikacji, " +
          "@sNumerReferencyjny, " +
          "@iStatusNumer, " +
          "@sStatusOpis, " +
          "@tTrescUPO)";

        // Parameters.Add with a value lets the provider infer each parameter type from the .NET
        // value.
        myCommand.Parameters.Add("@id_rozliczenia",this.id_rozliczenia);

        if(nde.Attributes["kod"]!=null)
          myCommand.Parameters.Add("@sId_edekl",nde.Attributes["kod"].Value);
        else
          myCommand.Parameters.Add("@sId_edekl",DBNull.Value);

        // "t" marks the work mode; any other mode, or none, stores NULL.
        if(nde.Attributes["tryb"]!=null && nde.Attributes["tryb"].Value.Equals("roboczy"))
          myCommand.Parameters.Add("@cTrybRoboczy","t");
        else
          myCommand.Parameters.Add("@cTrybRoboczy",DBNull.Value);

        if(nde.SelectSingleNode("StatusElfina")!=null && nde.SelectSingleNode("StatusElfina").InnerText!="")
          myCommand.Parameters.Add("@sStatusElfina",Wspolne.LowercaseFirst(nde.SelectSingleNode("StatusElfina").InnerText));
        else
          myCommand.Parameters.Add("@sStatusElfina",DBNull.Value);

        if(nde.SelectSingleNode("DataUtworzenia")!=null && nde.SelectSingleNode("DataUtworzenia").InnerText!="")
          myCommand.Parameters.Add("@dtUtworzenia",
            System.DateTime.ParseExact (nde.SelectSingleNode("DataUtworzenia").InnerText.Trim(), dat, System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None));
        else
          myCommand.Parameters.Add("@dtUtworzenia",DBNull.Value);

        if(nde.SelectSingleNode("Dane")!=null && nde.SelectSingleNode("Dane").InnerText!="")
          myCommand.Parameters.Add("@tDeklaracjaUtworzona",nde.SelectSingleNode("Dane").InnerText);
        else
          myCommand.Parameters.Add("@tDeklaracjaUtworzona",DBNull.Value);

        if(nde.SelectSingleNode("DaneDoWysylki")!=null && nde.SelectSingleNode("DaneDoWysylki").InnerText!="")
          myCommand.Parameters.Add("@tDeklaracjaWysylka",nde.SelectSingleNode("DaneDoWysylki").InnerText);
        else
          myCommand.Parameters.Add("@tDeklaracjaWysylka",DBNull.Value);

        if(decldata!=null && decldata.SelectSingleNode("var[@name='formularz']")!=null && decldata.SelectSingleNode("var[@name='formularz']").InnerText!="")
          myCommand.Parameters.Add("@sNazwa",decldata.SelectSingleNode("var[@name='formularz']").InnerText);
        else
          myCommand.Parameters.Add("@sNazwa",DBNull.Value);

        // The stylesheet name gets the extension appended, so "pit37" is stored as "pit37.xsl".
        if(decldata!=null && decldata.SelectSingleNode("var[@name='arkusz_xsl']")!=null && decldata.SelectSingleNode("var[@name='arkusz_xsl']").InnerText!="")
          myCommand.Parameters.Add("@sXSLT",decldata.SelectSingleNode("var[@name='arkusz_xsl']").InnerText+".xsl");
        else
          myCommand.Parameters.Add("@sXSLT",DBNull.Value);

        myCommand.Parameters.Add("@sOkres",DBNull.Value);
        myCommand.Parameters.Add("@sPodatnik",DBNull.Value);

        if(decldata!=null && decldata.SelectSingleNode("var[@name='korekta']")!=null && decldata.SelectSingleNode("var[@name='korekta']").InnerText!="")
        {
          string korekta = decldata.SelectSingleNode("var[@name='korekta']").InnerText;
          // "k" is stored as "korekta" and any other non-empty value as "pierwotne".
          myCommand.Parameters.Add("@sCharakter",(korekta.Equals("k"))?"korekta":"pierwotne");
        }
        else
          myCommand.Parameters.Add("@sCharakter",DBNull.Value);

        if(decldata!=null && decldata.SelectSingleNode("var[@name='autoryzacja']")!=null && decldata.SelectSingleNode("var[@name='autoryzacja']").InnerText!="")
        {
          string cyfrowy = decldata.SelectSingleNode("var[@name='autoryzacja']").InnerText;
          // "1" is stored as "n" and any other non-empty value as "t".
          myCommand.Parameters.Add("@cPodpis_cyfrowy",(cyfrowy.Equals("1"))?"n":"t");                     
        }
        else
          myCommand.Parameters.Add("@cPodpis_cyfrowy",DBNull.Value);

        XmlNode wysylka=null;
        // The work mode reads the Wysylki/Robocza record and every other mode reads
        // Wysylki/Testowa. Without Wysylki, all send fields below are NULL.
        if(nde.SelectSingleNode("Wysylki")!=null)
        {
          if(nde.Attributes["tryb"]!=null && nde.Attributes["tryb"].Value.Equals("roboczy"))
            wysylka = nde.SelectSingleNode("Wysylki/Robocza");
          else
            wysylka = nde.SelectSingleNode("Wysylki/Testowa");
        }


        // The send date is stored as the modification date.
        if(wysylka!=null && wysylka.SelectSingleNode("DataWysyłki")!=null && wysylka.SelectSingleNode("DataWysyłki").InnerText!="")
          myCommand.Parameters.Add("@dtModyfikacji",
            System.DateTime.ParseExact (wysylka.SelectSingleNode("DataWysyłki").InnerText.Trim(), dat, System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None));
        else
          myCommand.Parameters.Add("@dtModyfikacji",DBNull.Value);

        if(wysylka!=null && wysylka.SelectSingleNode("NumerReferencyjny")!=null && wysylka.SelectSingleNode("NumerReferencyjny").InnerText!="")
          myCommand.Parameters.Add("@sNumerReferencyjny",wysylka.SelectSingleNode("NumerReferencyjny").InnerText);
        else
          myCommand.Parameters.Add("@sNumerReferencyjny",DBNull.Value);

        if(wysylka!=null && wysylka.SelectSingleNode("UPO")!=null && wysylka.SelectSingleNode("UPO").InnerText!="")
          myCommand.Parameters.Add("@tTrescUPO",wysylka.SelectSingleNode("UPO").InnerText);
        else
          myCommand.Parameters.Add("@tTrescUPO",DBNull.Value);

        // The UPO status fields are preferred over the general status fields, for both the number
        // and the description; the number is sent as text.
        if(wysylka!=null && wysylka.SelectSingleNode("StatusUpoNumer")!=null && wysylka.SelectSingleNode("StatusUpoNumer").InnerText!="")
          myCommand.Parameters.Add("@iStatusNumer",wysylka.SelectSingleNode("StatusUpoNumer").InnerText);
        else if(wysylka!=null && wysylka.SelectSingleNode("StatusNumer")!=null && wysylka.SelectSingleNode("StatusNumer").InnerText!="")
          myCommand.Parameters.Add("@iStatusNumer",wysylka.SelectSingleNode("StatusNumer").InnerText);
        else
          myCommand.Parameters.Add("@iStatusNumer",DBNull.Value);

        if(wysylka!=null && wysylka.SelectSingleNode("StatusUpoOpis")!=null && wysylka.SelectSingleNode("StatusUpoOpis").InnerText!="")
          myCommand.Parameters.Add("@sStatusOpis",wysylka.SelectSingleNode("StatusUpoOpis").InnerText);
        else if(wysylka!=null && wysylka.SelectSingleNode("StatusOpis")!=null && wysylka.SelectSingleNode("StatusOpis").InnerText!="")
          myCommand.Parameters.Add("@sStatusOpis",wysylka.SelectSingleNode("StatusOpis").InnerText);
        else
          myCommand.Parameters.Add("@sStatusOpis",DBNull.Value);

        myCommand.ExecuteNonQuery();
      }
      catch(SqlException e)
      { 
        Wspolne.HandleException(e);
        return false;
      }
      return true;
    }  

    /// <summary>
    /// Every failure path in ZapiszRozliczenie comes through here, so each failed save rolls back
    /// and shows the same message.
    /// </summary>
    private void rollbackOcured(SqlTransaction tran)
    {
      tran.Rollback();
      MessageBox.Show("Rozliczenie nie zostało zapisane.",
        "Uwaga!",
        MessageBoxButtons.OK,
        MessageBoxIcon.Error);
    }

    /// <summary>
    /// Offers earlier settlements of the same client to copy data from, and stores the chosen id in
    /// id_arch. Kind 1 lists the previous year's annual settlements and kind 17 lists the current
    /// year's PIT-11 settlements of the firm. Other kinds, a period ending before the cutoff year,
    /// or no connection return at once.
    /// </summary>
    public void CheckArch()
    {
      SqlCommand       myCommand = null;
      SqlDataReader    myReader  = null;
      SqlConnection    conn=Wspolne.GetConnection();

      //i nie otwiera archiwalnych :)
      if(dt_do.Year < 2006 || conn == null)
        return;

      string    title="";
      string    sSQL="";
      if(id_rodzaju == 1)  //PIT36
      {
        sSQL  ="select r.id, r.nazwa, data_rozliczenia from vRozliczenia r where r.okres="  
          +(dt_do.Year - 1)
          +" and r.aktywny='t' "+
          "and r.id_klient="+id_klienta+" and r.typ_rozliczenia='"+"rozliczenie roczne"+"'";
        title = "Znaleziono rozliczenia archiwalne z ubiegłych lat. Jeśli chcesz wykorzystać znajdujące się w nich dane  wybierz rozliczenie i naciśnij 'OK'";
      }
      else if(id_rodzaju == 17) //PIT11
      {
        sSQL  ="select r.id, r.nazwa, data_rozliczenia from vRozliczenia r where r.okres="  
          +(dt_do.Year)
          +" and r.aktywny='t' and r.typ_rozliczenia='"+"PIT-11"+"' and r.id_firma="+id_firmy+
          " and r.id_klient="+id_klienta;
        title = "Znaleziono rozliczenia PIT11 z bieżącego roku. Jeśli chcesz wykorzystać znajdujące się w nich dane  wybierz rozliczenie i naciśnij 'OK'";
      }
      else
        return;
      
      
      try
      { 
        myCommand = new SqlCommand(sSQL,conn);
        myReader  = myCommand.ExecuteReader();
        bool show = false;
        WybierzRozliczenie  okno = new WybierzRozliczenie();
        while(myReader.Read())
        {
          show    = true;
          ListViewItem item = new ListViewItem();
          // The item's Tag keeps the settlement id. The name and the settlement date are read as
          // strings, so a NULL in either throws.
          item.Tag  = myReader.GetInt32(0);
          item.Text = myReader.GetString(1);
          item.SubItems.Add(myReader.GetString(2));
          okno.listView1.Items.Add(item);
        }
        // With no matching settlements no window is shown and id_arch keeps its value.
        if(!show )
          return;

        okno.label1.Text = title;
        okno.ShowDialog();
        // id_arch takes whatever the window holds in id_zrodla once it closes, whichever way it is
        // closed.
        id_arch = okno.id_zrodla;
      }
      catch(SqlException e)
      { 
        Wspolne.HandleException(e);
        return;
      }
      finally
      {
        if(myReader!=null && !myReader.IsClosed)
          myReader.Close();
      }
      return;
    }
    
    //Methoda sprawdza i zapisuje ostatnio wprowadzone dane z deklaracji VAT -7
    //id_arch = <id ostatni wprowadzonych danych deklaracji VAT-7>
    public void CheckArchVat()
    {
      
      int[]           oc={29,30};                   //tablica ze wskazaniem deklaracji VAT-7
      int             indeks=Array.IndexOf(oc,id_rodzaju);//wyszukanie ostatnich wprowadzonych danych
      if (indeks==-1)                                     //deklaracji VAT-7, -1 wyszukiwanie
        return;
     
//--------------------pobranie danych dotyczących deklaracji----------------------
//--------------VAT-7 miesiecznej i kwartalnej--------------------
      if(Wspolne.IsConnOpen())
      {
        SqlConnection       conn=Wspolne.GetConnection();
        SqlCommand          myCommand = null;
        SqlDataReader       myReader  = null;
        if (conn==null)
          return;
        try
	      { 
          myCommand = new SqlCommand();
          myCommand.Connection=conn;
          // vRozliczenia gives OkresOd as text yyyy.mm.dd (style 102), which convert leaves as it
          // is, so the start is written the same way, e.g. '2013.03.01'. Of the earlier settlements
          // of the same kind, firm and client, the highest id wins.
          myCommand.CommandText=
              "SELECT max(id) from vRozliczenia "+
              "r where convert(varchar, r.OkresOd, 112) < '"+dt_od.ToString("yyyy.MM.dd")+"' and r.aktywny='t' and r.id_rodzaj =" +id_rodzaju+
              " and r.id_firma="+id_firmy+" and r.id_klient="+id_klienta;
          myReader  = myCommand.ExecuteReader();
          // MAX over no rows still returns one NULL row, so IsDBNull leaves id_arch unchanged when
          // nothing earlier exists.
          if(myReader.Read() && !myReader.IsDBNull(0)) 
            id_arch=myReader.GetInt32(0).ToString();
          myReader.Close();
        }
        catch(SqlException e)
        { 
          Wspolne.HandleException(e);
          return;
        }
        finally
        {
          if(myReader!=null && !myReader.IsClosed)
            myReader.Close();
        }
      }
      return;
    }

    /// <summary>
    /// True when at least one active PIT-11 settlement exists for the period's year, firm and
    /// client. A closed or null connection, no rows or a SQL error give false.
    /// </summary>
    public bool CheckArchFirst()
    {
      if (Wspolne.IsConnOpen())
      {
        SqlConnection    conn=Wspolne.GetConnection();
        if (conn==null)
          return false;
        try
        {
          SqlCommand       myCommand = new SqlCommand();
          myCommand.Connection=conn;
          myCommand.CommandText ="SELECT count(*) from vRozliczenia r where r.okres="  
                                    +(dt_do.Year)
                                    +" and r.aktywny='t' and r.typ_rozliczenia='"+"PIT-11"+
                                    "' and r.id_firma="+id_firmy+
                                    " and r.id_klient="+id_klienta;
          int cnt=(int)myCommand.ExecuteScalar();
          if(cnt==0) 
            return false;
          return true;
        }
        catch(SqlException e)
        { 
          Wspolne.HandleException(e);
          return false;
        }
      }
      else
        return false;
    }

    /// <summary>
    /// True when any e-declaration row is stored for the current settlement. A null connection or a
    /// SQL error gives false.
    /// </summary>
    public bool EdeklaracjeExist()
    {
      SqlConnection       conn=Wspolne.GetConnection();
      if (conn==null)
        return false;

      try
      {
        SqlCommand       myCommand = new SqlCommand();
        myCommand.Connection=conn;
        myCommand.CommandText ="select count(*) from tEDEKLARACJE where id_rozliczenia='"+id_rozliczenia+"'";
        int cnt=(int)myCommand.ExecuteScalar();
        if(cnt > 0) 
          return true;
      }
      catch(SqlException e)
      { 
        Wspolne.HandleException(e);
        return false;
      }

      return false;
    }

    /// <summary>
    /// Toolbar buttons 0 and 1 are Nowy and zapisz, in the order they were added; printing stays
    /// enabled. The cleared flag makes the forms read-only only on the next InitMotor.
    /// </summary>
    public void SetRO()
    {
      menuPlikNowy.Enabled = false;      //Nowy
      toolBar5.Buttons[0].Enabled=false;

      menuPlikZapisz.Enabled = false;   //Zapisz
      toolBar5.Buttons[1].Enabled=false;

      bCzy_Formularze_Aktywne = false;
      rozliczenie_nowe = "0";
    }

    /// <summary>
    /// Reverses SetRO and marks the settlement as new; like SetRO, the forms flag takes effect on
    /// the next InitMotor.
    /// </summary>
    public void SetNew()
    {
      menuPlikNowy.Enabled = true;      //Nowy
      toolBar5.Buttons[0].Enabled=true;

      menuPlikZapisz.Enabled = true;   //Zapisz
      toolBar5.Buttons[1].Enabled=true;

      bCzy_Formularze_Aktywne = true;
      rozliczenie_nowe = "1";
    }

    /// <summary>
    /// Returns "nowe" when the user accepts a copy, "podglad" for preview and "edycja" when no
    /// e-declaration exists. An empty string is returned after a SQL error, and the caller must
    /// handle it.
    /// </summary>
    public string Check_tryb_otwarcia()
    {
      SqlConnection conn=Wspolne.GetConnection();
      try
      {
        SqlCommand       myCommand = new SqlCommand();
        myCommand.Connection=conn;
        myCommand.CommandText ="select count(*) from tEDEKLARACJE where id_rozliczenia='"+id_rozliczenia+"'";
        int cnt=(int)myCommand.ExecuteScalar();
        if(cnt > 0) 
        {
          string mes = "Otwierasz rozliczenie, dla którego wygenerowano wcześniej e-deklaracje."+
            "\n\nJeśli chcesz dokonać w nim zmian, naciśnij \"Tak\" - zostanie utworzone nowe rozliczenie (kopia poprzedniego), a dotychczasowe pozostanie niezmienione.\n\nJeśli chcesz otworzyć rozliczenie w trybie podglądu, w celu wysłania e-deklaracji lub sprawdzenia UPO, naciśnij \"Nie\".";        
          if(DialogResult.Yes==MessageBox.Show(mes,"Uwaga!",MessageBoxButtons.YesNo,MessageBoxIcon.Warning))
            return "nowe";
          else
            return "podglad";
        }
        return "edycja";
      }
      catch(SqlException e)
      { 
        Wspolne.HandleException(e);
        return "";
      }
    }
    #region Dispose i InitializeComponent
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

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OknoMotoru));
      this.toolBar5 = new System.Windows.Forms.ToolBar();
      this.Nowy = new System.Windows.Forms.ToolBarButton();
      this.zapisz = new System.Windows.Forms.ToolBarButton();
      this.drukuj = new System.Windows.Forms.ToolBarButton();
      this.imageList2 = new System.Windows.Forms.ImageList(this.components);
      this.mainMenu2 = new System.Windows.Forms.MainMenu(this.components);
      this.menuPlik = new System.Windows.Forms.MenuItem();
      this.menuPlikNowy = new System.Windows.Forms.MenuItem();
      this.menuPlikZapisz = new System.Windows.Forms.MenuItem();
      this.menuPlikZapiszJako = new System.Windows.Forms.MenuItem();
      this.menuPlikDrukuj = new System.Windows.Forms.MenuItem();
      this.menuItem4 = new System.Windows.Forms.MenuItem();
      this.menuPlikZamknij = new System.Windows.Forms.MenuItem();
      this.menuWidok = new System.Windows.Forms.MenuItem();
      this.menuWidokRozliczenie = new System.Windows.Forms.MenuItem();
      this.menuWidokFormularze = new System.Windows.Forms.MenuItem();
      this.axMotorX1 = new AxMotorXLib.AxMotorX();
      ((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).BeginInit();
      this.SuspendLayout();
      // 
      // toolBar5
      // 
      this.toolBar5.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
      this.toolBar5.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                this.Nowy,
                                                                                this.zapisz,
                                                                                this.drukuj});
      this.toolBar5.ButtonSize = new System.Drawing.Size(48, 20);
      this.toolBar5.Divider = false;
      this.toolBar5.DropDownArrows = true;
      this.toolBar5.ImageList = this.imageList2;
      this.toolBar5.Location = new System.Drawing.Point(0, 0);
      this.toolBar5.Name = "toolBar5";
      this.toolBar5.ShowToolTips = true;
      this.toolBar5.Size = new System.Drawing.Size(872, 32);
      this.toolBar5.TabIndex = 3;
      this.toolBar5.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar5_ButtonClick);
      // 
      // Nowy
      // 
      this.Nowy.ImageIndex = 0;
      this.Nowy.Name = "Nowy";
      this.Nowy.Tag = "0";
      this.Nowy.ToolTipText = "Nowy";
      // 
      // zapisz
      // 
      this.zapisz.ImageIndex = 2;
      this.zapisz.Name = "zapisz";
      this.zapisz.Tag = "2";
      this.zapisz.ToolTipText = "Zapisz";
      // 
      // drukuj
      // 
      this.drukuj.ImageIndex = 3;
      this.drukuj.Name = "drukuj";
      this.drukuj.Tag = "3";
      this.drukuj.ToolTipText = "Drukuj";
      // 
      // imageList2
      // 
      this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
      this.imageList2.TransparentColor = System.Drawing.Color.Silver;
      this.imageList2.Images.SetKeyName(0, "");
      this.imageList2.Images.SetKeyName(1, "");
      this.imageList2.Images.SetKeyName(2, "");
      this.imageList2.Images.SetKeyName(3, "");
      this.imageList2.Images.SetKeyName(4, "");
      // 
      // mainMenu2
      // 
      this.mainMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.menuPlik,
                                                                              this.menuWidok});
      // 
      // menuPlik
      // 
      this.menuPlik.Index = 0;
      this.menuPlik.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                             this.menuPlikNowy,
                                                                             this.menuPlikZapisz,
                                                                             this.menuPlikZapiszJako,
                                                                             this.menuPlikDrukuj,
                                                                             this.menuItem4,
                                                                             this.menuPlikZamknij});
      this.menuPlik.Text = "Plik";
      // 
      // menuPlikNowy
      // 
      this.menuPlikNowy.Index = 0;
      this.menuPlikNowy.Text = "Nowy";
      this.menuPlikNowy.Click += new System.EventHandler(this.menuPlikNowy_Click);
      // 
      // menuPlikZapisz
      // 
      this.menuPlikZapisz.Index = 1;
      this.menuPlikZapisz.Text = "Zapisz";
      this.menuPlikZapisz.Click += new System.EventHandler(this.menuPlikZapisz_Click);
      // 
      // menuPlikZapiszJako
      // 
      this.menuPlikZapiszJako.Index = 2;
      this.menuPlikZapiszJako.Text = "Zapisz jako ...";
      this.menuPlikZapiszJako.Click += new System.EventHandler(this.menuPlikZapiszJako_Click);
      // 
      // menuPlikDrukuj
      // 
      this.menuPlikDrukuj.Index = 3;
      this.menuPlikDrukuj.Text = "Drukuj";
      this.menuPlikDrukuj.Click += new System.EventHandler(this.menuPlikDrukuj_Click);
      // 
      // menuItem4
      // 
      this.menuItem4.Index = 4;
      this.menuItem4.Text = "-";
      // 
      // menuPlikZamknij
      // 
      this.menuPlikZamknij.Index = 5;
      this.menuPlikZamknij.Text = "Zamknij";
      this.menuPlikZamknij.Click += new System.EventHandler(this.menuPlikZamknij_Click);
      // 
      // menuWidok
      // 
      this.menuWidok.Index = 1;
      this.menuWidok.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.menuWidokRozliczenie,
                                                                              this.menuWidokFormularze});
      this.menuWidok.Text = "Widok";
      // 
      // menuWidokRozliczenie
      // 
      this.menuWidokRozliczenie.Index = 0;
      this.menuWidokRozliczenie.Text = "Rozliczenie";
      this.menuWidokRozliczenie.Click += new System.EventHandler(this.menuWidokRozliczenie_Click);
      // 
      // menuWidokFormularze
      // 
      this.menuWidokFormularze.Index = 1;
      this.menuWidokFormularze.Text = "Formularze";
      this.menuWidokFormularze.Click += new System.EventHandler(this.menuWidokFormularze_Click);
      // 
      // axMotorX1
      // 
      this.axMotorX1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.axMotorX1.Enabled = true;
      this.axMotorX1.Location = new System.Drawing.Point(0, 32);
      this.axMotorX1.Name = "axMotorX1";
      this.axMotorX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axMotorX1.OcxState")));
      this.axMotorX1.Size = new System.Drawing.Size(872, 681);
      this.axMotorX1.TabIndex = 4;
      this.axMotorX1.EventImport += new AxMotorXLib._DMotorXEvents_EventImportEventHandler(this.axMotorX1_EventImport);
      this.axMotorX1.EventGetExVar += new AxMotorXLib._DMotorXEvents_EventGetExVarEventHandler(this.axMotorX1_EventGetExVar);
      this.axMotorX1.EventErrorInfo += new AxMotorXLib._DMotorXEvents_EventErrorInfoEventHandler(this.axMotorX1_EventErrorInfo);
      // 
      // OknoMotoru
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(872, 713);
      this.Controls.Add(this.axMotorX1);
      this.Controls.Add(this.toolBar5);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu2;
      this.MinimumSize = new System.Drawing.Size(672, 528);
      this.Name = "OknoMotoru";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.OknoMotoru_Closing);
      this.Load += new System.EventHandler(this.OknoMotoru_Load);
      ((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    
    /// <summary>
    /// Made by InitMotor; the three control event handlers below pass their requests to it.
    /// </summary>
    public MotorEvents me;
    /// <summary>
    /// The control waits for an answer, so SetEventResult runs in finally and sends an empty string
    /// when GetExVar throws. The modified state read at UPO_Start is put back at UPO_End, after the
    /// result is set, so changes in between do not count as edits.
    /// </summary>
    private void axMotorX1_EventGetExVar(object sender, AxMotorXLib._DMotorXEvents_EventGetExVarEvent e)
    {
      string res = "";
      try
      {
        res = me.GetExVar(e.a_sExVar);
      }
      catch(Exception)
      {
      }
      finally
      {
        if(e.a_sExVar=="UPO_Start")
          MotorState = axMotorX1.IsModified(-1);
        this.axMotorX1.SetEventResult(res);
        if(e.a_sExVar=="UPO_End")
          axMotorX1.SetModified(-1, MotorState);
      }
    }    

    /// <summary>
    /// Passes the control's eight import strings to MotorEvents.Import. An error is reported and an
    /// empty result is returned.
    /// </summary>
    private void axMotorX1_EventImport(object sender, AxMotorXLib._DMotorXEvents_EventImportEvent e)
    {
      string res="";
      try
      {
        res = me.Import(e.a_s1,e.a_s2,e.a_s3,e.a_s4,e.a_s5,e.a_s6,e.a_s7,e.a_s8);
      }
      catch(Exception oe)
      {
        Wspolne.HandleException(oe);
      }
      finally
      {
        this.axMotorX1.SetEventResult(res);
      }
    }

    /// <summary>
    /// Shows the message MotorEvents builds from the control's error text; the result sent back is
    /// always empty.
    /// </summary>
    private void axMotorX1_EventErrorInfo(object sender, AxMotorXLib._DMotorXEvents_EventErrorInfoEvent e)
    {
      try
      {
        string msg = me.ErrorInfo(e.a_sErrMsg);
        MessageBox.Show(msg,"Uwaga!");
      }
      catch(Exception oe)
      {
        Wspolne.HandleException(oe);
      }
      finally
      {
        this.axMotorX1.SetEventResult("");
      }
    }

    /// <summary>
    /// These members pass straight through to the control for code outside the form.
    /// MotorSaveUserData drops the result that Zapisz checks.
    /// </summary>
    public string GetMotorVersion()
    {
      return axMotorX1.GetMotorVersion();
    }

    public int OpenUserData(string dane)
    {
      return this.axMotorX1.OpenUserData(dane);
    }

    public string GetMotorScriptVersion()
    {
      return this.axMotorX1.GetScriptVersion();
    }

    public void MotorPrint()
    {
      this.axMotorX1.Print();
    }

    public int MotorPrintEx(int DlgNo,string Header, string Footer)
    {
      return this.axMotorX1.PrintEx(DlgNo,Header,Footer);
    }

    public void MotorReset()
    {
      this.axMotorX1.Reset();
    }
    public void MotorAutoPrint()
    {
      this.axMotorX1.SetAutoPrint(true);
    }
    public void MotorSaveUserData()
    {
      this.axMotorX1.SaveUserData();
    }
    public string MotorGetUserData()
    {
      return this.axMotorX1.GetUserData();      
    }

    public string MotorGetExport()
    {
      return this.axMotorX1.GetExport();
    }
    public void GoNextWizardPage()
    {
      this.axMotorX1.GoNextWizardPage();
    }
    #endregion

    /// <summary>
    /// Cancel does nothing. Yes continues only when the save cleared the modified state.
    /// InitMotor(null) with id -1 looks up the script through id_wersji, which PobierzDane may have
    /// set to the open settlement's version.
    /// </summary>
    private void menuPlikNowy_Click(object sender, System.EventArgs e)
    {
      if(this.axMotorX1.IsModified(-1)!=0)
      {
        DialogResult result = MessageBox.Show("Czy chcesz zapisać dane rozliczenia?" , "Zamykanie Rozliczenia",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
        if(result == System.Windows.Forms.DialogResult.Yes)
        {
          Zapisz();
          // A save that was cancelled or failed leaves the data modified, and it stays open.
          if(this.axMotorX1.IsModified(-1)!=0)
            return;
          SetNew();
          this.id_rozliczenia = -1;
          InitMotor(null);
        }
        else if(result == System.Windows.Forms.DialogResult.No)
        {
          SetNew();
          this.id_rozliczenia = -1;
          InitMotor(null);
        }
      }
      else
      {
        SetNew();
        this.id_rozliczenia = -1;
        InitMotor(null);
      }
    }

    private void menuPlikZapisz_Click(object sender, System.EventArgs e)
    {
      Zapisz();
    }

    private void menuPlikZapiszJako_Click(object sender, System.EventArgs e)
    {
      // Clearing the id makes Zapisz insert a new settlement, asking for a name, instead of
      // overwriting the current one. When nothing is inserted, the current one is kept.
      int id_biezace = this.id_rozliczenia;
      this.id_rozliczenia = -1;
      Zapisz();
      if(this.id_rozliczenia == -1)
        this.id_rozliczenia = id_biezace;
    }

    private void menuPlikDrukuj_Click(object sender, System.EventArgs e)
    {
      this.axMotorX1.Print();
    }

    private void menuPlikZamknij_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    private void menuWidokRozliczenie_Click(object sender, System.EventArgs e)
    {
      ShowWizzard();
    }

    private void menuWidokFormularze_Click(object sender, System.EventArgs e)
    {
      HideWizzard();
    }

    private void toolBar5_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
    {
      // Tags "0", "2" and "3" are set in InitializeComponent. The "0" branch repeats
      // menuPlikNowy_Click, so a change to one must be made to the other.
      switch((string)e.Button.Tag)
      {
        case "0":					// Nowy
          if(this.axMotorX1.IsModified(-1)!=0)
          {
            DialogResult result = MessageBox.Show("Czy chcesz zapisać dane rozliczenia?" , "Zamykanie Rozliczenia",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
            if(result == System.Windows.Forms.DialogResult.Yes)
            {
              Zapisz();
              // A save that was cancelled or failed leaves the data modified, and it stays open.
              if(this.axMotorX1.IsModified(-1)!=0)
                return;
              SetNew();
              this.id_rozliczenia = -1;
              InitMotor(null);
            }
            else if(result == System.Windows.Forms.DialogResult.No)
            {
              SetNew();
              this.id_rozliczenia = -1;
              InitMotor(null);
            }
          }
          else
          {
            SetNew();
            this.id_rozliczenia = -1;
            InitMotor(null);
          }
          break;
        case "2":					// Zapisz
          Zapisz();
          break;
        case "3":					// Drukuj
          this.axMotorX1.Print();
          break;
      }
    }

    //methoda sprawdzajaca, czy przy zamykaniu formularza nie zmienily sie wartosci w oknie.
    //Jesli tak, to pyta o zapisanie zmienionych wartosci.
    private void OknoMotoru_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Read-only settlements close without a prompt, and any edits to them are lost.
      if(this.axMotorX1.IsModified(-1)!=0 && bCzy_Formularze_Aktywne)
      {
        DialogResult result = MessageBox.Show("Czy chcesz zapisać dane rozliczenia?" , "Zamykanie Rozliczenia",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
        if(result == System.Windows.Forms.DialogResult.Yes)
          Zapisz();
        // A save that was cancelled or failed keeps the window open with its data.
        if(result == System.Windows.Forms.DialogResult.Yes && this.axMotorX1.IsModified(-1)!=0)
        {
          e.Cancel = true;
          return;
        }
      }
      // Closing is always cancelled: the form is hidden and its window settings stored, so the
      // instance and its control stay alive for the owner.
      e.Cancel = true;
      this.Hide();
      formSettings.SaveSettings(this);
    }
    
    /// <summary>
    /// Shows the text in a modal XMLOutput window with the given caption.
    /// </summary>
    public void ShowOutput(string txt, string name)
    {
      XMLOutput xoutput = new XMLOutput();
      xoutput.test_output.Text = txt;
      xoutput.Text = name;
      xoutput.ShowDialog();
    }

    /// <summary>
    /// Reparses and writes the XML with indentation. Invalid input throws from LoadXml before any
    /// writer is made; the writer is closed in finally and the StringBuilder holds the result.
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

    private void OknoMotoru_Load(object sender, System.EventArgs e)
    {
      // Window settings are keyed by the product name and the form's Name; they must exist before
      // OknoMotoru_Closing saves them.
      formSettings = new FormSettingStore("Software\\Elfin\\"+Application.ProductName+"\\",this.Name);//rejestracja informacji o okienku
      formSettings.ApplySettings(this);
    }
  }
}
