-- STAND-IN: tabele kontenerów MGZ.DBC, SRV.DBC, SFK.DBC i SPS.DBC (Visual FoxPro) jako baza SQLite
-- dla stubs/OleDb.cs; tylko kolumny, które program czyta i zapisuje. Jeden plik dla każdego
-- kontenera, np.:  sqlite3 /dane/win_mgz/MGZ.DBC < stubs/vfp_tabele.sql
-- Daty: DATE jako 'yyyy-MM-dd', DATETIME jako 'yyyy-MM-dd HH:mm:ss'.

-- MGZ: klienci po numerze telefonu (klucz = 9 ostatnich cyfr w odwrotnej kolejności)
CREATE TABLE klucze (klucz CHAR(20), kod_cent INTEGER);
CREATE TABLE odbiorcy (kod INTEGER, nazwa_1 CHAR(60), nazwa_2 CHAR(60), nazwa_3 CHAR(60), nazwa_4 CHAR(60), nip CHAR(20));
CREATE TABLE kontakty (kod INTEGER, rodzaj CHAR(1), imie CHAR(30), nazwisko CHAR(40), komorka CHAR(20), e_mail CHAR(60));
-- MGZ: zamówienia (SMS-y planowe)
CREATE TABLE zam_arco (magazyn INTEGER, num_ewid INTEGER, data DATE, godzina CHAR(5), zamowienie INTEGER, zam_ktr INTEGER,
  osoba CHAR(40), tel_osoba CHAR(20), sms_ready DATETIME, sms_sent DATETIME, sms_blok CHAR(1));

-- MGZ i SRV
CREATE TABLE faktury (data DATE, faktura INTEGER, rok INTEGER, opis CHAR(10), opis_dod CHAR(60), wartosc NUMERIC(12,2),
  zal_kwt NUMERIC(12,2), zaplacono NUMERIC(12,2), doplata NUMERIC(12,2), zlecenie INTEGER, nabywca INTEGER);
CREATE TABLE crm (termin DATE, termin_g CHAR(5), status CHAR(20), prac_opis CHAR(40), kat_opis CHAR(40), osoba CHAR(40),
  tel_osoba CHAR(20), tresc TEXT, zlecenie INTEGER, kontrahent INTEGER);

-- SRV, SFK i SPS: grafik wizyt (SRV i SPS: osoba, tel_osoba; SFK: klient, kln_opis, opis, time_sks)
CREATE TABLE schedul (data DATE, godzina CHAR(5), klient INTEGER, kln_opis CHAR(60), oznaczenie CHAR(20), osoba CHAR(40),
  tel_osoba CHAR(20), opis CHAR(60), czas INTEGER, zlecenie INTEGER, time_sks DATETIME);

-- SFK: klienci i wykonane usługi
CREATE TABLE klienci (kod INTEGER, imie CHAR(30), nazwisko CHAR(40), email CHAR(60), komorka CHAR(20), komorka_0 CHAR(9));
CREATE TABLE zlecenia (zlecenie INTEGER, status CHAR(20), klient INTEGER);
CREATE TABLE zlc_oper (zlecenie INTEGER, time_rej DATETIME, kod CHAR(20), nazwa CHAR(60), ilosc NUMERIC(10,2));
