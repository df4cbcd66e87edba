namespace JupiterPro
{
    /// <summary>
    /// One person linked to a company (a row of tFirmaKlient with the person's identifiers);
    /// powiazanie is "właściciel" or "pracownik".
    /// </summary>
    public class Klient_base
    {
        public int id;
        public string imie;
        public string nazwisko;
        public string nip;
        public string pesel;
        public string IdentyfikatorPodatkowy;
        public string powiazanie;

        public Klient_base(int id, string imie, string nazwisko, string nip, string pesel, string IdentyfikatorPodatkowy, string powiazanie)
        {
            this.id = id;
            this.imie = imie;
            this.nazwisko = nazwisko;
            this.nip = nip;
            this.pesel = pesel;
            this.IdentyfikatorPodatkowy = IdentyfikatorPodatkowy;
            this.powiazanie = powiazanie;
        }
    }
}
