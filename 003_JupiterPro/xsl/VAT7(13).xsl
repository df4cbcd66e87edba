<?xml version="1.0" encoding="utf-8"?>
<!-- E-deklaracja VAT-7 (13) z danych rozliczenia (rozl, jak silnik zapisuje je w tRozliczenia.tDane), w najprostszej
     postaci: nagłówek (CelZlozenia czyta korekta), podatnik (Podmiot1) i kwoty. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns="http://crd.gov.pl/wzor/2013/VAT-7-13/" xmlns:etd="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/06/21/eD/DefinicjeTypy/">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8"/>
  <xsl:variable name="d" select="/rozl/rozldecldata/decldata[@name='VAT7(13)']"/>
  <xsl:template match="/">
    <Deklaracja>
      <Naglowek>
        <KodFormularza kodSystemowy="VAT-7 (13)" wersjaSchemy="1-0E">VAT-7</KodFormularza>
        <WariantFormularza>13</WariantFormularza>
        <CelZlozenia><xsl:value-of select="$d/var[@name='fCel_zlozenia']"/></CelZlozenia>
        <Rok><xsl:value-of select="$d/var[@name='rok']"/></Rok>
        <Miesiac><xsl:value-of select="$d/var[@name='miesiac']"/></Miesiac>
        <Kwartal><xsl:value-of select="$d/var[@name='kwartal']"/></Kwartal>
        <KodUrzedu><xsl:value-of select="$d/var[@name='us_kod']"/></KodUrzedu>
      </Naglowek>
      <Podmiot1 rola="Podatnik">
        <etd:OsobaNiefizyczna>
          <etd:NIP><xsl:value-of select="$d/var[@name='nip']"/></etd:NIP>
          <etd:PelnaNazwa><xsl:value-of select="$d/var[@name='nazwa']"/></etd:PelnaNazwa>
          <etd:REGON><xsl:value-of select="$d/var[@name='regon']"/></etd:REGON>
        </etd:OsobaNiefizyczna>
      </Podmiot1>
      <PozycjeSzczegolowe>
        <P_1><xsl:value-of select="$d/var[@name='przeniesienie']"/></P_1>
        <P_2><xsl:value-of select="$d/var[@name='sprzedaz']"/></P_2>
        <P_3><xsl:value-of select="$d/var[@name='nalezny']"/></P_3>
        <P_4><xsl:value-of select="$d/var[@name='naliczony']"/></P_4>
        <P_5><xsl:value-of select="$d/var[@name='do_zaplaty']"/></P_5>
        <P_6><xsl:value-of select="$d/var[@name='nadwyzka']"/></P_6>
      </PozycjeSzczegolowe>
    </Deklaracja>
  </xsl:template>
</xsl:stylesheet>
