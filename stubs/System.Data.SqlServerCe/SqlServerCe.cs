// Stand-in for System.Data.SqlServerCe (SQL Server Compact, native and Windows-only): the
// classes and members that 012 FenraLor calls, handing on to Mono.Data.Sqlite (SQLite) from
// Mono's GAC. The cache file is an SQLite file. The given SQL Server Compact SQL is run as it
// is written; the differences of dialect are dealt with here: "SELECT TOP (@n) ..." becomes
// "SELECT ... LIMIT @n", and "INT IDENTITY" columns become SQLite's INTEGER PRIMARY KEY
// AUTOINCREMENT. Debian's SQLite cannot encrypt, so the Password of the connection string is not
// handed on: CreateDatabase keeps its hash in the file (table __SqlCePassword) and Open refuses
// another password. SQLite errors come back as SqlCeException with SQL Server Compact's native
// error numbers for a duplicate key (25016), a missing file (25046) and a wrong password (25028).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message, int nativeError, Exception inner)
            : base(message, inner) { NativeError = nativeError; HResult = unchecked((int)0x80004005); Source = "SQL Server Compact ADO.NET Data Provider"; }

        public int NativeError { get; private set; }

        internal static Exception From(Exception e)
        {
            SqliteException se = e as SqliteException;
            if (se == null) return e;
            // Any SQLite constraint failure, such as NOT NULL, gets 25016, where SQL Server
            // Compact gives each kind its own number; other codes become 25000 plus the SQLite
            // code, so busy (5) gives 25005.
            int native = se.ErrorCode == SQLiteErrorCode.Constraint ? 25016
                : se.ErrorCode == SQLiteErrorCode.CantOpen ? 25046 : 25000 + (int)se.ErrorCode;
            return new SqlCeException(se.Message, native, se);
        }
    }

    /// <summary>Creates the database file that a connection string names.</summary>
    public class SqlCeEngine
    {
        private readonly string _conn;
        public SqlCeEngine(string connectionString) { _conn = connectionString; }

        public void CreateDatabase()
        {
            string path = SqlCeConnection.PathOf(_conn);
            if (File.Exists(path))
                throw new SqlCeException("The database file already exists. [ " + path + " ]", 25114, null);
            SqliteConnection.CreateFile(path);
            using (SqlCeConnection c = new SqlCeConnection(_conn))
            {
                c.Inner.Open();
                using (SqliteCommand cmd = c.Inner.CreateCommand())
                {
                    cmd.CommandText = "CREATE TABLE __SqlCePassword (Hash TEXT); INSERT INTO __SqlCePassword VALUES (@h);";
                    cmd.Parameters.Add(new SqliteParameter("@h", SqlCeConnection.Hash(_conn)));
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }

    public class SqlCeConnection : DbConnection
    {
        private string _connStr;
        internal SqliteConnection Inner;

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        /// <summary>
        /// The path is used as written: a |DataDirectory| macro is not expanded as SQL Server
        /// Compact does.
        /// </summary>
        internal static string PathOf(string connStr)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connStr;
            foreach (string k in new[] { "Data Source", "DataSource" })
                if (b.ContainsKey(k)) return Convert.ToString(b[k]);
            return "";
        }

        internal static string Hash(string connStr)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connStr;
            string pass = b.ContainsKey("Password") ? Convert.ToString(b["Password"]) : "";
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pass)));
        }

        public override string ConnectionString
        {
            get { return _connStr; }
            set { _connStr = value; Inner = new SqliteConnection("Data Source=" + PathOf(value) + ";Version=3;FailIfMissing=True"); }
        }
        public override string Database { get { return ""; } }
        public override string DataSource { get { return PathOf(_connStr); } }
        public override string ServerVersion { get { return "3.5"; } }
        public override ConnectionState State { get { return Inner.State; } }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        public override void Close() { Inner.Close(); }

        public override void Open()
        {
            if (!File.Exists(DataSource))
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + DataSource + " ]", 25046, null);
            try { Inner.Open(); }
            catch (Exception e) { throw SqlCeException.From(e); }
            object stored;
            using (SqliteCommand cmd = Inner.CreateCommand())
            {
                cmd.CommandText = "SELECT Hash FROM __SqlCePassword;";
                try { stored = cmd.ExecuteScalar(); }
                catch (Exception e) { Inner.Close(); throw SqlCeException.From(e); }
            }
            if (!Hash(_connStr).Equals(stored))
            {
                Inner.Close();
                throw new SqlCeException("The specified password does not match the database password. [ Data Source = " + DataSource + " ]", 25028, null);
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }
        public new SqlCeCommand CreateCommand() { return new SqlCeCommand(null, this); }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }
        protected override void Dispose(bool disposing) { if (disposing) Inner.Dispose(); base.Dispose(disposing); }
    }

    public class SqlCeParameter : DbParameter
    {
        public SqlCeParameter() { }
        public SqlCeParameter(string name, object value) { ParameterName = name; Value = value; }

        /// <summary>
        /// Setting Value does not infer DbType as SQL Server Compact's parameter does, so it stays
        /// AnsiString, the enum's zero value, until set; there is no SqlDbType property.
        /// </summary>
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.Object; }
    }

    public class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

        public SqlCeParameter AddWithValue(string parameterName, object value) { return Add(new SqlCeParameter(parameterName, value)); }
        public SqlCeParameter Add(string parameterName, object value) { return AddWithValue(parameterName, value); }
        /// <summary>
        /// The type argument is ignored; SQL Server Compact sets the parameter's SqlDbType from it.
        /// </summary>
        public SqlCeParameter Add(string parameterName, SqlDbType type, int size, string sourceColumn)
        {
            SqlCeParameter p = new SqlCeParameter(parameterName, null);
            p.Size = size;
            p.SourceColumn = sourceColumn;
            return Add(p);
        }
        public SqlCeParameter Add(SqlCeParameter p) { _items.Add(p); return p; }

        public override int Add(object value) { _items.Add((SqlCeParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { _items.Clear(); }
        public override bool Contains(object value) { return _items.Contains((SqlCeParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public override int Count { get { return _items.Count; } }
        public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public override int IndexOf(object value) { return _items.IndexOf((SqlCeParameter)value); }
        public override int IndexOf(string parameterName) { return _items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { _items.Insert(index, (SqlCeParameter)value); }
        public override void Remove(object value) { _items.Remove((SqlCeParameter)value); }
        public override void RemoveAt(int index) { _items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { _items.RemoveAt(IndexOf(parameterName)); }
        public override object SyncRoot { get { return _items; } }
        protected override DbParameter GetParameter(int index) { return _items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return _items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { _items[index] = (SqlCeParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { _items[IndexOf(parameterName)] = (SqlCeParameter)value; }
    }

    public class SqlCeCommand : DbCommand
    {
        private static readonly Regex TopN = new Regex(@"^\s*SELECT\s+TOP\s*\(\s*(@\w+)\s*\)(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// IDENTITY is rewritten only when PRIMARY KEY follows, and its seed and step are dropped:
        /// IDENTITY(100,5) numbers rows 1, 2, 3 in SQLite.
        /// </summary>
        private static readonly Regex Identity = new Regex(@"\bINT(EGER)?\s+IDENTITY(\s*\(\s*\d+\s*,\s*\d+\s*\))?(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        private readonly SqlCeParameterCollection _params = new SqlCeParameterCollection();
        private SqlCeConnection _conn;

        public SqlCeCommand() { }
        public SqlCeCommand(string commandText, SqlCeConnection connection) { CommandText = commandText; _conn = connection; }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        /// <summary>
        /// CommandType is never read, so TableDirect runs the table name as SQL text, where SQL
        /// Server Compact opens the table directly.
        /// </summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlCeParameterCollection Parameters { get { return _params; } }
        public new SqlCeConnection Connection { get { return _conn; } set { _conn = value; } }
        protected override DbConnection DbConnection { get { return _conn; } set { _conn = (SqlCeConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return _params; } }
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new SqlCeParameter(); }

        /// <summary>The given SQL in SQLite's dialect (see the top of the file).</summary>
        internal static string ToSqlite(string sql)
        {
            Match m = TopN.Match(sql);
            if (m.Success)
                sql = "SELECT" + m.Groups[2].Value + " LIMIT " + m.Groups[1].Value + ";";
            return Identity.Replace(sql, "INTEGER PRIMARY KEY AUTOINCREMENT");
        }

        private SqliteCommand Inner()
        {
            SqliteCommand cmd = _conn.Inner.CreateCommand();
            cmd.CommandText = ToSqlite(CommandText);
            foreach (SqlCeParameter p in _params)
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
            return cmd;
        }

        public override int ExecuteNonQuery()
        {
            try { using (SqliteCommand cmd = Inner()) return cmd.ExecuteNonQuery(); }
            catch (Exception e) { throw SqlCeException.From(e); }
        }

        public override object ExecuteScalar()
        {
            try { using (SqliteCommand cmd = Inner()) return cmd.ExecuteScalar(); }
            catch (Exception e) { throw SqlCeException.From(e); }
        }

        public new SqlCeDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            try { return new SqlCeDataReader(Inner().ExecuteReader(behavior)); }
            catch (Exception e) { throw SqlCeException.From(e); }
        }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }
    }

    /// <summary>
    /// SQLite gives 64-bit integers for INTEGER columns; SQL Server Compact gives an int column
    /// as Int32, which is what the callers unbox.
    /// </summary>
    public class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader _r;
        internal SqlCeDataReader(SqliteDataReader r) { _r = r; }

        private bool IsInt(int i)
        {
            string t = _r.GetDataTypeName(i) ?? "";
            return t.StartsWith("INT", StringComparison.OrdinalIgnoreCase);
        }

        public override object GetValue(int i)
        {
            object v = _r.GetValue(i);
            return (v is long && IsInt(i)) ? (object)Convert.ToInt32(v) : v;
        }
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
        public override Type GetFieldType(int i) { Type t = _r.GetFieldType(i); return (t == typeof(long) && IsInt(i)) ? typeof(int) : t; }
        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return _r.Depth; } }
        public override int FieldCount { get { return _r.FieldCount; } }
        public override bool HasRows { get { return _r.HasRows; } }
        public override bool IsClosed { get { return _r.IsClosed; } }
        public override int RecordsAffected { get { return _r.RecordsAffected; } }
        public override bool GetBoolean(int i) { return _r.GetBoolean(i); }
        public override byte GetByte(int i) { return _r.GetByte(i); }
        public override long GetBytes(int i, long o, byte[] b, int bo, int l) { return _r.GetBytes(i, o, b, bo, l); }
        public override char GetChar(int i) { return _r.GetChar(i); }
        public override long GetChars(int i, long o, char[] b, int bo, int l) { return _r.GetChars(i, o, b, bo, l); }
        public override string GetDataTypeName(int i) { return _r.GetDataTypeName(i); }
        public override DateTime GetDateTime(int i) { return _r.GetDateTime(i); }
        public override decimal GetDecimal(int i) { return _r.GetDecimal(i); }
        public override double GetDouble(int i) { return _r.GetDouble(i); }
        public override float GetFloat(int i) { return _r.GetFloat(i); }
        public override Guid GetGuid(int i) { return _r.GetGuid(i); }
        public override short GetInt16(int i) { return _r.GetInt16(i); }
        /// <summary>
        /// Converts whatever the column holds, so a text column holding "12" gives 12, where SQL
        /// Server Compact throws InvalidCastException for a column that is not int.
        /// </summary>
        public override int GetInt32(int i) { return Convert.ToInt32(_r.GetValue(i)); }
        public override long GetInt64(int i) { return _r.GetInt64(i); }
        public override string GetName(int i) { return _r.GetName(i); }
        public override int GetOrdinal(string name) { return _r.GetOrdinal(name); }
        public override string GetString(int i) { return _r.GetString(i); }
        public override bool IsDBNull(int i) { return _r.IsDBNull(i); }
        public override bool NextResult() { return _r.NextResult(); }
        public override bool Read() { return _r.Read(); }
        public override DataTable GetSchemaTable() { return _r.GetSchemaTable(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override void Close() { _r.Close(); }
        protected override void Dispose(bool disposing) { if (disposing) _r.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>
    /// Only the parameterless constructor exists and only SelectCommand and UpdateCommand are typed
    /// as SqlCeCommand; SQL Server Compact's adapter also has constructors and typed InsertCommand
    /// and DeleteCommand.
    /// </summary>
    public class SqlCeDataAdapter : DbDataAdapter
    {
        public new SqlCeCommand SelectCommand { get { return (SqlCeCommand)base.SelectCommand; } set { base.SelectCommand = value; } }
        public new SqlCeCommand UpdateCommand { get { return (SqlCeCommand)base.UpdateCommand; } set { base.UpdateCommand = value; } }
    }
}
