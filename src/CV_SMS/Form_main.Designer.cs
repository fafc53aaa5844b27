namespace CV_SMS
{
    partial class Form_main
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button bt_end;
        private System.Windows.Forms.Button bt_gen;
        private System.Windows.Forms.RichTextBox rtb_info;
        private System.Windows.Forms.ComboBox cb_telefon;
        private System.Windows.Forms.SplitContainer spc1;
        private System.Windows.Forms.GroupBox gb1;
        private System.Windows.Forms.DataGridView grid1;
        private System.Windows.Forms.GroupBox gb2;
        private System.Windows.Forms.TextBox tb2;
        private System.Windows.Forms.TextBox tb1;
        private System.Windows.Forms.Button bt_man;
        private System.Windows.Forms.Button bt_aut;
        private System.Windows.Forms.Button bt_blok;
        private System.Windows.Forms.Button bt_opc;
        private System.Windows.Forms.Label label1;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.bt_end = new System.Windows.Forms.Button();
            this.bt_gen = new System.Windows.Forms.Button();
            this.rtb_info = new System.Windows.Forms.RichTextBox();
            this.cb_telefon = new System.Windows.Forms.ComboBox();
            this.spc1 = new System.Windows.Forms.SplitContainer();
            this.gb2 = new System.Windows.Forms.GroupBox();
            this.tb2 = new System.Windows.Forms.TextBox();
            this.tb1 = new System.Windows.Forms.TextBox();
            this.gb1 = new System.Windows.Forms.GroupBox();
            this.grid1 = new System.Windows.Forms.DataGridView();
            this.bt_man = new System.Windows.Forms.Button();
            this.bt_aut = new System.Windows.Forms.Button();
            this.bt_blok = new System.Windows.Forms.Button();
            this.bt_opc = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.spc1)).BeginInit();
            this.spc1.Panel1.SuspendLayout();
            this.spc1.Panel2.SuspendLayout();
            this.spc1.SuspendLayout();
            this.gb2.SuspendLayout();
            this.gb1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid1)).BeginInit();
            this.SuspendLayout();
            // 
            // bt_end
            // 
            this.bt_end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_end.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_end.Location = new System.Drawing.Point(647, 12);
            this.bt_end.Name = "bt_end";
            this.bt_end.Size = new System.Drawing.Size(75, 23);
            this.bt_end.TabIndex = 0;
            this.bt_end.Text = "Zamknij";
            this.bt_end.UseVisualStyleBackColor = true;
            this.bt_end.Click += new System.EventHandler(this.bt_end_Click);
            // 
            // bt_gen
            // 
            this.bt_gen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_gen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_gen.Location = new System.Drawing.Point(512, 477);
            this.bt_gen.Name = "bt_gen";
            this.bt_gen.Size = new System.Drawing.Size(210, 23);
            this.bt_gen.TabIndex = 1;
            this.bt_gen.Text = "Generuj";
            this.bt_gen.UseVisualStyleBackColor = true;
            this.bt_gen.Click += new System.EventHandler(this.bt_gen_Click);
            // 
            // rtb_info
            // 
            this.rtb_info.Location = new System.Drawing.Point(30, 67);
            this.rtb_info.Name = "rtb_info";
            this.rtb_info.Size = new System.Drawing.Size(138, 178);
            this.rtb_info.TabIndex = 2;
            this.rtb_info.Text = "";
            // 
            // cb_telefon
            // 
            this.cb_telefon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_telefon.FormattingEnabled = true;
            this.cb_telefon.Location = new System.Drawing.Point(134, 10);
            this.cb_telefon.Name = "cb_telefon";
            this.cb_telefon.Size = new System.Drawing.Size(121, 21);
            this.cb_telefon.TabIndex = 3;
            this.cb_telefon.SelectedIndexChanged += new System.EventHandler(this.cb_telefon_SelectedIndexChanged);
            // 
            // spc1
            // 
            this.spc1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spc1.Location = new System.Drawing.Point(12, 41);
            this.spc1.Name = "spc1";
            // 
            // spc1.Panel1
            // 
            this.spc1.Panel1.Controls.Add(this.gb2);
            this.spc1.Panel1.Controls.Add(this.gb1);
            // 
            // spc1.Panel2
            // 
            this.spc1.Panel2.Controls.Add(this.rtb_info);
            this.spc1.Size = new System.Drawing.Size(710, 430);
            this.spc1.SplitterDistance = 495;
            this.spc1.TabIndex = 4;
            // 
            // gb2
            // 
            this.gb2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb2.Controls.Add(this.tb2);
            this.gb2.Controls.Add(this.tb1);
            this.gb2.Location = new System.Drawing.Point(3, 351);
            this.gb2.Name = "gb2";
            this.gb2.Size = new System.Drawing.Size(489, 76);
            this.gb2.TabIndex = 1;
            this.gb2.TabStop = false;
            this.gb2.Text = "Stopka SMS-a";
            // 
            // tb2
            // 
            this.tb2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tb2.Location = new System.Drawing.Point(8, 45);
            this.tb2.Name = "tb2";
            this.tb2.Size = new System.Drawing.Size(475, 20);
            this.tb2.TabIndex = 1;
            // 
            // tb1
            // 
            this.tb1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tb1.Location = new System.Drawing.Point(8, 19);
            this.tb1.Name = "tb1";
            this.tb1.ReadOnly = true;
            this.tb1.Size = new System.Drawing.Size(475, 20);
            this.tb1.TabIndex = 0;
            // 
            // gb1
            // 
            this.gb1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb1.Controls.Add(this.grid1);
            this.gb1.Location = new System.Drawing.Point(11, 3);
            this.gb1.Name = "gb1";
            this.gb1.Size = new System.Drawing.Size(475, 342);
            this.gb1.TabIndex = 0;
            this.gb1.TabStop = false;
            this.gb1.Text = "SMS do przesłania";
            // 
            // grid1
            // 
            this.grid1.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.grid1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid1.Location = new System.Drawing.Point(43, 64);
            this.grid1.Name = "grid1";
            this.grid1.Size = new System.Drawing.Size(240, 150);
            this.grid1.TabIndex = 0;
            // 
            // bt_man
            // 
            this.bt_man.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bt_man.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_man.Location = new System.Drawing.Point(12, 477);
            this.bt_man.Name = "bt_man";
            this.bt_man.Size = new System.Drawing.Size(198, 23);
            this.bt_man.TabIndex = 5;
            this.bt_man.Text = "Przygotuj \'ręcznie\' SMS-y jednorazowe";
            this.bt_man.UseVisualStyleBackColor = true;
            this.bt_man.Click += new System.EventHandler(this.bt_man_Click);
            // 
            // bt_aut
            // 
            this.bt_aut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bt_aut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_aut.Location = new System.Drawing.Point(216, 477);
            this.bt_aut.Name = "bt_aut";
            this.bt_aut.Size = new System.Drawing.Size(218, 23);
            this.bt_aut.TabIndex = 6;
            this.bt_aut.Text = "Pobierz SMS-y planowe z systemu Obvavan";
            this.bt_aut.UseVisualStyleBackColor = true;
            this.bt_aut.Click += new System.EventHandler(this.bt_aut_Click);
            // 
            // bt_blok
            // 
            this.bt_blok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_blok.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_blok.Location = new System.Drawing.Point(512, 12);
            this.bt_blok.Name = "bt_blok";
            this.bt_blok.Size = new System.Drawing.Size(129, 23);
            this.bt_blok.TabIndex = 7;
            this.bt_blok.Text = "Blokowane numery";
            this.bt_blok.UseVisualStyleBackColor = true;
            this.bt_blok.Click += new System.EventHandler(this.bt_blok_Click);
            // 
            // bt_opc
            // 
            this.bt_opc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bt_opc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_opc.Location = new System.Drawing.Point(440, 477);
            this.bt_opc.Name = "bt_opc";
            this.bt_opc.Size = new System.Drawing.Size(51, 23);
            this.bt_opc.TabIndex = 8;
            this.bt_opc.Text = "Opcje";
            this.bt_opc.UseVisualStyleBackColor = true;
            this.bt_opc.Click += new System.EventHandler(this.bt_opc_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Telefon / Bramka SMS";
            // 
            // Form_main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(734, 512);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bt_opc);
            this.Controls.Add(this.bt_blok);
            this.Controls.Add(this.bt_aut);
            this.Controls.Add(this.bt_man);
            this.Controls.Add(this.spc1);
            this.Controls.Add(this.cb_telefon);
            this.Controls.Add(this.bt_gen);
            this.Controls.Add(this.bt_end);
            this.KeyPreview = true;
            this.Name = "Form_main";
            this.Text = "CV_SMS";
            this.Activated += new System.EventHandler(this.Form_main_Activated);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form_main_KeyPress);
            this.spc1.Panel1.ResumeLayout(false);
            this.spc1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spc1)).EndInit();
            this.spc1.ResumeLayout(false);
            this.gb2.ResumeLayout(false);
            this.gb2.PerformLayout();
            this.gb1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }     

        #endregion
    }
}
