/*
 * Checks three Kontrolki input controls on their own, without a form: NIP and PESEL hand back a
 * number only when its check digit is right, and DateCtrl gives a date only for a real calendar
 * day.
 */
using Kontrolki;
using Xunit;

public class KontrolkiTests
{
    [Fact]
    public void NIP_WithWrongCheckDigit_IsRefused_AndMalformedThrows()
    {
        NIPctrlFirma nipc = new NIPctrlFirma();
        nipc.SetNIP("5260001246");
        // SetNIP shows the digits grouped 3-3-2-2 with dashes, while GetNIP returns them bare.
        Assert.Equal("526-000-12-46", nipc.Value);
        Assert.Equal("5260001246", nipc.GetNIP());
        // Only the last digit differs from the valid number, so the null comes from the check
        // digit alone.
        nipc.SetNIP("526-000-12-47");
        Assert.Null(nipc.GetNIP());
        Assert.Throws<System.FormatException>(() => nipc.SetNIP("52600012"));
    }

    [Fact]
    public void PESEL_ChecksumDecides()
    {
        PESELctrl peselc = new PESELctrl();
        peselc.Value = "44051401359";
        Assert.Equal("44051401359", peselc.GetPESEL());
        peselc.Value = "44051401358";
        Assert.Null(peselc.GetPESEL());
    }

    [Fact]
    public void Date_OnlyARealCalendarDateIsGiven()
    {
        DateCtrl dc = new DateCtrl();
        dc.Day = 29; dc.Month = 2; dc.Year = 1992;
        Assert.Equal("29-2-1992", dc.Date);
        dc.Year = 1991;
        // 1991 is not a leap year, so the same 29 February gives an empty string.
        Assert.Equal("", dc.Date);
        dc.Date = "05-03-1990";
        Assert.Equal("5-3-1990", dc.Date);
    }
}
