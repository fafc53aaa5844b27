/*
 * Collects SMS rows in an in-memory table, drops any whose number is on the block list, stamps
 * every row with a footer, and delivers them in one of two ways. For a phone, the list is written
 * to XML and uploaded over FTP. For the mail gateway, each row is sent as one email over SMTP. The
 * constructor reads the licence fields into user, fills the phone combo and builds the footer;
 * when the licence file or the sender address is missing it returns early and sets czy_close, and
 * the first Activated event closes the form. The import buttons open dialogs and then reload t_sms
 * from lista_sms.xml. Row 0 of t_par, supplied by the caller, is read by the constructor,
 * send_mail and test_stopka.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Mail;
using System.Data;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;
using System.IO.Ports;
using MySql.Data.MySqlClient;
using System.Threading;

using CV_CALL;

namespace CV_SMS
{
    public partial class Form_main : Form
    {        
        #region *** KLASY POMOCNICZE ***
        public class Telefon { public string numer, opis; }
        public class SMS { public string telefon, opis, tresc, stopka; public DateTime term_waz; }
        /// <summary>
        /// One gateway message: bt_gen_Click puts the recipient phone number in subject and the SMS
        /// text plus footer in body, then hands it to send_mail.
        /// </summary>
        public class one_mail { public string subject = "", body = ""; }
        #endregion

        #region *** LOKALNE ZMIENNE ***
        private string prog_wer = "";
        /// <summary>
        /// Dataset holding both t_sms and t_blok, which tab_init creates.
        /// </summary>
        private DataSet l_sms;
        private DataTable t_sms;
        /// <summary>
        /// Blocked numbers; bt_gen_Click drops any SMS whose trimmed number matches one of these
        /// rows exactly.
        /// </summary>
        private DataTable t_blok;
        /// <summary>
        /// Settings table from the caller; only row 0 is ever read.
        /// </summary>
        private DataTable t_par;
        
        /// <summary>
        /// Telefon entries for licence phone slots whose id is non-empty.
        /// </summary>
        private ArrayList lista_tel = new ArrayList();  
        /// <summary>
        /// Data source for cb_telefon, with columns imei (the value) and opis (the display text);
        /// the gateway row is added first.
        /// </summary>
        private DataTable tb_telefon = new DataTable();
        private string usr_wb = "";
        private string plk_par;        
        /// <summary>
        /// Combo value that marks the mail gateway; bt_gen_Click compares the selected value with
        /// it to choose SMTP instead of FTP.
        /// </summary>
        public string br_name = "BRAMKA";
        /// <summary>
        /// Replaced by br_nadawca from t_par when t_par has a row; if the result is empty, the form
        /// closes.
        /// </summary>
        public string br_opis = "adres@bramka.example";
        
        /// <summary>
        /// FTP host, folder, login and password, copied from licence fields 10 to 13.
        /// </summary>
        private string glob_host;
        private string glob_fol;
        private string glob_usr;
        private string glob_pwd;
        /// <summary>
        /// Licence fields. Indices 1–3 form the footer, 10–13 the FTP settings and 14–33 five phone
        /// slots of four fields each, so the array needs at least 34 entries.
        /// </summary>
        private string[] user;        
        
        /// <summary>
        /// When set, the Activated handler closes the form, so an early return from the constructor
        /// ends the program window once it is shown.
        /// </summary>
        private bool czy_close = false;        
        #endregion

        public Form_main(string wer, DataTable par)
        {
            prog_wer = wer;
            t_par = par;
            InitializeComponent();
            // Fill docking replaces the fixed sizes set in the designer, so the grid and the info
            // box follow the splitter panels.
            grid1.Dock = DockStyle.Fill;
            rtb_info.Dock = DockStyle.Fill;
            // - - -
            // tabele SMS-ow i blokad oraz siatka
            //   
            tab_init();
            // - - - 
            //  sprawdzenie plik licencyjnego
            //
            plk_par = "cv_sms.ssz";
            // The licence file is looked up relative to the working directory, as are blokady.xml
            // and lista_sms.xml.
            if (!File.Exists(plk_par))
            {
                string q;
                q = "";
                q = "Wgraj plik licencyjny do foldera, w którym zainstalowałeś ten program.\n\n";
                q += "Można go wygenerować samemu w module WIN_CMV w wersji PRO lub zamówić";
                MessageBox.Show(q, "Nie znalazłem pliku licencyjnego...");
                czy_close = true;
                return;
            }
            // - - - 
            // odczyt licencji            
            //
            string plk1 = "cv_sms.ssz";
            user = Moje_funkcje.czytaj_user(plk1); 
            // - - - 
            string ss = user[1] + " \n" + user[2] + " \n" + user[3] + " \n";            
            this.Text = ss;
            tb1.Text = ss;
            // - - - 
            glob_host = user[10];
            glob_fol = user[11];
            glob_usr = user[12];
            glob_pwd = user[13];
            // - - -             
            string si = ss + "\n\n";
            rtb_info.Text = si;
            // Five phone slots. Only columns 2 (id) and 3 (description) of each slot are read
            // below.
            string[,] tel = new string[5,4];
            tel[0,0] = user[14];
            tel[0,1] = user[15];
            tel[0,2] = user[16];
            tel[0,3] = user[17];
            tel[1,0] = user[18];
            tel[1,1] = user[19];
            tel[1,2] = user[20];
            tel[1,3] = user[21];
            tel[2,0] = user[22];
            tel[2,1] = user[23];
            tel[2,2] = user[24];
            tel[2,3] = user[25];
            tel[3,0] = user[26];
            tel[3,1] = user[27];
            tel[3,2] = user[28];
            tel[3,3] = user[29];
            tel[4,0] = user[30];
            tel[4,1] = user[31];
            tel[4,2] = user[32];
            tel[4,3] = user[33];
            // - - -
            // brak danych smtp?
            //
            if (t_par.Rows.Count > 0)
            {
                // The sender address configured for the gateway becomes its combo description.
                br_opis = t_par.Rows[0]["br_nadawca"].ToString();
            }
            // An empty sender address opens the settings dialog and then, as with a missing licence,
            // sets czy_close so that the Activated handler closes this form.
            if (br_opis.Length == 0)
            {
                Form fmdp3 = new set_par(t_par, user);
                fmdp3.ShowDialog();
                czy_close = true;
                return;
            }
            // - - -
            // zaladowanie telefonow / bramki SMS do listy i wyswietlenie
            // 
            string tel_imei, tel_opis;
            string tel_def = "";
            // - - - - - - - - -
            tb_telefon.Columns.Add("imei", typeof(String));
            tb_telefon.Columns.Add("opis", typeof(String));
            Telefon ap;
            // br_opis cannot be empty at this point, because that case returned above, so the
            // gateway is always the first combo row and the default selection.
            DataRow r_aw = tb_telefon.NewRow();
            if (br_opis.Length != 0)
            {
                r_aw["imei"] = br_name;
                r_aw["opis"] = br_opis;
                tb_telefon.Rows.Add(r_aw);
                tel_def = br_name;
                // - - - 
                ap = new Telefon();
                ap.numer = br_name;
                ap.opis = br_opis;
            }
            // Slots with an empty id are listed in the info text but left out of the combo.
            // Example: if only slots 1 and 3 have ids, the combo holds the gateway plus those two
            // rows.
            for (int i = 0; i < 5; i++)
            {                
                tel_imei = tel[i,2];
                tel_opis = tel[i,3];
                si += (i + 1).ToString() + ".\n" + tel_imei + "\n" + tel_opis + "\n";
                // - - - 
                ap = new Telefon();
                ap.numer = tel_imei;
                ap.opis = tel_opis;
                if (tel_imei.Length != 0)
                {
                    r_aw = tb_telefon.NewRow();
                    r_aw["imei"] = tel_imei;
                    r_aw["opis"] = tel_opis;
                    tb_telefon.Rows.Add(r_aw);
                    lista_tel.Add(ap);
                    // This only takes effect when no gateway row was added, because tel_def
                    // already holds br_name otherwise.
                    if (tel_def.Length == 0) tel_def = tel_imei;
                }
            }
            // - - - 
            rtb_info.Text = si;
            // - - - 
            // ustawienie domyslnego telefonu
            //
            cb_telefon.DataSource = tb_telefon;
            cb_telefon.ValueMember = "imei";
            cb_telefon.DisplayMember = "opis";
            cb_telefon.SelectedValue = tel_def;
            // - - - - - - 
            // ustawienie stopki SMS-a
            //
            test_stopka();
        }        
        #region  *** INICJALIZACJA TABEL I INNE ***
        /// <summary>
        /// Builds the SMS and block tables, loads saved blocks, binds t_sms to the grid and shows
        /// only selected columns with headers.
        /// </summary>
        public void tab_init()
        {            
            // - - - - - - 
            // tabela z SMS-ami
            //              
            l_sms = new DataSet("lista_sms");
            t_sms = l_sms.Tables.Add("SMS");
            t_sms.Columns.Add("sms_id", typeof(Int32));
            // Ids run 1, 2, 3, and so on. Rows.Clear elsewhere does not reset the counter.
            t_sms.Columns[0].AutoIncrement = true;
            t_sms.Columns[0].AutoIncrementSeed = 1;
            t_sms.Columns[0].AutoIncrementStep = 1;
            t_sms.Columns[0].Unique = true;            
            t_sms.Columns.Add("telefon", typeof(String));
            t_sms.Columns.Add("opis", typeof(String));
            t_sms.Columns.Add("tresc", typeof(String));
            t_sms.Columns.Add("stopka", typeof(String));
            t_sms.Columns.Add("term_waz", typeof(DateTime));
            // - - - - - 
            // tabela z nr blokowanymi
            //                                   
            t_blok = l_sms.Tables.Add("BLOKADY");
            t_blok.Columns.Add("blok_id", typeof(Int32));
            t_blok.Columns[0].AutoIncrement = true;
            t_blok.Columns[0].AutoIncrementSeed = 1;
            t_blok.Columns[0].AutoIncrementStep = 1;
            t_blok.Columns[0].Unique = true;            
            t_blok.Columns.Add("telefon", typeof(String));
            t_blok.Columns.Add("opis", typeof(String));
            // - - -
            string BLK = "blokady.xml";
            // Saved blocks are loaded once here. blok_num edits this same table object, so
            // bt_gen_Click sees changes without a reload.
            t_blok.Rows.Clear();
            if (File.Exists(BLK)) t_blok.ReadXml(BLK);
            // - - - Configure the DataGridView.
            //
            grid1.DataSource = t_sms;
            grid1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid1.AlternatingRowsDefaultCellStyle.BackColor = Color.WhiteSmoke;
            grid1.RowTemplate.Height = 18;
            grid1.AllowUserToAddRows = false;
            grid1.ReadOnly = true;
            grid1.RowHeadersVisible = false;
            grid1.AllowUserToResizeRows = false;
            // ukrycie wszystkich kolumn
            for (int i = 0; i < grid1.ColumnCount; i++)
            {
                grid1.Columns[i].Visible = false;
            }            
            // - - -
            grid1.Columns["sms_id"].DisplayIndex = 0;
            grid1.Columns["sms_id"].HeaderText = "ID";
            grid1.Columns["sms_id"].Width = 40;
            grid1.Columns["sms_id"].Visible = true;
            grid1.Columns["sms_id"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;            
            // - - -
            grid1.Columns["telefon"].DisplayIndex = 1;
            grid1.Columns["telefon"].HeaderText = "Telefon";
            grid1.Columns["telefon"].Width = 100;
            grid1.Columns["telefon"].Visible = true;
            grid1.Columns["telefon"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            // - - -
            grid1.Columns["opis"].DisplayIndex = 2;
            grid1.Columns["opis"].HeaderText = "Adresat";
            grid1.Columns["opis"].Width = 100;
            grid1.Columns["opis"].Visible = true;
            // - - -
            grid1.Columns["tresc"].DisplayIndex = 3;
            grid1.Columns["tresc"].HeaderText = "Treść SMS-a";
            grid1.Columns["tresc"].Width = 1200;
            grid1.Columns["tresc"].Visible = true;
            // - - -
            grid1.Columns["term_waz"].DisplayIndex = 4;
            grid1.Columns["term_waz"].HeaderText = "Nie wysyłaj po:";
            grid1.Columns["term_waz"].Width = 1200;
            grid1.Columns["term_waz"].Visible = true;
        }        
        #endregion
        // --------------------------------------------     
        #region *** PRZYCISK: GENERUJ ***
        //
        // ------ Ostateczna zgoda ------
        //
        private void bt_gen_Click(object sender, EventArgs e)
        {
            // Collapsing the info panel gives the grid the full width while the list is processed.
            spc1.Panel2Collapsed = true;
            // Holds the id of the chosen phone, or br_name when the mail gateway is selected.
            string telefon = cb_telefon.SelectedValue.ToString();            
            // - - - - - - - - - - - - - - - - - - 
            // odejmij zablokowane z listy SMS
            //
            DataRow dr;
            string nr;
            DataRow[] rows;
            bool ok;
            // After a removal the next row shifts into index i, so i-- makes the loop check it.
            // Example: with rows A (blocked) and B, A is removed at i=0, i becomes -1, then 0, and
            // B is checked.
            for (int i = 0; i < t_sms.Rows.Count; i++)
            {
                dr = t_sms.Rows[i];
                nr = dr["telefon"].ToString().Trim();
                // Single quotes are doubled so a number containing an apostrophe does not break
                // the Select filter expression.
                rows = t_blok.Select("telefon='" + nr.Replace("'", "''") + "'");
                ok = rows.Length != 0;
                if (ok)
                {
                    t_sms.Rows.Remove(dr);
                    i--;
                }
            }
            t_sms.AcceptChanges();
            grid1.Refresh();
            // - - - - - - - - - - - - 
            // wszystko odjete?
            //
            if (t_sms.Rows.Count == 0)
            {
                MessageBox.Show("Nie mogę wygenerować pustej listy...");
                return;
            }                        
            // - - - - - - - - - - - - 
            // uzupelnic stopki w wartosci (zamiast "")
            //
            string stop_nowa = tb1.Text.Trim() + " \n" + tb2.Text.Trim();
            for (int i = 0; i < t_sms.Rows.Count; i++)
            {
                t_sms.Rows[i]["stopka"] = stop_nowa;
            }
            // - - - - - - - -
            if (telefon != br_name)
            {
                // The local file and the remote file share one name built from the phone id, so
                // each phone has its own list on the server.
                string plk_fiz = telefon + "_lista_sms.xml";
                t_sms.WriteXml(plk_fiz);
                // - - -
                rtb_info.Text = "c z e k a j...";
                rtb_info.Refresh();
                // - - -
                ssz_ftp fs = new ssz_ftp();
                fs.ustaw_serwer(glob_host, glob_usr, glob_pwd, glob_fol);
                // - - - wykrycie, czy poprzednia lista wyslana czy nie?
                //
                string plk_FTP = telefon + "_lista_sms.xml";
                // If a list for this phone is still on the server, the user must confirm the
                // overwrite. Answering No returns, but the local XML has already been written.
                if (fs.FtpExists(plk_FTP))
                {
                    DialogResult dr_a = MessageBox.Show("Czy na pewno nadpisać listę wysłanych wcześniej SMS-ów?", "Nie wysłano jeszcze poprzednich SMS-ów!!!", MessageBoxButtons.YesNo);
                    if (dr_a != DialogResult.Yes) return;
                }
                // - - -
                if (fs.FtpUp(plk_fiz, plk_FTP) != 0)
                {
                    MessageBox.Show(fs.last_err, "Nie udało się wysłać listy na serwer FTP...");
                    return;
                }
                // - - -
                FileInfo TheFile = new FileInfo(plk_fiz);
                StreamReader sw = TheFile.OpenText();
                rtb_info.Text = plk_fiz + "\n\n" + sw.ReadToEnd();
                sw.Close();
                MessageBox.Show("Lista została wysłana...");
                return;
            }
            // - - -
            // bramka sms przez mail
            //
            for (int i = 0; i < t_sms.Rows.Count; i++)
            {
                DataRow r = t_sms.Rows[i];
                // - - - 
                one_mail w = new one_mail();
                w.subject = r["telefon"].ToString();
                w.body = r["tresc"].ToString();
                // The footer follows a non-empty text; an empty text is still refused in send_mail.
                if (w.body.Length != 0) w.body += " \n" + r["stopka"].ToString();
                // Showing the current number on the button, with Refresh, shows progress, because
                // the synchronous sends block the UI thread.
                bt_gen.Text = w.subject;
                bt_gen.Refresh();
                send_mail(w);
            }
            // - - - - - - - -
            bt_gen.Text = "Zakończono!";            
            bt_gen.Refresh();
            return;
        }
        // - - - - - - - - - - - - - - - - - - - - - - - - -
        // -  FUNKCJE WYSYLANIA SMS-A PRZEZ MAIL / BRAMKA
        // - - - - - - - - - - - - - - - - - - - - - - - - -
        private void send_mail(one_mail em)
        {
            // - - - - - - - - -
            string adres0 = t_par.Rows[0]["br_adresat0"].ToString();
            string adres1 = t_par.Rows[0]["br_adresat1"].ToString();
            string adres2 = t_par.Rows[0]["br_adresat2"].ToString();
            string adres3 = t_par.Rows[0]["br_adresat3"].ToString();
            // - - - 
            string nadawca = t_par.Rows[0]["br_nadawca"].ToString();
            string smtp = t_par.Rows[0]["br_smtp"].ToString();
            string pop = t_par.Rows[0]["br_pop"].ToString();
            string pass = t_par.Rows[0]["br_pass"].ToString();
            // The port columns are converted with Convert.ToInt32, so a non-numeric value throws
            // here before anything is sent.
            int s_port = Convert.ToInt32(t_par.Rows[0]["br_s_port"]);
            int p_port = Convert.ToInt32(t_par.Rows[0]["br_p_port"]);
            // SSL is on only when the column holds exactly TAK.
            bool en_ssl = t_par.Rows[0]["br_ssl"].ToString() == "TAK";
            string subject = em.subject;
            string body = em.body;
            // A row with an empty phone number or empty text is reported and skipped; bt_gen_Click
            // goes on with the next row.
            if (subject.Length == 0 || body.Length == 0)
            {
                MessageBox.Show("Niestety, maila bez tematu i treści wysłać nie mogę...", "Nic z tego...");
                return;
            }
            // - - - - - - - - -            
            // - - - - -
            SmtpClient client = new SmtpClient(smtp);
            client.Port = s_port;
            // Timeout is in milliseconds, so each send waits at most 100 seconds.
            client.Timeout = 100000;
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.EnableSsl = en_ssl;
            client.UseDefaultCredentials = false;
            client.Credentials = new System.Net.NetworkCredential(nadawca, pass); // UWAGA NA ZSZYWANKI W ADRESIE MAILA !!!
            // - - - - 
            MailMessage mail = new MailMessage();
            // The first recipient is added without a check; the other three are added only when
            // non-empty.
            mail.To.Add(adres0);
            if (adres1.Length != 0) mail.To.Add(adres1);
            if (adres2.Length != 0) mail.To.Add(adres2);
            if (adres3.Length != 0) mail.To.Add(adres3);
            mail.From = new MailAddress(nadawca);
            mail.Subject = subject;
            mail.Body = body;
            // - - - -  
            try
            {
                // - - - - - 
                // Send the mail message
                //
                client.Send(mail);
            }
            catch
            {
                MessageBox.Show("Nie udało się wysłać: " + em.subject + ", o treści: " + em.body);
            }
            // Both objects are disposed whether the send succeeded or failed.
            mail.Dispose();
            client.Dispose();
        }        
        #endregion
        // --------------------------------------------        
        //
        // ------ WYJSCIE / POCZATEK PRZYCISKI ------
        //
        #region *** ZAMKNIECIE / DEZAKTYWACJA FORMATKI ***
        private void bt_end_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void Form_main_Activated(object sender, EventArgs e)
        {
            // Closes the form when the constructor flagged a missing licence or a missing sender
            // address.
            if (czy_close) Close();
        }
        #endregion        
        #region *** PRZYCISKI: OPCJE, GENERUJ, WYKONY ***    
        /// <summary>
        /// Puts the description of the selected combo row, cut to its first 25 characters, on the
        /// generate button.
        /// </summary>
        private void cb_telefon_SelectedIndexChanged(object sender, EventArgs e)
        {            
            int i = cb_telefon.SelectedIndex;
            string s = tb_telefon.Rows[i]["opis"].ToString();
            bt_gen.Text = "generuj dla: " + (s.Length > 25 ? s.Substring(0,25) : s);
        }
        private void bt_man_Click(object sender, EventArgs e)
        {
            spc1.Panel2Collapsed = true;
            // The combined trimmed length of the two footer boxes is passed to the import dialog
            // together with the table.
            int stop_len = tb1.Text.Trim().Length + tb2.Text.Trim().Length;
            Form fmd2 = new imp_man(t_sms,  stop_len);
            fmd2.ShowDialog();
            // - - -
            string SMS = "lista_sms.xml";
            // Rows are cleared and the list reloaded from the file the dialog leaves behind; if
            // that file is missing, the list stays empty.
            t_sms.Rows.Clear();
            if (File.Exists(SMS)) t_sms.ReadXml(SMS);
            grid1.Refresh();
            // The group title shows the row count after the reload, for example "SMS-y do
            // przesłania (12)".
            gb1.Text = "SMS-y do przesłania (" + t_sms.Rows.Count.ToString() + ")";
        }
        private void bt_aut_Click(object sender, EventArgs e)
        {
            spc1.Panel2Collapsed = true;
            // - - -
            int stop_len = tb1.Text.Trim().Length + tb2.Text.Trim().Length;
            // Same flow as the manual import, but the dialog also receives the settings table.
            Form fmd3 = new imp_aut(t_sms,  stop_len, t_par);
            fmd3.ShowDialog();
            // - - -
            string SMS = "lista_sms.xml";
            t_sms.Rows.Clear();
            if (File.Exists(SMS)) t_sms.ReadXml(SMS);
            grid1.Refresh();
            gb1.Text = "SMS-y do przesłania (" + t_sms.Rows.Count.ToString() + ")";
            return;
        }
        private void bt_blok_Click(object sender, EventArgs e)
        {
            spc1.Panel2Collapsed = true;
            // The dialog edits t_blok in place, so nothing is reloaded afterwards.
            Form fmd4 = new blok_num(t_blok);
            fmd4.ShowDialog();
        }
        private void bt_opc_Click(object sender, EventArgs e)
        {
            Form fmd4 = new set_par(t_par, user);
            fmd4.ShowDialog();
            // The options dialog can change stopka1 and stopka2, so the footer is rebuilt after it
            // closes.
            test_stopka();
        }
        /// <summary>
        /// Builds the footer. stopka1 lists which of licence fields 1–3 to use; for example "13"
        /// gives user[1] + " " + user[3] + " ". If no digit matches, the three-line default is
        /// used, and stopka2 goes into the editable second box.
        /// </summary>
        private void test_stopka()
        {
            string s = user[1] + " \n" + user[2] + " \n" + user[3] + " \n";            
            this.Text = s;
            tb1.Text = s;
            // - - - - - - 
            if (t_par.Rows.Count != 0)
            {
                DataRow dr = t_par.Rows[0];
                // - - - 
                string ss = dr["stopka1"].ToString().Trim();
                string s1 = "";
                if (ss.Contains("1")) s1 += user[1] + " ";
                if (ss.Contains("2")) s1 += user[2] + " ";
                if (ss.Contains("3")) s1 += user[3] + " ";
                if (s1.Trim().Length == 0) s1 = s;
                tb1.Text = s1;
                tb2.Text = dr["stopka2"].ToString().Trim();
            }
        }
        #endregion
        // --------------------------------------------
        #region *** WYJSCIE AWARYJNE ***
        private void Form_main_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPreview is on, so the form sees Escape whichever control has focus.
            if (e.KeyChar == (char)Keys.Escape) Close();
        }
        #endregion        
    }
}
