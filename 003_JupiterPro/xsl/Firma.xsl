<?xml version="1.0" encoding="utf-8"?>
<!-- Dane firmy: widok wiersza <firma> z vFirmy (FOR XML AUTO, ELEMENTS) z jej osobami. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8"/>
  <xsl:template match="/">
    <html>
      <head><title>Dane firmy</title></head>
      <body SCROLL="auto" style="background-color:D4D0C8;font-family:Tahoma;font-size:8pt">
        <xsl:apply-templates select="firma"/>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="firma">
    <h3><xsl:value-of select="NazwaSkrócona"/></h3>
    <table>
      <tr><td>Nazwa</td><td><xsl:value-of select="Nazwa"/></td></tr>
      <tr><td>NIP</td><td><xsl:value-of select="NIP"/></td></tr>
      <tr><td>REGON</td><td><xsl:value-of select="Regon"/></td></tr>
      <tr><td>Adres</td><td><xsl:value-of select="concat(Ulica, ' ', Dom)"/><xsl:if test="Lokal != ''">/<xsl:value-of select="Lokal"/></xsl:if></td></tr>
      <tr><td></td><td><xsl:value-of select="concat(KodPocztowy, ' ', Miejscowość)"/><xsl:if test="Poczta != Miejscowość">, poczta <xsl:value-of select="Poczta"/></xsl:if></td></tr>
      <tr><td>Gmina</td><td><xsl:value-of select="Gmina"/></td></tr>
      <tr><td>Powiat</td><td><xsl:value-of select="Powiat"/></td></tr>
      <tr><td>Województwo</td><td><xsl:value-of select="Województwo"/></td></tr>
      <tr><td>Kraj</td><td><xsl:value-of select="Kraj"/></td></tr>
      <tr><td>Telefon</td><td><xsl:value-of select="Telefon"/></td></tr>
      <tr><td>Faks</td><td><xsl:value-of select="Faks"/></td></tr>
      <tr><td>E-mail</td><td><xsl:value-of select="Email"/></td></tr>
      <tr><td>Urząd skarbowy</td><td><xsl:value-of select="NazwaUS"/></td></tr>
      <tr><td>Komentarz</td><td><xsl:value-of select="Komentarz"/></td></tr>
    </table>
    <xsl:if test="powiazanie/klient/sNazwisko">
      <h4>Osoby</h4>
      <table>
        <xsl:for-each select="powiazanie/klient[sNazwisko]">
          <tr>
            <td><xsl:value-of select="concat(sImie, ' ', sNazwisko)"/></td>
            <td><xsl:value-of select="sNIP"/></td>
            <td><xsl:value-of select="../sPowiazanie"/></td>
          </tr>
        </xsl:for-each>
      </table>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
