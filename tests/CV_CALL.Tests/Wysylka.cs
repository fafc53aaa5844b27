/*
 * Tests the SMS module of Form_main: building the phone list and sending it over FTP, sending one
 * mail per SMS through a mail gateway, the ssz_ftp file operations, closing the form, and the
 * Moje_funkcje.zap_linia trace file. Each test first calls Pomoc.Folder and, where the form is
 * used, Pomoc.Parametry before Pomoc.ModulSMS creates the form. Sending is always triggered
 * through Generuj. Generuj returns a Komunikaty whose Teksty and Tytuly the tests check to see
 * which messages appeared.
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
    // Generuj: lista dla telefonu przez FTP (pyftpdlib) albo SMS-y przez bramkę mailową (aiosmtpd).
    public class Wysylka
    {
        /// <summary>
        /// Server-side folder that the FTP test inspects directly; with CV_FTP_DIR unset it becomes
        /// the relative path main_fol/files.
        /// </summary>
        static string ftp_files = Path.Combine(Environment.GetEnvironmentVariable("CV_FTP_DIR") ?? "", "main_fol", "files");

        /// <summary>
        /// Clicks bt_gen with the given answers queued for any questions. Dispose runs before the
        /// caller reads k, so the caller sees only what was recorded during that one click.
        /// </summary>
        static Komunikaty Generuj(Form_main f, params DialogResult[] odpowiedzi)
        {
            using (Komunikaty k = new Komunikaty(odpowiedzi))
            {
                Pomoc.Klik(f, "bt_gen_Click");
                return k;
            }
        }

        [Fact]
        public void Telefon_lista_bez_blokowanych_na_FTP_i_pytanie_o_nadpisanie()
        {
            Pomoc.Folder();
            Pomoc.Parametry(r => { r["br_nadawca"] = "bardzo.dlugi.adres.nadawcy@poczta.example"; });
            Form_main f = Pomoc.ModulSMS();
            Button bt_gen = Pomoc.Pole<Button>(f, "bt_gen");
            // The sender from br_nadawca is cut to its first 25 characters on the button.
            Assert.Equal("generuj dla: bardzo.dlugi.adres.nadawc", bt_gen.Text);
            string[] u = Moje_funkcje.czytaj_user("cv_sms.ssz");
            Pomoc.Pole<ComboBox>(f, "cb_telefon").SelectedValue = u[16];
            // Choosing a phone in cb_telefon switches the button caption from the sender to u[17].
            Assert.Equal("generuj dla: " + u[17], bt_gen.Text);

            DataTable t_sms = Pomoc.Pole<DataTable>(f, "t_sms"), t_blok = Pomoc.Pole<DataTable>(f, "t_blok");
            // The list is checked in two places: a local file with this name and the same name in
            // the server folder.
            string plik = u[16] + "_lista_sms.xml", na_serwerze = Path.Combine(ftp_files, plik);
            // This number is blocked, so the only SMS added next is filtered out and the list is
            // empty.
            t_blok.Rows.Add(null, "500111222", "");
            t_sms.Rows.Add(null, "500111222", "Ala", "Tekst 0", "", DateTime.Now);
            Assert.Equal("Nie mogę wygenerować pustej listy...", Generuj(f).Teksty.Single());
            // An empty list writes nothing, either locally or on the server.
            Assert.False(File.Exists(plik) || File.Exists(na_serwerze));

            t_sms.Rows.Add(null, "500111222", "Ala", "Tekst 0", "", DateTime.Now);
            t_sms.Rows.Add(null, "601234567", "Jan", "Tekst 1", "", DateTime.Now);
            t_sms.Rows.Add(null, "500111222", "Ala", "Tekst 0", "", DateTime.Now);
            // Of the three new rows, two go to the blocked number, duplicates included, so only
            // one row may remain in the sent list.
            Assert.Equal("Lista została wysłana...", Generuj(f).Teksty.Single());
            DataTable wyslana = Pomoc.Lista(na_serwerze);
            Assert.Equal("601234567", wyslana.Rows.Cast<DataRow>().Single()["telefon"]);
            // The footer is tb1 and tb2, each trimmed, joined by a space and a newline.
            Assert.Equal(Pomoc.Pole<TextBox>(f, "tb1").Text.Trim() + " \n" + Pomoc.Pole<TextBox>(f, "tb2").Text.Trim(), wyslana.Rows[0]["stopka"]);
            Assert.Equal(File.ReadAllText(plik), File.ReadAllText(na_serwerze));

            // poprzednia lista jeszcze na serwerze: Nie zostawia ją, Tak zastępuje
            string pierwsza = File.ReadAllText(na_serwerze);
            // The earlier rows stay in t_sms, so after this one the replacement list holds 2 rows:
            // the earlier unblocked number plus the new one.
            t_sms.Rows.Add(null, "602000000", "Ola", "Tekst 2", "", DateTime.Now);
            // The list from the previous run is still on the server; answering No must leave it
            // untouched.
            Komunikaty k = Generuj(f, DialogResult.No);
            Assert.Equal("Nie wysłano jeszcze poprzednich SMS-ów!!!", k.Tytuly.Single());
            Assert.Equal(pierwsza, File.ReadAllText(na_serwerze));
            Assert.Equal(new[] { "Czy na pewno nadpisać listę wysłanych wcześniej SMS-ów?", "Lista została wysłana..." }, Generuj(f, DialogResult.Yes).Teksty);
            Assert.Equal(2, Pomoc.Lista(na_serwerze).Rows.Count);

            // serwer FTP nie odpowiada: błąd pokazany, bez wyjątku
            Pomoc.Ustaw(f, "glob_host", "127.0.0.1:1");
            Assert.Equal("Nie udało się wysłać listy na serwer FTP...", Generuj(f).Tytuly.Single());
            f.Close();
        }

        [Fact]
        public void Bramka_jeden_mail_na_SMS_do_adresatow()
        {
            Pomoc.Folder();
            Pomoc.Parametry(r =>
            {
                // adresat1 is left unset, so only two recipients are configured.
                r["br_smtp"] = "localhost"; r["br_s_port"] = 2525; r["br_ssl"] = "NIE"; r["br_nadawca"] = "biuro@firma.example";
                r["br_adresat0"] = "sms@bramka.example"; r["br_adresat2"] = "kopia@bramka.example";
            });
            Form_main f = Pomoc.ModulSMS();
            DataTable t_sms = Pomoc.Pole<DataTable>(f, "t_sms");
            t_sms.Rows.Add(null, "603111222", "Jan", "Wizyta jutro o 10:00", "", DateTime.Now);
            // This row has no text; the module reports it once and still sends the other two.
            t_sms.Rows.Add(null, "603111223", "Ala", "", "", DateTime.Now);
            t_sms.Rows.Add(null, "603111224", "Ola", "Wizyta w piatek", "", DateTime.Now);
            Assert.Equal("Niestety, maila bez tematu i treści wysłać nie mogę...", Generuj(f).Teksty.Single());
            // The button caption after a finished run.
            Assert.Equal("Zakończono!", Pomoc.Pole<Button>(f, "bt_gen").Text);
            string stopka = Pomoc.Pole<TextBox>(f, "tb1").Text.Trim() + " \n" + Pomoc.Pole<TextBox>(f, "tb2").Text.Trim();
            f.Close();

            // Reads the delivered mails from the maildir's new folder. The prefix matches all
            // three numbers, so the count of 2 proves the empty SMS was skipped.
            string[] maile = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("CV_MAILDIR"), "new")).Select(File.ReadAllText).Where(m => m.Contains("Subject: 60311122")).ToArray();
            Assert.Equal(2, maile.Length);
            string jan = maile.Single(m => m.Contains("Subject: 603111222"));
            // The body is the SMS text, a space and a newline, then the footer.
            Assert.Equal("Wizyta jutro o 10:00 \n" + stopka, Tresc(jan));
            Assert.Contains("X-MailFrom: biuro@firma.example", jan);
            // Both configured recipients appear in the order of their parameter numbers.
            Assert.Contains("X-RcptTo: sms@bramka.example, kopia@bramka.example", jan);
            Assert.Equal("Wizyta w piatek \n" + stopka, Tresc(maile.Single(m => m.Contains("Subject: 603111224"))));
        }

        // Treść maila: base64, bo stopka ma polskie znaki.
        static string Tresc(string mail)
        {
            // The body is everything after the first empty line; the +2 skips both newline
            // characters of the separator.
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\n\n") + 2)));
        }

        [Fact]
        public void Ssz_ftp_lista_pobranie_usuniecie_i_pliki_lokalne()
        {
            // Pomoc.Folder's directory is also the working directory: the relative files written
            // here are listed under d.
            string d = Pomoc.Folder();
            string[] u = Moje_funkcje.czytaj_user("cv_sms.ssz");
            ssz_ftp fs = new ssz_ftp();
            fs.ustaw_serwer(u[10], u[12], u[13], u[11]);
            File.WriteAllText("pomoc.txt", new string('z', 5000));
            // Uploads a 5000-character file to the server set from the ssz user file.
            fs.FtpUp("pomoc.txt", "pomoc.txt");

            Assert.Contains("pomoc.txt", fs.FtpDir());
            // FtpDown returns the downloaded size, here 5000, and 0 when the file is absent.
            Assert.Equal(5000, fs.FtpDown("pomoc.txt", Path.Combine(d, "pobrany.txt")));
            Assert.Equal(File.ReadAllText("pomoc.txt"), File.ReadAllText("pobrany.txt"));
            // LocDir returns full paths, so only the file names are compared, after sorting.
            Assert.Equal(new[] { "pobrany.txt", "pomoc.txt" }, fs.LocDir(Path.Combine(d, "*.txt")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(0, fs.FtpDel("pomoc.txt"));
            Assert.DoesNotContain("pomoc.txt", fs.FtpDir());
            // FtpDel returns 0 on success and -1 for a file that is no longer there.
            Assert.Equal(-1, fs.FtpDel("pomoc.txt"));
            Assert.Equal(0, fs.FtpDown("pomoc.txt", "brak.txt"));
        }

        [Fact]
        public void Zamknij_i_Escape_zamykaja_modul()
        {
            Pomoc.Folder();
            Pomoc.Parametry(r => { });
            Form_main f = Pomoc.ModulSMS();
            Pomoc.Klik(f, "bt_end_Click");
            Assert.True(f.IsDisposed);
            f = Pomoc.ModulSMS();
            // Ordinary keys leave the form open; only character 27, Escape, closes it.
            Pomoc.Klik(f, "Form_main_KeyPress", new KeyPressEventArgs('a'));
            Assert.False(f.IsDisposed);
            Pomoc.Klik(f, "Form_main_KeyPress", new KeyPressEventArgs((char)27));
            Assert.True(f.IsDisposed);
        }

        [Fact]
        public void Zap_linia_nowy_plik_dopisanie_i_od_nowa()
        {
            string d = Pomoc.Folder();
            // Mode 0 appends to the file. Each written line ends with CRLF and "{1}" comes out as
            // "<1>".
            Moje_funkcje.zap_linia(d, "trace.txt", "pierwsza {1}", 0);
            Moje_funkcje.zap_linia(d, "trace.txt", "druga", 0);
            string[] linie = File.ReadAllText(Path.Combine(d, "trace.txt")).Split('\n');
            // Two calls give four pieces when split on LF. The second call's line is piece 2, and
            // the last piece is empty after the final newline.
            Assert.Equal(4, linie.Length);
            Assert.EndsWith(" - pierwsza <1>\r", linie[0]);
            Assert.EndsWith(" - druga\r", linie[2]);
            // Mode 1 starts the file anew, leaving one line and so two pieces.
            Moje_funkcje.zap_linia(d, "trace.txt", "trzecia", 1);
            Assert.EndsWith(" - trzecia\r\n", File.ReadAllText(Path.Combine(d, "trace.txt")));
            Assert.Equal(2, File.ReadAllText(Path.Combine(d, "trace.txt")).Split('\n').Length);
        }
    }
}
