-- Jupiter2003: stored procedures and functions for PostgreSQL 15.
--
-- How the SQL Server stand-in calls a stored procedure (RPC by name, CommandType.StoredProcedure):
-- * Each procedure X is a FUNCTION in schema dbo named as the code names it, unquoted (so
--   spRozliczenie is sprozliczenie). Its arguments are the procedure's input parameters with
--   their T-SQL names without '@', in lower case (@dtOkresOd -> dtokresod), each DEFAULT NULL,
--   so any parameter set works. The stand-in calls it in named notation with the values as
--   untyped literals (or NULL), leaving out the parameters sent as OUTPUT:
--     SELECT * FROM sprozliczenie(id => NULL, idklient => '5', tdane => '<xml/>', ...)
-- * A procedure with OUTPUT parameters returns one row whose columns are those parameters by
--   name in lower case (idout, idkout, idaout): the stand-in answers each OUTPUT parameter with
--   the column of the same lower-cased name, echoed under the exact name the client sent.
--   (A column "return_value", where present, is the return status.)
-- * A procedure called without OUTPUT parameters (spGetSumKsiegowe) returns its rows as the
--   result set the code reads.
-- Functions used in statement text (dbo.WersjaRozliczeniaNew, dbo.CreateAlphanumericSortValue)
-- are ordinary functions in schema dbo.
-- The database (db/prepare.sh): PostgreSQL 15 on 127.0.0.1:5432, database "Jupiter2003", user
-- jupiter, password jupiter, search_path dbo, public (so "dbo." may stay in statements).
SET search_path = dbo, public;

-- Rozliczenie: @id NULL wstawia nowe (data utworzenia i modyfikacji, cAktywny 't') i zwraca jego id w @idout;
-- inaczej zmienia to rozliczenie, a parametry NULL zostawiają kolumny bez zmian.
CREATE FUNCTION spRozliczenie(id int DEFAULT NULL, idklient int DEFAULT NULL,
    idfirma int DEFAULT NULL, imotorv int DEFAULT NULL, iskryptv int DEFAULT NULL,
    swizzard varchar DEFAULT NULL, irok int DEFAULT NULL, snazwa varchar DEFAULT NULL,
    skomentarz varchar DEFAULT NULL, c_charakter varchar DEFAULT NULL,
    dtokresod timestamp DEFAULT NULL, dtokresdo timestamp DEFAULT NULL, tdane text DEFAULT NULL)
RETURNS TABLE (idout int) LANGUAGE plpgsql AS $$
BEGIN
    IF $1 IS NULL THEN
        INSERT INTO tRozliczenia AS r (idKlient, idFirma, iMotorV, iSkryptV, sWizzard, iRok, sNazwa,
            sKomentarz, cCharakter, dtOkresOd, dtOkresDo, tDane, dtModyfikacji)
        VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, now()) RETURNING r.id INTO idout;
    ELSE
        UPDATE tRozliczenia AS r SET idKlient = coalesce($2, r.idKlient),
            idFirma = coalesce($3, r.idFirma), iMotorV = coalesce($4, r.iMotorV),
            iSkryptV = coalesce($5, r.iSkryptV), sWizzard = coalesce($6, r.sWizzard),
            iRok = coalesce($7, r.iRok), sNazwa = coalesce($8, r.sNazwa),
            sKomentarz = coalesce($9, r.sKomentarz), cCharakter = coalesce($10, r.cCharakter),
            dtOkresOd = coalesce($11, r.dtOkresOd), dtOkresDo = coalesce($12, r.dtOkresDo),
            tDane = coalesce($13, r.tDane), dtModyfikacji = now()
        WHERE r.id = $1;
        idout := $1;
    END IF;
    RETURN NEXT;
END $$;

-- E-deklaracja: 'utworz' zawsze wstawia nową (status 'utworzona'), pozostałe akcje zmieniają
-- e-deklarację @id_edeklaracji; @idout to jej id.
CREATE FUNCTION spEDEKLARACJA(id_rozliczenia int DEFAULT NULL, id_edeklaracji int DEFAULT NULL,
    tdane text DEFAULT NULL, sakcja varchar DEFAULT NULL, snazwa varchar DEFAULT NULL,
    snumerreferencyjny varchar DEFAULT NULL, istatusnumer int DEFAULT NULL,
    sstatusopis varchar DEFAULT NULL, ttrescupo text DEFAULT NULL,
    ctrybroboczy varchar DEFAULT NULL)
