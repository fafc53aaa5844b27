/*
 * Tests of how the SMS module starts and of its two settings windows. Without a licence file the
 * module shows a message and closes itself. The Opcje dialog writes params.xml only on Zapisz and
 * rebuilds the footer boxes, and the blocked-numbers window saves its table to blokady.xml. Each
 * test works in its own folder created by Pomoc.Folder.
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
    public class ModulSMS
    {
        [Fact]
        public void Bez_pliku_licencyjnego_modul_mowi_to_i_sie_zamyka()
        {
            Pomoc.Folder();
            Form_start f = new Form_start("1.08");
            f.Show();
            try
            {
                // With no answers given, every message box is closed with OK, and its text is
                // recorded.
                using (Komunikaty k = new Komunikaty())
                {
                    Pomoc.Klik(f, "bt_sms_Click");
                    // Pumps messages until no Form_main is open, which means the module has closed
                    // itself.
                    Pomoc.Czekaj(() => !Application.OpenForms.OfType<Form_main>().Any());
                    Assert.StartsWith("Wgraj plik licencyjny do foldera", k.Teksty.Single());
                }
            }
            finally
            {
                f.Close();
            }
        }

        [Fact]
        public void Opcje_zapisane_do_params_xml_i_stopka()
        {
            Pomoc.Folder();
            Pomoc.Parametry(r => { });
            Form_main f = Pomoc.ModulSMS();
            string przed = File.ReadAllText("params.xml");
            // Values are changed and then abandoned with Rezygnacja, so params.xml must stay
            // byte-identical.
            using (new Komunikaty(o => { o.Controls["tb_oddzial1"].Text = "Rezygnacja"; o.Controls["tb_stopka2"].Text = "x"; Pomoc.Klik(o, "bt_end_Click"); }))
                Pomoc.Klik(f, "bt_opc_Click");
            Assert.Equal(przed, File.ReadAllText("params.xml"));

            // stopka1 "13" picks licence fields 1 and 3. The expected tb1 text is those two
            // fields, each followed by a space, while tb2 takes stopka2 as it is.
            using (new Komunikaty(o => { o.Controls["tb_oddzial1"].Text = "Kraków"; o.Controls["tb_stopka1"].Text = "13"; o.Controls["tb_stopka2"].Text = "tel. 601 234 567"; Pomoc.Klik(o, "bt_ok_Click"); }))
                Pomoc.Klik(f, "bt_opc_Click");
            string[] u = Moje_funkcje.czytaj_user("cv_sms.ssz");
            Assert.Equal(u[1] + " " + u[3] + " ", Pomoc.Pole<TextBox>(f, "tb1").Text);
            Assert.Equal("tel. 601 234 567", Pomoc.Pole<TextBox>(f, "tb2").Text);
            f.Close();
            // A new Form_start reads the saved params.xml, and its first tab takes its title from
            // oddzial1.
            using (Form_start fs = new Form_start("1.08"))
                Assert.Equal("Kraków", Pomoc.Pole<TabPage>(fs, "tabPage1").Text);
        }

        [Fact]
        public void Blokowane_numery_dodane_i_usuniete_w_blokady_xml()
        {
            Pomoc.Folder();
            Pomoc.Parametry(r => { });
            Form_main f = Pomoc.ModulSMS();
            // A row that exists before the window opens, placed at index 0, so it is the one
            // deleted below.
            Pomoc.Pole<DataTable>(f, "t_blok").Rows.Add(null, "500111222", "stary");
            using (new Komunikaty(o =>
            {
                // The Controls order puts tb_tel first and tb_opis last among the text boxes.
                o.Controls.OfType<TextBox>().First().Text = "601234567";
                o.Controls.OfType<TextBox>().Last().Text = "nie chce SMS";
                Pomoc.Klik(o, "bt_dodaj_Click");
                DataGridView g = o.Controls.OfType<DataGridView>().Single();
                // Making a cell in row 0 current makes that row the CurrentRow that bt_usun_Click
                // deletes.
                g.CurrentCell = g.Rows[0].Cells[1];
                Pomoc.Klik(o, "bt_usun_Click");
                Pomoc.Klik(o, "bt_end_Click");
            }))
                Pomoc.Klik(f, "bt_blok_Click");
            f.Close();
            DataTable t = Pomoc.Lista("blokady.xml");
            Assert.Equal("601234567", t.Rows.Cast<DataRow>().Single()["telefon"]);
            Assert.Equal("nie chce SMS", t.Rows[0]["opis"]);
        }
    }
}
