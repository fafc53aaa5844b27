/*
 * Runs the main window that listens for incoming-call messages, logs them and looks up each
 * caller. The constructor first calls tab_init, which loads the PARAMS row from params.xml and
 * sets the paths, month window, branch data and availability flags; it then reads the user
 * settings file. Load then starts the listener thread. Text from outside the UI thread reaches
 * update_listbox through the static stcb delegate and is marshalled back to the form. A NUMER[...]
 * message ends up in tb_num, and tb_num_TextChanged runs the lookups (ask_ktrs, ask_ktk,
 * make_SRV/make_MGZ or make_SFK, and make_SFK2), which write coloured text into the rich text tabs
 * through AppendText.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.IO;
using System.Data.OleDb;
using CV_SMS;                     //moduł wysyłania sms-ów

namespace CV_CALL
{
    /// <summary>
    /// All lookups start from a TextChanged handler, so they run on the UI thread, and the window
    /// does not respond while the Visual FoxPro and MySQL queries are running.
    /// </summary>
    public class Form_start : Form
    {
        /// <summary>
        /// Created unsignaled and static, so any thread that waits on it blocks until some code
        /// calls Set.
        /// </summary>
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Last caller number as a nine-character string, taken from a NUMER[...] message or typed
        /// by hand; tb_num_TextChanged compares the box text against it.
        /// </summary>
        public string akt_number = "";
        /// <summary>
        /// Version text shown in the title and passed to the SMS generator form.
        /// </summary>
        private string prog_wer = "";
        
		/// <summary>
		/// Port number passed, together with used_IP, to the listener that start_listen creates.
		/// </summary>
		private int used_port = 11000;
		/// <summary>
		/// IPv4 address that the listener binds to; it is also shown in the title bar.
		/// </summary>
		IPAddress used_IP;

        /// <summary>
        /// Order matters here: tab_init must run before the tab titles and the second title line,
        /// because those read name_odz1..3 and akt_odz, which tab_init sets.
        /// </summary>
        public Form_start(string wer)
        {
            this.prog_wer = wer;

            InitializeComponent();
            lstb_log.Dock = DockStyle.Fill;
            tc1.Dock = DockStyle.Fill;
            rtb0.Dock = DockStyle.Fill;
            rtb1.Dock = DockStyle.Fill;
            rtb2.Dock = DockStyle.Fill;
            rtb3.Dock = DockStyle.Fill;
            // Takes the first IPv4 entry in DNS order. First() throws InvalidOperationException if
            // the host has only IPv6 or no addresses, so the form is not created in that case.
            this.used_IP = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(o => o.AddressFamily == AddressFamily.InterNetwork).First();

            this.Text = "CV_CALL v." + wer + " (" + this.used_IP.ToString() + ")";
            tab_init();
            tabPage0.Text = "Dane lokalne";
            tabPage1.Text = this.name_odz1;
            tabPage2.Text = this.name_odz2;
            tabPage3.Text = this.name_odz3;
            
            // stcb is static, so the most recently constructed form is the one that receives text
            // from other threads.
            stcb = new SetTextCallBack(update_listbox);
            // The call is made on the UI thread, so it adds one timestamped entry with no message
            // to the log right away.
            stcb("");
            // Picks the branch name from akt_odz: 1 gives name_odz1, 2 gives name_odz2, and any
            // other value (0, 4, negative) falls through to name_odz3.
            this.Text = "CV_CALL v." + wer + " (" + this.used_IP.ToString() + ")  Oddział nr: " + this.akt_odz.ToString() + " (" + (akt_odz == 1 ? name_odz1 : akt_odz == 2 ? name_odz2 : name_odz3).Trim()+")";
            //------------- wczytaj plik opcji
            string plik_param = "cv_sms.ssz";
            // user is indexed up to entry 38 below, so a settings array with fewer than 39 entries
            // raises IndexOutOfRangeException here in the constructor.
            user = Moje_funkcje.czytaj_user(plik_param);
            // Entries 1 to 3, joined with spaces, become the label that is docked at the top
            // right.
            string str = user[1] + " " + user[2] + " " + user[3] + " ";
            lab_f.Text = str;

            //-- definicje połącznia FTP
            glob_host = user[10];
            // Entries 10 to 13 of the settings file fill the four glob_ FTP fields in order.
            glob_fol = user[11];
            glob_usr = user[12];
            glob_pwd = user[13];
            // Entries 34 to 37 supply the MySQL server, database, user and password that make_SFK2
            // puts into its connection string; entry 38 goes to usr_wb.
            msq_name = user[34];
            msq_baza = user[35];
            msq_user = user[36];
            msq_pass = user[37];
            usr_wb = user[38];
        }


        /// <summary>
        /// Set once in the constructor; update_listbox accepts any thread, so callers need no
        /// reference to the form instance.
        /// </summary>
        public static SetTextCallBack stcb;    //delegat do wyrzucenia do innego wątku
        public delegate void SetTextCallBack(string tekst);


        /// <summary>
        /// Standard designer disposal; it releases the designer container only when called from
        /// Dispose rather than from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lstb_log;
        private System.Windows.Forms.Button bt_start;
        private System.Windows.Forms.Button bt_stop;
        private System.Windows.Forms.TextBox tb_num;
        private System.Windows.Forms.Button bt_end;
        private System.Windows.Forms.Button bt_sms;
        private System.Windows.Forms.GroupBox gb1;
        private SplitContainer spc1;
        private Button bt_clear;
        private RichTextBox rtb0;
        private Button bt_zmiana;
        private ProgressBar pg1;
        private System.Windows.Forms.TabControl tc1;
        private System.Windows.Forms.TabPage tabPage0;
        private RichTextBox rtb1;
        private System.Windows.Forms.TabPage tabPage1;
        private RichTextBox rtb2;
        private TabPage tabPage2;
        private RichTextBox rtb3;
        private TabPage tabPage3;
        private Label lab_f;


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstb_log = new System.Windows.Forms.ListBox();
            this.bt_start = new System.Windows.Forms.Button();
            this.bt_stop = new System.Windows.Forms.Button();
            this.tb_num = new System.Windows.Forms.TextBox();
            this.bt_end = new System.Windows.Forms.Button();
            this.bt_sms = new System.Windows.Forms.Button();
            this.gb1 = new System.Windows.Forms.GroupBox();
            this.spc1 = new System.Windows.Forms.SplitContainer();
            this.tc1 = new System.Windows.Forms.TabControl();
            this.tabPage0 = new System.Windows.Forms.TabPage();
            this.rtb0 = new System.Windows.Forms.RichTextBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.rtb1 = new System.Windows.Forms.RichTextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.rtb2 = new System.Windows.Forms.RichTextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.rtb3 = new System.Windows.Forms.RichTextBox();
            this.bt_clear = new System.Windows.Forms.Button();
            this.bt_zmiana = new System.Windows.Forms.Button();
            this.pg1 = new System.Windows.Forms.ProgressBar();
            this.lab_f = new System.Windows.Forms.Label();
            this.gb1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spc1)).BeginInit();
            this.spc1.Panel1.SuspendLayout();
            this.spc1.Panel2.SuspendLayout();
            this.spc1.SuspendLayout();
            this.tc1.SuspendLayout();
            this.tabPage0.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstb_log
            // 
            this.lstb_log.FormattingEnabled = true;
            this.lstb_log.Location = new System.Drawing.Point(29, 23);
            this.lstb_log.Name = "lstb_log";
            this.lstb_log.Size = new System.Drawing.Size(135, 121);
            this.lstb_log.TabIndex = 6;
            this.lstb_log.Click += new System.EventHandler(this.lstb_log_Click);
            // 
            // bt_start
            // 
            this.bt_start.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_start.Location = new System.Drawing.Point(200, 12);
            this.bt_start.Name = "bt_start";
            this.bt_start.Size = new System.Drawing.Size(45, 23);
            this.bt_start.TabIndex = 7;
            this.bt_start.Text = "start";
            this.bt_start.UseVisualStyleBackColor = true;
            this.bt_start.Click += new System.EventHandler(this.bt_start_Click);
            // 
            // bt_stop
            // 
            this.bt_stop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_stop.Location = new System.Drawing.Point(200, 38);
            this.bt_stop.Name = "bt_stop";
            this.bt_stop.Size = new System.Drawing.Size(45, 23);
            this.bt_stop.TabIndex = 8;
            this.bt_stop.Text = "stop";
            this.bt_stop.UseVisualStyleBackColor = true;
            this.bt_stop.Click += new System.EventHandler(this.bt_stop_Click);
            // 
            // tb_num
            // 
            this.tb_num.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tb_num.Location = new System.Drawing.Point(12, 12);
            this.tb_num.Name = "tb_num";
            this.tb_num.Size = new System.Drawing.Size(182, 40);
            this.tb_num.TabIndex = 9;
            this.tb_num.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tb_num.TextChanged += new System.EventHandler(this.tb_num_TextChanged);
            // 
            // bt_end
            // 
            this.bt_end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_end.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_end.Location = new System.Drawing.Point(482, 38);
            this.bt_end.Name = "bt_end";
            this.bt_end.Size = new System.Drawing.Size(90, 23);
            this.bt_end.TabIndex = 10;
            this.bt_end.Text = "Koniec pracy";
            this.bt_end.UseVisualStyleBackColor = true;
            this.bt_end.Click += new System.EventHandler(this.bt_end_Click);
            // 
            // bt_sms
            // 
            this.bt_sms.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_sms.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_sms.Location = new System.Drawing.Point(362, 38);
            this.bt_sms.Name = "bt_sms";
            this.bt_sms.Size = new System.Drawing.Size(114, 23);
            this.bt_sms.TabIndex = 11;
            this.bt_sms.Text = "Generator SMS-ów";
            this.bt_sms.UseVisualStyleBackColor = true;
            this.bt_sms.Click += new System.EventHandler(this.bt_sms_Click);
            // 
            // gb1
            // 
            this.gb1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb1.Controls.Add(this.spc1);
            this.gb1.Location = new System.Drawing.Point(12, 67);
            this.gb1.Name = "gb1";
            this.gb1.Size = new System.Drawing.Size(560, 433);
            this.gb1.TabIndex = 12;
            this.gb1.TabStop = false;
            this.gb1.Text = "Monitor rozmów przychodzących";
            // 
            // spc1
            // 
            this.spc1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spc1.Location = new System.Drawing.Point(3, 16);
            this.spc1.Name = "spc1";
            this.spc1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // spc1.Panel1
            // 
            this.spc1.Panel1.Controls.Add(this.lstb_log);
            // 
            // spc1.Panel2
            // 
            this.spc1.Panel2.Controls.Add(this.tc1);
            this.spc1.Size = new System.Drawing.Size(554, 414);
            this.spc1.SplitterDistance = 256;
            this.spc1.TabIndex = 0;
            // 
            // tc1
            // 
            this.tc1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tc1.Controls.Add(this.tabPage0);
            this.tc1.Controls.Add(this.tabPage1);
            this.tc1.Controls.Add(this.tabPage2);
            this.tc1.Controls.Add(this.tabPage3);
            this.tc1.Location = new System.Drawing.Point(10, 13);
            this.tc1.Name = "tc1";
            this.tc1.SelectedIndex = 0;
            this.tc1.Size = new System.Drawing.Size(451, 129);
            this.tc1.TabIndex = 1;
            // 
            // tabPage0
            // 
            this.tabPage0.Controls.Add(this.rtb0);
            this.tabPage0.Location = new System.Drawing.Point(4, 25);
            this.tabPage0.Name = "tabPage0";
            this.tabPage0.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage0.Size = new System.Drawing.Size(443, 100);
            this.tabPage0.TabIndex = 0;
            this.tabPage0.Text = "Dane lokalne";
            this.tabPage0.UseVisualStyleBackColor = true;
            // 
            // rtb0
            // 
            this.rtb0.Location = new System.Drawing.Point(0, 0);
            this.rtb0.Name = "rtb0";
            this.rtb0.Size = new System.Drawing.Size(135, 67);
            this.rtb0.TabIndex = 0;
            this.rtb0.Text = "";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.rtb1);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(443, 100);
            this.tabPage1.TabIndex = 1;
            this.tabPage1.Text = "Oddział nr.1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // rtb1
            // 
            this.rtb1.Location = new System.Drawing.Point(0, 30);
            this.rtb1.Name = "rtb1";
            this.rtb1.Size = new System.Drawing.Size(135, 67);
            this.rtb1.TabIndex = 1;
            this.rtb1.Text = "";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.rtb2);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(443, 100);
            this.tabPage2.TabIndex = 2;
            this.tabPage2.Text = "Oddział nr.2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // rtb2
            // 
            this.rtb2.Location = new System.Drawing.Point(154, 3);
            this.rtb2.Name = "rtb2";
            this.rtb2.Size = new System.Drawing.Size(135, 67);
            this.rtb2.TabIndex = 2;
            this.rtb2.Text = "";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.rtb3);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(443, 100);
            this.tabPage3.TabIndex = 3;
            this.tabPage3.Text = "Oddział nr.3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // rtb3
            // 
            this.rtb3.Location = new System.Drawing.Point(154, 30);
            this.rtb3.Name = "rtb3";
            this.rtb3.Size = new System.Drawing.Size(135, 67);
            this.rtb3.TabIndex = 2;
            this.rtb3.Text = "";
            // 
            // bt_clear
            // 
            this.bt_clear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_clear.Location = new System.Drawing.Point(260, 38);
            this.bt_clear.Name = "bt_clear";
            this.bt_clear.Size = new System.Drawing.Size(61, 23);
            this.bt_clear.TabIndex = 13;
            this.bt_clear.Text = "Wyczyść";
            this.bt_clear.UseVisualStyleBackColor = true;
            this.bt_clear.Click += new System.EventHandler(this.bt_clear_Click);
            // 
            // bt_zmiana
            // 
            this.bt_zmiana.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_zmiana.Location = new System.Drawing.Point(327, 38);
            this.bt_zmiana.Name = "bt_zmiana";
            this.bt_zmiana.Size = new System.Drawing.Size(29, 23);
            this.bt_zmiana.TabIndex = 14;
            this.bt_zmiana.Text = "<>";
            this.bt_zmiana.UseVisualStyleBackColor = true;
            this.bt_zmiana.Click += new System.EventHandler(this.bt_zmiana_Click);
            // 
            // pg1
            // 
            this.pg1.Location = new System.Drawing.Point(260, 25);
            this.pg1.Name = "pg1";
            this.pg1.Size = new System.Drawing.Size(312, 10);
            this.pg1.TabIndex = 15;
            this.pg1.Visible = false;
            // 
            // lab_f
            // 
            this.lab_f.AutoSize = true;
            this.lab_f.Dock = System.Windows.Forms.DockStyle.Right;
            this.lab_f.Location = new System.Drawing.Point(549, 0);
            this.lab_f.Name = "lab_f";
            this.lab_f.Size = new System.Drawing.Size(35, 13);
            this.lab_f.TabIndex = 1;
            this.lab_f.Text = "label1";
            this.lab_f.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Form_start
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 512);
            this.Controls.Add(this.lab_f);
            this.Controls.Add(this.pg1);
            this.Controls.Add(this.bt_zmiana);
            this.Controls.Add(this.bt_clear);
            this.Controls.Add(this.gb1);
            this.Controls.Add(this.bt_sms);
            this.Controls.Add(this.bt_end);
            this.Controls.Add(this.tb_num);
            this.Controls.Add(this.bt_stop);
            this.Controls.Add(this.bt_start);
            this.Name = "Form_start";
            this.Text = "CV_CALL (monitoring telefonów przychodzących, wysyłanie SMS-ów)";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form_start_FormClosed);
            this.Load += new System.EventHandler(this.Form_start_Load);
            this.gb1.ResumeLayout(false);
            this.spc1.Panel1.ResumeLayout(false);
            this.spc1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spc1)).EndInit();
            this.spc1.ResumeLayout(false);
            this.tc1.ResumeLayout(false);
            this.tabPage0.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Starts listening as soon as the window loads, so the start button is needed only after
        /// stop has been pressed.
        /// </summary>
        private void Form_start_Load(object sender, EventArgs e)
        {
            start_listen();
        }

        //tablica _daneSMS
        private DataSet l_sms;
        private DataTable t_sms;
        private DataTable t_blok;
        /// <summary>
        /// Single-row parameter table that tab_init fills; bt_sms_Click hands this same table
        /// object to the SMS form.
        /// </summary>
        private DataTable t_par;

        /// <summary>
        /// Builds the PARAMS schema, loads params.xml into it or writes a default row when loading
        /// gives nothing, and then copies row 0 into the form's fields and sets the is_ flags.
        /// </summary>
        public void tab_init()
        {
            // The dataset only serves as the owner of the PARAMS table that the constructor and
            // the SMS form use.
            l_sms = new DataSet("lista_sms");
            t_par = l_sms.Tables.Add("PARAMS");
            t_par.Columns.Add("pth_SFK", typeof(string));
            t_par.Columns.Add("pth_MGZ", typeof(string));
            t_par.Columns.Add("pth_SRV", typeof(string));
            t_par.Columns.Add("pth_SPS", typeof(string));
            t_par.Columns.Add("pth_FTR", typeof(string));
            t_par.Columns.Add("cv_serwer", typeof(string));
            t_par.Columns.Add("cv_baza", typeof(string));
            t_par.Columns.Add("cv_user", typeof(string));
            t_par.Columns.Add("cv_haslo", typeof(string));
            t_par.Columns.Add("stopka1", typeof(string));
            t_par.Columns.Add("stopka2", typeof(string));
            t_par.Columns.Add("miesiace", typeof(int));
            t_par.Columns.Add("il_odz", typeof(int));
            t_par.Columns.Add("num_odz", typeof(int));
            t_par.Columns.Add("oddzial1", typeof(string));
            t_par.Columns.Add("oddzial2", typeof(string));
            t_par.Columns.Add("oddzial3", typeof(string));
            t_par.Columns.Add("br_adresat0", typeof(string));
            t_par.Columns.Add("br_adresat1", typeof(string));
            t_par.Columns.Add("br_adresat2", typeof(string));
            t_par.Columns.Add("br_adresat3", typeof(string));
            t_par.Columns.Add("br_nadawca", typeof(string));
            t_par.Columns.Add("br_pass", typeof(string));
            t_par.Columns.Add("br_smtp", typeof(string));
            t_par.Columns.Add("br_s_port", typeof(int));
            t_par.Columns.Add("br_pop", typeof(string));
            t_par.Columns.Add("br_p_port", typeof(int));
            t_par.Columns.Add("br_ssl", typeof(string));

            //--params
            string par_file = "params.xml";
            // Starts from an empty table so that only rows from the file are present after
            // ReadXml.
            t_par.Rows.Clear();
            bool ok = true;
            if (File.Exists(par_file))
            {
                try
                {
                    // Any exception while reading, such as malformed XML or a value that does not
                    // fit a typed column, leaves ok false, and the defaults below replace the
                    // content.
                    t_par.ReadXml(par_file);
                }
                catch
                {
                    ok = false;     //parametry nie mogły być wczytane
                }
            }

            DataRow r;
            // Also covers a missing file: ok stays true, but the table has no rows, so the default
            // row is created and saved.
            if (!ok || t_par.Rows.Count == 0)
            {
                r = t_par.NewRow();
                r["pth_SFK"] = "";
                r["pth_MGZ"] = @"c:\obvavan\win_mgz\dane";
                r["pth_SRV"] = @"c:\obvavan\win_srv\dane";
                r["pth_SPS"] = @"c:\obvavan\win_sps\dane";
                r["pth_FTR"] = @"c:\obvavan\win_ftr\dane";
                r["cv_serwer"] = "nazwa_serwera";
                r["cv_baza"] = "nazwa_bazy";
                r["cv_user"] = "user";
                r["cv_haslo"] = "haslo";
                r["stopka1"] = "Przykladowa Firma Sp.o.o.";
                r["stopka2"] = "";
                r["miesiace"] = 1;
                r["il_odz"] = 1;
                r["num_odz"] = 1;
                r["oddzial1"] = "Oddział nr.1";
                r["oddzial2"] = "Oddział nr.2";
                r["oddzial3"] = "Oddział nr.3";
                r["br_adresat0"] = "sms@mail.example";
                r["br_adresat1"] = "";
                r["br_adresat2"] = "";
                r["br_adresat3"] = "";
                r["br_nadawca"] = "nadawca@mail.example";
                r["br_smtp"] = "mail.example";
                r["br_s_port"] = 25;
                r["br_pop"] = "mail.example";
                r["br_p_port"] = 110;
                r["br_pass"] = "PASSWORD_PLACEHOLDER";
                r["br_ssl"] = "TAK";

                // A failed ReadXml may already have added some rows, so the table is cleared again
                // and the default row is the only one left.
                t_par.Rows.Clear();
                t_par.Rows.Add(r);
                //--------------
                try
                {
                    // A write failure is ignored; the defaults are still used in memory, and the
                    // file will be written again on the next start because it is still missing.
                    t_par.WriteXml(par_file);
                }
                catch
                {
                }
            }
            // Only the first row is used; any extra rows in params.xml are ignored.
            r = t_par.Rows[0];

            this.pth_MGZ = r["pth_MGZ"].ToString();
            this.pth_SRV = r["pth_SRV"].ToString();
            this.pth_SPS = r["pth_SPS"].ToString();
            this.pth_FTR = r["pth_FTR"].ToString();
            this.pth_SFK = r["pth_SFK"].ToString();

            // Preset used when the conversion fails. DBNull raises InvalidCastException, and a
            // value outside the Int16 range raises OverflowException; both leave 12. The default
            // row writes 1, so the fallback applies only to a bad stored value.
            this.il_mies = 12;
            try
            {
                this.il_mies = Convert.ToInt16(r["miesiace"]);
            }
            catch
            {
                this.il_mies = 12;
            }

            // Branch count falls back to 1 in the same way; make_SFK2 loops this many times.
            this.il_odz = 1;
            try
            {
                this.il_odz = Convert.ToInt16(r["il_odz"]);
            }
            catch
            {
                this.il_odz = 1;
            }

            // Current branch number, which falls back to 1; only the window title uses it.
            this.akt_odz = 1;
            try
            {
                this.akt_odz = Convert.ToInt16(r["num_odz"]);
            }
            catch
            {
                this.akt_odz = 1;
            }

            // Display names for tabs 1 to 3 and for the title; an empty value gives an empty tab
            // caption.
            this.name_odz1 = r["oddzial1"].ToString();
            this.name_odz2 = r["oddzial2"].ToString();
            this.name_odz3 = r["oddzial3"].ToString();

            // Each flag is true only when its folder contains the named .DBC container. With the
            // default empty pth_SFK the check looks for \SFK.DBC at the root of the current drive.
            // is_SFK switches the whole lookup to the SFK path.
            this.is_SFK = File.Exists(this.pth_SFK + "\\SFK.DBC");
            this.is_MGZ = File.Exists(this.pth_MGZ + "\\MGZ.DBC");
            this.is_SRV = File.Exists(this.pth_SRV + "\\SRV.DBC");
            this.is_FTR = File.Exists(this.pth_FTR + "\\FTR.DBC");
            this.is_SPS = File.Exists(this.pth_SPS + "\\SPS.DBC");
        } //tab_init()

        /// <summary>
        /// Folders of the five local Visual FoxPro databases, each used with "\\" plus the
        /// container name appended.
        /// </summary>
        private string pth_MGZ;
        private string pth_SRV;
        private string pth_SPS;
        private string pth_FTR;
        private string pth_SFK;

        /// <summary>
        /// Set once by tab_init from File.Exists; files added later are not noticed until restart.
        /// </summary>
        private bool is_MGZ;
        private bool is_SRV;
        private bool is_SPS;
        private bool is_FTR;
        private bool is_SFK;

        /// <summary>
        /// Number of months back for every history query; each make_ method uses
        /// DateTime.Now.AddMonths(-il_mies) as its cutoff.
        /// </summary>
        private int il_mies     = 1;

        /// <summary>
        /// Number of branches that make_SFK2 queries, from 1 upward; the three result boxes give
        /// room for at most three.
        /// </summary>
        private int il_odz;
        /// <summary>
        /// Current branch number from num_odz; it selects which name appears in the title.
        /// </summary>
        private int akt_odz     = 1;

        /// <summary>
        /// Branch names from params.xml, used as the captions of tabs 1 to 3.
        /// </summary>
        private string name_odz1;
        private string name_odz2;
        private string name_odz3;
		
		/// <summary>
		/// Goes through start_listen, which reuses a running thread, so repeated clicks only add a
		/// log line.
		/// </summary>
		private void bt_start_Click(object sender, EventArgs e)
		{
			start_listen();
		}
		
		/// <summary>
		/// Entry point for log text from any thread. Off the UI thread it re-invokes itself through
		/// Invoke and waits for the UI thread. On the UI thread it logs the text and, for
		/// NUMER[...] messages, fills tb_num. Filling tb_num triggers the whole lookup inside this
		/// same call.
		/// </summary>
		public void update_listbox(string tx)
		{
			//aktualizacja listy odebranych zdarzeń 
            tx = tx.Replace("<EOF>", "");
        
			//aktualizacja w formie delegate - musi uruchamiac z innego watku
			if (this.lstb_log.InvokeRequired) 
			{
				// A new delegate of the same method, so the second call lands in the else branch
				// on the UI thread.
				SetTextCallBack d = new SetTextCallBack(update_listbox);
				try 
				{
					// Invoke is synchronous: the calling thread waits until the log entry and any
					// lookup it triggers are done. Exceptions thrown there, for example while the
					// form is closing, are swallowed.
					this.Invoke(d, new object[] { tx });//recursive call after re-invoke
				} 
				catch 
				{ 
					//invoke przestal dzialac w momencie zamykania
				}
			} 
			else 
			{    
				//bezposrednia akcja
				this.lstb_log.Items.Add(DateTime.Now.ToString() + "  " + tx);
				
				//numer telefonu wpisany do okna
				if (tx.Contains("NUMER[") && tx.Contains("]"))
				{
					// Removes every "NUMER[" and every "]" anywhere in the text, not only the pair
					// around the number. Example: "NUMER[48123456789]" becomes "48123456789".
					akt_number = tx.Replace("NUMER[", "").Replace("]", "");
                    // Shorter numbers clear the box and leave akt_number holding the short value,
                    // so tb_num_TextChanged starts no lookup for them.
                    if (akt_number.Trim().Length >= 9)
                    {
                        // Keeps the last nine characters of the trimmed text. Example:
                        // "48123456789" gives "123456789", which is copied to the clipboard and
                        // shown as "123 456 789". Spaces inside the text count as characters.
                        akt_number = akt_number.Trim().Substring(akt_number.Trim().Length - 9, 9);
                        //skopiuj numer telefonu do schowka
                        Clipboard.SetText(akt_number);
                        //wpisz do textboxa z formatowaniem
                        this.tb_num.Text = akt_number.Substring(0, 3) + " " + akt_number.Substring(3, 3) + " " + akt_number.Substring(6, 3);
                    }
                    else this.tb_num.Text = "";
				}
			}
		}
		
		/// <summary>
		/// Ensures that a listener object exists and that a thread is running its StartListening
		/// loop, creating a thread only when none exists or the old one has stopped.
		/// </summary>
		private void start_listen()
		{
			//uruchom listenera
			this.lstb_log.Items.Add("łączenie...");
            // After all_stop, th is null but ser_call is kept, so a restart creates a new thread
            // on the same listener object; so does a thread that has ended on its own.
            if (ser_call == null || th == null || th.ThreadState == ThreadState.Stopped)
			{
                // The listener is created once, bound to used_IP and used_port, and kept for the
                // form's lifetime.
                if (ser_call == null) this.ser_call = new AsynchronousSocketListener(this.used_IP ,this.used_port);
                // A fresh Thread is required because a thread that has finished cannot be started
                // again.
                if (th == null || th.ThreadState == ThreadState.Stopped) th = new Thread(new ThreadStart(ser_call.StartListening));  //filtruj zdarzenia, wyrzuć zdarzenia do akcji

			}
            // Guards against calling Start on a thread that is already running, which happens when
            // start is pressed while the form is listening.
            if (th.IsAlive == false) th.Start();
		}

        /// <summary>
        /// Created on the first start and kept after stop, so later starts reuse it.
        /// </summary>
        private AsynchronousSocketListener ser_call;
        /// <summary>
        /// Null before the first start and after all_stop; start_listen checks for this.
        /// </summary>
        private Thread th;  
        
		/// <summary>
		/// Stops the listener but keeps the window open; start or a new Load is needed to resume.
		/// </summary>
		private void bt_stop_Click(object sender, EventArgs e)
		{
            all_stop();
		}

		private void Form_start_FormClosed(object sender, FormClosedEventArgs e)
		{
			//okno zamykane - wyłączamy wszystkie wątki i wyłączamy program
			all_stop();
		}
		
		/// <summary>
		/// Stops the listener thread and sets th to null so that start_listen will build a new one.
		/// Does nothing if the form was never started or has already been stopped.
		/// </summary>
		private void all_stop()
		{
            if (th == null) return;
            // While the thread runs, the listener is asked to stop before the thread is aborted.
            if (th.IsAlive) ser_call.StopListener();
            else th.Abort();
            th.Abort();
            // Logs the thread state after the abort request, which shows whether the thread has
            // ended yet.
            lstb_log.Items.Add("Zatrzymano... (status: " + th.ThreadState.ToString() + ")");
            th = null;
		}

        /// <summary>
        /// Close raises FormClosed, so all_stop runs on this path too.
        /// </summary>
        private void bt_end_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clearing tb_num fires TextChanged with empty text, which returns early, so no lookup
        /// runs; the branch tabs keep their text.
        /// </summary>
        private void bt_clear_Click(object sender, EventArgs e)
        {
            this.lstb_log.Items.Clear();
            this.tb_num.Text = "";
            this.rtb0.Text = "";

        }

        //zmiana wielkości paneli
        private void bt_zmiana_Click(object sender, EventArgs e)
        {
            // Toggles between a large log panel (true) and a large results panel (false).
            listen = !listen;
            set_spc();
        }

        /// <summary>
        /// True gives the log 80% of the split height, false gives it 20%.
        /// </summary>
        bool listen = true;

        //ustaw odpowiednie proporcje paneli
        void set_spc()
        {
            // SplitterDistance is the height of Panel1, the log, because the split is horizontal.
            // Example: h = 414 gives 331 pixels when listen is true and 82 when it is false.
            int h = spc1.Height;
            spc1.SplitterDistance = listen ? (int)(h * 0.80) : (int)(h * 0.2);

            // Scrolls the log so that the newest entries stay in view after resizing. Example: 50
            // items with 10 visible rows give TopIndex 41; a short list clamps to 0.
            int visibleItems = lstb_log.ClientSize.Height / lstb_log.ItemHeight;
            lstb_log.TopIndex = Math.Max(lstb_log.Items.Count - visibleItems + 1, 0);
        }

        /// <summary>
        /// Clicking the log always brings it back to the large size.
        /// </summary>
        private void lstb_log_Click(object sender, EventArgs e)
        {
            listen = true;
            set_spc();
        }

        /// <summary>
        /// The SMS window is modeless and receives the PARAMS table itself, so several can be open
        /// at once alongside this form.
        /// </summary>
        private void bt_sms_Click(object sender, EventArgs e)
        {
            Form f = new CV_SMS.Form_main(prog_wer, t_par);
            f.Show();
        }

        /// <summary>
        /// This runs on every change of tb_num, including the formatted "123 456 789" written by
        /// update_listbox. That text has eleven characters, so the value already stored in
        /// akt_number is used. If the user types exactly nine characters, that entry replaces
        /// akt_number. Any other text (cleared or being edited) starts no lookup.
        /// </summary>
        private void tb_num_TextChanged(object sender, EventArgs e)
        {
            // Trim removes only the outer spaces; the formatted text keeps its inner spaces and is
            // therefore eleven characters long.
            string aknr = tb_num.Text.Trim();

            //9 cyfr jest obołowiązkowe
            if ((akt_number.Length != 9 || aknr.Replace(" ", "") != akt_number) && aknr.Length != 9)
                return;

            //jesli wpis był recznie - wyrzucamy focus na panel
            if (aknr.Length == 9) akt_number = aknr;
            // Shrinks the log to 20% so the result tabs have room.
            listen = false;
            set_spc();

            //wyszukujemy klienta wg. numeru telefonu
            aknr = "Numer telefonu: " + akt_number + ", dostępne źródła danych: ";
            // The local tab is rebuilt for each lookup; make_SFK2 rewrites the branch tabs
            // separately.
            rtb0.Clear();
            AppendText(rtb0, aknr, Color.Black, Color.White);

            // Lists the sources whose .DBC files were found; SFK ends with a space instead of a
            // comma, and "brak" is shown when none were found.
            aknr = "";
            if (is_MGZ) aknr += "MGZ, ";
            if (is_SRV) aknr += "SRV, ";
            if (is_SPS) aknr += "SPS, ";
            if (is_FTR) aknr += "FTR, ";
            if (is_SFK) aknr += "SFK ";

            AppendText(rtb0, aknr.Length == 0 ? "brak" + "\n\n" : aknr + "\n\n", Color.Black, Color.White);

            // trans_9 returns the digits in reverse order, so ask_ktrs receives the reversed
            // number. Example: "123456789" is passed as "987654321".
            DataTable kontr = ask_ktrs(trans_9(akt_number));    //kontrahenci lub osoby lub faktury
            // With no customer the loop below does nothing, but in SFK mode make_SFK2 still
            // searches the branches.
            if (kontr.Rows.Count == 0)
                AppendText(rtb0, "Numer nie pojawił się w lokalnej kartotece osób kontaktowych. \n", Color.Red, Color.White);

            // Several customers with the same number are listed by code first; each one then gets
            // its own block below.
            if (kontr.Rows.Count > 1)
            {
                AppendText(rtb0, "Numer znaleziono u więcej niż jednego kontrahenta. Ich kody to: ", Color.Black, Color.White);
                for (int i = 0; i < kontr.Rows.Count; i++)
                {
                    DataRow r = kontr.Rows[i];
                    AppendText(rtb0, "[" + r["kod"].ToString() + "], ", Color.Red, Color.White);
                }
                AppendText(rtb0, "\n\n", Color.Black, Color.White);
            }

            int kd = 0;
            string komorka;
            for (int nr_ktr = 0; nr_ktr < kontr.Rows.Count; nr_ktr++)  //może być wielu wynikow dla numeru
            {
                DataRow r = kontr.Rows[nr_ktr];
                // Int32.Parse works on the text of kod, so an empty or non-numeric code throws and
                // ends the handler at this point.
                kd = Int32.Parse(r["kod"].ToString());
                // In SFK mode the row from klienci already holds the person's data; in MGZ mode it
                // holds company names, and the contacts come from ask_ktk.
                if (is_SFK)
                {
                    komorka = r["komorka"].ToString().Trim();
                    AppendText(rtb0, "KONTRAHET: [" + kd.ToString() + "]\n", Color.Black, Color.YellowGreen);
                    aknr = r["imie"].ToString().Trim() + " " + r["nazwisko"].ToString().Trim() + " " + r["email"].ToString().Trim() + " ";
                    AppendText(rtb0, aknr, Color.Black, Color.White);
                    // Applying trans_9 twice restores the digit order, so the mobile is shown in
                    // red when its last nine digits equal the caller's number.
                    AppendText(rtb0, komorka + "\n", trans_9(trans_9(komorka)) == akt_number ? Color.Red : Color.Black, Color.White);
                }
                else
                {
                    //nazwa kontrahenta
                    AppendText(rtb0, "KONTRAHET: [" + kd.ToString() + "]\n", Color.Black, Color.YellowGreen);
                    aknr = r["nazwa_1"].ToString().Trim() + " " + r["nazwa_2"].ToString().Trim() + " " + r["nazwa_3"].ToString().Trim() + " " + r["nazwa_4"].ToString().Trim() + " " + r["nip"].ToString().Trim() + "\n\n";
                    AppendText(rtb0, aknr, Color.Black, Color.White);

                    //osoby kontaktowe
                    DataTable okont = ask_ktk(kd);
                    AppendText(rtb0, "OSOBY KONTAKTOWE:\n", Color.Black, Color.YellowGreen);
                    for (int i = 0; i < okont.Rows.Count; i++)
                    {
                        r = okont.Rows[i];
                        komorka = r["komorka"].ToString().Trim();
                        aknr = r["imie"].ToString().Trim() + " " + r["nazwisko"].ToString().Trim() + " " + komorka + " " + r["e_mail"].ToString().Trim() + "\n";
                        // Contact lines use the same rule: red for the person whose mobile matches
                        // the caller.
                        AppendText(rtb0, aknr, trans_9(trans_9(komorka)) == akt_number ? Color.Red : Color.Black, Color.White);
                    }
                }
                AppendText(rtb0, "\n", Color.Black, Color.White);

                //klient znaleziony - sprawdz protokoły
                if (is_SFK)
                {
                    make_SFK(kd);
                }
                else
                {
                    if (is_SRV) make_SRV(kd);
                    if (is_MGZ) make_MGZ(kd);
                }
                aknr = "- KONIEC -------------------------------------------------------------------------------------------------------------------------------";
                AppendText(rtb0, aknr + "\n", Color.Black, Color.Yellow);
            }
            // Repaints the local results before make_SFK2 starts its external queries.
            rtb0.Refresh();
            //SFK można sprawdzać w wielu zewnętrznych lokalizacjach
            if (is_SFK) make_SFK2(akt_number);

        }

        #region sprawdzanie dla SRV

        /// <summary>
        /// Finds customers for a reversed nine-digit number in SFK.DBC or MGZ.DBC. It returns an
        /// empty table when the folder or file is missing or the connection is not open, and query
        /// errors also leave it empty. SFK rows are returned as found; MGZ rows are reduced to one
        /// per customer code.
        /// </summary>
        private DataTable ask_ktrs(string aknr)
        {
            //szukanie kontrahenta wg. zadanego numeru telefonu
            string pth = this.pth_MGZ;
            // The SFK path takes priority whenever SFK.DBC was found, and the query below changes
            // with it.
            if (is_SFK) pth = this.pth_SFK;

            string f1;
            DataTable dt = new DataTable();

            DataTable dt2 = new DataTable();

            if (Directory.Exists(pth))    //w dowolnym katalogu
            {
                f1 = pth + (is_SFK ? "\\SFK.DBC" : "\\MGZ.DBC");
                if (File.Exists(f1) == false)
                {
                    // A plain-text note is appended to the local tab before the empty table is
                    // returned.
                    rtb0.Text += "W podanej lokalizacji nie znaleziono systemu " + (is_SFK ? "WIN_SFK" : "WIN_MGZ") + " z kartoteką klientów i osób kontaktowych...";
                    return dt;
                }

                //sprawdź czy aktualne kontakty OK
                //--------
                OleDbConnection conn = new OleDbConnection(@"Provider=VFPOLEDB.1;Data Source=" + f1);
                OleDbDataAdapter oda = new OleDbDataAdapter();
                conn.Open();
                if (conn.State != ConnectionState.Open)
                    return dt;

                string sel_cmd;
                if (is_SFK)
                {
                    // trans_9 turns the reversed argument back into normal order. Example:
                    // "987654321" is compared with komorka_0 as "123456789".
                    sel_cmd = @"SELECT kod, imie, nazwisko, email, komorka, komorka_0 FROM klienci WHERE komorka_0='" + trans_9(aknr) + "' ORDER BY kod";
                } 
                else 
                {
                    // In MGZ mode klucz is compared with the argument as passed, which is the
                    // reversed digit string.
                    sel_cmd = @"SELECT s.kod_cent, k.kod, k.nazwa_1, k.nazwa_2, k.nazwa_3, k.nazwa_4, k.nip FROM klucze AS s JOIN odbiorcy AS k ON s.kod_cent=k.kod WHERE s.klucz='" + aknr + "' ORDER BY s.kod_cent";
                }
                try
                {
                    OleDbCommand occ = new OleDbCommand(sel_cmd, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }
                finally
                {
                    // Closes the connection even after a failed Fill, whose exception the empty
                    // catch discards.
                    conn.Close();
                }
            }

            //jeśli system ma być SFK przerwij
            if (is_SFK) return dt2;


            // Clone copies the columns only. The loop keeps the first row for each code, so join
            // rows with codes 5, 5, 7 become 5, 7.
            dt=dt2.Clone();
            foreach (DataRow r in dt2.Rows)
            {
                // Codes (and order numbers elsewhere) are read as Int32, since they can pass 32767.
                int kd = Convert.ToInt32(r["kod"]);
                // Filter text such as "kod=5" finds rows already kept for that code.
                DataRow[] dr = dt.Select("kod=" + kd.ToString());
                if (dr.Length == 0)
                {
                    DataRow nn = dt.NewRow();
                    for (int i = 0; i < dt2.Columns.Count; i++)
                    {
                        // Copies by column index, which is safe because dt was cloned from dt2 and
                        // has the same column order.
                        nn[i] = r[i];
                    }
                    dt.Rows.Add(nn);
                }           
            }

            return dt;

        }

        /// <summary>
        /// Returns the contact persons of customer kd (rows with rodzaj 'O') from MGZ.DBC, or an
        /// empty table when the folder, file or connection is missing or the query fails.
        /// </summary>
        private DataTable ask_ktk(int kd)
        {
            //szukanie kontrahenta wg. zadanego kodu
            string pth = this.pth_MGZ;
            string f1;
            DataTable dt = new DataTable();

            if (Directory.Exists(pth))    //w dowolnym katalogu
            {
                f1 = pth + "\\MGZ.DBC";
                if (File.Exists(f1) == false)   //MGZ.DBC
                {
                    // The note is appended as plain text, after whatever the local tab already
                    // shows.
                    rtb0.Text += "W podanej lokalizacji nie znaleziono systemu WIN_MGZ z kartoteką klientów i osób kontaktowych...";
                    return dt;
                }

                //sprawdź czy aktualne kontakty OK
                //--------
                OleDbConnection conn = new OleDbConnection(@"Provider=VFPOLEDB.1;Data Source=" + f1);
                OleDbDataAdapter oda = new OleDbDataAdapter();
                conn.Open();
                if (conn.State != ConnectionState.Open)
                    return dt;

                string sel_cmd;
                {
                    // kd is an int, so it is placed in the query as a bare number.
                    sel_cmd = @"SELECT kod, imie, nazwisko, komorka, e_mail FROM kontakty WHERE kod=" + kd.ToString() + @" AND rodzaj='O'";
                }
                try
                {
                    OleDbCommand occ = new OleDbCommand(sel_cmd, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt);
                }
                catch
                { }
                finally
                {
                    // The connection is closed whether or not the query succeeded.
                    conn.Close();
                }
            }
            return dt;
        }
        
        //sprawdzanie protokołów serwisowych
        private void make_SRV(int kd)
        {
            // Writes up to three SRV sections for customer kd: planned visits, invoices and CRM
            // notes, each limited to the months in il_mies. A section is printed only when it has
            // rows. All three share one connection, which is closed at the end.
            string pth = this.pth_SRV;
            if (Directory.Exists(pth))      //czy jest folder protokołów serwisowych
            {
                string f1 = pth + "\\SRV.DBC";
                if (File.Exists(f1) == false)   //SRV.DBC
                {
                    string st = "W podanej lokalizacji nie znaleziono systemu WIN_SRV z grafikiem planowanych wizyt...";
                    // A missing SRV.DBC shows a message box titled with the folder path, which
                    // interrupts the lookup.
                    MessageBox.Show(st, pth);
                    return;
                }

                string qr;
                // AddMonths clamps the day when needed. Example: with il_mies = 3, the last day of
                // May gives the last day of February as the cutoff.
                DateTime dt = DateTime.Now.AddMonths(-il_mies);
                DataTable dt2 = new DataTable();

                OleDbConnection conn = new OleDbConnection(@"Provider=VFPOLEDB.1;Data Source=" + f1);
                conn.Open();
                if (conn.State != ConnectionState.Open)
                    return;

                OleDbDataAdapter oda = new OleDbDataAdapter();
                // {^yyyy-MM-dd} is Visual FoxPro's strict date literal, whatever the machine's
                // short-date format.
                qr = @"SELECT data, godzina, oznaczenie, osoba, tel_osoba, czas, zlecenie FROM schedul WHERE data>{^" + dt.ToString("yyyy-MM-dd") + @"} AND klient=" + kd.ToString() + @" ORDER BY data, godzina";
                try
                {
                    OleDbCommand occ = new OleDbCommand(qr, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }

                #region grafik
                // Failed queries leave dt2 empty, so their sections are simply left out.
                if (dt2.Rows.Count > 0)
                {
                    //protokoły
                    qr = "SRV - GRAFIK WIZYT (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                    AppendText(rtb0, qr, Color.Black, Color.YellowGreen);
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        DataRow r = dt2.Rows[i];
                        // The phone number of the visit contact is shown through a single trans_9,
                        // which gives its last nine digits in reverse order, or an empty string
                        // for text shorter than nine characters.
                        string ktk = trans_9(r["tel_osoba"].ToString().Trim());
                        string opr = r["osoba"].ToString().Trim();
                        string oznaczenie = r["oznaczenie"].ToString().Trim();
                        try
                        {
                            string hc = r["godzina"].ToString();
                            DateTime dta = Convert.ToDateTime(r["data"]);
                            // godzina is followed by ":00", so "10:30" becomes "10:30:00" after
                            // the date.
                            qr = dta.ToShortDateString() + " " + hc + ":00";
                            // The result is not kept; the conversion throws for text that is not a
                            // valid date and time, and the catch then skips that visit.
                            Convert.ToDateTime(qr);
                            int zlecenie = Convert.ToInt32(r["zlecenie"]);
                            // The vehicle and order parts are left empty for a blank vehicle or
                            // order 0, but their separating commas are still written.
                            qr = qr + " " + opr + " " + ktk + ", " + (oznaczenie.Length == 0 ? "" : "pojazd: " + oznaczenie.Trim()) + ", " + (zlecenie == 0 ? "" : "zlecenie: " + zlecenie.ToString()) + "\n";
                            AppendText(rtb0, qr, Color.Black, Color.White);
                        }
                        catch { }
                    }
                }
                #endregion

                #region faktury
                oda = new OleDbDataAdapter();
                qr = @"SELECT data, faktura, rok, opis, opis_dod, wartosc, zal_kwt, zaplacono, doplata, zlecenie FROM faktury WHERE data>{^" + dt.ToString("yyyy-MM-dd") + @"} AND nabywca=" + kd.ToString() + @" ORDER BY data";
                // Clear removes the rows but keeps the columns of the previous query. Fill adds
                // any new columns, and rows are read by column name, so the leftover columns do no
                // harm.
                dt2.Clear();
                try
                {
                    OleDbCommand occ = new OleDbCommand(qr, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }

                if (dt2.Rows.Count > 0)
                {
                    //faktury
                    qr = "SRV - LISTA FAKTUR (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                    AppendText(rtb0, qr, Color.Black, Color.YellowGreen);
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        DataRow r = dt2.Rows[i];
                        DateTime dta = Convert.ToDateTime(r["data"]);
                        string dt1 = dta.ToShortDateString();
                        // Builds number/year/description with the year padded to two digits.
                        // Example: faktura "123", rok 7, opis "A" gives "123/07/A".
                        string ft1 = r["faktura"].ToString().Trim() + "/" + Convert.ToInt16(r["rok"]).ToString("00") + "/" + r["opis"].ToString().Trim();
                        int zlecenie;
                        try
                        {
                            zlecenie = Convert.ToInt32(r["zlecenie"]);
                        }
                        catch
                        {
                            zlecenie = 0;
                        }

                        decimal wrt = Convert.ToDecimal(r["wartosc"]);
                        decimal zal = Convert.ToDecimal(r["zal_kwt"]);

                        decimal zpt = Convert.ToDecimal(r["zaplacono"]);
                        decimal doz = Convert.ToDecimal(r["doplata"]);
                        try
                        {
                            // The amount shown is the net value after the advance: wartosc minus
                            // zal_kwt.
                            qr = " - " + dt1 + ", f-ra: " + ft1 + ", zlecenie: " + zlecenie + ", kwota: " + (wrt - zal).ToString("0.00") + " zł, ";
                            AppendText(rtb0, qr, Color.Black, Color.White);
                            // Remaining debt is value minus advance minus paid minus surcharge.
                            // Example: 500 - 100 - (250 + 50) = 100.00, shown in red. Any result
                            // that is not zero, negative included, is shown.
                            decimal dd2 = wrt - zal - (zpt + doz);
                            if (dd2 != 0)
                                AppendText(rtb0, "pozostaje do zapł." + dd2.ToString("0.00") + " zł", Color.Red, Color.White);
                            AppendText(rtb0, "\n", Color.Black, Color.White);
                        }
                        catch { }
                    }
                }
                #endregion

                #region crm
                oda = new OleDbDataAdapter();
                // CRM entries after the cutoff, ordered by date and then time.
                qr = @"SELECT termin, termin_g, status, prac_opis, kat_opis, osoba, tel_osoba, tresc, zlecenie FROM crm WHERE termin>{^" + dt.ToString("yyyy-MM-dd") + @"} AND kontrahent=" + kd.ToString() + @" ORDER BY termin, termin_g";
                dt2.Clear();
                try
                {
                    OleDbCommand occ = new OleDbCommand(qr, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }
 
                if (dt2.Rows.Count > 0)
                {
                    //zapisy CRM
                    qr = "SRV - ZAPISY CRM (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                    AppendText(rtb0, qr, Color.Black, Color.YellowGreen);
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        DataRow r = dt2.Rows[i];
                        string th = Convert.ToDateTime(r["termin"]).ToShortDateString();
                        string tg = r["termin_g"].ToString();
                        int zlecenie;
                        try
                        {
                            zlecenie = Convert.ToInt32(r["zlecenie"]);
                        }
                        catch { zlecenie = 0; }
                        string st = r["status"].ToString();
                        string kt = r["kat_opis"].ToString();
                        string pr = r["prac_opis"].ToString();
                        string os = r["osoba"].ToString();
                        string ko = r["tel_osoba"].ToString();
                        string tr = r["tresc"].ToString();
                        try
                        {
                            qr = " - " + th + " " + tg;
                            // The date and time are written in blue, and the rest of the line in
                            // black.
                            AppendText(rtb0, qr, Color.Blue, Color.White);
                            qr = ", stat: " + st + ", zlecenie: " + zlecenie + ", prac." + pr.Trim();
                            AppendText(rtb0, qr, Color.Black, Color.White);
                            qr = ", kontakt: " + os.Trim() + ", " + ko.Trim() + ", treść: " + tr;
                            AppendText(rtb0, qr, Color.Black, Color.White);
                            AppendText(rtb0, "\n", Color.Black, Color.White);
                        }
                        catch { }
                    }
                }
                #endregion
                // A single close covers all three queries run on this connection.
                conn.Close();
            }
        }

        //sprawdzanie WIN_MGZ
        private void make_MGZ(int kd)
        {
            // Writes the MGZ invoice and CRM sections for customer kd, in the same way as make_SRV
            // but without planned visits, and without an order number on invoices.
            string pth = this.pth_MGZ;
            if (Directory.Exists(pth))
            {
                string f1 = pth + "\\MGZ.DBC";
                if (File.Exists(f1) == false)
                {
                    string st = "W podanej lokalizacji nie znaleziono systemu WIN_MGZ...";
                    // A missing MGZ.DBC shows a message box and skips this customer's MGZ history.
                    MessageBox.Show(st, pth);
                    return;
                }

                string qr;
                DateTime dt = DateTime.Now.AddMonths(-il_mies);
                DataTable dt2 = new DataTable();

                OleDbConnection conn = new OleDbConnection(@"Provider=VFPOLEDB.1;Data Source=" + f1);
                conn.Open();
                if (conn.State != ConnectionState.Open)
                    return;

                OleDbDataAdapter oda;

                #region faktury
                oda = new OleDbDataAdapter();
                // Same cutoff and customer filter as the SRV invoices, but the zlecenie column is
                // not selected.
                qr = @"SELECT data, faktura, rok, opis, opis_dod, wartosc, zal_kwt, zaplacono, doplata FROM faktury WHERE data>{^" + dt.ToString("yyyy-MM-dd") + @"} AND nabywca=" + kd.ToString() + @" ORDER BY data";
                dt2.Clear();
                try
                {
                    OleDbCommand occ = new OleDbCommand(qr, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }

                if (dt2.Rows.Count > 0)
                {
                    //faktury
                    qr = "MGZ - LISTA FAKTUR (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                    AppendText(rtb0, qr, Color.Black, Color.YellowGreen);
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        DataRow r = dt2.Rows[i];
                        DateTime dta = Convert.ToDateTime(r["data"]);
                        string dt1 = dta.ToShortDateString();
                        string ft1 = r["faktura"].ToString().Trim() + "/" + Convert.ToInt16(r["rok"]).ToString("00") + "/" + r["opis"].ToString().Trim();
                        decimal wrt = Convert.ToDecimal(r["wartosc"]);
                        decimal zal = Convert.ToDecimal(r["zal_kwt"]);

                        decimal zpt = Convert.ToDecimal(r["zaplacono"]);
                        decimal doz = Convert.ToDecimal(r["doplata"]);
                        try
                        {
                            qr = " - " + dt1 + ", f-ra: " + ft1 + ", kwota: " + (wrt - zal).ToString("0.00") + " zł, ";
                            AppendText(rtb0, qr, Color.Black, Color.White);
                            // Same debt rule as in SRV. Example: 200 - 0 - (200 + 0) = 0, so the
                            // line ends without a red note.
                            decimal dd2 = wrt - zal - (zpt + doz);
                            if (dd2 != 0)
                                AppendText(rtb0, "pozostaje do zapł." + dd2.ToString("0.00") + " zł", Color.Red, Color.White);
                            AppendText(rtb0, "\n", Color.Black, Color.White);
                        }
                        catch { }
                    }
                }
                #endregion

                #region crm
                oda = new OleDbDataAdapter();

                // Same CRM query as in SRV, run against the MGZ container.
                qr = @"SELECT termin, termin_g, status, prac_opis, kat_opis, osoba, tel_osoba, tresc, zlecenie FROM crm WHERE termin>{^" + dt.ToString("yyyy-MM-dd") + @"} AND kontrahent=" + kd.ToString() + @" ORDER BY termin, termin_g";
                dt2.Clear();
                try
                {
                    OleDbCommand occ = new OleDbCommand(qr, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }


                if (dt2.Rows.Count > 0)
                {
                    //zapisy CRM
                    qr = "MGZ - ZAPISY CRM (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                    AppendText(rtb0, qr, Color.Black, Color.YellowGreen);
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        DataRow r = dt2.Rows[i];
                        string th = Convert.ToDateTime(r["termin"]).ToShortDateString();
                        string tg = r["termin_g"].ToString();
                        int zlecenie;
                        try
                        {
                            zlecenie = Convert.ToInt32(r["zlecenie"]);
                        }
                        catch { zlecenie = 0; }
                        string st = r["status"].ToString();
                        string kt = r["kat_opis"].ToString();
                        string pr = r["prac_opis"].ToString();
                        string os = r["osoba"].ToString();
                        string ko = r["tel_osoba"].ToString();
                        string tr = r["tresc"].ToString();
                        try
                        {
                            qr = " - " + th + " " + tg;
                            AppendText(rtb0, qr, Color.Blue, Color.White);
                            qr = ", stat: " + st + ", zlecenie: " + zlecenie + ", prac." + pr.Trim();
                            AppendText(rtb0, qr, Color.Black, Color.White);
                            qr = ", kontakt: " + os.Trim() + ", " + ko.Trim() + ", treść: " + tr;
                            AppendText(rtb0, qr, Color.Black, Color.White);
                            AppendText(rtb0, "\n", Color.Black, Color.White);
                        }
                        catch { }
                    }
                }
                #endregion
                // Closes the connection used by both queries.
                conn.Close();
            }
        }

        //sprawdzanie logu ostatnox kontaktów (SFK)
        private void make_SFK(int kd)
        {
            // Writes the SFK planned visits and the services done for customer kd since the
            // cutoff, reading both from SFK.DBC over one connection.
            string pth = this.pth_SFK;
            string f1, cmd, dta, qr;
            DateTime dt = DateTime.Now.AddMonths(-il_mies);
            DataTable dt2 = new DataTable();

            if (Directory.Exists(pth))
            {
                OleDbConnection conn;
                OleDbDataAdapter oda;
                OleDbCommand occ;

                #region grafik
                
                f1 = pth + "\\SFK.DBC";
                if (File.Exists(f1) == false)
                {
                    dta = "W podanej lokalizacji nie znaleziono systemu WIN_SFK z grafikiem planowanych wizyt...";
                    // A missing SFK.DBC shows a message box and skips this customer's history;
                    // make_SFK2 still runs afterwards.
                    MessageBox.Show(dta, pth);
                    return;
                }

                conn = new OleDbConnection(@"Provider=VFPOLEDB.1;Data Source=" + f1);
                conn.Open();
                if (conn.State != ConnectionState.Open)
                    return;

                oda = new OleDbDataAdapter();
                // Unlike SRV, the visit query selects opis instead of a contact person and phone
                // number.
                cmd = @"SELECT data, godzina, oznaczenie, opis, czas, zlecenie FROM schedul WHERE data>{^" + dt.ToString("yyyy-MM-dd") + @"} AND klient=" + kd.ToString() + @" ORDER BY data, godzina";
                dt2.Clear();
                try
                {
                    occ = new OleDbCommand(cmd, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }

                if (dt2.Rows.Count > 0)
                {
                    //protokoły
                    qr = "GRAFIK WIZYT (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                    AppendText(rtb0, qr, Color.Black, Color.YellowGreen);
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        DataRow r = dt2.Rows[i];
                        string opr = r["opis"].ToString().Trim();
                        try
                        {
                            string hc = r["godzina"].ToString();
                            DateTime dta2 = Convert.ToDateTime(r["data"]);
                            // The date and godzina plus ":00" are shown without a validity check;
                            // a row whose date conversion fails is skipped by the catch.
                            qr = dta2.ToShortDateString() + " " + hc + ":00";
                            int zlecenie = Convert.ToInt32(r["zlecenie"]);
                            qr = qr + " " + opr + ", " + (zlecenie == 0 ? "" : "zlecenie: " + zlecenie.ToString()) + "\n";
                            AppendText(rtb0, qr, Color.Black, Color.White);
                        }
                        catch { }
                    }
                }
                #endregion

                #region wykonane usługi
                oda = new OleDbDataAdapter();
                // Each service line comes from zlc_oper and is matched to its order in zlecenia;
                // the customer filter is applied to the order.
                cmd = @"SELECT o.time_rej, z.zlecenie, z.status, o.kod, o.nazwa, o.ilosc FROM zlc_oper AS o JOIN zlecenia AS z ON z.zlecenie=o.zlecenie WHERE o.time_rej>{^" + dt.ToString("yyyy-MM-dd") + @"} AND z.klient=" + kd.ToString() + @" ORDER BY o.time_rej";
                dt2.Clear();
                try
                {
                    occ = new OleDbCommand(cmd, conn);
                    oda.SelectCommand = occ;
                    oda.Fill(dt2);
                }
                catch
                { }

                if (dt2.Rows.Count > 0)
                {
                    qr = "ZABIEGI (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                    AppendText(rtb0, qr, Color.Black, Color.YellowGreen);
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        DataRow r = dt2.Rows[i];
                        try
                        {
                            DateTime dta2 = Convert.ToDateTime(r["time_rej"]);
                            qr = dta2.ToShortDateString();
                            // Any row whose time or order number fails to convert is left out.
                            int zlecenie = Convert.ToInt32(r["zlecenie"]);
                            f1 = r["nazwa"].ToString().Trim();
                            dta = qr + ", zlecenie: " + zlecenie.ToString() + ", " + f1 + "\n";
                            AppendText(rtb0, dta, Color.Black, Color.White);
                        }
                        catch { }
                    }
                }
                #endregion

                conn.Close();
            }
        }

        //sprawdzanie logu ostatnox kontaktów (SFK) - kilka systemów
        private void make_SFK2(string tl)
        {
            // Branch 1 writes to rtb1, branch 2 to rtb2 and branch 3 to rtb3.
            RichTextBox[] rtb_tb = new RichTextBox[] { rtb1, rtb2, rtb3 };

            string qr;
            DateTime dt = DateTime.Now.AddMonths(-il_mies);
            DataTable dt2 = new DataTable();

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlCommand comm = null;
            MySql.Data.MySqlClient.MySqlDataAdapter oda = new MySql.Data.MySqlClient.MySqlDataAdapter();
            DataTable dta = new DataTable();

            #region połączenie z bazą zew.

            // Each value is wrapped in single quotes inside the MySQL connection string.
            string MyConnection2 = "Server = '" + this.msq_name + "'; Database = '" + this.msq_baza + "'; " +
                          "Uid = '" + this.msq_user + "'; Pwd = '" + this.msq_pass + "';";

            conn = new MySql.Data.MySqlClient.MySqlConnection(MyConnection2);

            try
            {
                // Open errors are swallowed; the state check below decides whether to go on.
                conn.Open();
            }
            catch{;}

            if (conn.State != ConnectionState.Open)
            {
                // Without a connection nothing is written, so the branch tabs keep the results of
                // the previous call.
                MessageBox.Show("Brak dostępu do bazy zewnętrznej...");
                return;
            }
            #endregion

            // nr counts from 0, so the table suffix and the tab number are nr + 1.
            for (int nr = 0; nr < this.il_odz; nr++)
            {
                // Setting Text replaces the previous result for this branch.
                rtb_tb[nr].Text = "Oddział nr: " + (nr + 1).ToString()+"\n\n";

                // Applying trans_9 twice gives the last nine digits in normal order. Example:
                // "123456789" becomes "987654321" and then "123456789" again.
                string cmd2 = @"SELECT kod, imie, nazwisko, email, komorka, komorka_0 FROM SFK_K_" + (nr + 1).ToString() + @" WHERE komorka_0='" + trans_9(trans_9(tl)) + @"' ORDER BY kod";
          
                comm = new MySql.Data.MySqlClient.MySqlCommand(cmd2, conn);
                oda.SelectCommand = comm;

                #region KONTRAHENT


                // dta is reused for every branch, so its rows are cleared before each fill.
                dta.Clear();
                try
                {
                    oda.Fill(dta);
                }
                catch { ; }


                if (dta.Rows.Count == 0)
                {
                    // A branch without a match gets only this line and no closing KONIEC bar.
                    AppendText(rtb_tb[nr], "Nie znaleziono klienta: " + tl , Color.Black, Color.White);
                    continue;
                }

   
                for (int rr = 0; rr < dta.Rows.Count; rr++)
                {
                    DataRow r = dta.Rows[rr];
                    // Each matching customer code drives that branch's visit and service queries.
                    int kd = Convert.ToInt32(r["kod"]);

                    qr = r["imie"].ToString().Trim() + " " + r["nazwisko"].ToString().Trim() + " " + r["komorka"].ToString().Trim() + "\n\n";
                    AppendText(rtb_tb[nr], qr, Color.Black, Color.White);

                    #region grafik

                    // The date is passed as a yyyy-MM-dd string literal, which the server compares
                    // as a date whatever the local short-date format.
                    cmd2 = @"SELECT data, godzina, oznaczenie, opis, czas, zlecenie FROM SFK_S_" + (nr + 1).ToString() + " WHERE data>'" + dt.ToString("yyyy-MM-dd") + @"' AND klient=" + kd.ToString() + @" ORDER BY data, godzina";
                    comm = new MySql.Data.MySqlClient.MySqlCommand(cmd2, conn);
                    oda.SelectCommand = comm;
                    // dt2 is shared by both queries for each customer and is emptied before each
                    // fill.
                    dt2.Clear();
                    try
                    {
                        oda.Fill(dt2);
                    }
                    catch { ; }

                    if (dt2.Rows.Count > 0)
                    {
                        //protokoły
                        qr = "GRAFIK WIZYT (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                        AppendText(rtb_tb[nr], qr, Color.Black, Color.YellowGreen);
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            DataRow r2 = dt2.Rows[i];
                            string opr = r2["opis"].ToString().Trim();
                            try
                            {
                                string hc = r2["godzina"].ToString();
                                DateTime dta2 = Convert.ToDateTime(r2["data"]);
                                qr = dta2.ToShortDateString() + " " + hc + ":00";
                                int zlecenie = Convert.ToInt32(r2["zlecenie"]);
                                qr = qr + " " + opr + ", " + (zlecenie == 0 ? "" : "zlecenie: " + zlecenie.ToString()) + "\n";
                                AppendText(rtb_tb[nr], qr, Color.Black, Color.White);
                            }
                            catch { }
                        }
                    }
                    #endregion

                    #region wykonane usługi
                    
                    // The per-branch service table already holds the customer and employee, so no
                    // join is needed here.
                    cmd2 = @"SELECT time_rej, zlecenie, klient, kli_opis, kod, nazwa, ilosc, prac_opis FROM SFK_O_" + (nr + 1).ToString() + " WHERE time_rej>'" + dt.ToString("yyyy-MM-dd") + @"' AND klient=" + kd.ToString() + @" ORDER BY time_rej";
                    comm = new MySql.Data.MySqlClient.MySqlCommand(cmd2, conn);
                    oda.SelectCommand = comm;
                    dt2.Clear();
                    try
                    {
                        oda.Fill(dt2);
                    }
                    catch { ; }

                    if (dt2.Rows.Count > 0)
                    {
                        qr = "ZABIEGI (ostatnich miesięcy: " + il_mies.ToString() + "): \n";
                        AppendText(rtb_tb[nr], qr, Color.Black, Color.YellowGreen);
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            DataRow r2 = dt2.Rows[i];
                            try
                            {
                                DateTime dta2 = Convert.ToDateTime(r2["time_rej"]);
                                qr = dta2.ToShortDateString();
                                int zlecenie = Convert.ToInt32(r2["zlecenie"]);
                                // The quantity is shown with decimal's ToString; a null or
                                // non-numeric value sends the row to the catch.
                                decimal ii = Convert.ToDecimal(r2["ilosc"]);
                                string f1 = r2["nazwa"].ToString().Trim();
                                string pr = r2["prac_opis"].ToString().Trim();
                                qr = qr + ", zlecenie: " + zlecenie.ToString() + ", " + f1 + ", ilość: " + ii.ToString() + ", pracownik: " + pr + "\n";
                                AppendText(rtb_tb[nr], qr, Color.Black, Color.White);
                            }
                            catch { ; }
                        }
                    }
                    #endregion
                    
                }
                #endregion
                string q3 = "- KONIEC -------------------------------------------------------------------------------------------------------------------------------";
                // Closing bar written once per branch after all its customers.
                AppendText(rtb_tb[nr], q3 + "\n", Color.Black, Color.Yellow);

            }
            // A single close after all branches have been read.
            conn.Close();
        }

        #endregion

        /// <summary>
        /// Collects up to nine digits while scanning from the last character backwards, and returns
        /// them in that reversed order. Example: "+48 123-456-789" gives "987654321". Text shorter
        /// than nine characters after trimming returns "". Applied twice, it gives normal order,
        /// but only when the first result had nine digits.
        /// </summary>
        private string trans_9(string tl)
        {
            //usuńie z numeru telefonu wszelkich znaków innych niż cyfry
            if (tl.Trim().Length < 9) return "";
            string s = "";
            for (int i = 0; i < tl.Length; i++)
            {
                // Takes one character from the end side on each pass: i = 0 reads the last
                // character.
                string vv = tl.Substring(tl.Length - i - 1, 1);
                if ("0123456789".Contains(vv))
                {
                    s += vv;
                }
                // Stops as soon as nine digits are collected, so any earlier digits such as a
                // country prefix are dropped.
                if (s.Length == 9) break;
            }
            return s;
        }


        #region obsługa bazy danych

        /// <summary>
        /// FTP settings from entries 10 to 13 of the user settings file.
        /// </summary>
        private string glob_host;
        private string glob_fol;
        private string glob_usr;
        private string glob_pwd;

        /// <summary>
        /// All user settings as read by Moje_funkcje.czytaj_user, kept for the form's lifetime.
        /// </summary>
        private string[] user;

        /// <summary>
        /// Filled in the constructor; make_SFK2 reads them each time it builds its connection.
        /// </summary>
        private string msq_name = "";
        private string msq_baza = "";
        private string msq_user = "";
        private string msq_pass = "";

        /// <summary>
        /// Taken from entry 38 of the user settings file.
        /// </summary>
        private string usr_wb = "";
        #endregion
        


        #region obsługa tekstu

        /// <summary>
        /// Appends text in the given colours. An empty selection placed at the end sets the format
        /// for the text inserted there. Resetting the selection colours afterwards keeps later text
        /// in the box's default colours.
        /// </summary>
        private void AppendText(RichTextBox bx, string tx, Color fcl, Color bcl)
        {
            bx.SelectionStart = bx.TextLength;
            bx.SelectionLength = 0;
            bx.SelectionBackColor = bcl;
            bx.SelectionColor = fcl;
            bx.AppendText(tx);
            bx.SelectionBackColor = bx.BackColor;
            bx.SelectionColor = bx.ForeColor;
        }
        #endregion
    }

}