RETURNS TABLE (idout int) LANGUAGE plpgsql AS $$
BEGIN
    idout := $2;
    IF $4 = 'utworz' THEN
        INSERT INTO tEDEKLARACJE AS e (id_rozliczenia, tDeklaracjaUtworzona, sNazwa, cTrybRoboczy,
            sStatusElfina, dtUtworzenia, dtModyfikacji)
        VALUES ($1, $3, $5, $10, 'utworzona', now(), now()) RETURNING e.id INTO idout;
    ELSIF $4 IN ('podpisz', 'autoryzuj') THEN
        UPDATE tEDEKLARACJE AS e SET tDeklaracjaWysylka = $3, dtModyfikacji = now(),
            sStatusElfina = CASE $4 WHEN 'podpisz' THEN 'podpisana' ELSE 'autoryzowana' END,
            cPodpis_cyfrowy = CASE $4 WHEN 'podpisz' THEN 't' ELSE 'n' END
        WHERE e.id = $2;
    ELSIF $4 = 'wyslij' THEN
        UPDATE tEDEKLARACJE AS e SET sNumerReferencyjny = $6, iStatusNumer = $7, sStatusOpis = $8,
            cTrybRoboczy = $10, tDeklaracjaWysylka = coalesce($3, e.tDeklaracjaWysylka),
            sStatusElfina = 'przetwarzana', dtModyfikacji = now()
        WHERE e.id = $2;
    ELSIF $4 = 'pobierz UPO' THEN
        UPDATE tEDEKLARACJE AS e SET tTrescUPO = coalesce($9, e.tTrescUPO), iStatusNumer = $7,
            sStatusOpis = $8, dtModyfikacji = now(),
            sStatusElfina = CASE WHEN $7 = 200 THEN 'złożona' ELSE e.sStatusElfina END
        WHERE e.id = $2;
    END IF;
    RETURN NEXT;
END $$;

-- Sumy kwot finansowych osoby u płatnika dla deklaracji za rok, po jednym wierszu na kod;
-- kwota jako tekst, okres 'dd-mm-yyyy'.
CREATE FUNCTION spGetSumKsiegowe(id_klient int DEFAULT NULL, id_firma int DEFAULT NULL,
    id_deklaracji int DEFAULT NULL, rok int DEFAULT NULL)
RETURNS TABLE (kod varchar, value varchar, okres_od varchar, okres_do varchar)
LANGUAGE sql AS $$
    SELECT s.s_kod, sum(s.m_kwota)::varchar, to_char(min(s.dtOkresOd), 'DD-MM-YYYY')::varchar,
           to_char(max(s.dtOkresDo), 'DD-MM-YYYY')::varchar
    FROM tKSIEGOWE s
    WHERE s.id_klient = $1 AND s.id_firma = $2 AND s.id_deklaracji = $3
      AND extract(year FROM s.dtOkresDo) = $4
    GROUP BY s.s_kod ORDER BY s.s_kod
$$;

-- Adres osoby, firmy lub biura: bez idAdres wstawia nowy; zwraca jego id.
CREATE FUNCTION ZapiszAdres(idadres int, sulica varchar, sdom varchar, slokal varchar,
    smiejscowosc varchar, skodpocztowy varchar, spoczta varchar, spowiat varchar,
    sgmina varchar, skraj varchar, stelefon varchar, sfaks varchar, semail varchar, idwojew int)
RETURNS int LANGUAGE plpgsql AS $$
DECLARE wynik int := $1;
BEGIN
    IF wynik IS NULL THEN
        INSERT INTO tadres AS a (sUlica, sDom, sLokal, sMiejscowosc, sKodpocztowy, sPoczta, sPowiat,
            sGmina, sKraj, sTelefon, sFaks, sEmail, idWojew)
        VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14) RETURNING a.id INTO wynik;
    ELSE
        UPDATE tadres AS a SET sUlica = $2, sDom = $3, sLokal = $4, sMiejscowosc = $5,
            sKodpocztowy = $6, sPoczta = $7, sPowiat = $8, sGmina = $9, sKraj = $10,
            sTelefon = $11, sFaks = $12, sEmail = $13, idWojew = $14
        WHERE a.id = wynik;
    END IF;
    RETURN wynik;
END $$;

