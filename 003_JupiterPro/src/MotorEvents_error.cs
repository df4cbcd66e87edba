/*
 * Turns an engine error message into a hint for the user. Messages about the file format, failed
 * decryption or engine incompatibility become an import error asking the user to check the chosen
 * year, and the last one also asks about the settlement type. Any other message is returned
 * unchanged.
 */
namespace JupiterPro
{
	using System;
	using System.Windows.Forms;

	public partial class MotorEvents
	{
		public string ErrorInfo(string error_msg) 
		{
			string retVal = "";

			// A message holding one of the phrases anywhere, also at its start, gets the hint.
			if (error_msg.IndexOf("format pliku") >= 0)
			{
				retVal = "Błąd importu pliku. " + "\n"
					+ "Sprawdź czy w polu: 'Okres' wybrany jest właściwy rok.";
			}
			else
				if (error_msg.IndexOf("Nie można odszyfrować danych") >= 0)
			{
				retVal = "Błąd importu pliku. " + "\n"
					+ "Sprawdź czy w polu: 'Okres' wybrany jest właściwy rok.";
			}
			else
				if (error_msg.IndexOf("data not compatible with current engine") >= 0)
			{
				retVal = "Błąd importu pliku. " + "\n"
					+ "Sprawdź czy w polu: 'Okres' wybrany jest właściwy rok" + "\n"
					+ "i w polu 'Rozliczenia' wybrany jest właściwy rodzaj rozliczeń.";
			}
			else
			{
				retVal = error_msg;
			}

			return retVal;
		}
	}
}
