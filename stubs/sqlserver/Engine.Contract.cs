// Stand-in for SQL Server: the seam between the TDS front (Tds*.cs, Program.cs) and the
// T-SQL engine on SQLite (Engine*.cs). The front hands each batch or RPC call to Engine.Execute
// and turns what comes back into TDS tokens.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    /// <summary>One column of a result set; Type is one of Int32, Int64, Double, Decimal, DateTime, String, Boolean, byte[].</summary>
    public sealed class ResultColumn
    {
        public string Name;
        public Type Type;
        public ResultColumn(string name, Type type) { Name = name; Type = type; }
    }

    /// <summary>What one statement gives back: a result set (Columns non-null) and/or a row count (-1 when none).</summary>
    public sealed class StatementResult
    {
        public List<ResultColumn> Columns;
        public List<object[]> Rows;          // values are of the column's Type, or DBNull.Value
        public int RowCount = -1;
        public SqlServerError Error;         // set on the entry of a failed statement; the last entry when the error stopped the batch
    }

    /// <summary>A T-SQL error as SQL Server reports it; the front sends it as an ERROR token.</summary>
    public sealed class SqlServerError : Exception
    {
        public int Number; public int Severity;
        public SqlServerError(string message, int number = 50000, int severity = 16) : base(message) { Number = number; Severity = severity; }
    }

    /// <summary>A parameter of an sp_executesql call; Value is a string, a number, a DateTime or DBNull.Value.</summary>
    public sealed class SqlParam
    {
        public string Name;   // with its @
        public object Value;
        public SqlParam(string name, object value) { Name = name; Value = value; }
    }

    /// <summary>One client connection as the engine sees it.</summary>
    public sealed class Session
    {
        public int Spid;
        public string Database;        // current database (login's, or changed by USE)
        public Action Kill;            // closes the connection; set by the front, called by KILL
        public object State;           // the engine's own per-connection state
    }
}
