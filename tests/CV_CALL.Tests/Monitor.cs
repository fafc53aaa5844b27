/*
 * Tests of the call monitor Form_start. At start it writes the default params.xml, shows branch
 * names in the title and tabs, and listens on port 11000 of used_IP. A "NUMER[...]<EOF>" message
 * sent over TCP fills the number box, the log, the clipboard and the info panel. The second test
 * drives the stop, start, panel, clear and exit buttons.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace CV_CALL.Tests
{
    public class Monitor
    {
        [Fact]
        public void Start_i_rozmowa_przychodzaca()
        {
            Pomoc.Folder();
            Form_start f = new Form_start("1.08");
            f.Show();
            try
            {
                // In an empty folder the start-up writes params.xml with default branch names.
                Assert.Contains("<oddzial2>Oddział nr.2</oddzial2>", File.ReadAllText("params.xml"));
                Assert.Equal("CV_CALL v.1.08 (" + Pomoc.Pole<System.Net.IPAddress>(f, "used_IP") + ")  Oddział nr: 1 (Oddział nr.1)", f.Text);
                Assert.Equal("Oddział nr.3", Pomoc.Pole<TabPage>(f, "tabPage3").Text);
                Assert.StartsWith("Kołchoz 'Pobieda' 12345 Stalingrad", Pomoc.Pole<Label>(f, "lab_f").Text);

                // The 0048 prefix is dropped, and the nine digits are shown grouped three by
                // three.
                Pomoc.Wyslij(f, "NUMER[0048601234567]<EOF>");
                TextBox tb_num = Pomoc.Pole<TextBox>(f, "tb_num");
                // The text arrives on a socket thread, so the test pumps messages until it reaches
                // the box.
                Pomoc.Czekaj(() => tb_num.Text == "601 234 567");
                Assert.EndsWith("  NUMER[0048601234567]", Pomoc.Pole<ListBox>(f, "lstb_log").Items.Cast<string>().Last());
                // The clipboard receives the digits without spaces.
                Assert.Equal("601234567", Clipboard.GetText());
                // With no data sources set in the default parameters, the panel reports "brak".
                Assert.StartsWith("Numer telefonu: 601234567, dostępne źródła danych: brak", Pomoc.Tekst(Pomoc.Pole<RichTextBox>(f, "rtb0")));

                // numer poprawiany ręcznie: bez wyszukiwania, dopóki nie ma dziewięciu cyfr
                RichTextBox rtb0 = Pomoc.Pole<RichTextBox>(f, "rtb0");
                rtb0.Clear();
                // Eight digits do not trigger a search, so rtb0 stays empty.
                tb_num.Text = "601 234 56";
                Assert.Equal("", rtb0.Text);

                // wpisanie dziewięciu cyfr też uruchamia wyszukiwanie
                tb_num.Text = "500111222";
                Assert.StartsWith("Numer telefonu: 500111222", Pomoc.Tekst(Pomoc.Pole<RichTextBox>(f, "rtb0")));
            }
            finally
            {
                f.Close();
            }
        }

        [Fact]
        public void Przyciski_stop_start_wyczysc_panele_i_koniec()
        {
            Pomoc.Folder();
            Form_start f = new Form_start("1.08");
            f.Show();
            try
            {
                Pomoc.Wyslij(f, "NUMER[0048601234567]<EOF>");
                TextBox tb_num = Pomoc.Pole<TextBox>(f, "tb_num");
                Pomoc.Czekaj(() => tb_num.Text == "601 234 567");

                Pomoc.Klik(f, "bt_stop_Click");
                // After stop the port refuses connections, because the listening socket has been
                // closed.
                Assert.Throws<SocketException>(() => new TcpClient().Connect(Pomoc.Pole<System.Net.IPAddress>(f, "used_IP"), 11000));
                Pomoc.Klik(f, "bt_start_Click");
                // A number without the 0048 prefix is accepted too, and Wyslij retries until the
                // restarted listener accepts.
                Pomoc.Wyslij(f, "NUMER[500111222]<EOF>");
                Pomoc.Czekaj(() => tb_num.Text == "500 111 222");

                SplitContainer spc1 = Pomoc.Pole<SplitContainer>(f, "spc1");
                int po_rozmowie = spc1.SplitterDistance;
                Pomoc.Klik(f, "lstb_log_Click");
                // Clicking the log moves the splitter; bt_zmiana brings it back to the position it
                // had after the call.
                Assert.True(spc1.SplitterDistance > po_rozmowie);
                Pomoc.Klik(f, "bt_zmiana_Click");
                Assert.Equal(po_rozmowie, spc1.SplitterDistance);

                Pomoc.Klik(f, "bt_clear_Click");
                Assert.Empty(Pomoc.Pole<ListBox>(f, "lstb_log").Items);
                Assert.Equal("", tb_num.Text);
                Assert.Equal("", Pomoc.Pole<RichTextBox>(f, "rtb0").Text);

                Pomoc.Klik(f, "bt_end_Click");
                Assert.True(f.IsDisposed);
                // After bt_end the form is disposed and nothing listens on port 11000 any more.
                Assert.Throws<SocketException>(() => new TcpClient().Connect(Pomoc.Pole<System.Net.IPAddress>(f, "used_IP"), 11000));
            }
            finally
            {
                if (!f.IsDisposed) f.Close();
            }
        }
    }
}
