/*
 * Shared test helpers. They give each test a fresh working folder, reach private fields and event
 * handlers of the forms through reflection, poll a condition while pumping messages, and create
 * SQLite container files. They also send a TCP message to the monitor and open the SMS module past
 * its licence check. Komunikaty runs a WinForms timer on the test thread. The timer answers modal
 * message boxes in order and runs one action on the first other modal dialog. It fires only while
 * a message loop runs, such as a ShowDialog or Czekaj, so it must exist before the dialog is
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;

// Formularze WinForms: jeden test naraz.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CV_CALL.Tests
{
    static class Pomoc
    {
        /// <summary>
        /// Instance members only; a private field declared in a base class is not found through the
        /// derived type.
        /// </summary>
        const BindingFlags WSZYSTKO = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // Własny, nowy folder testu jako folder roboczy programu; kultura firmy (pl-PL, daty 13.12.2026).
        public static string Folder()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("pl-PL");
            // The GUID makes every folder unique, so files from one test never leak into another.
            string d = Path.Combine(Path.GetTempPath(), "cv_call_test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            // The program reads and writes params.xml, lista_sms.xml and blokady.xml relative to
            // this folder.
            Directory.SetCurrentDirectory(d);
            return d;
        }

        public static T Pole<T>(object o, string nazwa)
        {
            // A wrong name makes GetField return null and the call throw NullReferenceException; a
            // wrong T throws InvalidCastException.
            return (T)o.GetType().GetField(nazwa, WSZYSTKO).GetValue(o);
        }

        public static void Ustaw(object o, string nazwa, object wartosc)
        {
            o.GetType().GetField(nazwa, WSZYSTKO).SetValue(o, wartosc);
        }

        public static void Klik(object o, string metoda, EventArgs e = null)
        {
            // Handlers are called as (sender, e) with sender null. An exception inside the handler
            // arrives wrapped in TargetInvocationException.
            o.GetType().GetMethod(metoda, WSZYSTKO).Invoke(o, new object[] { null, e ?? EventArgs.Empty });
        }

        public static void Czekaj(Func<bool> warunek)
        {
            // Polls every 10 ms for at most 60 s. DoEvents lets form messages, calls passed from
            // socket threads and Komunikaty ticks run in between.
            DateTime koniec = DateTime.UtcNow.AddSeconds(60);
            while (!warunek())
            {
                if (DateTime.UtcNow > koniec) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // params.xml z wierszem domyślnym Form_start.tab_init, zmienionym przez test.
        public static void Parametry(Action<DataRow> zmiana)
        {
            using (Form_start f = new Form_start("test"))
            {
                DataTable t = Pole<DataTable>(f, "t_par");
                zmiana(t.Rows[0]);
                // Overwrites params.xml with the whole table, the changed row 0 included.
                t.WriteXml("params.xml");
            }
        }

        // Pusty kontener (baza SQLite zastępnika) ze schematem stubs/vfp_tabele.sql.
        public static string Kontener(string folder, string plik)
        {
            Directory.CreateDirectory(folder);
            // The schema script is read from the test's output directory.
            Sql(folder, plik, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vfp_tabele.sql")));
            return folder;
        }

        // Polecenie na kontenerze; wartości jako parametry ?, daty w postaci zastępnika.
        public static void Sql(string folder, string plik, string sql, params object[] wartosci)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(folder, plik)))
            {
                c.Open();
                SqliteCommand cmd = new SqliteCommand(sql, c);
                foreach (object w in wartosci)
                {
                    SqliteParameter p = new SqliteParameter();
                    // A DateTime is bound as "yyyy-MM-dd" at midnight and as "yyyy-MM-dd HH:mm:ss"
                    // otherwise, the same form the containers hold; other values are bound as they
                    // are. Binding follows the order of the ? marks.
                    p.Value = w is DateTime ? ((DateTime)w).ToString(((DateTime)w).TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss") : w;
                    cmd.Parameters.Add(p);
                }
                cmd.ExecuteNonQuery();
            }
        }

        // Rozmowa przychodząca: wiadomość centrali na port 11000 adresu, na którym słucha program.
        public static void Wyslij(Form_start f, string tekst)
        {
            byte[] dane = Encoding.ASCII.GetBytes(tekst);
            // A refused connection means the listener is not ready yet, so it is retried; after 60
            // s Czekaj throws TimeoutException.
            Czekaj(() =>
            {
                try
                {
                    using (TcpClient c = new TcpClient())
                    {
                        c.Connect(Pole<System.Net.IPAddress>(f, "used_IP"), 11000);
                        c.GetStream().Write(dane, 0, dane.Length);
                    }
                    return true;
                }
                catch (SocketException) { return false; }
            });
        }

        // Moduł SMS za sprawdzeniem licencji (komunikat o jej braku odebrany), z tym, co dałby mu
        // plik licencyjny: wartości wbudowane czytaj_user, dane FTP, telefony i bramka w cb_telefon
        // ułożone jak w konstruktorze.
        public static CV_SMS.Form_main ModulSMS()
        {
            DataTable t_par;
            // Takes t_par from a fresh Form_start, which means params.xml from the folder when
            // present.
            using (Form_start fs = new Form_start("1.08")) t_par = Pole<DataTable>(fs, "t_par");
            CV_SMS.Form_main f;
            // The licence-missing message raised in the constructor is answered OK here.
            using (new Komunikaty()) f = new CV_SMS.Form_main("1.08", t_par);
            string[] u = Moje_funkcje.czytaj_user("cv_sms.ssz");
            Ustaw(f, "user", u);
            Ustaw(f, "glob_host", u[10]);
            Ustaw(f, "glob_fol", u[11]);
            Ustaw(f, "glob_usr", u[12]);
            Ustaw(f, "glob_pwd", u[13]);
            Ustaw(f, "czy_close", false);
            DataTable tel = Pole<DataTable>(f, "tb_telefon");
            tel.Columns.Add("imei");
            tel.Columns.Add("opis");
            // The first phone row is the gateway f.br_name with br_nadawca as its description. The
            // next five come from pairs of user entries: i = 0 reads u[16] and u[17], and i = 4
            // reads u[32] and u[33].
            tel.Rows.Add(f.br_name, t_par.Rows[0]["br_nadawca"]);
            for (int i = 0; i < 5; i++) tel.Rows.Add(u[16 + 4 * i], u[17 + 4 * i]);
            ComboBox cb = Pole<ComboBox>(f, "cb_telefon");
            cb.DataSource = tel;
            cb.ValueMember = "imei";
            cb.DisplayMember = "opis";
            f.GetType().GetMethod("test_stopka", WSZYSTKO).Invoke(f, null);
            f.Show();
            return f;
        }

        public static DataTable Lista(string plik)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(plik);
            // XML such as "<lista_sms />" yields no table, and an empty DataTable is returned so
            // that row checks still work.
            return ds.Tables.Count == 0 ? new DataTable() : ds.Tables[0];
        }

        public static string Tekst(Control c)
        {
            // Drops carriage returns so texts compare with "\n" line ends only.
            return c.Text.Replace("\r", "");
        }
    }

    // Odpowiada na okna komunikatów (MessageBox, pod Mono osobne formularze) i zbiera ich treść.
    class Komunikaty : IDisposable
    {
        /// <summary>
        /// Texts and titles of the answered message boxes, in the order the timer met them.
        /// </summary>
        public List<string> Teksty = new List<string>();
        public List<string> Tytuly = new List<string>();
        private System.Windows.Forms.Timer zegar = new System.Windows.Forms.Timer();

        // okno: akcja testu na pierwszym pokazanym oknie dialogowym programu (ShowDialog)
        public Komunikaty(params DialogResult[] odpowiedzi) : this(null, odpowiedzi) { }

        public Komunikaty(Action<Form> okno, params DialogResult[] odpowiedzi)
        {
            zegar.Interval = 20;
            zegar.Tick += (s, e) =>
            {
                // Works on a copy, because answering a form can change OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Visible || !f.Modal) continue;
                    if (f.GetType().Name != "MessageBoxForm")
                    {
                        // poza obsługą zegara, żeby zegar odpowiadał na komunikaty z akcji
                        if (okno != null) { f.BeginInvoke(okno, f); okno = null; }
                        continue;
                    }
                    // Reads the private field msgbox_text of the message box form to get its text.
                    Teksty.Add(Pomoc.Pole<string>(f, "msgbox_text"));
                    Tytuly.Add(f.Text);
                    // The n-th message gets the n-th answer and any later one gets OK; setting
                    // DialogResult closes the modal box.
                    f.DialogResult = Teksty.Count <= odpowiedzi.Length ? odpowiedzi[Teksty.Count - 1] : DialogResult.OK;
                }
            };
            zegar.Start();
        }

        public void Dispose()
        {
            // Only stops the timer, so Teksty and Tytuly stay readable afterwards.
            zegar.Dispose();
        }
    }
}
