/*
 * Options window built from the columns of the PARAMS table: one label and one text box per
 * column, filled from row 0. Zapisz copies every box back into row 0 between BeginEdit and
 * EndEdit. Only if every value converts to its column type is the table written to params.xml and
 * the window closed with OK. If a conversion fails, the row edit is cancelled and the window stays
 * open. Rezygnacja closes without touching the row or the file.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CV_SMS
{
    /// <summary>
    /// Opcje programu: pola wiersza 0 tabeli PARAMS do edycji; Zapisz przepisuje je do wiersza i
    /// zapisuje tabelę do params.xml, Rezygnacja niczego nie zmienia.
    /// </summary>
    public class set_par : Form
    {
        private DataTable t_par;
        private TextBox[] tb_pola;
        private Button bt_ok;
        private Button bt_end;
        private Label lab_stopka;

        /// <summary>
        /// Preconditions: t_p has at least one row, and user has at least four entries, because
        /// indices 1 to 3 are read for the footer label.
        /// </summary>
        public set_par(DataTable t_p, string[] user)
        {
            t_par = t_p;
            // Throws when the table is empty; only this first row is ever shown or saved.
            DataRow r = t_par.Rows[0];
            int n = t_par.Columns.Count;
            // - - - 
            this.bt_end = new Button();
            this.bt_end.Location = new Point(375, 12);
            this.bt_end.Size = new Size(75, 23);
            this.bt_end.Text = "Rezygnacja";
            this.bt_end.Click += new EventHandler(this.bt_end_Click);
            this.bt_ok = new Button();
            this.bt_ok.Location = new Point(294, 12);
            this.bt_ok.Size = new Size(75, 23);
            this.bt_ok.Text = "Zapisz";
            this.bt_ok.Click += new EventHandler(this.bt_ok_Click);
            this.lab_stopka = new Label();
            this.lab_stopka.Location = new Point(12, 12);
            this.lab_stopka.Size = new Size(276, 39);
            // stopka1 podaje, które z pól licencji (1, 2, 3) tworzą stopkę SMS-a
            this.lab_stopka.Text = "stopka1: 1 - " + user[1] + ", 2 - " + user[2] + ", 3 - " + user[3];
            this.Controls.Add(this.bt_end);
            this.Controls.Add(this.bt_ok);
            this.Controls.Add(this.lab_stopka);
            // - - - po jednym polu na każdą kolumnę
            tb_pola = new TextBox[n];
            for (int i = 0; i < n; i++)
            {
                Label lb = new Label();
                // Rows are 24 px apart; for example, the column at index 3 gets its label at y =
                // 57 + 72 = 129 and its box at y = 126.
                lb.Location = new Point(12, 57 + i * 24);
                lb.Size = new Size(120, 20);
                lb.Text = t_par.Columns[i].ColumnName;
                tb_pola[i] = new TextBox();
                tb_pola[i].Location = new Point(138, 54 + i * 24);
                tb_pola[i].Size = new Size(312, 20);
                // Naming each box "tb_" plus the column name lets a box be found through
                // Controls["tb_oddzial1"] and similar keys.
                tb_pola[i].Name = "tb_" + t_par.Columns[i].ColumnName;
                // ToString turns a DBNull value into an empty box.
                tb_pola[i].Text = r[i].ToString();
                this.Controls.Add(lb);
                this.Controls.Add(tb_pola[i]);
            }
            // Boxes placed below the 560 px client height are reached by scrolling; about 21
            // columns fit without it.
            this.AutoScroll = true;
            this.ClientSize = new Size(470, 560);
            this.Text = "Opcje";
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            DataRow r = t_par.Rows[0];
            // Buffers the assignments, so CancelEdit can restore every field when one of them
            // fails.
            r.BeginEdit();
            try
            {
                for (int i = 0; i < tb_pola.Length; i++)
                {
                    // The row converts the trimmed text to the column's type; text that cannot be
                    // converted throws, including an empty box for a numeric column.
                    r[i] = tb_pola[i].Text.Trim();
                }
                r.EndEdit();
            }
            catch
            {
                r.CancelEdit();
                MessageBox.Show("Pola liczbowe (miesiace, il_odz, num_odz, porty) muszą zawierać liczby...", "Nic z tego...");
                return;
            }
            // Overwrites params.xml in the working folder with the whole table.
            t_par.WriteXml("params.xml");
            // Tells a caller that used ShowDialog that the values were saved; bt_end closes
            // without setting it, so the result stays Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void bt_end_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
