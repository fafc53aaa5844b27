/*
 * Writes timestamped trace lines to a text file, and loads a fixed set of user and server settings
 * from an encoded file. zap_linia joins the folder and file name, then either creates the file or
 * appends to it. With tp_open -1 it also prints the file to the console. czytaj_user starts from a
 * built-in array of defaults and, when the file is long enough, overwrites them with fixed-width
 * fields cut from text decoded by deszyfr_c.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace CV_CALL
{
    class Moje_funkcje
    {
      /// <summary>
      /// tp_open 1 always starts a fresh file, and -1 also prints the file after writing. Any other
      /// value appends when the file already exists.
      /// </summary>
      public static void zap_linia(string pth, string plt, string tx, int tp_open)
      {
        string lcPlik;
        string scr = "\r\n";

        // Braces in the message are stored as angle brackets.
        tx = tx.Replace("{", "<").Replace("}", ">");

        lcPlik = pth + "\\" + plt;
        // jeśli nie istnieje lub tp_open = 1 to zakładam nowy plik
        if (File.Exists(lcPlik) == false || tp_open == 1)
        {
          using (FileStream fs = File.Create(lcPlik))
          {
            // Each entry is prefixed with the current local time in the culture's default format.
            tx = (DateTime.Now).ToString() + " - " + tx + scr;
            Byte[] info = new UTF8Encoding(true).GetBytes(tx);
            fs.Write(info, 0, info.Length);
            fs.Close();
          }
        }
        else
        {
          // The leading "\n" follows the previous entry's "\r\n", so appended entries are
          // separated by a blank line.
          tx = ("\n" + (DateTime.Now).ToString() + " - " + tx + scr);
          StreamWriter wy_plik = File.AppendText(lcPlik);
          wy_plik.Write(tx,0,tx.Length);
          wy_plik.Close();
        }
        if (File.Exists(lcPlik) == true && tp_open == -1)
        {
          Console.WriteLine("Zawartość TRACE_INFO:");
          StreamReader wczytaj_plik = File.OpenText(lcPlik);
          string rd = "";
          while ((rd = wczytaj_plik.ReadLine()) != null)
            Console.WriteLine(rd);
          wczytaj_plik.Close();
        }
        else
        {
          if (tp_open == -1)
            Console.WriteLine("Niestety nie było pliku: " + pth + " który możnaby odczytać");
        }
      }

      /// <summary>
      /// Always returns the 39-element array. If the file is missing or shorter than 7000
      /// characters, the defaults come back unchanged.
      /// </summary>
      public static string[] czytaj_user(string plk)
    {
      // Defaults occupy indexes 0 to 38, the same slots the parsing below overwrites.
      string[] lcdane = new string[] {"0",
      "Kołchoz 'Pobieda'","12345 Stalingrad","ul.Lenina 21","'Baba Jaga' Sp.z o.o.",
      "Sp.k.","01-234 Ciemny Las", "ul.Piernikowa 12","123-45-67-890","2012-08-12", "default-server.example", "main_fol/files/",// 12 - do tego miejsca
      "stirlitz","szpion","CCKK","HOOD12", // 16
      "Czerwony","Kapturek","GGBB","GUNS12",// 20 
      "Gąska","Balbinka","LLWW","FOX",      // 24       
      "Lis","Witalis","KKKK","KKKK",         // 28
      "Kotek","Kraczek","AAMM","ALA",        // 32
      "Ala","Makota", "default-server.example", "kloss","stirlitz","szpion","www.default-site.example"}; // 39

      if (File.Exists(plk))
      {
        StreamReader sr_wej = File.OpenText(plk);
        {
          string lcData;
          lcData = sr_wej.ReadToEnd();
          int lenZ;

          lenZ = lcData.Length;
          if (lenZ < 7000)
          {
            MessageBox.Show("Plik licencyjny: " + plk + " " +
              "jest zbyt krótki, pewnie się źle zapisał...", "Nic z tego...");
            return lcdane;
          }
          lcData.Substring(0, 4);


          string strx = "";
          int icr = 0;
          // Bytes from the system default encoding are reinterpreted as Windows-1250 text.
          Encoding sourceEncoding = Encoding.Default;
          byte[] strByteArr = sourceEncoding.GetBytes(lcData);
          string NewStr = Encoding.GetEncoding("Windows-1250").GetString(strByteArr);
          // The first 4 characters are kept as they are. The next 7584 characters are decoded as
          // 1896 four-digit groups, giving decoded text at positions 4 to 1899. Then lenZ-7600
          // characters from offset 7588 are appended; for example, a file of 8000 characters adds
          // 400 characters.
          strx = NewStr.Substring(0, 4) + deszyfr_c(NewStr.Substring(4, 7584), 1896) + NewStr.Substring(7588, lenZ - 7600);
          
          icr = 0;
          // icr sums a value per character over the decoded range only.
          for (int i = 4; i < 1900; i++)
          {
            char a1 = Convert.ToChar(strx.Substring(i, 1));
            int sr2 = 0;
            switch (a1) // analizuję tylko polskie litery
            {
              case 'Ź': sr2 = 143; break;
              case 'Ł': sr2 = 163; break;
              case 'Ą': sr2 = 165; break;
              case 'Ś': sr2 = 140; break;
              case 'Ć': sr2 = 198; break;
              case 'Ó': sr2 = 211; break;
              case 'Ż': sr2 = 175; break;
              case 'Ń': sr2 = 209; break;
              case 'Ę': sr2 = 202; break;
              case 'ź': sr2 = 159; break;
              case 'ł': sr2 = 179; break;
              case 'ą': sr2 = 185; break;
              case 'ś': sr2 = 156; break;
              case 'ć': sr2 = 230; break;
              case 'ó': sr2 = 243; break;
              case 'ż': sr2 = 191; break;
              case 'ń': sr2 = 241; break;
              case 'ę': sr2 = 234; break;
              // Characters that do not fit in a byte make Convert.ToByte throw, so they count as
              // 0.
              default:
                byte sr = 0;
                try
                {
                  sr = Convert.ToByte(a1);
                }
                catch { };
                sr2 = Convert.ToInt16(sr);
                    break;
            }
            icr = icr + sr2;
          }

          // All offsets below are fixed positions in the decoded text.
          lcdane[0] = strx.Substring(4, 6);   // numer seryjny programu
          lcdane[1] = strx.Substring(10, 100).Trim(); // dealer info
          lcdane[2] = strx.Substring(110, 100).Trim(); // firma
          lcdane[3] = strx.Substring(210, 100).Trim(); // ulica
          lcdane[4] = strx.Substring(310, 100).Trim(); // firma ext.
          lcdane[5] = strx.Substring(410, 100).Trim(); // sp.z o.o....
          lcdane[6] = strx.Substring(510, 100).Trim(); // kod poczt
          lcdane[7] = strx.Substring(610, 100).Trim(); // ulica
          lcdane[8] = strx.Substring(710, 20).Trim(); // NIP
          lcdane[9] = strx.Substring(730, 20).Trim(); // Data1
          lcdane[10] = strx.Substring(750, 100).Trim(); // serwer
          lcdane[11] = strx.Substring(850, 100).Trim(); // folder na serwerze
          lcdane[12] = strx.Substring(950, 100).Trim(); // login do serwera
          lcdane[13] = strx.Substring(1050, 100).Trim(); // pwd do serwera

          // tablica z punktami poboru
          string lca = strx.Substring(1200, 300);
          // Because jj starts at 13 and is pre-incremented, the five 60-character records fill
          // indexes 14 to 33, four per record.
          int jj = 13;
          for (int i = 0; i < 5; i++)
          {
            string lcd = lca.Substring(i * 60, 60);
            lcdane[++jj] = lcd.Substring(50, 4); // NrPpt
            lcdane[++jj] = lcd.Substring(54, 6); // Rodzaj_taryfy
            lcdane[++jj] = lcd.Substring(0, 20).Trim();  // miejsce
            lcdane[++jj] = lcd.Substring(20, 30).Trim(); // służy jako hasło do określonej taryfy
          }
          lcdane[34] = strx.Substring(1500, 100).Trim();
          lcdane[35] = strx.Substring(1600, 100).Trim();
          lcdane[36] = strx.Substring(1700, 100).Trim();
          lcdane[37] = strx.Substring(1800, 100).Trim();
          // Index 38 takes everything from offset 1950 on, which includes the appended tail.
          lcdane[38] = strx.Substring(1950, strx.Length - 1950).Trim();
        }
      }
      return lcdane;
    }
    /// <summary>
    /// Group i (zero-based) is parsed as a number n and becomes the character 9999 - n - (i+1). For
    /// example, "9898" at i=0 gives 100, 'd'. tx must hold at least dl*4 characters, and a
    /// non-numeric group makes Convert.ToInt16 throw.
    /// </summary>
    public static string deszyfr_c(string tx, int dl)
    {
      string ty = "";
      string tx2 = "";
      int a    = 0;
      char aa  = ' ';
      for (int i = 0; i < dl; i++)
      {
        tx2 = tx.Substring(i * 4, 4);
        a   = 9999 - Convert.ToInt16(tx2) - (i + 1);
        aa  = (char)a;
        ty = ty + aa.ToString();
      }
      return ty;
    }
  }
}
