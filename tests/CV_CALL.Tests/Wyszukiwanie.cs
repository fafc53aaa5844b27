/*
 * Tests how Form_start reports a phone number typed into tb_num. Each test builds local database
 * containers with Pomoc.Kontener and fills them with Pomoc.Sql; the branch test also fills MySQL
 * tables through Oddzial1. Rows dated a few days back must appear, while rows three months old
 * must be cut off by the two-month limit set in "miesiace". Szukaj opens the form and returns the
 * plain text of rtb0; rtb1 and rtb2 hold one branch each. Every opened form is closed, and on
 * failure this happens through finally or the catch in Szukaj.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Xunit;

namespace CV_CALL.Tests
{
    // Wyszukiwanie dzwoniącego w bazach lokalnych (zastępnik VFPOLEDB) i w bazie oddziałów (MariaDB).
    public class Wyszukiwanie
    {
        /// <summary>
        /// Read once when the type is first used; all test dates are offsets from it, so they fall
        /// on the correct side of the two-month window.
        /// </summary>
        static DateTime dzis = DateTime.Today;

        /// <summary>
        /// Setting tb_num's text starts the search, so rtb0 already holds the report on return. The
        /// caller must close f.
        /// </summary>
        static string Szukaj(string numer, out Form_start f)
        {
            f = new Form_start("1.08");
            f.Show();
            try { Pomoc.Pole<TextBox>(f, "tb_num").Text = numer; }
            catch { f.Close(); throw; }   // nasłuch zamknięty także po błędzie
            return Pomoc.Tekst(Pomoc.Pole<RichTextBox>(f, "rtb0"));
        }

        /// <summary>
        /// Measures only the first occurrence of the text in the box.
        /// </summary>
        static Color Kolor(RichTextBox rtb, string tekst)
        {
            rtb.Select(rtb.Text.IndexOf(tekst), tekst.Length);
            return rtb.SelectionColor;
        }

        [Fact]
        public void MGZ_i_SRV_klient_osoby_wizyty_faktury_i_CRM()
        {
            string d = Pomoc.Folder();
            string mgz = Pomoc.Kontener(Path.Combine(d, "mgz"), "MGZ.DBC");
            string srv = Pomoc.Kontener(Path.Combine(d, "srv"), "SRV.DBC");
            Pomoc.Parametry(r => { r["pth_MGZ"] = mgz; r["pth_SRV"] = srv; r["pth_SPS"] = ""; r["pth_FTR"] = ""; r["miesiace"] = 2; });
            Pomoc.Sql(mgz, "MGZ.DBC", "INSERT INTO klucze VALUES ('765432106', 1), ('765432106', 1), ('000000206', 40002), ('000000206', 40003)");
            Pomoc.Sql(mgz, "MGZ.DBC", "INSERT INTO odbiorcy VALUES (1, 'Auto', 'Serwis', 'Nowak', 'sp.j.', '111-22-33-444'), (40002, 'B', '', '', '', ''), (40003, 'C', '', '', '', '')");
            // Contacts of type P are left out of the report. Of the two listed, the one whose
            // phone is the searched number, written with +48 and dashes, is expected in red.
            Pomoc.Sql(mgz, "MGZ.DBC", "INSERT INTO kontakty VALUES (1, 'O', 'Jan', 'Kowalski', '+48 601-234-567', 'jan@firma.example'), (1, 'O', 'Anna', 'Nowak', '500100200', ''), (1, 'P', 'Piotr', 'Inny', '601234567', '')");
            // Totals are traced below. Paying 500 of a 1000 bill with 200 deducted gives an amount
            // of 800 with 300 still to pay. Paying 800 gives the same amount and no remaining
            // part.
            string faktura = "INSERT INTO faktury (data, faktura, rok, opis, wartosc, zal_kwt, zaplacono, doplata, zlecenie, nabywca) VALUES (?, ?, 26, 'A', 1000, 200, ?, 0, 40077, 1)";
            string crm = "INSERT INTO crm (termin, termin_g, status, prac_opis, osoba, tel_osoba, tresc, zlecenie, kontrahent) VALUES (?, '09:00', 'OTW', 'Zenon', 'Jan', '601234567', ?, 40077, 1)";
            Pomoc.Sql(srv, "SRV.DBC", faktura, dzis.AddDays(-5), 12, 500);
            Pomoc.Sql(srv, "SRV.DBC", faktura, dzis.AddDays(-4), 13, 800);
            // Three months old, so this invoice must be missing from the report.
            Pomoc.Sql(srv, "SRV.DBC", faktura, dzis.AddMonths(-3), 14, 0);
            Pomoc.Sql(srv, "SRV.DBC", crm, dzis.AddDays(-3), "Rozmowa o serwisie");
            Pomoc.Sql(srv, "SRV.DBC", crm, dzis.AddMonths(-3), "Stara notatka SRV");
            // The second visit is three months old and must be filtered out.
            Pomoc.Sql(srv, "SRV.DBC", "INSERT INTO schedul (data, godzina, oznaczenie, osoba, tel_osoba, zlecenie, klient) VALUES (?, '10:30', 'WA 12345', 'Jan', '601234567', 40077, 1), (?, '11:00', 'WA 99999', 'Jan', '601234567', 0, 1)", dzis.AddDays(-10), dzis.AddMonths(-3));
            Pomoc.Sql(mgz, "MGZ.DBC", faktura, dzis.AddDays(-6), 55, 800);
            Pomoc.Sql(mgz, "MGZ.DBC", crm, dzis.AddDays(-2), "Zamówienie opon");

            Form_start f;
            string t = Szukaj("601234567", out f);
            try
            {
                Assert.Contains("dostępne źródła danych: MGZ, SRV, ", t);
                Assert.Contains("KONTRAHET: [1]\nAuto Serwis Nowak sp.j. 111-22-33-444", t);
                Assert.DoesNotContain("kontrahenta. Ich kody", t);
                Assert.Contains("OSOBY KONTAKTOWE:\nJan Kowalski +48 601-234-567 jan@firma.example\nAnna Nowak 500100200 \n", t);
                Assert.DoesNotContain("Piotr", t);
                RichTextBox rtb0 = Pomoc.Pole<RichTextBox>(f, "rtb0");
                Assert.Equal(Color.Red, Kolor(rtb0, "Jan Kowalski"));
                Assert.Equal(Color.Black, Kolor(rtb0, "Anna Nowak"));

                Assert.Contains("SRV - GRAFIK WIZYT (ostatnich miesięcy: 2): \n" + dzis.AddDays(-10).ToShortDateString() + " 10:30:00 Jan 765432106, pojazd: WA 12345, zlecenie: 40077\n", t);
                Assert.DoesNotContain("WA 99999", t);
                string kwota = " zł, ", n800 = 800m.ToString("0.00"), n300 = 300m.ToString("0.00");
                // The invoice number is formatted as number/rok/opis, so 12, 26 and A give
                // 12/26/A.
                Assert.Contains(" - " + dzis.AddDays(-5).ToShortDateString() + ", f-ra: 12/26/A, zlecenie: 40077, kwota: " + n800 + kwota + "pozostaje do zapł." + n300 + " zł\n", t);
                Assert.Contains(" - " + dzis.AddDays(-4).ToShortDateString() + ", f-ra: 13/26/A, zlecenie: 40077, kwota: " + n800 + kwota + "\n", t);
                Assert.DoesNotContain("f-ra: 14/", t);
                Assert.Contains("SRV - ZAPISY CRM (ostatnich miesięcy: 2): \n - " + dzis.AddDays(-3).ToShortDateString() + " 09:00, stat: OTW, zlecenie: 40077, prac.Zenon, kontakt: Jan, 601234567, treść: Rozmowa o serwisie\n", t);
                Assert.DoesNotContain("Stara notatka", t);
                // The MGZ invoice line shows no order number even though the row has one.
                Assert.Contains("MGZ - LISTA FAKTUR (ostatnich miesięcy: 2): \n - " + dzis.AddDays(-6).ToShortDateString() + ", f-ra: 55/26/A, kwota: " + n800 + kwota + "\n", t);
                Assert.Contains("MGZ - ZAPISY CRM (ostatnich miesięcy: 2): \n", t);
                Assert.Contains("treść: Zamówienie opon\n- KONIEC ---", t);
            }
            finally
            {
                f.Close();
            }

            // This number belongs to two clients, so their codes are listed instead of one
            // client's data.
            t = Szukaj("602000000", out f);
            f.Close();
            Assert.Contains("Numer znaleziono u więcej niż jednego kontrahenta. Ich kody to: [40002], [40003], ", t);
            t = Szukaj("603000000", out f);
            f.Close();
            Assert.Contains("Numer nie pojawił się w lokalnej kartotece osób kontaktowych.", t);
        }

        /// <summary>
        /// Builds an SFK container with one client, each with a recent and a three-month-old visit
        /// and operation, and sets il_odz. That setting decides how many branch tabs the search
        /// fills.
        /// </summary>
        static string SFK_klient_i_wizyty(int il_odz)
        {
            string d = Pomoc.Folder();
            string sfk = Pomoc.Kontener(Path.Combine(d, "sfk"), "SFK.DBC");
            Pomoc.Parametry(r => { r["pth_SFK"] = sfk; r["pth_MGZ"] = ""; r["pth_SRV"] = ""; r["pth_SPS"] = ""; r["pth_FTR"] = ""; r["miesiace"] = 2; r["il_odz"] = il_odz; });
            Pomoc.Sql(sfk, "SFK.DBC", "INSERT INTO klienci VALUES (5, 'Ewa', 'Lis', 'ewa@poczta.example', '601 234 567', '601234567')");
            Pomoc.Sql(sfk, "SFK.DBC", "INSERT INTO schedul (data, godzina, opis, zlecenie, klient) VALUES (?, '12:00', 'Strzyżenie', 40031, 5), (?, '13:00', 'Dawna wizyta', 30, 5)", dzis.AddDays(-7), dzis.AddMonths(-3));
            Pomoc.Sql(sfk, "SFK.DBC", "INSERT INTO zlecenia VALUES (40031, 'Z', 5), (30, 'Z', 5)");
            Pomoc.Sql(sfk, "SFK.DBC", "INSERT INTO zlc_oper VALUES (40031, ?, 'U1', 'Farbowanie', 1), (30, ?, 'U2', 'Dawny zabieg', 1)", dzis.AddDays(-7).AddHours(12), dzis.AddMonths(-3));
            return sfk;
        }

        [Fact]
        public void SFK_klient_wizyty_i_zabiegi()
        {
            SFK_klient_i_wizyty(1);
            Form_start f;
            string t;
            // An empty Teksty means the search showed no message at all.
            using (Komunikaty k = new Komunikaty())
            {
                t = Szukaj("601234567", out f);
                f.Close();
                Assert.Empty(k.Teksty);
            }
            Assert.Contains("KONTRAHET: [5]\nEwa Lis ewa@poczta.example 601 234 567\n", t);
            // The stored time 12:00 is printed with seconds.
            Assert.Contains("GRAFIK WIZYT (ostatnich miesięcy: 2): \n" + dzis.AddDays(-7).ToShortDateString() + " 12:00:00 Strzyżenie, zlecenie: 40031\n", t);
            // The operation's timestamp, 12 hours after midnight, is shown as a date only.
            Assert.Contains("ZABIEGI (ostatnich miesięcy: 2): \n" + dzis.AddDays(-7).ToShortDateString() + ", zlecenie: 40031, Farbowanie\n- KONIEC", t);
            Assert.DoesNotContain("Dawn", t);
        }

        static void Oddzial1(string sql, params object[] wartosci)
        {
            string[] u = Moje_funkcje.czytaj_user("cv_sms.ssz");
            using (MySqlConnection c = new MySqlConnection("Server=" + u[34] + ";Database=" + u[35] + ";Uid=" + u[36] + ";Pwd=" + u[37]))
            {
                c.Open();
                MySqlCommand cmd = new MySqlCommand(sql, c);
                for (int i = 0; i < wartosci.Length; i++) cmd.Parameters.AddWithValue("@p" + i, wartosci[i]);
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Oddzialy_w_MySQL_i_brak_dostepu()
        {
            SFK_klient_i_wizyty(2);
            // Clears branch 1's tables in one call so that repeated runs start from the same rows.
            Oddzial1("DELETE FROM SFK_K_1; DELETE FROM SFK_S_1; DELETE FROM SFK_O_1");
            Oddzial1("INSERT INTO SFK_K_1 VALUES (40007, 'Ewa', 'Lis', '', '+48601234567', '601234567')");
            Oddzial1("INSERT INTO SFK_S_1 (data, godzina, opis, zlecenie, klient) VALUES (@p0, '08:15', 'Manicure', 40041, 40007), (@p1, '09:15', 'Dawna wizyta', 40, 40007)", dzis.AddDays(-1), dzis.AddMonths(-3));
            Oddzial1("INSERT INTO SFK_O_1 (time_rej, zlecenie, klient, nazwa, ilosc, prac_opis) VALUES (@p0, 40041, 40007, 'Lakier', 2, 'Ola'), (@p1, 40, 40007, 'Dawny zabieg', 1, 'Ola')", dzis.AddDays(-1).AddHours(9), dzis.AddMonths(-3));

            // Stays null if the form's constructor throws, so finally closes only a form that
            // exists.
            Form_start f = null;
            try
            {
                using (Komunikaty k = new Komunikaty())
                {
                    Szukaj("601234567", out f);
                    Assert.Empty(k.Teksty);
                }
                string t1 = Pomoc.Tekst(Pomoc.Pole<RichTextBox>(f, "rtb1")), t2 = Pomoc.Tekst(Pomoc.Pole<RichTextBox>(f, "rtb2"));
                // The comparison stops 7 characters after " KONIEC" starts, the length of that
                // marker, so text after it is not checked. The quantity 2 is printed as the
                // decimal 2.00 in the current culture.
                Assert.Equal("Oddział nr: 1\n\nEwa Lis +48601234567\n\nGRAFIK WIZYT (ostatnich miesięcy: 2): \n" + dzis.AddDays(-1).ToShortDateString() + " 08:15:00 Manicure, zlecenie: 40041\n"
                    + "ZABIEGI (ostatnich miesięcy: 2): \n" + dzis.AddDays(-1).ToShortDateString() + ", zlecenie: 40041, Lakier, ilość: " + 2.00m + ", pracownik: Ola\n- KONIEC", t1.Substring(0, t1.IndexOf(" KONIEC") + 7));
                // Branch 2 has no rows for this number.
                Assert.Equal("Oddział nr: 2\n\nNie znaleziono klienta: 601234567", t2);

                // serwer nieosiągalny (złe hasło): komunikat, zakładki bez zmian
                Pomoc.Ustaw(f, "msq_pass", "zle_haslo");
                using (Komunikaty k = new Komunikaty())
                {
                    // Re-runs the search with the wrong password. The expected result is a single
                    // message, with both branch tabs keeping their earlier text.
                    Pomoc.Klik(f, "tb_num_TextChanged");
                    Assert.Equal(new[] { "Brak dostępu do bazy zewnętrznej..." }, k.Teksty);
                }
                Assert.Equal(t1, Pomoc.Tekst(Pomoc.Pole<RichTextBox>(f, "rtb1")));
                Assert.Equal(t2, Pomoc.Tekst(Pomoc.Pole<RichTextBox>(f, "rtb2")));
            }
            finally
            {
                if (f != null) f.Close();
            }
        }
    }
}
