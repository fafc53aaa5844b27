-- Tabele oddziałów w bazie MySQL / MariaDB (make_SFK2): klienci SFK_K_n, grafik SFK_S_n,
-- wykonane usługi SFK_O_n dla oddziałów n = 1..3.
CREATE TABLE SFK_K_1 (kod INT, imie VARCHAR(30), nazwisko VARCHAR(40), email VARCHAR(60), komorka VARCHAR(20), komorka_0 VARCHAR(9));
CREATE TABLE SFK_S_1 (data DATE, godzina VARCHAR(5), oznaczenie VARCHAR(20), opis VARCHAR(60), czas INT, zlecenie INT, klient INT);
CREATE TABLE SFK_O_1 (time_rej DATETIME, zlecenie INT, klient INT, kli_opis VARCHAR(60), kod VARCHAR(20), nazwa VARCHAR(60), ilosc DECIMAL(10,2), prac_opis VARCHAR(40));
CREATE TABLE SFK_K_2 LIKE SFK_K_1;
CREATE TABLE SFK_S_2 LIKE SFK_S_1;
CREATE TABLE SFK_O_2 LIKE SFK_O_1;
CREATE TABLE SFK_K_3 LIKE SFK_K_1;
CREATE TABLE SFK_S_3 LIKE SFK_S_1;
CREATE TABLE SFK_O_3 LIKE SFK_O_1;
