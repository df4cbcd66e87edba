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
                // CreateSubKey opens the key or creates it; values are stored per Windows user.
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
                RegistryKey OpenKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Elfin\\" + Application.ProductName + "\\opp", false);

                if (OpenKey == null)
                {
                    return "";
                }

                // A missing value gives null, and ToString then throws; the empty catch turns that
                // into "", and the key is left open in that case.
                retVal = OpenKey.GetValue(nazwa).ToString();

                OpenKey.Close();
            }
            catch (System.Exception)
            {
            }
            return retVal;
        }
    }
}
