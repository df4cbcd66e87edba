-- Jupiter2003: reference data in its plainest working form, a few rows each.
SET search_path = dbo, public;

INSERT INTO tDBVer (sVer) VALUES ('3.2');

-- moduły ważne wcześniej niż daty, na które program je czyta
INSERT INTO tMODUL_ROZLICZEN (id, t_nazwa, c_pro, dt_obowiazuje_od) VALUES
    (1, 'PIT', 't', '2000-01-01'),
    (2, 'VAT', 't', '2000-01-01');

-- rodzaje o id, które kod zna: 1 rozliczenie roczne, 16 PIT-11 zbiorczy, 17 PIT-11, 18 PIT-8C,
-- 29/30 VAT-7 miesięczny/kwartalny; 101-106 załączniki rozliczenia rocznego
INSERT INTO tRODZAJ_ROZLICZEN (id, t_nazwa, t_opis, c_dla, id_typ_okresu, c_pro, id_modul,
    dt_obowiazuje_od) VALUES
    (1, 'rozliczenie roczne', 'PIT-36, PIT-37 - rozliczenie roczne', 'o', 1, 't', 1, '2000-01-01'),
    (16, 'PIT-11Z', 'PIT-11 - rozliczenie zbiorcze', 'f', 1, 't', NULL, '2000-01-01'),
    (17, 'PIT-11', 'PIT-11 - informacja o dochodach', 'f', 1, 't', 1, '2000-01-01'),
    (18, 'PIT-8C', 'PIT-8C - informacja o przychodach', 'f', 1, 't', 1, '2000-01-01'),
    (29, 'VAT-7', 'VAT-7 - deklaracja miesięczna', 'f', 3, 't', 2, '2000-01-01'),
    (30, 'VAT-7K', 'VAT-7K - deklaracja kwartalna', 'f', 2, 't', 2, '2000-01-01'),
    (101, 'PIT-O', 'PIT-O - ulgi', 'o', 1, 't', NULL, '2000-01-01'),
    (102, 'PIT-D', 'PIT-D - ulgi mieszkaniowe', 'o', 1, 't', NULL, '2000-01-01'),
    (103, 'PIT-2K', 'PIT-2K - ulga budowlana', 'o', 1, 't', NULL, '2000-01-01'),
    (104, 'PIT-B', 'PIT-B - działalność gospodarcza', 'o', 1, 't', NULL, '2000-01-01'),
    (105, 'PIT-M', 'PIT-M - dochody małżonka', 'o', 1, 't', NULL, '2000-01-01'),
    (106, 'PIT-ZG', 'PIT-ZG - dochody za granicą', 'o', 1, 't', NULL, '2000-01-01');

INSERT INTO tDEKLARACJA_ZALACZNIK (id_deklaracja, id_zalacznik, ilosc_zal) VALUES
    (1, NULL, 1), (17, NULL, 1), (18, NULL, 1), (29, NULL, 1), (30, NULL, 1),
    (1, 101, 1), (1, 102, 1), (1, 103, 1), (1, 104, 5), (1, 105, 5), (1, 106, 3);

-- wersje formularzy: skrypty silnika w skrypty\ (id > 158: e-deklaracja możliwa)
INSERT INTO tWersja_Rozliczen (id, id_rodzaj, t_nazwa, t_skrypt, t_skrypt_pass, sRokAplikacji,
    dt_obowiazuje_od, t_xslt, c_podpis_cyfrowy) VALUES
    (200, 16, 'PIT-11', 'pit11_2013.xml', '-', '2013', '2012-01-01', 'PIT11(20).xsl', 't'),
    (201, 1, 'rozliczenie roczne', 'roczne_2013.xml', '-', '2013', '2012-01-01', 'PIT37(19).xsl', NULL),
    (202, 17, 'PIT-11', 'pit11_2013.xml', '-', '2013', '2012-01-01', 'PIT11(20).xsl', 't'),
    (203, 18, 'PIT-8C', 'pit8c_2013.xml', '-', '2013', '2012-01-01', 'PIT8C(4).xsl', 't'),
    (204, 29, 'VAT-7', 'vat7_2013.xml', '-', '2013', '2012-01-01', 'VAT7(13).xsl', 't'),
    (205, 30, 'VAT-7K', 'vat7_2013.xml', '-', '2013', '2012-01-01', 'VAT7(13).xsl', 't');

