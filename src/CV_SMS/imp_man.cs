/*
 * A Windows form where the user lists phone numbers in one box and message texts in another, sees
 * each message's length, and on confirmation rebuilds the SMS table it was given and writes it to
 * lista_sms.xml. Numbers and texts are paired by line index when both boxes have the same number
 * of lines; otherwise every text line is joined into one message shared by all numbers. The length
 * passed to the constructor is added to every length shown and checked. The cancel button can
 * empty both the table and the file before closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace CV_SMS
{
    public class imp_man : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox gb1;
        private System.Windows.Forms.RichTextBox rt_tresc;
        private System.Windows.Forms.RichTextBox rt_numer;
        private System.Windows.Forms.Button bt_end;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button bt_ok;
        private System.Windows.Forms.Label lab_info1;
        private System.Windows.Forms.Label lab_info2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RichTextBox rt_dlg;
        private System.Windows.Forms.Label lab_info3;
        private System.Windows.Forms.Button bt_imp;

        private System.Windows.Forms.CheckBox ch_del;
        private System.Windows.Forms.CheckBox ch_dubel;

        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Table supplied by the caller; bt_ok_Click fills it with rows that have the columns
        /// telefon, opis, tresc, stopka and term_waz.
        /// </summary>
        private System.Data.DataTable t_sms;
        /// <summary>
        /// Extra length added to every message length, both in the length column and in the MAX_SMS
        /// check.
        /// </summary>
        private int akt_dl;

        /// <summary>
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta formularzy systemu Windows

        /// <summary>
        /// Metoda wymagana dla obsługi projektanta — nie należy modyfikować
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            this.gb1 = new System.Windows.Forms.GroupBox();
            this.bt_imp = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.rt_dlg = new System.Windows.Forms.RichTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.rt_tresc = new System.Windows.Forms.RichTextBox();
            this.rt_numer = new System.Windows.Forms.RichTextBox();
            this.bt_end = new System.Windows.Forms.Button();
            this.bt_ok = new System.Windows.Forms.Button();
            this.lab_info1 = new System.Windows.Forms.Label();
            this.lab_info2 = new System.Windows.Forms.Label();
            this.lab_info3 = new System.Windows.Forms.Label();
            this.ch_del = new System.Windows.Forms.CheckBox();
            this.ch_dubel = new System.Windows.Forms.CheckBox();
            this.gb1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb1
            // 
            this.gb1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb1.Controls.Add(this.bt_imp);
            this.gb1.Controls.Add(this.label3);
            this.gb1.Controls.Add(this.rt_dlg);
            this.gb1.Controls.Add(this.label2);
            this.gb1.Controls.Add(this.label1);
            this.gb1.Controls.Add(this.rt_tresc);
            this.gb1.Controls.Add(this.rt_numer);
            this.gb1.Location = new System.Drawing.Point(5, 54);
            this.gb1.Name = "gb1";
            this.gb1.Size = new System.Drawing.Size(677, 402);
            this.gb1.TabIndex = 0;
            this.gb1.TabStop = false;
            this.gb1.Text = "Lista SMS-ów";
            // 
            // bt_imp
            // 
            this.bt_imp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bt_imp.Location = new System.Drawing.Point(7, 373);
            this.bt_imp.Name = "bt_imp";
            this.bt_imp.Size = new System.Drawing.Size(121, 23);
            this.bt_imp.TabIndex = 6;
            this.bt_imp.Text = "Wklej ze schowka (Ctrl+V)";
            this.bt_imp.UseVisualStyleBackColor = true;
            this.bt_imp.Click += new System.EventHandler(this.bt_imp_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(623, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Długość";
            // 
            // rt_dlg
            // 
            this.rt_dlg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rt_dlg.Location = new System.Drawing.Point(616, 32);
            this.rt_dlg.Name = "rt_dlg";
            this.rt_dlg.Size = new System.Drawing.Size(55, 364);
            this.rt_dlg.TabIndex = 4;
            this.rt_dlg.Text = "";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(131, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Treść SMS-a";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Numer telefonu";
            // 
            // rt_tresc
            // 
            this.rt_tresc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rt_tresc.Location = new System.Drawing.Point(134, 32);
            this.rt_tresc.Name = "rt_tresc";
            this.rt_tresc.Size = new System.Drawing.Size(476, 364);
            this.rt_tresc.TabIndex = 1;
            this.rt_tresc.Text = "";
            this.rt_tresc.TextChanged += new System.EventHandler(this.rt_tresc_TextChanged);
            // 
            // rt_numer
            // 
            this.rt_numer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.rt_numer.Location = new System.Drawing.Point(7, 32);
            this.rt_numer.Name = "rt_numer";
            this.rt_numer.Size = new System.Drawing.Size(121, 337);
            this.rt_numer.TabIndex = 0;
            this.rt_numer.Text = "";
            this.rt_numer.TextChanged += new System.EventHandler(this.rt_numer_TextChanged);
            // 
            // bt_end
            // 
            this.bt_end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_end.Location = new System.Drawing.Point(607, 12);
            this.bt_end.Name = "bt_end";
            this.bt_end.Size = new System.Drawing.Size(75, 23);
            this.bt_end.TabIndex = 1;
            this.bt_end.Text = "Rezygnacja";
            this.bt_end.UseVisualStyleBackColor = true;
            this.bt_end.Click += new System.EventHandler(this.bt_end_Click);
            // 
            // bt_ok
            // 
            this.bt_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_ok.Location = new System.Drawing.Point(607, 462);
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.Size = new System.Drawing.Size(75, 23);
            this.bt_ok.TabIndex = 2;
            this.bt_ok.Text = "Gotowe";
            this.bt_ok.UseVisualStyleBackColor = true;
            this.bt_ok.Click += new System.EventHandler(this.bt_ok_Click);
            // 
            // lab_info1
            // 
            this.lab_info1.AutoSize = true;
            this.lab_info1.ForeColor = System.Drawing.Color.Red;
            this.lab_info1.Location = new System.Drawing.Point(3, 4);
            this.lab_info1.Name = "lab_info1";
            this.lab_info1.Size = new System.Drawing.Size(379, 13);
            this.lab_info1.TabIndex = 3;
            this.lab_info1.Text = "W pierwszej kolumnie umieść listę numerów, na które mają być wysłane SMS-y";
            // 
            // lab_info2
            // 
            this.lab_info2.AutoSize = true;
            this.lab_info2.ForeColor = System.Drawing.Color.Red;
            this.lab_info2.Location = new System.Drawing.Point(3, 17);
            this.lab_info2.Name = "lab_info2";
            this.lab_info2.Size = new System.Drawing.Size(379, 13);
            this.lab_info2.TabIndex = 4;
            this.lab_info2.Text = "W pierwszej kolumnie umieść listę numerów, na które mają być wysłane SMS-y";
            // 
            // lab_info3
            // 
            this.lab_info3.AutoSize = true;
            this.lab_info3.ForeColor = System.Drawing.Color.Red;
            this.lab_info3.Location = new System.Drawing.Point(3, 30);
            this.lab_info3.Name = "lab_info3";
            this.lab_info3.Size = new System.Drawing.Size(379, 13);
            this.lab_info3.TabIndex = 5;
            this.lab_info3.Text = "W pierwszej kolumnie umieść listę numerów, na które mają być wysłane SMS-y";
            // 
            // ch_del
            // 
            this.ch_del.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ch_del.AutoSize = true;
            this.ch_del.Checked = true;
            this.ch_del.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ch_del.Location = new System.Drawing.Point(6, 468);
            this.ch_del.Name = "ch_del";
            this.ch_del.Size = new System.Drawing.Size(191, 17);
            this.ch_del.TabIndex = 6;
            this.ch_del.Text = "usuń numery poniżej 500 XXX XXX";
            this.ch_del.UseVisualStyleBackColor = true;
            // 
            // ch_dubel
            // 
            this.ch_dubel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ch_dubel.AutoSize = true;
            this.ch_dubel.Checked = true;
            this.ch_dubel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ch_dubel.Location = new System.Drawing.Point(203, 468);
            this.ch_dubel.Name = "ch_dubel";
            this.ch_dubel.Size = new System.Drawing.Size(168, 17);
            this.ch_dubel.TabIndex = 7;
            this.ch_dubel.Text = "usuń powtarzające się numery";
            this.ch_dubel.UseVisualStyleBackColor = true;
            // 
            // imp_man
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(694, 497);
            this.Controls.Add(this.ch_dubel);
            this.Controls.Add(this.ch_del);
            this.Controls.Add(this.lab_info3);
            this.Controls.Add(this.lab_info2);
            this.Controls.Add(this.lab_info1);
            this.Controls.Add(this.bt_ok);
            this.Controls.Add(this.bt_end);
            this.Controls.Add(this.gb1);
            this.Name = "imp_man";
            this.Text = "Przygotowanie SMS-ów niestandardowych";
            this.gb1.ResumeLayout(false);
            this.gb1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        /// <summary>
        /// Checked only when one common text is used; per-line texts are not limited here.
        /// </summary>
        private int MAX_SMS = 480;
        public imp_man(System.Data.DataTable t_s, int dl_akt)
        {
            InitializeComponent();
            lab_info1.Text = "W pierszej kolumnie umieść listę numerów, na które mają być wysłane SMS-y. W drugiej kolumnie umieść ich treść.";
            lab_info2.Text = "Trzecia kolumna określa długość SMS-a. UWAGA: Identyczny SMS wysyłany na wszystkie numery wystarczy wpisać raz i";
            lab_info3.Text = "może on mieć kilka linii. Maksymalna długość pojedyńczego SMS-a wraz ze stopką to 480 znaków.";

            t_sms = t_s;
            akt_dl = dl_akt;
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            // wyście numerów
            string[] numery;
            string tekst=rt_numer.Text;
            // StringSplitOptions.None keeps empty entries, so a trailing newline adds one more
            // line: "a\nb\n" gives three entries, and that count decides the mode below.
            numery = tekst.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            tekst=rt_tresc.Text;
            // ---------------------------
            string[] tresci;
            tresci = tekst.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            string komunikat="Treść zdefiniowana niezależnie dla każdego SMS-a";
            bool jeden_tekst=false;
            string jeden_tekst_t = "";
            int ref_it;
            // For example, three numbers and three text lines pair line by line, while three
            // numbers and one text line switch to one common text.
            if (numery.Length!=tresci.Length)
            {
                komunikat = "Treść wspólna dla wszystkich SMS-ów (linii: " + tresci.Length.ToString() + ")";
                jeden_tekst=true;
                for (ref_it = 0; ref_it < tresci.Length; ref_it++)
                {
                    // Every line gets " \n" appended, so the lines "Hi" and "Bye" become "Hi \nBye
                    // \n", which is 10 characters long.
                    jeden_tekst_t = jeden_tekst_t + tresci[ref_it] + " \n";
                }
            }
            // --------------
            if (DialogResult.Yes == MessageBox.Show("Czy faktycznie chcesz zakończyć i przenieść listę do systemu?",komunikat, MessageBoxButtons.YesNo))
            {
                if (jeden_tekst==true)
                {
                    // With akt_dl = 20, a 470-character text gives 490 > 480 and is rejected; the
                    // return comes before the table is cleared, so the earlier rows stay.
                    if (jeden_tekst_t.Length + akt_dl > MAX_SMS)
                    {
                        MessageBox.Show("Długość pojedyńczego SMS-a w przypadku 'taki sam do wszystkich' jest ograniczona do " + MAX_SMS + " znaków...","Twój SMS ma znaków: "+(jeden_tekst_t.Length + akt_dl).ToString());
                        return;
                    }
                }

                t_sms.Rows.Clear();
                int iter_w;
                string sns;
                
                for (iter_w=0;iter_w<numery.Length;iter_w++)
	            {
                    sns = trans_9(numery[iter_w]);
                    // Lines that yield fewer than 9 digits, including empty lines, are skipped.
                    if (sns.Trim().Length==9)
                    {
                        bool is_ok = true;
                        // The first three of the nine digits decide the filter: "+48 601 234 567"
                        // becomes "601234567", whose prefix 601 is kept, while a prefix below 500
                        // is dropped when ch_del is checked.
                        int sns_i = Convert.ToInt16(sns.Substring(0,3));
                        if (ch_del.Checked==true && sns_i<500)
                        {
                            is_ok=false;
                        }
                        if (is_ok)
                        {
	                        DataRow row = t_sms.NewRow();
	                        row["telefon"] = sns;

	                        row["opis"] = "brak";
	                        if (jeden_tekst==true)
	                        {
	                            row["tresc"]=jeden_tekst_t;
	                        }
	                        else
	                        {
		                        // Index is in range because this branch runs only when both boxes
		                        // have the same line count.
		                        row["tresc"] = tresci[iter_w] ;
	                        }

	                        row["stopka"]="";
	                        // Every row gets the current time plus two hours.
	                        row["term_waz"] = System.DateTime.Now.AddHours(2);
	                        
	                        t_sms.Rows.Add(row);
                        }
                    }
	            }

                if (ch_dubel.Checked==true)
                {
                    // Keeps the first row for each phone number, in the original order, by copying
                    // rows into an empty table with the same columns.
                    DataTable t_pmc = t_sms.Clone(); // kopiuje strukturę
                    for (int i = 0; i < t_sms.Rows.Count; i++)
                    {
                        DataRow sourceRow = t_sms.Rows[i]; // "źródłowy wiersz"
                        string tl = sourceRow["telefon"].ToString();
                        DataRow[] foundRows;
                        // Phone values come from trans_9 and hold only digits.
                        foundRows = t_pmc.Select("telefon='"+tl+"'");
                        if (foundRows.Length==0)
                        {
                            DataRow row = t_pmc.NewRow();
                            for (int j = 0; j < t_pmc.Columns.Count; j++)
                            {
                                row[j] = sourceRow[j];
                            }
                            t_pmc.Rows.Add(row);
                        }
                    }
                    // The field now points to the new table; the table object the caller passed in
                    // still holds the rows added before this step.
                    t_sms=t_pmc;
                }
                string path = @"lista_sms.xml";
                // Relative path, so the file lands in the process's current directory.
                t_sms.WriteXml(path);

                this.Close();
            }
        }

        /// <summary>
        /// Scans from the last character backwards, keeping digits until nine are found, so leading
        /// country codes and separators fall away: "+48 (601) 234-567" gives "601234567". Inputs
        /// with fewer digits return all the digits they have.
        /// </summary>
        private string trans_9(string tl)
        {
            if (tl.Trim().Length==0)
                return "";
            string outs = "";
            for (int i = 0; i < tl.Length; i++)
			{
                string t1 = tl.Substring(tl.Length - i - 1, 1);
                if ("0123456789".Contains(t1))
                {
                    outs = t1 + outs;
                }
                if (outs.Length == 9)
                {
                    break;
                }
			}

            return outs;
        }

        private void bt_end_Click(object sender, EventArgs e)
        {
            // Asks only when the table has rows; if the user declines, the table and file are left
            // as they are, and the form closes in every case.
            if (t_sms.Rows.Count!=0 && MessageBox.Show("Czy usunąć przygotowane wcześniej SMS-y?", "Na pewno?", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                t_sms.Rows.Clear();
                string path = @"lista_sms.xml";
                t_sms.WriteXml(path);
                
            }
            Close();
        }

        /// <summary>
        /// Rebuilds the length column with one line per number line, so the lengths line up next to
        /// the numbers.
        /// </summary>
        private void rt_tresc_TextChanged(object sender, EventArgs e)
        {
            string[] numery;
            string tekst = rt_numer.Text;
            numery = tekst.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

            // ---------------------------
            string[] tresci;
            tekst = rt_tresc.Text;
            tresci = tekst.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

            int[] dlugosci=new int[numery.Length];
          
            bool jeden_tekst = false;
            string jeden_tekst_t = "";
            int ref_it;
            // Same mode rule as bt_ok_Click, so in common-text mode every line shows the same
            // joined length plus akt_dl.
            if (numery.Length != tresci.Length)
            {
                jeden_tekst = true;
                for (ref_it = 0; ref_it < tresci.Length; ref_it++)
                {
                    jeden_tekst_t = jeden_tekst_t + tresci[ref_it] + " \n";
                }
            }
            // --------------
            for (ref_it = 0; ref_it < numery.Length; ref_it++)
            {
                int dl = 0;
                if (jeden_tekst == true)
                {
                    dl = jeden_tekst_t.Length + akt_dl;
                }
                else
                {
                    dl = tresci[ref_it].Length + akt_dl;
                }
                dlugosci[ref_it] = dl;
            }

            string wyj = "";
            for (ref_it = 0; ref_it < (numery.Length); ref_it++)
            {
                wyj = wyj + Convert.ToString(dlugosci[ref_it]) + "\n";
            }

            rt_dlg.Text = wyj;

        }

        private void rt_numer_TextChanged(object sender, EventArgs e)
        {
            string[] numery;
            string tekst = rt_numer.Text;
            numery = tekst.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

            // The count includes empty lines, such as the one after a trailing newline.
            gb1.Text = "Lista SMS-ów (" + numery.Length + ")";
            
        }

        private void bt_imp_Click(object sender, EventArgs e)
        {
            
            // Replaces the numbers box text with the clipboard text, which fires
            // rt_numer_TextChanged and updates the count in the group box title.
            string clipboardText = Clipboard.GetText(TextDataFormat.Text);
            rt_numer.Text = clipboardText;
        }
    }
}