-- Biuro: @id NULL wstawia biuro z adresem, inaczej zmienia oba; zwraca oba klucze.
CREATE FUNCTION spBiuro(id int DEFAULT NULL, snazwa varchar DEFAULT NULL,
    snip varchar DEFAULT NULL, sregon varchar DEFAULT NULL, sulica varchar DEFAULT NULL,
    sdom varchar DEFAULT NULL, slokal varchar DEFAULT NULL, smiejscowosc varchar DEFAULT NULL,
    skodpocztowy varchar DEFAULT NULL, spoczta varchar DEFAULT NULL, spowiat varchar DEFAULT NULL,
    sgmina varchar DEFAULT NULL, skraj varchar DEFAULT NULL, stelefon varchar DEFAULT NULL,
    sfaks varchar DEFAULT NULL, semail varchar DEFAULT NULL, idwojew int DEFAULT NULL)
RETURNS TABLE (idkout int, idaout int) LANGUAGE plpgsql AS $$
BEGIN
    idaout := ZapiszAdres((SELECT b.idAdres FROM tbiuro b WHERE b.id = $1),
        $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17);
    IF $1 IS NULL THEN
        INSERT INTO tbiuro AS b (sNazwa, sNip, sRegon, idAdres)
        VALUES ($2, $3, $4, idaout) RETURNING b.id INTO idkout;
    ELSE
        UPDATE tbiuro AS b SET sNazwa = $2, sNip = $3, sRegon = $4, idAdres = idaout WHERE b.id = $1;
        idkout := $1;
    END IF;
    RETURN NEXT;
END $$;

-- Osoba (KlientData): jak spBiuro, tKlient z adresem; zwraca @idkout i @idaout.
CREATE FUNCTION spKlient(id int DEFAULT NULL, simie varchar DEFAULT NULL,
    snazwisko varchar DEFAULT NULL, snazwiskorodowe varchar DEFAULT NULL,
    simieojca varchar DEFAULT NULL, simiematki varchar DEFAULT NULL,
    sdataurodz varchar DEFAULT NULL, smiejsceurodz varchar DEFAULT NULL,
    cplec varchar DEFAULT NULL, spesel varchar DEFAULT NULL, snip varchar DEFAULT NULL,
    cidentyfikatorpodatkowy varchar DEFAULT NULL, sobywatelstwo varchar DEFAULT NULL,
    srodzajdokumentu varchar DEFAULT NULL, snumerdokumentu varchar DEFAULT NULL,
    skodus varchar DEFAULT NULL, skodkraju varchar DEFAULT NULL, skomentarz varchar DEFAULT NULL,
    sulica varchar DEFAULT NULL, sdom varchar DEFAULT NULL, slokal varchar DEFAULT NULL,
    smiejscowosc varchar DEFAULT NULL, skodpocztowy varchar DEFAULT NULL,
    spoczta varchar DEFAULT NULL, spowiat varchar DEFAULT NULL, sgmina varchar DEFAULT NULL,
    skraj varchar DEFAULT NULL, stelefon varchar DEFAULT NULL, sfaks varchar DEFAULT NULL,
    semail varchar DEFAULT NULL, idwojew int DEFAULT NULL)
RETURNS TABLE (idkout int, idaout int) LANGUAGE plpgsql AS $$
BEGIN
    idaout := ZapiszAdres((SELECT k.idAdres FROM tKlient k WHERE k.id = $1),
        $19, $20, $21, $22, $23, $24, $25, $26, $27, $28, $29, $30, $31);
    IF $1 IS NULL THEN
        INSERT INTO tKlient AS k (sImie, sNazwisko, sNazwiskoRodowe, sImieOjca, sImieMatki,
            sDataUrodz, sMiejsceUrodz, cPlec, sPESEL, sNIP, cIdentyfikatorPodatkowy,
            sObywatelstwo, sRodzajDokumentu, sNumerDokumentu, sKodUS, sKodKraju, sKomentarz, idAdres)
        VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, idaout)
        RETURNING k.id INTO idkout;
    ELSE
        UPDATE tKlient AS k SET sImie = $2, sNazwisko = $3, sNazwiskoRodowe = $4, sImieOjca = $5,
            sImieMatki = $6, sDataUrodz = $7, sMiejsceUrodz = $8, cPlec = $9, sPESEL = $10,
            sNIP = $11, cIdentyfikatorPodatkowy = $12, sObywatelstwo = $13,
            sRodzajDokumentu = $14, sNumerDokumentu = $15, sKodUS = $16, sKodKraju = $17,
            sKomentarz = $18, idAdres = idaout
        WHERE k.id = $1;
        idkout := $1;
    END IF;
    RETURN NEXT;
END $$;

