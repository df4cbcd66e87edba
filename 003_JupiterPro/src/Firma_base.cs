namespace JupiterPro
{
    /// <summary>
    /// One company a person is linked to through tFirmaKlient.
    /// </summary>
    public class Firma_base
    {
        public int id;

        public Firma_base(int id)
        {
            this.id = id;
        }
    }
}
