/*
 * xUnit theories that check the static date-period, quarter, PESEL and lookup helpers of Wspolne.
 * Each test passes inline data to one helper and compares the result, so the tests share no state
 * and need no call order.
 */
using System;
using System.Collections;
using DBAccess;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>Period, quarter, PESEL and lookup rules of DBAccess.Wspolne that the jobs rest on.</summary>
    public class WspolneTests
    {
        /// <summary>
        /// Rows cover each period type: 1 gives the end date's year, 2 the quarter in Roman
        /// numerals, 3 the month name, 4 the end date, 5 the full range, and 7 an empty string.
        /// With no dates, type 1 falls back to the 2011 passed in.
        /// </summary>
        [Theory]
        [InlineData(1, "2013-01-01", "2012-12-31", "2012")]
        [InlineData(2, "2013-01-01", "2013-05-31", "II kwartał 2013")]
        [InlineData(2, "2013-01-01", "2013-12-31", "IV kwartał 2013")]
        [InlineData(3, "2013-01-01", "2013-02-28", "Luty 2013")]
        [InlineData(4, "2013-01-01", "2013-05-10", "2013-05-10")]
        [InlineData(5, "2013-01-01", "2013-03-31", "2013-01-01-2013-03-31")]
        [InlineData(7, "2013-01-01", "2013-03-31", "")]
        [InlineData(1, null, null, "2011")]
        public void GetOkresString_labels_the_period_by_its_type_or_falls_back_to_the_stored_year(int rodzaj, string od, string od_do, string oczekiwany)
        {
            // A null column becomes DateTime.MinValue, so the last row tests a period whose dates
            // were never set.
            DateTime o_od = od == null ? DateTime.MinValue : DateTime.Parse(od), o_do = od_do == null ? DateTime.MinValue : DateTime.Parse(od_do);
            Assert.Equal(oczekiwany, Wspolne.GetOkresString(2011, rodzaj, o_od, o_do));
        }

        /// <summary>
        /// Types 1 to 3 step back to the end of the previous year, quarter or month. For example,
        /// 2013-08-01 with type 2 gives 2013-06-30. Types 4 and 5 return the date unchanged.
        /// </summary>
        [Theory]
        [InlineData(1, "2013-05-10", "2012-12-31")]
        [InlineData(2, "2013-02-15", "2012-12-31")]
        [InlineData(2, "2013-08-01", "2013-06-30")]
        [InlineData(3, "2013-01-10", "2012-12-31")]
        [InlineData(3, "2013-03-10", "2013-02-28")]
        [InlineData(4, "2013-05-10", "2013-05-10")]
        [InlineData(5, "2013-05-10", "2013-05-10")]
        public void MaxDataDo_ends_the_period_before_the_one_containing_the_date(int typ, string dt, string oczekiwany)
        {
            Assert.Equal(DateTime.Parse(oczekiwany), Wspolne.MaxDataDo(typ, DateTime.Parse(dt)));
        }

        /// <summary>
        /// Month 9 falls in quarter 3, which runs from 1 July to 30 September 2013.
        /// </summary>
        [Theory]
        [InlineData(3, 1, "2013-01-01", "2013-03-31")]
        [InlineData(4, 2, "2013-04-01", "2013-06-30")]
        [InlineData(9, 3, "2013-07-01", "2013-09-30")]
        [InlineData(10, 4, "2013-10-01", "2013-12-31")]
        public void Quarter_of_a_month_and_its_bounds(int miesiac, int kwartal, string poczatek, string koniec)
        {
            Assert.Equal(kwartal, Wspolne.GetQuarter(miesiac));
            Assert.Equal(DateTime.Parse(poczatek), Wspolne.GetStartOfQuarter(2013, kwartal));
            Assert.Equal(DateTime.Parse(koniec), Wspolne.GetEndOfQuarter(2013, kwartal));
        }

        /// <summary>
        /// An odd tenth digit gives 'm' and an even one 'k'. A wrong length or a non-digit there
        /// gives a space.
        /// </summary>
        [Theory]
        [InlineData("44051401359", 'm')]
        [InlineData("02070803628", 'k')]
        [InlineData("4405140135", ' ')]
        [InlineData("440514013x9", ' ')]
        public void GetPlecFromPesel_reads_the_tenth_digit(string pesel, char plec)
        {
            Assert.Equal(plec, Wspolne.GetPlecFromPesel(pesel));
        }

        /// <summary>
        /// The search runs over values and returns the matching key, or null when no value matches.
        /// </summary>
        [Fact]
        public void FindKey_returns_the_key_of_a_value_or_null()
        {
            Hashtable ht = new Hashtable();
            ht.Add("1471", "Warszawa Urząd Skarbowy Warszawa-Mokotów");
            ht.Add("1207", "Kraków Urząd Skarbowy Kraków-Podgórze");

            Assert.Equal("1207", Wspolne.FindKey(ht, "Kraków Urząd Skarbowy Kraków-Podgórze"));
            Assert.Null(Wspolne.FindKey(ht, "Poznań"));
        }
    }
}
