// STAND-IN (zastępnik) dla System.Data.OleDb z dostawcą Visual FoxPro (VFPOLEDB.1), który istnieje
// tylko w Windows. Kompilowany do programu, gdy budowa nie jest pod Windows (csproj). Kontener
// .DBC wskazany przez "Data Source" jest tu plikiem bazy SQLite (schemat: stubs/vfp_tabele.sql),
// a pracę wykonuje Mono.Data.Sqlite. Literał daty FoxPro {^...} (jak w FoxPro tylko w ścisłej
// postaci rok-miesiąc-dzień; inna jest błędem przy wykonaniu) staje się tekstem 'yyyy-MM-dd', a gdy
// zawiera godzinę inną niż północ, 'yyyy-MM-dd HH:mm:ss'; w takiej postaci daty są zapisane
// w kolumnach DATE / DATETIME.
// Tylko składowe, których używa program.
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            string plik = Regex.Match(connectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            sqlite = new SqliteConnection("Data Source=" + plik.Trim().Replace('\\', '/'));
        }

        public ConnectionState State
        {
            get { return sqlite.State; }
        }

        public void Open()
        {
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Close();
        }

        public void Dispose()
        {
            sqlite.Dispose();
        }
    }

    public class OleDbCommand
    {
        internal SqliteCommand sqlite;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            sqlite = new SqliteCommand(cmdText, connection.sqlite);
            Parameters = new OleDbParameterCollection(sqlite);
        }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return Gotowe().ExecuteNonQuery();
        }

        // Literały dat zamieniane przy wykonaniu, jak błąd składni w FoxPro.
        internal SqliteCommand Gotowe()
        {
            sqlite.CommandText = daty_FoxPro(sqlite.CommandText);
            return sqlite;
        }

        // {^2026-12-14} -> '2026-12-14', {^2026-12-14 10:05:00} -> '2026-12-14 10:05:00'
        private static string daty_FoxPro(string sql)
        {
            return Regex.Replace(sql, @"\{\^([^}]*)\}", m =>
            {
                DateTime d = DateTime.ParseExact(m.Groups[1].Value, new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
                return "'" + d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            });
        }
    }

    public class OleDbParameterCollection
    {
        private SqliteCommand sqlite;

        internal OleDbParameterCollection(SqliteCommand cmd)
        {
            sqlite = cmd;
        }

        // Parametry OleDb (?) wiązane są według kolejności, nie nazwy: parametr bez nazwy.
        public void AddWithValue(string parameterName, object value)
        {
            SqliteParameter p = new SqliteParameter();
            p.Value = value;
            sqlite.Parameters.Add(p);
        }
    }

    public class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            return new SqliteDataAdapter(SelectCommand.Gotowe()).Fill(dataTable);
        }
    }
}
