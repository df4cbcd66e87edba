using System;
using Microsoft.Win32;
using SerialNumbers;
using Xunit;

public class SerialNumberTests
{
    // Writes the licence values under the program's key for one reading, then puts back what was there.
    static TSerialNumber Read(string serial, string nip)
    {
        string[] names = { "SerialNumber", "NIP" }, values = { serial, nip };
        object[] old = new object[2];
        using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(JupiterPro.Tests.Jupiter.Klucz))
        {
            for (int i = 0; i < 2; i++)
            {
                old[i] = rk.GetValue(names[i]);
                if (values[i] == null) rk.DeleteValue(names[i], false); else rk.SetValue(names[i], values[i]);
            }
            try { return new TSerialNumber(); }
            finally
            {
                for (int i = 0; i < 2; i++)
                    if (old[i] == null) rk.DeleteValue(names[i], false); else rk.SetValue(names[i], old[i]);
            }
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
