<?xml version="1.0" encoding="utf-8"?>
<!-- E-deklaracja PIT-37 (19) z danych rozliczenia (rozl, jak silnik zapisuje je w tRozliczenia.tDane), w najprostszej
     postaci: nagłówek (CelZlozenia czyta korekta), podatnik (Podmiot1, z którego autoryzacja bierze dane) i kwoty. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns="http://crd.gov.pl/wzor/2013/PIT-37-19/" xmlns:etd="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/06/21/eD/DefinicjeTypy/">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8"/>
  <xsl:variable name="d" select="/rozl/rozldecldata/decldata[@name='PIT37(19)']"/>
  <xsl:template match="/">
    <Deklaracja>
      <Naglowek>
        <KodFormularza kodSystemowy="PIT-37 (19)" wersjaSchemy="1-0E">PIT-37</KodFormularza>
        <WariantFormularza>19</WariantFormularza>
        <CelZlozenia><xsl:value-of select="$d/var[@name='fCel_zlozenia']"/></CelZlozenia>
        <Rok><xsl:value-of select="$d/var[@name='rok']"/></Rok>
        <KodUrzedu><xsl:value-of select="$d/var[@name='us_kod']"/></KodUrzedu>
      </Naglowek>
      <Podmiot1 rola="Podatnik">
        <etd:OsobaFizyczna>
          <xsl:if test="$d/var[@name='nip']!=''"><etd:NIP><xsl:value-of select="$d/var[@name='nip']"/></etd:NIP></xsl:if>
          <xsl:if test="$d/var[@name='pesel']!=''"><etd:PESEL><xsl:value-of select="$d/var[@name='pesel']"/></etd:PESEL></xsl:if>
          <etd:ImiePierwsze><xsl:value-of select="$d/var[@name='imie']"/></etd:ImiePierwsze>
          <etd:Nazwisko><xsl:value-of select="$d/var[@name='nazwisko']"/></etd:Nazwisko>
          <etd:DataUrodzenia><xsl:value-of select="$d/var[@name='data_ur']"/></etd:DataUrodzenia>
        </etd:OsobaFizyczna>
        <etd:AdresZamieszkania>
          <etd:Miejscowosc><xsl:value-of select="$d/var[@name='miejscowosc']"/></etd:Miejscowosc>
          <etd:Ulica><xsl:value-of select="$d/var[@name='ulica']"/></etd:Ulica>
          <etd:NrDomu><xsl:value-of select="$d/var[@name='nr_domu']"/></etd:NrDomu>
          <etd:KodPocztowy><xsl:value-of select="$d/var[@name='kod_pocztowy']"/></etd:KodPocztowy>
          <etd:Poczta><xsl:value-of select="$d/var[@name='poczta']"/></etd:Poczta>
        </etd:AdresZamieszkania>
      </Podmiot1>
      <PozycjeSzczegolowe>
        <P_1><xsl:value-of select="$d/var[@name='wspolnie']"/></P_1>
        <P_2><xsl:value-of select="$d/var[@name='przychod']"/></P_2>
        <P_3><xsl:value-of select="$d/var[@name='dochod']"/></P_3>
        <P_4><xsl:value-of select="$d/var[@name='strata_2012']"/></P_4>
        <P_5><xsl:value-of select="$d/var[@name='podatek']"/></P_5>
        <P_6><xsl:value-of select="$d/var[@name='do_zaplaty']"/></P_6>
        <P_7><xsl:value-of select="$d/var[@name='nadplata']"/></P_7>
        <P_8><xsl:value-of select="$d/var[@name='opp_krs']"/></P_8>
      </PozycjeSzczegolowe>
    </Deklaracja>
  </xsl:template>
</xsl:stylesheet>
