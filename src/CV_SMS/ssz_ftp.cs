using System.IO;
using System.Windows;
using System.Net;
using System;
using System.Windows.Forms;

namespace CV_SMS
{
  public class ssz_ftp
  {
    public string scHost;
    public string scUser;
    public string scPwd;
    public string scFol;
    public void ustaw_serwer(string lcHost, string lcUser, string lcPwd, string fol)
    {
      scHost = lcHost;
      scUser = lcUser;
      scPwd = lcPwd;
      scFol = fol;
    }

    public string[] LocDir(string pth)
    {
      string lcFile;
      string[] lcDir;
      lcFile = pth; // maska plików ściąganych z FTP;
      // A bare mask without a directory yields an empty directory name, which GetFiles rejects.
      lcDir = Directory.GetFiles(Path.GetDirectoryName(lcFile), Path.GetFileName(lcFile));
      return lcDir;
      // podaj listę plików lokalnych: jak "c:\\aaa\\*.*" 
      // zwraca tablicę z nazwami plików
    }
    /// <summary>
    /// Returns the raw name listing, lines separated by CR/LF. On a WebException it shows a message
    /// box and returns an empty string.
    /// </summary>
    public string FtpDir()
    {
      string lcFile;
      string lcHost;
      string lcUser;
      string lcPwd;
      string lresp;
      lcFile = "";
      lcHost = "ftp://" + scHost + "/" + scFol;
      lcUser = scUser;
      lcPwd = scPwd;
      lresp = "";

      FtpWebRequest ftp1 = (FtpWebRequest)FtpWebRequest.Create(lcHost);
      // Passive mode lets the client open the data connection, which works through NAT and most
      // firewalls.
      ftp1.UsePassive = true;
      ftp1.Method = WebRequestMethods.Ftp.ListDirectory;
      ftp1.Credentials = new NetworkCredential(lcUser, lcPwd);
      try
      {
        FtpWebResponse responseDirectory = (FtpWebResponse)ftp1.GetResponse();
        Stream responseStream = responseDirectory.GetResponseStream();
        StreamReader reader = new StreamReader(responseStream);
        // to prawda że otrzymuję jedną tablicę z enterami, ale można ją pociąć po enterze (10) lub powrocie karetki (13)
        lresp = reader.ReadToEnd();
        reader.Close();
        responseDirectory.Close();
        lcFile = lresp;
      }
      catch (WebException we)
      {
        MessageBox.Show("Nie udało się bo:\r\r" + we.ToString());
      }

      return lcFile;
    } /// podaj listę plików na serwerze ftp: jak FILES\\ 
    /// zwraca tekst z nazwami plików

    public string last_err = "";

    public int FtpDel(string plk)
    {
      
      // usuwa plik z FTP  
      // plk: jak: "files\\cos.jpg"
      //      do nazwy pliku nalezy dolaczyc zdefiniowanana wczesniej sciezke
      // zwraca 0 gdy ok; -1 gdy bład
      string lcFTP;
      string lcUser;
      string lcPwd;

      FtpWebResponse response;

      lcFTP = "ftp://" + scHost + "/" + scFol + plk;
      lcUser = scUser;
      lcPwd = scPwd;

      FtpWebRequest ftp1 = (FtpWebRequest)FtpWebRequest.Create(lcFTP);
      ftp1.UsePassive = true;
      ftp1.Credentials = new NetworkCredential(lcUser, lcPwd);
      ftp1.Method = WebRequestMethods.Ftp.DeleteFile;

      // Get the FtpWebResponse object for the request from the FTP server
      try
      {
        response = (FtpWebResponse)ftp1.GetResponse();
        response.Close();
      }
      catch (WebException we)
      {
        this.last_err = we.ToString();
        return -1;
      }
      return 0;
    }
    /// <summary>
    /// Uses a SIZE request as the probe. Reply 550 (file unavailable) returns false without
    /// touching last_err. Any other failure also returns false but records the reason.
    /// </summary>
    public bool FtpExists(string plk)
    {
      // Returns true if the file with /fileName/ exists on the FTP server    
      // plk: jak: "files\\cos.jpg"
      //      do nazwy pliku nalezy dolaczyc zdefiniowanana wczesniej sciezke    
      //
      // A result is an error that will happen if the file doesn't exist, so
      // if FtpStatusCode.ActionNotTakenFileUnavailable = error
      // then file not exist:  return 'false' 
      string lcFTP;
      string lcUser;
      string lcPwd;

      FtpWebResponse response;

      lcFTP = "ftp://" + scHost + "/" + scFol + plk;
      lcUser = scUser;
      lcPwd = scPwd;

      FtpWebRequest ftp1 = (FtpWebRequest)FtpWebRequest.Create(lcFTP);
      ftp1.UsePassive = true;
      ftp1.Credentials = new NetworkCredential(lcUser, lcPwd);
      ftp1.Method = WebRequestMethods.Ftp.GetFileSize;

      // Get the FtpWebResponse object for the request
      try
      {
        response = (FtpWebResponse)ftp1.GetResponse();
        response.Close();
      }
      catch (WebException we)
      {
        FtpWebResponse rr;
        rr = ((FtpWebResponse)we.Response);
        if (rr != null && rr.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable) //Error occurred; this means the file was not uploaded
        {
          return false;
        }
        // any other failure (no answer, refused login): the file cannot be confirmed
        this.last_err = we.ToString();
        return false;
      }
      return true; //No error occurred; this means the file was uploaded
    }


