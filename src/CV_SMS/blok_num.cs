/*
 * Edits the blocked-numbers table that the caller passes in. The grid is bound directly to that
 * DataTable, so adding, editing in the grid and deleting all change the caller's object. The
 * constructor builds the controls by hand and wires the three buttons. Every way of closing the
 * window ends in the FormClosed handler, which finishes any open cell edit, commits the changes
 * and writes the table to blokady.xml in the current working folder.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CV_SMS
{
    /// <summary>
    /// Numery blokowane: dopisanie, zmiana (w siatce) i usunięcie; tabela zapisywana do
    /// blokady.xml przy zamknięciu okna.
    /// </summary>
    public class blok_num : Form
    {
        /// <summary>
        /// Shared with the caller, not copied; it must have "telefon" and "opis" columns, which
        /// bt_dodaj writes to.
        /// </summary>
        private DataTable t_blok;
        private DataGridView grid1;
        private TextBox tb_tel;
        private TextBox tb_opis;
        private Button bt_dodaj;
        private Button bt_usun;
        private Button bt_end;

        public blok_num(DataTable t_b)
        {
            t_blok = t_b;
            this.tb_tel = new TextBox();
            this.tb_tel.Location = new Point(12, 12);
            this.tb_tel.Size = new Size(100, 20);
            this.tb_opis = new TextBox();
            this.tb_opis.Location = new Point(118, 12);
            this.tb_opis.Size = new Size(160, 20);
            this.bt_dodaj = new Button();
            this.bt_dodaj.Location = new Point(284, 10);
            this.bt_dodaj.Size = new Size(60, 23);
            this.bt_dodaj.Text = "Dodaj";
            this.bt_dodaj.Click += new EventHandler(this.bt_dodaj_Click);
            this.bt_usun = new Button();
            this.bt_usun.Location = new Point(350, 10);
            this.bt_usun.Size = new Size(60, 23);
            this.bt_usun.Text = "Usuń";
            this.bt_usun.Click += new EventHandler(this.bt_usun_Click);
            this.bt_end = new Button();
            this.bt_end.Location = new Point(416, 10);
            this.bt_end.Size = new Size(75, 23);
            this.bt_end.Text = "Zamknij";
            this.bt_end.Click += new EventHandler(this.bt_end_Click);
            this.grid1 = new DataGridView();
            this.grid1.Location = new Point(12, 40);
            this.grid1.Size = new Size(479, 310);
            // With the grid's empty new-row line switched off, rows can be added only through
            // bt_dodaj.
            this.grid1.AllowUserToAddRows = false;
            this.grid1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid1.DataSource = t_blok;
            this.Controls.Add(this.tb_tel);
            this.Controls.Add(this.tb_opis);
            this.Controls.Add(this.bt_dodaj);
            this.Controls.Add(this.bt_usun);
            this.Controls.Add(this.bt_end);
            this.Controls.Add(this.grid1);
            this.ClientSize = new Size(503, 362);
            this.Text = "Blokowane numery";
            this.FormClosed += new FormClosedEventHandler(this.blok_num_FormClosed);
        }

        private void bt_dodaj_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only number is ignored, while the description may be empty. A
            // number that is already in the table is added again as a separate row.
            if (tb_tel.Text.Trim().Length == 0) return;
            DataRow r = t_blok.NewRow();
            r["telefon"] = tb_tel.Text.Trim();
            r["opis"] = tb_opis.Text.Trim();
            t_blok.Rows.Add(r);
            tb_tel.Text = "";
            tb_opis.Text = "";
        }

        private void bt_usun_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows. Delete on the next line only marks the
            // row; it leaves the table at AcceptChanges on closing.
            if (grid1.CurrentRow == null) return;
            ((DataRowView)grid1.CurrentRow.DataBoundItem).Row.Delete();
        }

        private void bt_end_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void blok_num_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Pushes a cell that is still being edited into the table, so the edit is saved too.
            grid1.EndEdit();
            // Physically removes the rows marked by Delete, also from the caller's table, and
            // marks all remaining rows Unchanged before the file is written.
            t_blok.AcceptChanges();
            t_blok.WriteXml("blokady.xml");
        }
    }
}
