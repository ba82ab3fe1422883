// STAND-IN for the OLE DB provider (System.Data.OleDb) and the Jet / SQL Server database behind it.
// Mono does not implement System.Data.OleDb, so this file declares the OleDb types and members that the
// library calls and hands the work to SQLite through Mono.Data.Sqlite. It is compiled into the library
// itself, where its types take precedence over System.Data's (warning CS0436 is silenced).
// What the callers rely on, as the real provider gives it:
//  - "Provider=...;Data Source=<file>;..." opens that file, whatever the provider;
//  - '?' parameters bind in the order they were added, converted by their OleDbType;
//    DBNull.Value stores NULL, while a parameter whose Value is null is not bound and the command fails
//    (a Date takes a DateTime or a date string in the current culture; numbers given as strings become numbers);
//  - dates are stored as yyyy-MM-dd (with the time only when there is one) and read back as DateTime;
//    date literals in the SQL text, 'M/d/yyyy' or Access's #M/d/yyyy#, become that form, so they compare as dates;
//  - '+' next to a string literal concatenates, as in T-SQL and Access;
//  - a reader holds its rows, finds columns by name whatever their case, and HasRows uses up no row.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Date,
        Double,
        Integer,
        LongVarChar,
        Numeric,
        VarChar
    }

    public sealed class OleDbConnection
    {
        private string _connectionString;
        internal SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            _connectionString = connectionString ?? "";
        }

        // the file named by Data Source, whatever the provider
        internal static string DataSource(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int i = part.IndexOf('=');
                if (i > 0 && part.Substring(0, i).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(i + 1).Trim().Trim('"');
                }
            }
            throw new ArgumentException("The connection string names no Data Source: " + connectionString);
        }

        /// <summary>
        /// A second Open on an open connection returns quietly here, while the real OleDbConnection
        /// throws InvalidOperationException.
        /// </summary>
        public void Open()
        {
            if (Sqlite != null) { return; }
            SqliteConnection c = new SqliteConnection("Data Source=" + DataSource(_connectionString) + ";Version=3;Default Timeout=30");
            c.Open();
            Sqlite = c;
        }

        public void Close()
        {
            if (Sqlite == null) { return; }
            Sqlite.Close();
            Sqlite.Dispose();
            Sqlite = null;
        }
    }

    public sealed class OleDbParameter
    {
        public string ParameterName;
        public OleDbType OleDbType;
        public object Value;

        // the value as the database stores it
        internal object Stored()
        {
            if (Value == null) { throw new InvalidOperationException("Parameter " + ParameterName + " has no default value."); }
            if (Value is DBNull) { return DBNull.Value; }
            string s = Value as string;
            switch (OleDbType)
            {
                case OleDbType.Date:
                    if (s != null && s.Trim().Length == 0) { return DBNull.Value; }
                    DateTime d = s != null ? DateTime.Parse(s, CultureInfo.CurrentCulture) : Convert.ToDateTime(Value);
                    return OleDbCommand.StoredDate(d);
                case OleDbType.Integer:
                    return Convert.ToInt64(s != null ? double.Parse(s, CultureInfo.CurrentCulture) : Value);
                case OleDbType.Double:
                case OleDbType.Numeric:
                    return s != null ? double.Parse(s, CultureInfo.CurrentCulture) : Convert.ToDouble(Value);
                default:
                    return Value is string ? Value : Convert.ToString(Value, CultureInfo.CurrentCulture);
            }
        }
    }

    public sealed class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter Add(string name, OleDbType type)
        {
            OleDbParameter p = new OleDbParameter();
            p.ParameterName = name;
            p.OleDbType = type;
            Items.Add(p);
            return p;
        }
    }

    public sealed class OleDbCommand
    {
        private static readonly Regex DateLiteral = new Regex(
            @"^\d{1,2}/\d{1,2}/\d{4}( \d{1,2}:\d{2}(:\d{2})?( ?[AaPp][Mm])?)?$");

        public string CommandText;
        public OleDbConnection Connection;
        /// <summary>
        /// CommandTimeout is never read in this stub, while the real command gives up after that
        /// many seconds. Waits here come only from the connection's busy timeout of 30 seconds.
        /// </summary>
        public int CommandTimeout;
        private readonly OleDbParameterCollection _parameters = new OleDbParameterCollection();

        public OleDbCommand()
        {
        }

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public OleDbParameterCollection Parameters
        {
            get { return _parameters; }
        }

        internal static string StoredDate(DateTime d)
        {
            return d.TimeOfDay == TimeSpan.Zero
                ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                : d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static string DateOrText(string literal)
        {
            DateTime d;
            if (DateLiteral.IsMatch(literal) && DateTime.TryParse(literal, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
            {
                return StoredDate(d);
            }
            return literal;
        }

        // The dialect of Jet and SQL Server that the library writes, in SQLite's terms.
        internal static string Translate(string sql)
        {
            // the pieces of the text: string literals stay whole, the rest is split where it matters
            List<string> tokens = new List<string>();
            StringBuilder cur = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    Flush(tokens, cur);
                    int j = i + 1;
                    StringBuilder lit = new StringBuilder();
                    while (j < sql.Length)
                    {
                        if (sql[j] == '\'')
                        {
                            if (j + 1 < sql.Length && sql[j + 1] == '\'') { lit.Append("''"); j += 2; continue; }
                            break;
                        }
                        lit.Append(sql[j]);
                        j++;
                    }
                    tokens.Add("'" + DateOrText(lit.ToString()) + "'");
                    i = j + 1;
                }
                else if (c == '#')
                {
                    int j = sql.IndexOf('#', i + 1);
                    string inner = j > i ? sql.Substring(i + 1, j - i - 1) : "";
                    if (j > i && DateLiteral.IsMatch(inner.Trim()))
                    {
                        Flush(tokens, cur);
                        tokens.Add("'" + DateOrText(inner.Trim()) + "'");
                        i = j + 1;
                    }
                    else { cur.Append(c); i++; }
                }
                else if (c == '+')
                {
                    Flush(tokens, cur);
                    tokens.Add("+");
                    i++;
                }
                else { cur.Append(c); i++; }
            }
            Flush(tokens, cur);

            StringBuilder ret = new StringBuilder();
            for (int t = 0; t < tokens.Count; t++)
            {
                if (tokens[t] == "+" && (IsLiteral(tokens, t, -1) || IsLiteral(tokens, t, 1)))
                {
                    ret.Append("||");
                }
                else { ret.Append(tokens[t]); }
            }
            return ret.ToString();
        }

        // ends the piece of plain text gathered so far
        private static void Flush(List<string> tokens, StringBuilder cur)
        {
            if (cur.Length > 0) { tokens.Add(cur.ToString()); cur.Length = 0; }
        }

        // the next piece of text from t in direction step, blanks passed over, is a string literal
        private static bool IsLiteral(List<string> tokens, int t, int step)
        {
            for (t += step; t >= 0 && t < tokens.Count; t += step)
            {
                if (tokens[t].Trim().Length > 0) { return tokens[t].StartsWith("'"); }
            }
            return false;
        }

        private SqliteCommand Prepare()
        {
            if (Connection == null || Connection.Sqlite == null)
            {
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            }
            SqliteCommand cmd = Connection.Sqlite.CreateCommand();
            cmd.CommandText = Translate(CommandText);
            foreach (OleDbParameter p in _parameters.Items)
            {
                SqliteParameter sp = cmd.CreateParameter();
                sp.Value = p.Stored();
                cmd.Parameters.Add(sp);
            }
            return cmd;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Prepare())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            using (SqliteCommand cmd = Prepare())
            using (SqliteDataReader r = cmd.ExecuteReader())
            {
                OleDbDataReader ret = new OleDbDataReader(r);
                if ((behavior & CommandBehavior.CloseConnection) != 0) { ret.CloseWith = Connection; }
                return ret;
            }
        }
    }

    // Holds the rows that the query returned, so that no lock stays on the database file.
    public sealed class OleDbDataReader
    {
        private readonly string[] _names;
        internal readonly List<object[]> Rows = new List<object[]>();
        private int _current = -1;
        private bool _closed;
        internal OleDbConnection CloseWith;

        internal OleDbDataReader(SqliteDataReader r)
        {
            _names = new string[r.FieldCount];
            for (int i = 0; i < _names.Length; i++) { _names[i] = r.GetName(i); }
            while (r.Read())
            {
                object[] row = new object[_names.Length];
                for (int i = 0; i < row.Length; i++) { row[i] = Value(r, i); }
                Rows.Add(row);
            }
        }

        private static readonly Regex StoredDateText = new Regex(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}:\d{2})?$");

        // a date column, or a date that a query computed, is given as a DateTime, as Jet gives it
        private static object Value(SqliteDataReader r, int i)
        {
            if (r.IsDBNull(i)) { return DBNull.Value; }
            object v = r.GetValue(i);
            string s = v as string;
            if (s != null && StoredDateText.IsMatch(s))
            {
                return DateTime.Parse(s, CultureInfo.InvariantCulture);
            }
            return v;
        }

        public bool HasRows
        {
            get { return Rows.Count > 0; }
        }

        public int FieldCount
        {
            get { return _names.Length; }
        }

        public bool Read()
        {
            if (_closed) { throw new InvalidOperationException("Invalid attempt to Read when reader is closed."); }
            if (_current < Rows.Count) { _current++; }
            return _current < Rows.Count;
        }

        public string GetName(int i)
        {
            return _names[i];
        }

        public int GetOrdinal(string name)
        {
            for (int i = 0; i < _names.Length; i++)
            {
                if (string.Equals(_names[i], name, StringComparison.OrdinalIgnoreCase)) { return i; }
            }
            throw new IndexOutOfRangeException(name);
        }

        public object this[int i]
        {
            get
            {
                if (_current < 0 || _current >= Rows.Count) { throw new InvalidOperationException("No data exists for the row/column."); }
                return Rows[_current][i];
            }
        }

        public object this[string name]
        {
            get { return this[GetOrdinal(name)]; }
        }

        public void Close()
        {
            _closed = true;
            if (CloseWith != null) { CloseWith.Close(); CloseWith = null; }
        }
    }

    public sealed class OleDbDataAdapter
    {
        private readonly string _sql;
        private readonly string _connectionString;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            _sql = selectCommandText;
            _connectionString = selectConnectionString;
        }

        public int Fill(DataTable dataTable)
        {
            OleDbConnection conn = new OleDbConnection(_connectionString);
            conn.Open();
            try
            {
                OleDbDataReader r = new OleDbCommand(_sql, conn).ExecuteReader(CommandBehavior.Default);
                for (int i = 0; i < r.FieldCount; i++)
                {
                    if (dataTable.Columns.Contains(r.GetName(i))) { continue; }
                    Type t = typeof(string);
                    foreach (object[] row in r.Rows)
                    {
                        if (!(row[i] is DBNull)) { t = row[i].GetType(); break; }
                    }
                    dataTable.Columns.Add(r.GetName(i), t);
                }
                int n = 0;
                while (r.Read())
                {
                    DataRow row = dataTable.NewRow();
                    for (int i = 0; i < r.FieldCount; i++) { row[r.GetName(i)] = r[i]; }
                    dataTable.Rows.Add(row);
                    n++;
                }
                r.Close();
                return n;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
