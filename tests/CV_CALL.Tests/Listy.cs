/*
 * xUnit tests that drive the SMS module's manual list (imp_man) and scheduled list (imp_aut)
 * through the module's own buttons, then check the rows left in t_sms and in lista_sms.xml. Every
 * test starts in a fresh folder with params.xml. The scheduled tests also create SQLite container
 * files and fill them through Pomoc.Sql with positional ? values. The helpers Reczna and Planowe
 * open a dialog modally and let a Komunikaty timer fill and confirm it. The same timer answers the
 * message boxes in the order given.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CV_SMS;
using Xunit;

namespace CV_CALL.Tests
{
    // Listy SMS-ów: ręczna (imp_man) i planowe (imp_aut), otwierane z modułu SMS jak w programie.
    public class Listy
    {
        /// <summary>
        /// Tomorrow at midnight. The scheduled tests insert their expected appointments on this day
        /// and their excluded ones on today or the day after.
        /// </summary>
        static DateTime jutro = DateTime.Today.AddDays(1);

        static string[] Telefony(DataTable t)
        {
            // One string per row, phone then text, so a single array assertion checks the order,
            // the numbers and the contents together.
            return t.Rows.Cast<DataRow>().Select(r => r["telefon"] + " " + r["tresc"]).ToArray();
        }

        /// <summary>
        /// Fills the number and content boxes, sets both filter check boxes the same way and clicks
        /// OK. The Komunikaty is returned after its timer is disposed, and its collected texts stay
        /// readable.
        /// </summary>
        static Komunikaty Reczna(Form_main f, string numery, string tresci, bool filtry, params DialogResult[] odpowiedzi)
        {
            using (Komunikaty k = new Komunikaty(o =>
            {
                Pomoc.Pole<RichTextBox>(o, "rt_numer").Text = numery;
                Pomoc.Pole<RichTextBox>(o, "rt_tresc").Text = tresci;
                Pomoc.Pole<CheckBox>(o, "ch_del").Checked = filtry;
                Pomoc.Pole<CheckBox>(o, "ch_dubel").Checked = filtry;
                Pomoc.Klik(o, "bt_ok_Click");
                // More than one answer means the test expects a refusal that keeps the dialog
                // open, so Rezygnacja is clicked to let ShowDialog return.
                if (odpowiedzi.Length > 1) Pomoc.Klik(o, "bt_end_Click");
            }, odpowiedzi))
            {
                // The dialog is modal, so this call returns only after the timer action has closed
                // it, and the assertions that follow see the final state.
                Pomoc.Klik(f, "bt_man_Click");
                return k;
            }
        }

        [Fact]
        public void Reczna_lista_numery_tresci_filtry_i_tekst_wspolny()
        {
            Pomoc.Folder();
            Pomoc.Parametry(r => { });
            Form_main f = Pomoc.ModulSMS();
            // The footer length taken from the module's tb1 and tb2 boxes. The dialog adds this
            // length to every content line it measures.
            int stopka = Pomoc.Pole<TextBox>(f, "tb1").Text.Trim().Length + Pomoc.Pole<TextBox>(f, "tb2").Text.Trim().Length;
            string numery = "+48 601-234-567\n221 000 111\n601234567\n500000001\n12345";

            using (imp_man m = new imp_man(Pomoc.Pole<DataTable>(f, "t_sms"), stopka))
            {
                Pomoc.Pole<RichTextBox>(m, "rt_numer").Text = "1\n2";
                Pomoc.Pole<RichTextBox>(m, "rt_tresc").Text = "abc\nde";
                // Typing alone refreshes rt_dlg with one length per content line: "abc" gives 3 +
                // stopka and "de" gives 2 + stopka, each followed by a newline.
                Assert.Equal((3 + stopka) + "\n" + (2 + stopka) + "\n", Pomoc.Tekst(Pomoc.Pole<RichTextBox>(m, "rt_dlg")));
            }

            DataTable t = Pomoc.Pole<DataTable>(f, "t_sms");
            Reczna(f, numery, "Pierwszy\nDrugi\nTrzeci\nCzwarty\nPiąty", true, DialogResult.Yes);
            Assert.Equal(new[] { "601234567 Pierwszy", "500000001 Czwarty" }, Telefony(Pomoc.Lista("lista_sms.xml")));
            Assert.Equal(new[] { "601234567 Pierwszy", "500000001 Czwarty" }, Telefony(t));
            // Manual rows are expected with the description "brak" and a term_waz later than the
            // current time.
            Assert.Equal("brak", t.Rows[0]["opis"]);
            Assert.True((DateTime)t.Rows[0]["term_waz"] > DateTime.Now);
            Assert.Equal("SMS-y do przesłania (2)", Pomoc.Pole<GroupBox>(f, "gb1").Text);

            Reczna(f, numery, "Pierwszy\nDrugi\nTrzeci\nCzwarty\nPiąty", false, DialogResult.Yes);
            // Four rows, not six, so a new list replaces the previous one. Without filters, the
            // landline and the repeated number stay, while "12345" is still dropped.
            Assert.Equal(new[] { "601234567 Pierwszy", "221000111 Drugi", "601234567 Trzeci", "500000001 Czwarty" }, Telefony(t));

            // więcej linii treści niż numerów: jedna treść wspólna
            Reczna(f, "601234567\n500000001", "Zapraszamy\ndo salonu\nw sobotę", true, DialogResult.Yes);
            // Each line of the shared text is followed by " \n", and the whole text goes to every
            // number.
            Assert.Equal(new[] { "601234567 Zapraszamy \ndo salonu \nw sobotę \n", "500000001 Zapraszamy \ndo salonu \nw sobotę \n" }, Telefony(t));

            // wspólna treść za długa ze stopką: odmowa, lista bez zmian
            string przed = File.ReadAllText("lista_sms.xml");
            // The three message boxes are answered Yes, OK and No in that order. The second one's
            // title carries the character count, 481 here, and the list file must stay
            // byte-identical.
            Komunikaty k = Reczna(f, "601234567", new string('x', 477 - stopka) + "\n", true, DialogResult.Yes, DialogResult.OK, DialogResult.No);
            Assert.Equal("Twój SMS ma znaków: 481", k.Tytuly[1]);
            Assert.Equal(przed, File.ReadAllText("lista_sms.xml"));
            f.Close();
        }
   
        /// <summary>
        /// Selects the radio button named in akcja, or none when it is null, sets both filters and
        /// clicks OK. Rezygnacja is clicked when no action was chosen or when OK left the dialog
        /// visible, so ShowDialog can return.
        /// </summary>
        static Komunikaty Planowe(Form_main f, string akcja, bool filtry, params DialogResult[] odpowiedzi)
        {
            using (Komunikaty k = new Komunikaty(o =>
            {
                if (akcja != null) Pomoc.Pole<RadioButton>(o, akcja).Checked = true;
                Pomoc.Pole<CheckBox>(o, "ch_del").Checked = filtry;
                Pomoc.Pole<CheckBox>(o, "ch_dubel").Checked = filtry;
                Pomoc.Klik(o, "bt_ok_Click");
                if (akcja == null || o.Visible) Pomoc.Klik(o, "bt_end_Click");
            }, odpowiedzi))
            {
                Pomoc.Klik(f, "bt_aut_Click");
                return k;
            }
        }

        [Fact]
        public void Planowe_SFK_SRV_SPS_z_grafiku_na_jutro_i_filtry()
        {
            string d = Pomoc.Folder();
            string sfk = Pomoc.Kontener(Path.Combine(d, "sfk"), "SFK.DBC");
            string srv = Pomoc.Kontener(Path.Combine(d, "srv"), "SRV.DBC");
            string sps = Pomoc.Kontener(Path.Combine(d, "sps"), "SPS.DBC");
            // pth_MGZ points to a folder that does not exist; the test expects rb2, the MGZ
            // action, to be disabled because of this.
            Pomoc.Parametry(r => { r["pth_SFK"] = sfk; r["pth_SRV"] = srv; r["pth_SPS"] = sps; r["pth_MGZ"] = Path.Combine(d, "brak"); });
            Pomoc.Sql(sfk, "SFK.DBC", "INSERT INTO klienci (kod, komorka) VALUES (5, '601 234 567'), (6, '602 000 001'), (7, '603 000 002')");
            // Three bookings: client 5 tomorrow at 10:30 with no time_sks, client 6 tomorrow with
            // time_sks set to now, and client 7 the day after. Only client 5 is expected on the
            // list.
            Pomoc.Sql(sfk, "SFK.DBC", "INSERT INTO schedul (data, godzina, klient, kln_opis, opis, time_sks) VALUES (?, '10:30', 5, 'Ewa Lis', 'Strzyżenie', NULL), (?, '11:00', 6, 'Jan', 'Strzyżenie', ?), (?, '09:00', 7, 'Ola', 'Strzyżenie', NULL)",
                jutro, jutro, DateTime.Now, jutro.AddDays(1));
            string wizyta = "INSERT INTO schedul (data, godzina, oznaczenie, osoba, tel_osoba) VALUES (?, ?, ?, 'Adam', ?)";
            // The SRV bookings are two for the same phone written in different forms, a landline
            // and one booking today. With filters only the 08:00 booking is expected, and without
            // filters three bookings are expected in hour order.
            Pomoc.Sql(srv, "SRV.DBC", wizyta, jutro, "12:00", "", "+48 600 100 200");
            Pomoc.Sql(srv, "SRV.DBC", wizyta, jutro, "08:00", "WA 1", "600100200");
            Pomoc.Sql(srv, "SRV.DBC", wizyta, jutro, "09:00", "", "221 234 567");
            Pomoc.Sql(srv, "SRV.DBC", wizyta, DateTime.Today, "08:00", "", "600100201");
            Pomoc.Sql(sps, "SPS.DBC", wizyta, jutro, "15:00", "", "700100200");
            Form_main f = Pomoc.ModulSMS();
            // The short date follows the pl-PL culture that Pomoc.Folder set on this thread.
            string dzien = jutro.ToShortDateString();

            // The radio buttons are enabled according to which container paths in t_par exist:
            // rb1, rb3 and rb4 here.
            using (imp_aut a = new imp_aut(Pomoc.Pole<DataTable>(f, "t_sms"), 0, Pomoc.Pole<DataTable>(f, "t_par")))
                Assert.Equal(new[] { true, false, true, true }, new[] { "rb1", "rb2", "rb3", "rb4" }.Select(rb => Pomoc.Pole<RadioButton>(a, rb).Enabled));
            Assert.Equal("Musisz wybrać jakiś rodzaj akcji do wykonania...", Planowe(f, null, true).Teksty.Single());

            Planowe(f, "rb1", true);
            DataTable t = Pomoc.Lista("lista_sms.xml");
            Assert.Equal(new[] { "601234567 Przypominamy o wizycie w naszym salonie zaplanowanej na: " + dzien + ", na godzinę: 10:30" }, Telefony(t));
            Assert.Equal("Ewa Lis", t.Rows[0]["opis"]);
            // For the 10:30 visit the expected term_waz is tomorrow at 08:30.
            Assert.Equal(jutro.AddHours(8.5), DateTime.Parse(t.Rows[0]["term_waz"].ToString()));

            string serwis = "Przypominamy o wizycie w naszym serwisie zaplanowanej na: " + dzien + ", na godzinę: ";
            Planowe(f, "rb3", true);
            Assert.Equal(new[] { "600100200 " + serwis + "08:00  (pojazd: WA 1)" }, Telefony(Pomoc.Lista("lista_sms.xml")));
            Planowe(f, "rb3", false);
            Assert.Equal(new[] { "600100200 " + serwis + "08:00  (pojazd: WA 1)", "221234567 " + serwis + "09:00  ", "600100200 " + serwis + "12:00  " }, Telefony(Pomoc.Lista("lista_sms.xml")));

            Planowe(f, "rb4", true);
            Assert.Equal(new[] { "700100200 Przypominamy o jeździe testowej zaplanowanej na: " + dzien + ", na godzinę: 15:00" }, Telefony(Pomoc.Lista("lista_sms.xml")));

            // grafik nie do odczytania (brak kolumny): błąd pokazany, poprzednia lista zostaje
            string przed = File.ReadAllText("lista_sms.xml");
            foreach (string[] k in new[] { new[] { sfk, "SFK.DBC", "rb1" }, new[] { srv, "SRV.DBC", "rb3" }, new[] { sps, "SPS.DBC", "rb4" } })
            {
                // A schedul table with a single column makes the module's query fail, which tests
                // the error path for each of the three containers in turn.
                Pomoc.Sql(k[0], k[1], "DROP TABLE schedul; CREATE TABLE schedul (data DATE)");
                Assert.Equal("Nie udało się odczytać grafiku...", Planowe(f, k[2], true).Tytuly.Single());
                Assert.Equal(przed, File.ReadAllText("lista_sms.xml"));
            }
            f.Close();
        }

        [Fact]
        public void Planowe_MGZ_zamowienia_gotowe_oznaczone_jako_wyslane()
        {
            string d = Pomoc.Folder();
            string mgz = Pomoc.Kontener(Path.Combine(d, "mgz"), "MGZ.DBC");
            Pomoc.Parametry(r => { r["pth_MGZ"] = mgz; });
            string zam = "INSERT INTO zam_arco (magazyn, num_ewid, data, godzina, zamowienie, osoba, tel_osoba, sms_ready, sms_sent, sms_blok) VALUES (1, ?, ?, ?, ?, 'Jan', ?, ?, ?, ?)";
            DateTime teraz = DateTime.Now, dawno = DateTime.Now.AddDays(-50);
            // Rows 501 and 502 are ready an hour ago and not blocked. 503 was ready 72 hours ago,
            // 504 is blocked with "T" and 505 is dated 40 days back. The test expects only 501 and
            // 502.
            Pomoc.Sql(mgz, "MGZ.DBC", zam, 10, DateTime.Today.AddDays(-2), "10:00", 501, "601234567", teraz.AddHours(-1), dawno, "N");
            Pomoc.Sql(mgz, "MGZ.DBC", zam, 10, DateTime.Today.AddDays(-2), "11:00", 502, "602000001", teraz.AddHours(-1), dawno, "N");
            Pomoc.Sql(mgz, "MGZ.DBC", zam, 11, DateTime.Today.AddDays(-2), "10:00", 503, "603000002", teraz.AddHours(-72), dawno, "N");
            Pomoc.Sql(mgz, "MGZ.DBC", zam, 12, DateTime.Today.AddDays(-2), "10:00", 504, "604000003", teraz.AddHours(-1), dawno, "T");
            Pomoc.Sql(mgz, "MGZ.DBC", zam, 13, DateTime.Today.AddDays(-40), "10:00", 505, "605000004", teraz.AddHours(-1), dawno, "N");
            Form_main f = Pomoc.ModulSMS();
            using (imp_aut a = new imp_aut(Pomoc.Pole<DataTable>(f, "t_sms"), 0, Pomoc.Pole<DataTable>(f, "t_par")))
                Assert.Equal(new[] { false, true, false, false }, new[] { "rb1", "rb2", "rb3", "rb4" }.Select(rb => Pomoc.Pole<RadioButton>(a, rb).Enabled));

            // A successful run shows no message box at all.
            Assert.Empty(Planowe(f, "rb2", true).Teksty);
            string gotowe = " z dnia: " + DateTime.Today.AddDays(-2).ToShortDateString() + " jest gotowe do realizacji - zapraszamy.";
            Assert.Equal(new[] { "601234567 Państwa zamówienie nr: 501" + gotowe, "602000001 Państwa zamówienie nr: 502" + gotowe }, Telefony(Pomoc.Lista("lista_sms.xml")));

            // sms_sent ostemplowane: drugie przygotowanie nie znajduje już tych zamówień
            Assert.StartsWith("Nie znaleziono zamówień", Planowe(f, "rb2", true).Teksty.Single());
            Assert.Empty(Telefony(Pomoc.Lista("lista_sms.xml")));

            // zamówienia nie do odczytania: błąd pokazany, lista bez zmian
            File.WriteAllText("lista_sms.xml", "<lista_sms />");
            Pomoc.Sql(mgz, "MGZ.DBC", "DROP TABLE zam_arco; CREATE TABLE zam_arco (data DATE)");
            Assert.Equal("Nie udało się odczytać zamówień...", Planowe(f, "rb2", true).Tytuly.Single());
            Assert.Equal("<lista_sms />", File.ReadAllText("lista_sms.xml"));
            f.Close();
        }
    }
}
