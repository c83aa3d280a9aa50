// Stand-in for Jet OLE DB's Excel reader (System.Data.OleDb with Microsoft.Jet.OLEDB.4.0 and
// "Excel 8.0;HDR=Yes;IMEX=1"): Mono's OleDbConnection throws "OleDb is not implemented" and its
// finalizer then ends the process. Only the members the program calls. It reads a real .xls (BIFF)
// file with ExcelDataReader and answers "select * from [Sheet$]" and "select * from [Sheet$A1:H20]"
// as Jet does: the first row of the sheet or range names the columns (F1, F2... where it is empty),
// every value comes as text and an empty cell as DBNull, a range bounds the columns and the rows.
// A missing file or sheet, a file that is no .xls or another query raise an OleDbException.
// Compiled into the web assembly so that these types win over System.Data's (warning CS0436, which
// src/health.csproj silences).
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public sealed class OleDbException : DbException
    {
        public OleDbException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class OleDbConnection
    {
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }
        public string ConnectionString { get; private set; }

        // The file named by Data Source (quotes allowed, as Jet takes them).
        public string DataSource
        {
            get
            {
                var b = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
                object v;
                return b.TryGetValue("Data Source", out v) ? Convert.ToString(v).Trim() : "";
            }
        }
    }

    public sealed class OleDbDataAdapter
    {
        static readonly Regex Query = new Regex(@"^\s*select\s+\*\s+from\s+\[([^\]$]+)\$(?:([a-z]+)(\d+):([a-z]+)(\d+))?\]\s*;?\s*$", RegexOptions.IgnoreCase);

        readonly string sql;
        readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            sql = selectCommandText;
            connection = selectConnection;
        }

        public int Fill(DataSet dataSet)
        {
            Match m = Query.Match(sql);
            if (!m.Success)
                throw new OleDbException("Syntax error in FROM clause.", null);
            string sheet = m.Groups[1].Value;
            string path = connection.DataSource;
            if (!File.Exists(path))
                throw new OleDbException("'" + path + "' is not a valid path.  Make sure that the path name is spelled correctly and that you are connected to the server on which the file resides.", null);

            // The range's first and last column and row, zero-based; a whole sheet has no bounds.
            int col0 = 0, row0 = 0, col1 = int.MaxValue, row1 = int.MaxValue;
            if (m.Groups[2].Success)
            {
                col0 = Column(m.Groups[2].Value); row0 = int.Parse(m.Groups[3].Value) - 1;
                col1 = Column(m.Groups[4].Value); row1 = int.Parse(m.Groups[5].Value) - 1;
                if (row0 < 0 || row1 < row0 || col1 < col0)
                    throw NotFound(sheet + "$" + m.Groups[2].Value + m.Groups[3].Value + ":" + m.Groups[4].Value + m.Groups[5].Value);
            }

            DataTable table = new DataTable("Table");
            try
            {
                using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream))
                {
                    while (!string.Equals(reader.Name, sheet, StringComparison.OrdinalIgnoreCase))
                        if (!reader.NextResult())
                            throw NotFound(sheet + "$");

                    int width = col1 == int.MaxValue ? reader.FieldCount : col1 - col0 + 1;
                    for (int r = 0; r <= row1 && reader.Read(); r++)
                    {
                        if (r < row0) continue;
                        string[] values = new string[width];
                        for (int c = 0; c < width; c++)
                            values[c] = col0 + c < reader.FieldCount ? Text(reader.GetValue(col0 + c)) : null;
                        if (r == row0)
                        {
                            for (int c = 0; c < width; c++)
                            {
                                string name = string.IsNullOrEmpty(values[c]) ? "F" + (c + 1) : values[c];
                                if (table.Columns.Contains(name)) name = name + (c + 1);
                                table.Columns.Add(name, typeof(string));
                            }
                            continue;
                        }
                        DataRow row = table.NewRow();
                        for (int c = 0; c < width; c++)
                            row[c] = values[c] == null ? (object)DBNull.Value : values[c];
                        table.Rows.Add(row);
                    }
                }
            }
            catch (OleDbException) { throw; }
            catch (Exception e)
            {
                throw new OleDbException("External table is not in the expected format.", e);
            }
            // Blank rows at the end are not part of the data.
            while (table.Rows.Count > 0 && Array.TrueForAll(table.Rows[table.Rows.Count - 1].ItemArray, v => v == DBNull.Value))
                table.Rows.RemoveAt(table.Rows.Count - 1);
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }

        static OleDbException NotFound(string name)
        {
            return new OleDbException("The Microsoft Jet database engine could not find the object '" + name + "'.  Make sure the object exists and that you spell its name and the path name correctly.", null);
        }

        // "A" is 0, "Z" 25, "AA" 26.
        static int Column(string letters)
        {
            int n = 0;
            foreach (char ch in letters.ToUpperInvariant()) n = n * 26 + (ch - 'A' + 1);
            return n - 1;
        }

        // A cell as Jet gives it in text mode: numbers without exponent or trailing zeros, dates as
        // yyyy-MM-dd (with the time when there is one), empty cells as null.
        static string Text(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (v is double) return ((double)v).ToString("0.###############", CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            return s == "" ? null : s;
        }
    }
}
