using System;
using Microsoft.Win32;
using SerialNumbers;
using JupiterPro.Tests;
using Xunit;

public class SerialNumberTests
{
    // Writes the licence values under the program's key for one reading, then puts back what was there.
    static TSerialNumber Read(string serial, string nip)
    {
        object[] old;
        using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(Jupiter.Klucz))
            old = new[] { rk.GetValue("SerialNumber"), rk.GetValue("NIP") };
        Jupiter.Ustaw("SerialNumber", serial);
        Jupiter.Ustaw("NIP", nip);
        try { return new TSerialNumber(); }
        finally
        {
            Jupiter.Ustaw("SerialNumber", old[0]);
            Jupiter.Ustaw("NIP", old[1]);
        }
    }

    [Fact]
    public void MissingSerial_IsRefused()
    {
        TSerialNumber sn = Read(null, "526-000-12-46");
        Assert.False(sn.IsValid());
        Assert.False(sn.IsExpert());
        Assert.False(sn.IsDemo());
        Assert.False(sn.showHP);
    }

    [Fact]
    public void SerialNotMatchingTheNIP_IsRefused()
    {
        // Well formed (variant, 256-byte signature) but not signed for this NIP.
        string serial = "02-" + Convert.ToBase64String(new byte[256]);
        Assert.False(Read(serial, "526-000-12-46").IsValid());
        Assert.False(Read("02-abc", "526-000-12-46").IsValid());
    }
}
