/*
 * Plain record of an integer id, a name and a one-character type, held in public fields and filled
 * directly or through the constructor.
 */
using DBAccess;
using System.Data.SqlClient;

namespace JupiterPro
{
    public class KategoriaFinansowa
    {
        public int id;
        public string nazwa;
        public char typ;
        /// <summary>
        /// Leaves every field at its default: id zero, nazwa null, typ the null character.
        /// </summary>
        public KategoriaFinansowa()
        {

        }
        public KategoriaFinansowa(int Id, string Nazwa, char Typ)
        {
            id = Id;
            nazwa = Nazwa;
            typ = Typ;
        }
    }
}