-- Firma (FirmaData): jak spBiuro, tFirma z adresem; zwraca @idfout i @idaout. Powiązania
-- tFirmaKlient zapisuje wywołujący.
CREATE FUNCTION spFirma(id int DEFAULT NULL, snazwa varchar DEFAULT NULL,
    snazwaskr varchar DEFAULT NULL, snip varchar DEFAULT NULL, sregon varchar DEFAULT NULL,
    cformaprawna varchar DEFAULT NULL, crodzaj varchar DEFAULT NULL,
    simiereprezentant varchar DEFAULT NULL, snazwiskoreprezentant varchar DEFAULT NULL,
    simie varchar DEFAULT NULL, snazwisko varchar DEFAULT NULL, sdataurodz varchar DEFAULT NULL,
    skodus varchar DEFAULT NULL, skodkraju varchar DEFAULT NULL, skomentarz varchar DEFAULT NULL,
    sulica varchar DEFAULT NULL, sdom varchar DEFAULT NULL, slokal varchar DEFAULT NULL,
    smiejscowosc varchar DEFAULT NULL, skodpocztowy varchar DEFAULT NULL,
    spoczta varchar DEFAULT NULL, spowiat varchar DEFAULT NULL, sgmina varchar DEFAULT NULL,
    skraj varchar DEFAULT NULL, stelefon varchar DEFAULT NULL, sfaks varchar DEFAULT NULL,
    semail varchar DEFAULT NULL, idwojew int DEFAULT NULL)
RETURNS TABLE (idfout int, idaout int) LANGUAGE plpgsql AS $$
BEGIN
    idaout := ZapiszAdres((SELECT f.idAdres FROM tFirma f WHERE f.id = $1),
        $16, $17, $18, $19, $20, $21, $22, $23, $24, $25, $26, $27, $28);
    IF $1 IS NULL THEN
        INSERT INTO tFirma AS f (sNazwa, sNazwa_skr, sNIP, sREGON, cFormaPrawna, cRodzaj,
            sImieReprezentant, sNazwiskoReprezentant, sImie, sNazwisko, sDataUrodz, sKodUS,
            sKodKraju, sKomentarz, idAdres)
        VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, idaout)
        RETURNING f.id INTO idfout;
    ELSE
        UPDATE tFirma AS f SET sNazwa = $2, sNazwa_skr = $3, sNIP = $4, sREGON = $5,
            cFormaPrawna = $6, cRodzaj = $7, sImieReprezentant = $8, sNazwiskoReprezentant = $9,
            sImie = $10, sNazwisko = $11, sDataUrodz = $12, sKodUS = $13, sKodKraju = $14,
            sKomentarz = $15, idAdres = idaout
        WHERE f.id = $1;
        idfout := $1;
    END IF;
    RETURN NEXT;
END $$;

-- Wersja formularza (tWersja_Rozliczen.id) ważna dla rodzaju w dniu @data; NULL gdy brak.
CREATE FUNCTION WersjaRozliczeniaNew(id_rodzaju int, data timestamp) RETURNS int
LANGUAGE sql STABLE AS $$
    SELECT w.id FROM tWersja_Rozliczen w
    WHERE w.id_rodzaj = $1 AND w.dt_obowiazuje_od <= $2
      AND (w.dt_obowiazuje_do IS NULL OR w.dt_obowiazuje_do >= $2)
    ORDER BY w.dt_obowiazuje_od DESC, w.id DESC LIMIT 1
$$;

-- Klucz sortowania naturalnego: każdy ciąg cyfr jako 3-cyfrowa długość i cyfry bez zer
-- wiodących, bez spacji; na końcu spacja i liczby zer wiodących (ABC012 -> ABC00212 001).
-- Przy @SortNumericsFirst 0 nazwy nie zaczynające się cyfrą dostają przedrostek -999999999.
CREATE FUNCTION CreateAlphanumericSortValue(itemtosort varchar, sortnumericsfirst int DEFAULT 1)
RETURNS varchar LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE wynik varchar := ''; zera varchar := ''; m text[];
BEGIN
    FOR m IN SELECT regexp_matches(replace($1, ' ', ''), '([0-9]+)|([^0-9]+)', 'g') LOOP
        IF m[1] IS NULL THEN
            wynik := wynik || m[2];
        ELSE
            wynik := wynik || lpad(length(ltrim(m[1], '0'))::text, 3, '0') || ltrim(m[1], '0');
            zera := zera || lpad((length(m[1]) - length(ltrim(m[1], '0')))::text, 3, '0');
        END IF;
    END LOOP;
    IF $2 = 0 AND $1 !~ '^[0-9]' THEN
        wynik := '-999999999' || wynik;
    END IF;
    RETURN wynik || ' ' || zera;
END $$;
