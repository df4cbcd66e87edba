/*
 * Round-trips a tax return through FileData. SaveReturn fills one FileData with a return's XML
 * parts and header values and writes it to a fresh temp file, and the tests read that file back.
 * Reading takes two steps, in this order: LoadPlain reads what no password guards (script name and
 * version, engine version, whether a password is set), then LoadEncrypted with the password gives
 * the rest (prefix, people, rozl, Export, Edeklaracje). Each test owns its temp files and deletes
 * them in finally, so the tests share no state.
 */
using System;
using System.IO;
using System.Xml;
using JupiterPro;
using Xunit;

public class FileDataTests
{
    /// <summary>
    /// Parses well-formed XML text and returns its root element; malformed text makes LoadXml throw
    /// an XmlException.
    /// </summary>
    static XmlElement Element(string xml)
    {
        XmlDocument d = new XmlDocument();
        d.LoadXml(xml);
        return d.DocumentElement;
    }

    // Saves a return as cmpListaRozliczen.ExportujRozliczenie does.
    static string SaveReturn(string password)
    {
        // A GUID in N format (32 hex digits, no dashes) gives each call its own file, so theory
        // cases and tests never collide; the caller deletes it.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpi12");
        using (FileData fd = new FileData())
        {
            fd.PrepareToSaveRozl();
            fd.rozl = Element("<rozl><pole nazwa=\"p1\">123,45</pole></rozl>");
            fd.Export = Element("<Export><var name=\"exPodatnik_NIP\" type=\"s\">5260001246</var></Export>");
            fd.Edeklaracje = Element("<Edeklaracje />");
            fd.ProductSubname = "2012";
            fd.FileType = "PIT-11";
            fd.EncryptedPrefix = "Jupiter2012";
            fd.FullProductName = "JupiterPro";
            fd.ProductVersion = "3.2.0.0";
            fd.InterfaceVersion = "3.2.0.0";
            fd.MotorVersion = "1.0.0.0";
            fd.ScriptVersion = "7";
            fd.ScriptName = "pit11_2012";
            fd.ScriptWizzard = "";
            fd.Podatnik_IDP = "N";
            fd.PodatnikRodzaj = "F";
            fd.PodatnikImie = "Jan";
            fd.PodatnikNazwisko = "Kowalski";
            fd.PodatnikNIP = "5260001246";
            fd.Platnik_IDP = "N";
            fd.PlatnikRodzaj = "N";
            fd.PlatnikNazwa = "Firma Sp. z o.o.";
            fd.PlatnikNIP = "7771112226";
            // A null password writes an unprotected file; the using block disposes fd only after
            // Save has returned.
            fd.Save(path, password);
        }
        return path;
    }

    [Theory]
    [InlineData("tajne hasło")]
    [InlineData(null)]
    public void SavedReturn_LoadsBack(string password)
    {
        string path = SaveReturn(password);
        try
        {
            FileData fd = new FileData();
            Assert.True(fd.LoadPlain(path, "2012", "PIT-11"));
            // This is known before any password is given: the plain part already says whether one
            // was set.
            Assert.Equal(password != null, fd.IsPasswordProtected);
            Assert.Equal("pit11_2012", fd.ScriptName);
            Assert.Equal("7", fd.ScriptVersion);
            Assert.Equal("1.0.0.0", fd.MotorVersion);
            // The guarded values become readable only after this call; in the null case
            // LoadEncrypted(null) must also succeed.
            Assert.True(fd.LoadEncrypted(password, "2012"));
            Assert.Equal("Jupiter2012", fd.EncryptedPrefix);
            Assert.Equal("Kowalski", fd.PodatnikNazwisko);
            Assert.Equal("5260001246", fd.PodatnikNIP);
            Assert.Equal("Firma Sp. z o.o.", fd.PlatnikNazwa);
            // The stored value keeps its decimal comma and comes back unchanged, as text.
            Assert.Equal("123,45", fd.rozl.SelectSingleNode("pole").InnerText);
            Assert.Equal("5260001246", fd.Export.SelectSingleNode("var[@name='exPodatnik_NIP']").InnerText);
            Assert.NotNull(fd.Edeklaracje);
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void Unprotected_file_saved_again_with_a_password_is_protected_by_it()
    {
        string path = SaveReturn(null), again = path + ".2";
        try
        {
            FileData fd = new FileData();
            Assert.True(fd.LoadPlain(path, "2012", "PIT-11"));
            Assert.True(fd.LoadEncrypted(null, "2012"));
            // Writes the loaded data to a new file under a password; the fresh FileData below
            // makes sure nothing carries over from this instance.
            fd.Save(again, "tajne hasło");
            fd = new FileData();
            Assert.True(fd.LoadPlain(again, "2012", "PIT-11"));
            Assert.True(fd.IsPasswordProtected);
            Assert.True(fd.LoadEncrypted("tajne hasło", "2012"));
            Assert.Equal("Kowalski", fd.PodatnikNazwisko);
        }
        finally { File.Delete(path); File.Delete(again); }
    }

    [Fact]
    public void WrongPassword_IsRefused()
    {
        string path = SaveReturn("tajne hasło");
        try
        {
            FileData fd = new FileData();
            Assert.True(fd.LoadPlain(path, "2012", "PIT-11"));
            // A wrong password gives false, not an exception.
            Assert.False(fd.LoadEncrypted("inne hasło", "2012"));
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void DamagedFile_IsReportedByTheHashCheck()
    {
        string path = SaveReturn(null);
        try
        {
            byte[] b = File.ReadAllBytes(path);
            // Flips the lowest bit of the byte 20 from the end, so the file keeps its length and
            // only its content changes.
            b[b.Length - 20] ^= 0x01;
            File.WriteAllBytes(path, b);
            // Assert.Throws demands exactly System.Exception, not a subtype; with the extra true
            // argument LoadPlain must throw, and the message must name CalculatedFileHash.
            Exception e = Assert.Throws<Exception>(() => new FileData().LoadPlain(path, true, "2012", "PIT-11"));
            Assert.Contains("CalculatedFileHash", e.Message);
        }
        finally { File.Delete(path); }
    }
}