    /// <summary>
    /// Returns the number of bytes copied, or 0 on a WebException. A successful transfer of an
    /// empty file returns 666 instead, so it is not read as a failure. Only host, folder and name
    /// are trimmed here.
    /// </summary>
    public int FtpDown(string splk, string tplk)
    {
      // Downloads a file from FTP to local system
      // splk to plik na FTP:  "cos.txt" (bez lciezki) stąd wezmę plik
      // tplk to jego miejsce na dysku "c:\\aaa\\cos.txt"

      FileStream outputStream = null;

      string lcFTP;
      string lcUser;
      string lcPwd;
      int jj = 0;
      lcFTP = "ftp://" + scHost.Trim() + "/" + scFol.Trim() + splk.Trim();
      lcUser = scUser;
      lcPwd = scPwd;

      FtpWebRequest ftp1 = (FtpWebRequest)FtpWebRequest.Create(lcFTP);
      ftp1.UsePassive = true;
      ftp1.Method = WebRequestMethods.Ftp.DownloadFile;
      ftp1.Credentials = new NetworkCredential(lcUser, lcPwd);

      try
      {
        // pladge request and create a response object
        FtpWebResponse response1 = (FtpWebResponse)ftp1.GetResponse();
        Stream respStream = response1.GetResponseStream();
        // An existing local file is overwritten. Local I/O errors are not caught and propagate to
        // the caller.
        outputStream = new FileStream(tplk, FileMode.Create);
        int bufferSize = 2048;
        byte[] buffer = new byte[bufferSize];

        int readCount = respStream.Read(buffer, 0, bufferSize);


        while (readCount > 0)
        {
          outputStream.Write(buffer, 0, readCount);
          jj = jj + readCount;
          readCount = respStream.Read(buffer, 0, bufferSize);
        }

        outputStream.Close();
        respStream.Close();
        response1.Close();
        // The local file always exists once created above, so this fires whenever zero bytes
        // arrived.
        if (jj == 0 && File.Exists(tplk)) return 666;
      }
      catch (WebException we)
      {
        if (outputStream != null) outputStream.Close();
        this.last_err = we.ToString();
        return 0;
      }
      return jj;
    }
    /// <summary>
    /// A missing local file throws from OpenRead before any connection is made. Only failure to
    /// open the upload stream returns -1, while write errors propagate.
    /// </summary>
    public int FtpUp(string splk, string tplk)
    {
      // Upload the file to the FTP (local to FTP)
      // splk - to plik lokalny:  "c:\\aaa\\test.txt"
      // tplk - to plik na FTP (lacznie ze sciezka):: "files\\test.txt"
      // zwraca 0 gdy ok; -1 gdy serwer nie przyjął połączenia (opis w last_err)

      string lcFTP;
      string lcUser;
      string lcPwd;

      lcFTP = "ftp://" + scHost + "/" + scFol + tplk;
      lcUser = scUser;
      lcPwd = scPwd;

      FtpWebRequest ftp1 = (FtpWebRequest)FtpWebRequest.Create(lcFTP);
      ftp1.UsePassive = true;
      ftp1.Credentials = new NetworkCredential(lcUser, lcPwd);
      ftp1.Method = WebRequestMethods.Ftp.UploadFile;

      FileInfo ftpFile = new FileInfo(splk);

      // otwarcie pliku
      FileStream originalFile = ftpFile.OpenRead();
      int bufferSize = 2048;
      byte[] buffer = new byte[bufferSize];
      // ladowanie pliku i strumien transferu
      Stream uploadStream;
      // Opening the request stream is what actually connects and logs in, so bad credentials or
      // host surface here.
      try { uploadStream = ftp1.GetRequestStream(); }
      catch (WebException we) { originalFile.Close(); this.last_err = we.ToString(); return -1; }
      // ladowanie strumienia

      // instrukcja zwraca ilość wczytanych bajtow
      int readCount = originalFile.Read(buffer, 0, bufferSize);
      // przesuwa bajty do strumienia aż licznik wczytanych = 0:
      while (readCount != 0)
      {
        uploadStream.Write(buffer, 0, readCount);
        readCount = originalFile.Read(buffer, 0, bufferSize);
      }

      uploadStream.Close();
      originalFile.Close();
      ftp1 = null;


      return 0;
    }
  }
}
