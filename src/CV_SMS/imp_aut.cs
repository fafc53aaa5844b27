/*
 * Lets the user pick one of four scheduled reminder jobs, reads the matching Visual FoxPro
 * database through the VFPOLEDB provider, turns its rows into SMS rows and writes them to
 * lista_sms.xml before closing. The constructor stores the output table and the parameter table.
 * It reads the database folders from the first parameter row and enables only the options whose
 * .DBC container exists. bt_ok_Click passes a reference time to the make_ method for the selected
 * option. Each make_ method queries its container, clears t_sms, cleans phone numbers with
 * trans_9, drops numbers per the two checkboxes and saves; make_MGZ also stamps the orders it
 * queued as sent.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace CV_SMS
{
    /// <summary>
    /// Dialog form; the table passed to the constructor is the one the make_ methods clear and
    /// fill.
    /// </summary>
    public class imp_aut : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button bt_end;
        private System.Windows.Forms.RadioButton rb1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rb2;
        private System.Windows.Forms.RadioButton rb3;
        private System.Windows.Forms.Button bt_ok;
        /// <summary>
        /// Hidden except while a make_ method walks the rows it read; its Value runs from 0 up to
        /// the row count minus one.
        /// </summary>
        private System.Windows.Forms.ProgressBar pg1;
        /// <summary>
        /// When checked, numbers whose first three digits form a value below 500 are left out; it
        /// starts checked.
        /// </summary>
        private System.Windows.Forms.CheckBox ch_del;
        /// <summary>
        /// When checked, only the first row for each phone number survives; it starts checked.
        /// </summary>
        private System.Windows.Forms.CheckBox ch_dubel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton rb4;

        int MAX_SMS = 480;
        /// <summary>
        /// Output table; its rows need the columns telefon, opis, tresc, stopka and term_waz. The
        /// duplicate filter rebinds this field to a new table, so after it the caller's table still
        /// holds every row added while the field and the XML hold the filtered copy.
        /// </summary>
        DataTable t_sms;
        /// <summary>
        /// Parameter table; only its first row is read, for the folder columns pth_MGZ, pth_SRV,
        /// pth_SPS, pth_FTR and pth_SFK.
        /// </summary>
        DataTable t_par;
        int akt_dl;
        /// <summary>
        /// The four action buttons in the order rb1 to rb4, so loops can disable them or test
        /// whether any is selected.
        /// </summary>
        RadioButton[] lista_rb;
        /// <summary>
        /// Folders holding each system's .DBC container; all are empty strings when t_par has no
        /// rows.
        /// </summary>
        string pth_MGZ, pth_SRV, pth_SPS, pth_FTR, pth_SFK;

        /// <summary>
        /// Releases the designer components only on an explicit dispose, then lets the base form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: both filter checkboxes start checked, the progress bar starts hidden,
        /// and KeyPreview routes key presses to imp_aut_KeyPress.
        /// </summary>
        private void InitializeComponent()
        {
            this.bt_end = new System.Windows.Forms.Button();
            this.rb1 = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rb2 = new System.Windows.Forms.RadioButton();
            this.rb3 = new System.Windows.Forms.RadioButton();
            this.bt_ok = new System.Windows.Forms.Button();
            this.pg1 = new System.Windows.Forms.ProgressBar();
            this.ch_del = new System.Windows.Forms.CheckBox();
            this.ch_dubel = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.rb4 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // bt_end
            // 
            this.bt_end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_end.Location = new System.Drawing.Point(395, 12);
            this.bt_end.Name = "bt_end";
            this.bt_end.Size = new System.Drawing.Size(75, 23);
            this.bt_end.TabIndex = 2;
            this.bt_end.Text = "Rezygnacja";
            this.bt_end.UseVisualStyleBackColor = true;
            this.bt_end.Click += new System.EventHandler(this.bt_end_Click);
            // 
            // rb1
            // 
            this.rb1.AutoSize = true;
            this.rb1.Location = new System.Drawing.Point(12, 62);
            this.rb1.Name = "rb1";
            this.rb1.Size = new System.Drawing.Size(224, 17);
            this.rb1.TabIndex = 3;
            this.rb1.TabStop = true;
            this.rb1.Text = "potwierdzenie wizyty w salonie 'jutro' (SFK)";
            this.rb1.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Wybierz akcję";
            // 
            // rb2
            // 
            this.rb2.AutoSize = true;
            this.rb2.Location = new System.Drawing.Point(12, 85);
            this.rb2.Name = "rb2";
            this.rb2.Size = new System.Drawing.Size(301, 17);
            this.rb2.TabIndex = 5;
            this.rb2.TabStop = true;
            this.rb2.Text = "zamówienia gotowe do realizacji (MGZ) (niewysłane sms-y)";
            this.rb2.UseVisualStyleBackColor = true;
            // 
            // rb3
            // 
            this.rb3.AutoSize = true;
            this.rb3.Location = new System.Drawing.Point(12, 141);
            this.rb3.Name = "rb3";
            this.rb3.Size = new System.Drawing.Size(230, 17);
            this.rb3.TabIndex = 6;
            this.rb3.TabStop = true;
            this.rb3.Text = "potwierdzenie wizyty w serwisie 'jutro' (SRV)";
            this.rb3.UseVisualStyleBackColor = true;
            // 
            // bt_ok
            // 
            this.bt_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_ok.Location = new System.Drawing.Point(395, 227);
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.Size = new System.Drawing.Size(75, 23);
            this.bt_ok.TabIndex = 7;
            this.bt_ok.Text = "Przygotuj";
            this.bt_ok.UseVisualStyleBackColor = true;
            this.bt_ok.Click += new System.EventHandler(this.bt_ok_Click);
            // 
            // pg1
            // 
            this.pg1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pg1.Location = new System.Drawing.Point(12, 15);
            this.pg1.Name = "pg1";
            this.pg1.Size = new System.Drawing.Size(377, 19);
            this.pg1.TabIndex = 8;
            this.pg1.Visible = false;
            // 
            // ch_del
            // 
            this.ch_del.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ch_del.AutoSize = true;
            this.ch_del.Checked = true;
            this.ch_del.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ch_del.Location = new System.Drawing.Point(12, 206);
            this.ch_del.Name = "ch_del";
            this.ch_del.Size = new System.Drawing.Size(191, 17);
            this.ch_del.TabIndex = 9;
            this.ch_del.Text = "usuń numery poniżej 500 XXX XXX";
            this.ch_del.UseVisualStyleBackColor = true;
            // 
            // ch_dubel
            // 
            this.ch_dubel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ch_dubel.AutoSize = true;
            this.ch_dubel.Checked = true;
            this.ch_dubel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ch_dubel.Location = new System.Drawing.Point(12, 229);
            this.ch_dubel.Name = "ch_dubel";
            this.ch_dubel.Size = new System.Drawing.Size(168, 17);
            this.ch_dubel.TabIndex = 10;
            this.ch_dubel.Text = "usuń powtarzające się numery";
            this.ch_dubel.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(51, 105);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(175, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "- zamówienia nie starsze niż miesiąc";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(51, 118);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(218, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "- data gotowości sms-a z ostatnich 48 godzin";
            // 
            // rb4
            // 
            this.rb4.AutoSize = true;
            this.rb4.Location = new System.Drawing.Point(12, 164);
            this.rb4.Name = "rb4";
            this.rb4.Size = new System.Drawing.Size(216, 17);
            this.rb4.TabIndex = 13;
            this.rb4.TabStop = true;
            this.rb4.Text = "potwierdzenie jazdy testowej 'jutro' (SPS)";
            this.rb4.UseVisualStyleBackColor = true;
            // 
            // imp_aut
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 262);
            this.Controls.Add(this.rb4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ch_dubel);
            this.Controls.Add(this.ch_del);
            this.Controls.Add(this.pg1);
            this.Controls.Add(this.bt_ok);
            this.Controls.Add(this.rb3);
            this.Controls.Add(this.rb2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rb1);
            this.Controls.Add(this.bt_end);
            this.KeyPreview = true;
            this.Name = "imp_aut";
            this.Text = "SMS-y planowe";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.imp_aut_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// t_s receives the SMS rows, dl_akt is kept in akt_dl and t_p supplies the folders.
        /// </summary>
        public imp_aut(DataTable t_s, int dl_akt, DataTable t_p)
        {
            InitializeComponent();
            t_sms = t_s; t_par = t_p; akt_dl = dl_akt;
            lista_rb = new RadioButton[] { this.rb1, this.rb2, this.rb3, this.rb4 };

            // Every action starts disabled and unchecked; each is enabled below only when its
            // container exists.
            for (int x = 0; x < lista_rb.Length; x++)
            {
                lista_rb[x].Enabled = false; lista_rb[x].Checked = false;
            }

            // An empty parameter table sets every path to an empty string rather than null, so the
            // string concatenations below still work.
            if (t_par.Rows.Count == 0)
            {
                pth_MGZ = ""; pth_SRV = ""; pth_SPS = ""; pth_FTR = ""; pth_SFK = "";
            }
            else
            {
                DataRow dr = t_par.Rows[0];
                pth_MGZ = dr["pth_MGZ"].ToString();
                pth_SRV = dr["pth_SRV"].ToString();
                pth_SPS = dr["pth_SPS"].ToString();
                pth_FTR = dr["pth_FTR"].ToString();
                pth_SFK = dr["pth_SFK"].ToString();
            }

            // An option is enabled only when its container file exists when the form is built; the
            // make_ methods check the folder and the file again when they run.
            if (System.IO.File.Exists(pth_SFK + @"\SFK.DBC"))
            {
                this.rb1.Enabled = true;
            }

            if (System.IO.File.Exists(pth_MGZ + @"\MGZ.DBC"))
            {
                this.rb2.Enabled = true;
            }

            if (System.IO.File.Exists(pth_SRV + @"\SRV.DBC"))
            {
                this.rb3.Enabled = true;
            }

            if (System.IO.File.Exists(pth_SPS + @"\SPS.DBC"))
            {
                this.rb4.Enabled = true;
            }

        }

        private void bt_end_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs the selected job. A make_ method runs only when some option is checked, and because
        /// the radio buttons share one container, at most one of them is.
        /// </summary>
        private void bt_ok_Click(object sender, EventArgs e)
        {
            bool is_ok = false;

            for (int x = 0; x < lista_rb.Length; x++ )
            {
                if (lista_rb[x].Checked) { is_ok = true; }
            }

            if (!is_ok)
            {
                MessageBox.Show("Musisz wybrać jakiś rodzaj akcji do wykonania...", "Nic z tego...");
                return;
            }

            // Maps the checked button to a job code, testing the buttons in the same order as
            // lista_rb.
            string w_cz = "";

            if (this.rb1.Checked) { w_cz = "SFK"; }
            else if (this.rb2.Checked) { w_cz = "MGZ"; }
            else if (this.rb3.Checked) { w_cz = "SRV"; }
            else if (this.rb4.Checked) { w_cz = "SPS"; }

            switch (w_cz)
            {
                // Showroom, service and test-drive reminders look at tomorrow; only the date part
                // of the passed time reaches their queries.
                case "SFK":
                    make_SFK(DateTime.Now.AddDays(1));
                    break;
                case "MGZ":
                    // Orders use a window instead: only those whose sms_ready is later than 48
                    // hours before now.
                    make_MGZ(DateTime.Now.AddHours(-48));
                    break;
                case "SRV":
                    make_SRV(DateTime.Now.AddDays(1));
                    break;
                case "SPS":
                    make_SPS(DateTime.Now.AddDays(1));
                    break;
                default:
                    MessageBox.Show("Musisz wybrać jakiś rodzaj akcji do wykonania...", "Nic z tego...");
                    break;
            }
        }

        /// <summary>
        /// Builds showroom visit reminders for the given day from the schedule joined to client
        /// phone numbers. It replaces the contents of t_sms, saves the list to lista_sms.xml and
        /// closes the form. It returns without writing anything when the container file is missing,
        /// the connection is not open or the schedule cannot be read (the error is shown).
        /// </summary>
        private void make_SFK(DateTime dt)
        {
            // When the folder does not exist the method does nothing and shows no message, unlike
            // the case of a missing container file.
            string pth_work = pth_SFK;

            if (System.IO.Directory.Exists(pth_work)) // czy ustawiony jest katalog systemu
            {
                string pth_dbc = pth_work + @"\SFK.DBC";

                if (!System.IO.File.Exists(pth_dbc)) // czy w katalogu grafik
                {
                    string KOM = "W podanej lokalizacji nie znaleziono systemu WIN_SFK z grafikiem wizyt...";
                    MessageBox.Show(KOM, pth_work);
                    return;
                }
                else // grafik jest
                {
                    DataTable gra_SFK = new DataTable(); string zap;
                    // The Visual FoxPro OLE DB provider opens the .DBC database container, which
                    // holds the tables named in the query.
                    OleDbConnection oleDbConnection = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth_dbc);
                    OleDbDataAdapter da = new OleDbDataAdapter();

                    oleDbConnection.Open(); if (oleDbConnection.State != ConnectionState.Open) { return; }

                    // Joins each schedule row to the client's mobile number. The {^yyyy-MM-dd}
                    // literal is FoxPro's strict date form, so the query does not depend on the
                    // machine's date settings. Sorting by client and then hour decides which row
                    // the duplicate filter keeps.
                    zap = "SELECT s.data, s.godzina, s.klient, s.kln_opis, s.opis, s.czas, s.time_sks, k.komorka ";
                    zap += "FROM schedul AS s JOIN klienci AS k ON s.klient=k.kod ";
                    zap += "WHERE s.data={^" + dt.ToString("yyyy-MM-dd") + "} ";
                    zap += "ORDER BY s.klient, s.godzina";

                    try
                    {
                        OleDbCommand selectCommand = new OleDbCommand(zap, oleDbConnection);
                        da.SelectCommand = selectCommand; da.Fill(gra_SFK);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Nie udało się odczytać grafiku...");
                        return;
                    }
                    finally
                    {
                        // The connection is closed whether the read worked or not; on failure
                        // t_sms is left as it was, because it is cleared only after this block.
                        oleDbConnection.Close();
                    }
                // grafik zaczytalem
                    t_sms.Rows.Clear();

                    // dt_sks holds each row's time_sks; dt_przed is the fixed cut-off it is
                    // compared against.
                    DataRow dr_gra, dr_sms; string tl, ds, ms; DateTime dt_sks = DateTime.MinValue, dt_przed = new DateTime(1958, 3, 14);

                    // With an empty schedule Maximum is 0 and the loop body never runs.
                    pg1.Minimum = 0; pg1.Maximum = gra_SFK.Rows.Count; pg1.Visible = true;

                    for (int x = 0; x < gra_SFK.Rows.Count; x++)
                    {
                        pg1.Value = x;

                        dr_gra = gra_SFK.Rows[x];
                        // trans_9 reduces the raw number to its last nine digits, e.g. '+48
                        // 601-234-567' becomes '601234567'.
                        tl = trans_9(dr_gra["komorka"].ToString().Trim());
                        ds = dr_gra["kln_opis"].ToString().Trim();
                        ms = dr_gra["opis"].ToString().Trim();

                        // A time_sks that cannot be converted, such as DBNull, becomes MinValue,
                        // which is below the cut-off, so such rows are processed.
                        try { dt_sks = Convert.ToDateTime(dr_gra["time_sks"]); }
                        catch { dt_sks = DateTime.MinValue; }

                        // Only rows whose time_sks is earlier than the cut-off get a reminder;
                        // later ones are skipped.
                        if (dt_sks < dt_przed)
                        {
                            // Any failure inside this block, such as an unparsable hour or a
                            // missing column, skips the row without a message.
                            try
                            {
                                string godzina = dr_gra["godzina"].ToString();
                                // Rebuilds the exact visit time from the date column and the hour
                                // text; godzina '10:30' yields a string ending in ' 10:30:00'.
                                // Both conversions use the current culture, so the short date
                                // string parses back, and dt is reused as the per-row visit time.
                                string timstr = Convert.ToDateTime(dr_gra["data"]).ToShortDateString() + " " + godzina + ":00";
                                dt = Convert.ToDateTime(timstr);

                                ms = "Przypominamy o wizycie w naszym salonie zaplanowanej na: " + dt.ToShortDateString() + ", na godzinę: " + godzina;

                                // Only numbers with exactly nine digits after trans_9 are queued;
                                // shorter ones are dropped silently.
                                if (tl.Trim().Length == 9)
                                {
                                    // The first three digits as a number: '601234567' gives 601
                                    // and is kept, while '221234567' gives 221 and is dropped when
                                    // ch_del is checked.
                                    bool is_ok = true; int prefix = Convert.ToInt16(tl.Substring(0, 3));

                                    if (ch_del.Checked && prefix < 500) { is_ok = false; }

                                    if (is_ok)
                                    {
                                        dr_gra = t_sms.NewRow();
                                        dr_gra["telefon"] = tl;
                                        dr_gra["opis"] = ds;
                                        dr_gra["tresc"] = ms;
                                        dr_gra["stopka"] = "";
                                        // The scheduled send time is two hours before the visit,
                                        // e.g. a 10:30 visit gives 08:30.
                                        dr_gra["term_waz"] = dt.AddHours(-2);
                                        
                                        t_sms.Rows.Add(dr_gra);
                                    }
                                }
                            }
                            catch { }
                        }
                    }

                    pg1.Visible = false;

                    // Keeps the first row for each number in the current order and drops the later
                    // ones; e.g. 601234567 at 09:00 and at 14:00 for one client leaves only the
                    // 09:00 row.
                    if (ch_dubel.Checked)
                    {
                        // Clone copies the columns only, so t_pmc starts empty.
                        DataTable t_pmc = t_sms.Clone();

                        for (int x = 0; x < t_sms.Rows.Count; x++)
                        {
                            dr_gra = t_sms.Rows[x];
                            tl = dr_gra["telefon"].ToString();

                            DataRow[] wrs = t_pmc.Select("telefon='" + tl + "'");

                            if (wrs.Length == 0)
                            {
                                dr_sms = t_pmc.NewRow();
                                // Copying by column index lines up because t_pmc has the same
                                // schema as t_sms.
                                for (int i = 0; i < t_pmc.Columns.Count; i++) { dr_sms[i] = dr_gra[i]; }
                                t_pmc.Rows.Add(dr_sms);
                            }
                        }

                        // Rebinds only this field; the table the caller passed in still holds the
                        // full list.
                        t_sms = t_pmc;
                    }

                    // A relative file name, so the file is written to the process's current
                    // directory and overwritten on each run.
                    string xmlsms = "lista_sms.xml";
                    t_sms.WriteXml(xmlsms);

                    // The form closes only after a successful save; every earlier return leaves it
                    // open.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as make_SFK for service visits. The schedule is read without a
        /// join because name and phone come from the schedule row itself, and the vehicle marking
        /// is added to the text when present.
        /// </summary>
        private void make_SRV(DateTime dt)
        {
            string pth_work = pth_SRV;

            if (System.IO.Directory.Exists(pth_work)) // czy ustawiony jest katalog systemu
            {
                string pth_dbc = pth_work + @"\SRV.DBC";

                if (!System.IO.File.Exists(pth_dbc)) // czy w katalogu grafik
                {
                    string KOM = "W podanej lokalizacji nie znaleziono systemu WIN_SRV z grafikiem planowanych wizyt...";
                    MessageBox.Show(KOM, pth_work);
                    return;
                }
                else // grafik jest
                {
                    DataTable gra_SRV = new DataTable(); string zap;
                    OleDbConnection oleDbConnection = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth_dbc);
                    OleDbDataAdapter da = new OleDbDataAdapter();

                    oleDbConnection.Open(); if (oleDbConnection.State != ConnectionState.Open) { return; }
 
                    // Sorted by hour only, so the duplicate filter keeps each number's earliest
                    // visit of the day.
                    zap = "SELECT data, godzina, oznaczenie, osoba, tel_osoba, czas FROM schedul WHERE data={^" + dt.ToString("yyyy-MM-dd") + "} ORDER BY godzina";

                    try
                    {
                        OleDbCommand selectCommand = new OleDbCommand(zap, oleDbConnection);
                        da.SelectCommand = selectCommand; da.Fill(gra_SRV);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Nie udało się odczytać grafiku...");
                        return;
                    }
                    finally
                    {
                        oleDbConnection.Close();
                    }
                    // grafik zaczytalem
                    t_sms.Rows.Clear();

                    pg1.Minimum = 0; pg1.Maximum = gra_SRV.Rows.Count; pg1.Visible = true;

                    for (int x = 0; x < gra_SRV.Rows.Count; x++)
                    {
                        pg1.Value = x;

                        DataRow dr_gra = gra_SRV.Rows[x];
                        string tl = trans_9(dr_gra["tel_osoba"].ToString().Trim());
                        string ds = dr_gra["osoba"].ToString().Trim();
                        string ind = dr_gra["oznaczenie"].ToString().Trim();
                        string ms;

                        try
                        {
                            string godzina = dr_gra["godzina"].ToString();
                            string timstr = Convert.ToDateTime(dr_gra["data"]).ToShortDateString() + " " + godzina + ":00";
                            dt = Convert.ToDateTime(timstr);

                            // Adds '(pojazd: …)' only when oznaczenie is not blank; otherwise the
                            // text ends in two spaces.
                            ms = "Przypominamy o wizycie w naszym serwisie zaplanowanej na: " + dt.ToShortDateString() + ", na godzinę: " + godzina + "  " + (ind.Length > 0 ? "(pojazd: " + ind.Trim() + ")" : "");

                            if (tl.Trim().Length == 9)
                            {
                                bool is_ok = true; int prefix = Convert.ToInt16(tl.Substring(0, 3));

                                if (ch_del.Checked && prefix < 500) { is_ok = false; }

                                if (is_ok)
                                {
                                    dr_gra = t_sms.NewRow();
                                    dr_gra["telefon"] = tl;
                                    dr_gra["opis"] = ds;
                                    dr_gra["tresc"] = ms;
                                    dr_gra["stopka"] = "";
                                    dr_gra["term_waz"] = dt.AddHours(-2);

                                    t_sms.Rows.Add(dr_gra);
                                }
                            }
                        }
                        catch { }
                    }

                    pg1.Visible = false;

                    // The same first-wins filter as in make_SFK.
                    if (ch_dubel.Checked)
                    {
                        DataTable t_pmc = t_sms.Clone();

                        for (int x = 0; x < t_sms.Rows.Count; x++)
                        {
                            DataRow dr_gra = t_sms.Rows[x];
                            string tl = dr_gra["telefon"].ToString();

                            DataRow[] wrs = t_pmc.Select("telefon='" + tl + "'");

                            if (wrs.Length == 0)
                            {
                                DataRow dr_sms = t_pmc.NewRow();
                                for (int i = 0; i < t_pmc.Columns.Count; i++) { dr_sms[i] = dr_gra[i]; }
                                t_pmc.Rows.Add(dr_sms);
                            }
                        }

                        t_sms = t_pmc;
                    }

                    string xmlsms = "lista_sms.xml";
                    t_sms.WriteXml(xmlsms);

                    this.Close();
                }
            }
        }

        /// <summary>
        /// Test-drive version of make_SRV: it uses the same query and steps, with a text that
        /// leaves out the vehicle marking.
        /// </summary>
        private void make_SPS(DateTime dt)
        {
            string pth_work = pth_SPS;

            if (System.IO.Directory.Exists(pth_work)) // czy ustawiony jest katalog systemu
            {
                string pth_dbc = pth_work + @"\SPS.DBC";

                if (!System.IO.File.Exists(pth_dbc)) // czy w katalogu grafik
                {
                    string KOM = "W podanej lokalizacji nie znaleziono systemu WIN_SPS z grafikiem planowanych jazd testowych...";
                    MessageBox.Show(KOM, pth_work);
                    return;
                }
                else // grafik jest
                {
                    DataTable gra_SPS = new DataTable(); string zap;
                    OleDbConnection oleDbConnection = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth_dbc);
                    OleDbDataAdapter da = new OleDbDataAdapter();

                    oleDbConnection.Open(); if (oleDbConnection.State != ConnectionState.Open) { return; }
 
                    // The same columns and hour order as the service query, read from the SPS
                    // container.
                    zap = "SELECT data, godzina, oznaczenie, osoba, tel_osoba, czas FROM schedul WHERE data={^" + dt.ToString("yyyy-MM-dd") + "} ORDER BY godzina";

                    try
                    {
                        OleDbCommand selectCommand = new OleDbCommand(zap, oleDbConnection);
                        da.SelectCommand = selectCommand; da.Fill(gra_SPS);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Nie udało się odczytać grafiku...");
                        return;
                    }
                    finally
                    {
                        oleDbConnection.Close();
                    }
           // grafik zaczytalem
                    t_sms.Rows.Clear();

                    pg1.Minimum = 0; pg1.Maximum = gra_SPS.Rows.Count; pg1.Visible = true;

                    for (int x = 0; x < gra_SPS.Rows.Count; x++)
                    {
                        pg1.Value = x;

                        DataRow dr_gra = gra_SPS.Rows[x];
                        string tl = trans_9(dr_gra["tel_osoba"].ToString().Trim());
                        string ds = dr_gra["osoba"].ToString().Trim();
                        string ind = dr_gra["oznaczenie"].ToString().Trim();
                        string ms;

                        try
                        {
                            string godzina = dr_gra["godzina"].ToString();
                            string timstr = Convert.ToDateTime(dr_gra["data"]).ToShortDateString() + " " + godzina + ":00";
                            dt = Convert.ToDateTime(timstr);

                            ms = "Przypominamy o jeździe testowej zaplanowanej na: " + dt.ToShortDateString() + ", na godzinę: " + godzina;

                            if (tl.Trim().Length == 9)
                            {
                                bool is_ok = true; int prefix = Convert.ToInt16(tl.Substring(0, 3));

                                if (ch_del.Checked && prefix < 500) { is_ok = false; }

                                if (is_ok)
                                {
                                    dr_gra = t_sms.NewRow();
                                    dr_gra["telefon"] = tl;
                                    dr_gra["opis"] = ds;
                                    dr_gra["tresc"] = ms;
                                    dr_gra["stopka"] = "";
                                    dr_gra["term_waz"] = dt.AddHours(-2);

                                    t_sms.Rows.Add(dr_gra);
                                }
                            }
                        }
                        catch { }
                    }

                    pg1.Visible = false;

                    if (ch_dubel.Checked)
                    {
                        DataTable t_pmc = t_sms.Clone();

                        for (int x = 0; x < t_sms.Rows.Count; x++)
                        {
                            DataRow dr_gra = t_sms.Rows[x];
                            string tl = dr_gra["telefon"].ToString();

                            DataRow[] wrs = t_pmc.Select("telefon='" + tl + "'");

                            if (wrs.Length == 0)
                            {
                                DataRow dr_sms = t_pmc.NewRow();
                                for (int i = 0; i < t_pmc.Columns.Count; i++) { dr_sms[i] = dr_gra[i]; }
                                t_pmc.Rows.Add(dr_sms);
                            }
                        }

                        t_sms = t_pmc;
                    }

                    string xmlsms = "lista_sms.xml";
                    t_sms.WriteXml(xmlsms);

                    this.Close();
                }
            }
     }

        /// <summary>
        /// Queues 'order ready' messages and marks those orders as sent. dt is the lower bound for
        /// sms_ready, and orders older than one month are left out. Unlike the visit jobs, the
        /// connection stays open after the read so the same connection can write the marks.
        /// </summary>
        private void make_MGZ(DateTime dt)
        {
            string pth_work = pth_MGZ;

            if (System.IO.Directory.Exists(pth_work)) // czy ustawiony jest katalog systemu
            {
                string pth_dbc = pth_work + @"\MGZ.DBC";

                if (!System.IO.File.Exists(pth_dbc)) // czy w katalogu grafik
                {
                    string KOM = "W podanej lokalizacji nie znaleziono systemu WIN_MGZ...";
                    MessageBox.Show(KOM, pth_work);
                    return;
                }
                else // grafik jest
                {
                    // Keys of each order actually queued; the UPDATE loop marks exactly these
                    // rows, so orders dropped for a bad number or a failed conversion are not
                    // stamped.
                    DataTable t_mgz = new DataTable(); /// zamowienia potrzebujace uwagi
                    t_mgz.Columns.Add("magazyn", typeof(System.Int32));
                    t_mgz.Columns.Add("num_ewid", typeof(System.Int32));
                    t_mgz.Columns.Add("data", typeof(System.DateTime));
                    t_mgz.Columns.Add("godzina", typeof(string));

                    DataTable gra_MGZ = new DataTable(); string zap;

                    OleDbConnection oleDbConnection = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth_dbc);
                    OleDbDataAdapter da = new OleDbDataAdapter();

                    oleDbConnection.Open(); if (oleDbConnection.State != ConnectionState.Open) { return; }

               // One month before now; only its date part is used in the query.
               DateTime data_od = DateTime.Now.AddMonths(-1);

               // A summary of the filter, shown only when nothing is found.
               string kom_zap = "Data zamówienia od dnia: " + data_od.ToShortDateString() + Environment.NewLine;
               kom_zap += "Data gotowości od: " + dt.ToString() + Environment.NewLine;

               kom_zap = Environment.NewLine + "Filtr:" + Environment.NewLine + kom_zap;

               zap = "SELECT magazyn, data, zamowienie, zam_ktr, osoba, tel_osoba, num_ewid, godzina FROM zam_arco ";
                   // Selects orders ready after dt, placed on or after data_od's date, not blocked
                   // with 'T', and ready later than their last sent stamp, so an order comes back
                   // only after sms_ready moves past sms_sent.
                   zap += "WHERE sms_ready>{^" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "} AND data>={^" + data_od.Date.ToString("yyyy-MM-dd") + "} AND sms_blok<>'T' AND sms_ready>sms_sent ";
                   zap += "ORDER BY data";

                    OleDbCommand selectCommand = new OleDbCommand(zap, oleDbConnection);
                    da.SelectCommand = selectCommand;

                    try
                    {
                        // On success the connection stays open: it was opened explicitly, so Fill
                        // does not close it.
                        da.Fill(gra_MGZ);
                    }
                    catch (Exception ex)
                    {
                        // On failure the connection is closed here, since this try has no finally
                        // block.
                        oleDbConnection.Close();
                        MessageBox.Show(ex.Message, "Nie udało się odczytać zamówień...");
                        return;
                    }

// grafik zaczytalem

                    t_sms.Rows.Clear();

                    pg1.Minimum = 0; pg1.Maximum = gra_MGZ.Rows.Count; pg1.Visible = true;

                    for (int x = 0; x < gra_MGZ.Rows.Count; x++)
                    {
                        pg1.Value = x;

                        DataRow dr_gra = gra_MGZ.Rows[x];
                        string tl = trans_9(dr_gra["tel_osoba"].ToString().Trim());
                        string ds = dr_gra["osoba"].ToString().Trim();
                        int zam = Convert.ToInt32(dr_gra["zamowienie"]); int num = Convert.ToInt32(dr_gra["num_ewid"]); int mgz = Convert.ToInt32(dr_gra["magazyn"]);
                        string godzina = dr_gra["godzina"].ToString().Trim();
                        
                        string ms;

                        try
                        {
                            DateTime data = Convert.ToDateTime(dr_gra["data"]);

                            // The text names the order number and the order date in the current
                            // culture's short form.
                            ms = "Państwa zamówienie nr: " + zam.ToString() + " z dnia: " + data.ToShortDateString() + " jest gotowe do realizacji - zapraszamy.";

                            if (tl.Trim().Length == 9)
                            {
                                bool is_ok = true; int prefix = Convert.ToInt16(tl.Substring(0, 3));

                                if (ch_del.Checked && prefix < 500) { is_ok = false; }

                                if (is_ok)
                                {
                                    dr_gra = t_sms.NewRow();
                                    dr_gra["telefon"] = tl;
                                    dr_gra["opis"] = ds;
                                    dr_gra["tresc"] = ms;
                                    dr_gra["stopka"] = "";
                                    // The send time is one day from now rather than tied to the
                                    // order's own dates.
                                    dr_gra["term_waz"] = DateTime.Now.AddDays(1);

                                    t_sms.Rows.Add(dr_gra);

                                    // Records magazyn, num_ewid, data and godzina so the same
                                    // order row can be matched by the UPDATE below.
                                    dr_gra = t_mgz.NewRow();
                                    dr_gra["magazyn"] = mgz; dr_gra["num_ewid"] = num; dr_gra["data"] = data; dr_gra["godzina"] = godzina;

                                    t_mgz.Rows.Add(dr_gra);
                                }
                            }
                        }
                        catch { }
                    }

                    // This only informs the user; the method still goes on, writes an empty list
                    // and closes.
                    if (t_mgz.Rows.Count == 0)
                    {
                        MessageBox.Show("Nie znaleziono zamówień, o których informację można by wysłać sms-em..." + kom_zap, "Przykro mi...");
                    }

                    pg1.Minimum = 0; pg1.Maximum = t_mgz.Rows.Count;

                    // The result of this Open is ignored; the state check that follows decides
                    // whether the marks are written.
                    try { oleDbConnection.Open(); }
                    catch { }

                    if (oleDbConnection.State == ConnectionState.Open)
                    {
                        for (int x = 0; x < t_mgz.Rows.Count; x++)
                        {
                            pg1.Value = x;

                            DataRow dr_mgz = t_mgz.Rows[x];

                            int mgz = Convert.ToInt32(dr_mgz["magazyn"]); int num = Convert.ToInt32(dr_mgz["num_ewid"]);

                            DateTime data = Convert.ToDateTime(dr_mgz["data"]);
                            string godzina = dr_mgz["godzina"].ToString();

                            // Stamps sms_sent with the current time, so the sms_ready>sms_sent
                            // test fails for this order unless its sms_ready is later than now.
                            // godzina goes in as the positional ? parameter, since OLE DB matches
                            // parameters by order, not by name.
                            zap = "UPDATE zam_arco SET sms_sent={^" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "} WHERE magazyn=" + mgz.ToString() + " AND num_ewid=" + num.ToString() + " AND data={^" + data.ToString("yyyy-MM-dd HH:mm:ss") + "} AND godzina=?";

                            OleDbCommand oleDbCommand = new OleDbCommand(zap, oleDbConnection);
                            oleDbCommand.Parameters.AddWithValue("godzina", godzina);

                            // A failed update is skipped silently, and the message for that order
                            // stays in the list.
                            try { oleDbCommand.ExecuteNonQuery(); }
                            catch { }
                        }

                        oleDbConnection.Close();
                        oleDbConnection.Dispose();
                    }
                    else { MessageBox.Show("NIe mogę zapisać wysłania"); }

                    pg1.Visible = false;

                    // The marks are written before this filter runs, so orders whose numbers are
                    // dropped here as duplicates are still stamped as sent.
                    if (ch_dubel.Checked)
                    {
                        DataTable t_pmc = t_sms.Clone();

                        for (int x = 0; x < t_sms.Rows.Count; x++)
                        {
                            DataRow dr_gra = t_sms.Rows[x];
                            string tl = dr_gra["telefon"].ToString();

                            DataRow[] wrs = t_pmc.Select("telefon='" + tl + "'");

                            if (wrs.Length == 0)
                            {
                                DataRow dr_sms = t_pmc.NewRow();
                                for (int i = 0; i < t_pmc.Columns.Count; i++) { dr_sms[i] = dr_gra[i]; }
                                t_pmc.Rows.Add(dr_sms);
                            }
                        }

                        t_sms = t_pmc;
                    }

                    string xmlsms = "lista_sms.xml";
                    t_sms.WriteXml(xmlsms);

                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns at most the last nine digits of tl, skipping every other character; e.g. '0048
        /// (601) 234 567' gives '601234567', while '12-34' gives '1234', which callers then reject
        /// for not having nine digits. A blank input returns an empty string.
        /// </summary>
        private string trans_9(string tl)
        {
            if (tl.Trim().Length == 0) { return ""; }

            string mnr = "";

            for (int i = 0; i < tl.Length; i++)
            {
                // Walks backwards from the last character and prepends each digit, so the digits
                // keep their order.
                string ch = tl.Substring(tl.Length - i - 1, 1);
                if ("0123456789".Contains(ch)) { mnr = ch + mnr; }

                // Stopping at nine drops any digits further to the left, such as a leading 0048.
                if (mnr.Length == 9) { break; }
            }

            return mnr;
        }

        private void imp_aut_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Pressing Escape closes the form. KeyPreview lets this key reach the form even while a
            // child control has focus.
            if (e.KeyChar == (char)Keys.Escape) { this.Close(); }
        }
    }
}
