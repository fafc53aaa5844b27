using System;
using System.Collections.Generic;
using System.Data;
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
        const BindingFlags WSZYSTKO = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // Własny, nowy folder testu jako folder roboczy programu.
        public static string Folder()
        {
            string d = Path.Combine(Path.GetTempPath(), "cv_call_test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            Directory.SetCurrentDirectory(d);
            return d;
        }

        public static T Pole<T>(object o, string nazwa)
        {
            return (T)o.GetType().GetField(nazwa, WSZYSTKO).GetValue(o);
        }

        public static void Ustaw(object o, string nazwa, object wartosc)
        {
            o.GetType().GetField(nazwa, WSZYSTKO).SetValue(o, wartosc);
        }

        public static void Klik(object o, string metoda)
        {
            o.GetType().GetMethod(metoda, WSZYSTKO).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        public static void Czekaj(Func<bool> warunek)
        {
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
                t.WriteXml("params.xml");
            }
        }

        // Pusty kontener (baza SQLite zastępnika) ze schematem stubs/vfp_tabele.sql.
        public static string Kontener(string folder, string plik)
        {
            Directory.CreateDirectory(folder);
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

        public static string Tekst(Control c)
        {
            return c.Text.Replace("\r", "");
        }
    }

    // Odpowiada na okna komunikatów (MessageBox, pod Mono osobne formularze) i zbiera ich treść.
    class Komunikaty : IDisposable
    {
        public List<string> Teksty = new List<string>();
        private System.Windows.Forms.Timer zegar = new System.Windows.Forms.Timer();

        public Komunikaty(params DialogResult[] odpowiedzi)
        {
            zegar.Interval = 20;
            zegar.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.GetType().Name != "MessageBoxForm" || !f.Visible) continue;
                    Teksty.Add(Pomoc.Pole<string>(f, "msgbox_text"));
                    f.DialogResult = Teksty.Count <= odpowiedzi.Length ? odpowiedzi[Teksty.Count - 1] : DialogResult.OK;
                }
            };
            zegar.Start();
        }

        public void Dispose()
        {
            zegar.Dispose();
        }
    }
}