INSERT INTO twojewodztwa (id, sNazwa) VALUES
    (1, 'dolnośląskie'), (2, 'kujawsko-pomorskie'), (3, 'lubelskie'), (4, 'lubuskie'),
    (5, 'łódzkie'), (6, 'małopolskie'), (7, 'mazowieckie'), (8, 'opolskie'),
    (9, 'podkarpackie'), (10, 'podlaskie'), (11, 'pomorskie'), (12, 'śląskie'),
    (13, 'świętokrzyskie'), (14, 'warmińsko-mazurskie'), (15, 'wielkopolskie'),
    (16, 'zachodniopomorskie');

INSERT INTO tKraje (s_kod, s_nazwa) VALUES
    ('PL', 'POLSKA'), ('DE', 'NIEMCY'), ('CZ', 'CZECHY'), ('GB', 'WIELKA BRYTANIA'),
    ('UA', 'UKRAINA'), ('US', 'STANY ZJEDNOCZONE AMERYKI');

INSERT INTO tUSK_DANE_PODSTAWOWE (s_kod_urzedu, s_nazwa, s_poczta, s_kod_naczelnika, s_ulica_dom,
    s_kod_pocztowy, s_miejscowosc, id_wojew, s_izba_skarbowa) VALUES
    ('1471', 'Urząd Skarbowy Warszawa-Mokotów', 'Warszawa', '1471', 'ul. Postępu 10', '02-676',
     'Warszawa', 7, 'Izba Skarbowa w Warszawie'),
    ('1207', 'Urząd Skarbowy Kraków-Podgórze', 'Kraków', '1207', 'ul. Wielicka 44', '30-552',
     'Kraków', 6, 'Izba Skarbowa w Krakowie'),
    ('3064', 'Urząd Skarbowy Poznań-Wilda', 'Poznań', '3064', 'ul. Wierzbięcice 52', '61-558',
     'Poznań', 15, 'Izba Skarbowa w Poznaniu');

INSERT INTO tUSK_RACHUNKI (s_kod_urzedu, s_rodzaj, s_bank, s_rachunek) VALUES
    ('1471', 'PIT', 'NBP O/O Warszawa', '10 1010 1010 0000 0000 0000 1471'),
    ('1471', 'CIT', 'NBP O/O Warszawa', '10 1010 1010 0000 0000 0001 1471'),
    ('1471', 'VAT', 'NBP O/O Warszawa', '10 1010 1010 0000 0000 0002 1471'),
    ('1207', 'PIT', 'NBP O/O Kraków', '10 1010 1270 0000 0000 0000 1207'),
    ('1207', 'CIT', 'NBP O/O Kraków', '10 1010 1270 0000 0000 0001 1207'),
    ('1207', 'VAT', 'NBP O/O Kraków', '10 1010 1270 0000 0000 0002 1207'),
    ('3064', 'PIT', 'NBP O/O Poznań', '10 1010 1469 0000 0000 0000 3064'),
    ('3064', 'CIT', 'NBP O/O Poznań', '10 1010 1469 0000 0000 0001 3064'),
    ('3064', 'VAT', 'NBP O/O Poznań', '10 1010 1469 0000 0000 0002 3064');

INSERT INTO tOPP (s_krs, s_nazwa) VALUES
    ('0000030897', 'Fundacja Wielka Orkiestra Świątecznej Pomocy'),
    ('0000037904', 'Fundacja Dzieciom "Zdążyć z Pomocą"'),
    ('0000136833', 'Polska Akcja Humanitarna'),
    ('0000198645', 'Caritas Polska');

-- kategorie finansowe: kody, które skrypty PIT-11 i PIT-8C importują (finansowe||<kod>)
INSERT INTO tKATEGORIE_FINANSOWE (s_nazwa, c_typ) VALUES
    ('przychod', 'm'), ('koszty', 'm'), ('skladki', 'm'), ('zaliczka', 'm');
