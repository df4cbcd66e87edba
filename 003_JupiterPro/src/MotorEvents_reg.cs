/*
 * Saves and reads the default OPP choice (krs, nazwa, beneficjent) under a per-product "opp" key
 * in the current user's registry. Import's opp_domyslne request writes these values, and
 * GetExVar's oppDefault tokens read them.
 */
namespace JupiterPro
{
	using System;
	using Microsoft.Win32;
	using System.Windows.Forms;

	public partial class MotorEvents
	{
        private void SetRegValue(string krs, string nazwa, string beneficjent)
        {
            try
            {
                // CreateSubKey also opens a key that already exists, so saving overwrites the
                // earlier values. Any failure is shown to the user in a message box.
                RegistryKey OpenKey = Registry.CurrentUser.CreateSubKey( "SOFTWARE\\Elfin\\" + Application.ProductName + "\\opp" );
                OpenKey.SetValue("krs", krs);
                OpenKey.SetValue("nazwa", nazwa);
                OpenKey.SetValue("beneficjent", beneficjent);
                OpenKey.Close();
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.ToString());
            }
        }

        private string GetRegValue(string nazwa)
        {
            string retVal = "";

            try
            {
                // The key is opened read-only. A missing key, a missing value or any error gives
                // "".
                RegistryKey OpenKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Elfin\\" + Application.ProductName + "\\opp", false);

                if (OpenKey == null)
                {
                    return "";
                }

                // A missing value gives "".
                retVal = Convert.ToString(OpenKey.GetValue(nazwa));

                OpenKey.Close();
            }
            catch (System.Exception)
            {
            }
            return retVal;
        }
    }
}
