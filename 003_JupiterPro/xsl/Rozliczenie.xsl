<?xml version="1.0" encoding="utf-8"?>
<!-- Dane rozliczenia: widok wiersza <vRozliczenia> (FOR XML AUTO, ELEMENTS), z e-deklaracją gdy wybrano jej wiersz. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8"/>
  <xsl:template match="/">
    <html>
      <head><title>Dane rozliczenia</title></head>
      <body SCROLL="auto" style="background-color:D4D0C8;font-family:Tahoma;font-size:8pt">
        <xsl:apply-templates select="vRozliczenia"/>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="vRozliczenia">
    <h3><xsl:value-of select="typ_rozliczenia"/></h3>
    <table>
      <tr><td>Składający</td><td><xsl:value-of select="skladajacy"/></td></tr>
      <tr><td>Okres</td><td><xsl:value-of select="Okres"/></td></tr>
      <tr><td>Cel</td><td><xsl:value-of select="charakter"/></td></tr>
      <tr><td>Utworzone</td><td><xsl:value-of select="data_rozliczenia"/></td></tr>
      <tr><td>Zmienione</td><td><xsl:value-of select="data_modyfikacji"/></td></tr>
      <tr><td>Komentarz</td><td><xsl:value-of select="komentarz"/></td></tr>
    </table>
    <xsl:if test="dtUtworzeniaEdeklaracji">
      <h4>E-deklaracja</h4>
      <table>
        <tr><td>Utworzona</td><td><xsl:value-of select="dtUtworzeniaEdeklaracji"/></td></tr>
        <tr><td>Zmieniona</td><td><xsl:value-of select="dtModyfikacjiEdeklaracji"/></td></tr>
        <tr><td>Stan</td><td><xsl:value-of select="sStatusElfina"/></td></tr>
        <tr><td>Status</td><td><xsl:value-of select="iStatusNumer"/><xsl:if test="sStatusOpis"> - <xsl:value-of select="sStatusOpis"/></xsl:if></td></tr>
        <tr><td>Numer referencyjny</td><td><xsl:value-of select="sNumerReferencyjny"/></td></tr>
        <tr><td>Tryb roboczy</td><td><xsl:choose><xsl:when test="cTrybRoboczy">tak</xsl:when><xsl:otherwise>nie</xsl:otherwise></xsl:choose></td></tr>
        <tr><td>UPO</td><td><xsl:choose><xsl:when test="normalize-space(tTrescUPO)">pobrane</xsl:when><xsl:otherwise>brak</xsl:otherwise></xsl:choose></td></tr>
      </table>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
