// Part of the stand-in for SQL Server: turns one ScriptDom T-SQL statement into SQLite SQL text.
// Variables become SQLite parameters (@name, lower case); column types come from the schema so that
// '+' can tell joining strings from adding numbers and values written to typed columns are converted.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    /// <summary>A column as SQLite reports it: declared T-SQL type, and whether it is an identity or computed.</summary>
    sealed class Col { public string Name, Type; public bool Auto; }

    /// <summary>A T-SQL variable: declared type and current value (long, double, string or null).</summary>
    sealed class Var { public string Type; public object Value; public Var(string t, object v) { Type = t; Value = v; } }

    sealed class Translator
    {
        sealed class Source { public string Alias, Table; public List<Col> Cols; }

        readonly Func<string, List<Col>> columns;          // table -> columns, null when there is no such table
        readonly Dictionary<string, Var> vars;
        readonly Func<string, string> global;              // @@NAME -> SQL text of its value
        readonly List<List<Source>> scopes = new List<List<Source>>();
        public readonly HashSet<string> UsedVars = new HashSet<string>();
        public readonly HashSet<string> Tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public List<string> Hints;                         // top-level select without *: the columns' types when known
        public List<string> SetVars;                       // SELECT @x = ...: the variables assigned, in order

        public Translator(Func<string, List<Col>> columns, Dictionary<string, Var> vars, Func<string, string> global)
        { this.columns = columns; this.vars = vars; this.global = global; }

        // Backquotes: SQLite never reads them as a string, as it may "double-quoted" text naming no column.
        public static string Q(string name) => "`" + name.Replace("`", "``") + "`";
        static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

        // ---- types ----
        public static string TypeName(DataTypeReference d)
        {
            if (d is SqlDataTypeReference s)
            {
                var n = s.SqlDataTypeOption.ToString().ToLowerInvariant();
                return s.Parameters.Count == 0 ? n : n + "(" + string.Join(",", s.Parameters.Select(p => p.Value.ToLowerInvariant())) + ")";
            }
            return d.Name.BaseIdentifier.Value.ToLowerInvariant();
        }

        /// <summary>'S' text, 'N' number, 'D' date and time, null unknown.</summary>
        public static char? Kind(string type)
        {
            if (type == null) return null;
            var t = type.ToLowerInvariant();
            if (t.Contains("char") || t.Contains("text") || t == "sysname") return 'S';
            if (t.Contains("date") || t.Contains("time")) return 'D';
            if (t.Contains("int") || t == "bit" || t.StartsWith("float") || t == "real" || t.StartsWith("decimal") || t.StartsWith("numeric") || t.Contains("money")) return 'N';
            return null;
        }

        static bool IsIntType(string t) { t = t.ToLowerInvariant(); return t.Contains("int") || t == "bit"; }

        public string TypeOf(ScalarExpression e)
        {
            switch (e)
            {
                case StringLiteral _: return "varchar";
                case IntegerLiteral _: return "int";
                case NumericLiteral _: return "decimal";
                case RealLiteral _: return "float";
                case MoneyLiteral _: return "money";
                case VariableReference v: return vars.TryGetValue(VarName(v.Name), out var x) ? x.Type : null;
                // Every global variable but @@VERSION is typed int here, while in SQL Server some,
                // such as @@SERVERNAME, are nvarchar; a '+' with such a value is then written as
                // numeric addition rather than joining text.
                case GlobalVariableExpression g: return g.Name.ToUpperInvariant() == "@@VERSION" ? "nvarchar" : "int";
                case ColumnReferenceExpression c: return TypeOfColumn(c);
                case ParenthesisExpression p: return TypeOf(p.Expression);
                case UnaryExpression u: return TypeOf(u.Expression);
                case CastCall cc: return TypeName(cc.DataType);
                case ConvertCall cv: return TypeName(cv.DataType);
                case SearchedCaseExpression sc: return sc.WhenClauses.Select(w => TypeOf(w.ThenExpression)).FirstOrDefault(t => t != null);
                case CoalesceExpression co: return TypeOf(co.Expressions[0]);
                case ScalarSubquery sq when sq.QueryExpression is QuerySpecification qs && qs.SelectElements[0] is SelectScalarExpression se:
                    Push(qs.FromClause); try { return TypeOf(se.Expression); } finally { Pop(); }
                case BinaryExpression b:
                    string l = TypeOf(b.FirstExpression), r = TypeOf(b.SecondExpression);
                    if (b.BinaryExpressionType == BinaryExpressionType.Add && IsConcat(l, r)) return "varchar";
                    if (Kind(l) == 'D' || Kind(r) == 'D') return "datetime";
                    if (Kind(l) == 'N' && Kind(r) == 'N') return IsIntType(l) && IsIntType(r) ? "int" : "float";
                    return Kind(l) == 'N' ? l : Kind(r) == 'N' ? r : null;
                case FunctionCall f:
                    switch (f.FunctionName.Value.ToLowerInvariant())
                    {
                        case "count": case "len": case "isnumeric": case "db_id": case "charindex": case "year": case "month": case "day": case "datediff": return "int";
                        case "getdate": return "datetime";
                        case "isnull": case "sum": case "max": case "min": case "avg": case "abs": case "round": return f.Parameters.Count > 0 ? TypeOf(f.Parameters[0]) : null;
                        case "substring": case "left": case "right": case "upper": case "lower": case "ltrim": case "rtrim": case "replace": return "varchar";
                    }
                    return null;
            }
            return null;
        }

        static bool IsConcat(string l, string r)
        {
            char? a = Kind(l), b = Kind(r);
            return (a == 'S' || b == 'S') && a != 'N' && b != 'N' && a != 'D' && b != 'D';
        }

        string TypeOfColumn(ColumnReferenceExpression c)
        {
            if (c.ColumnType != ColumnType.Regular || c.MultiPartIdentifier == null) return null;
            var ids = c.MultiPartIdentifier.Identifiers;
            string col = ids[ids.Count - 1].Value, qual = ids.Count > 1 ? ids[ids.Count - 2].Value : null;
            for (int i = scopes.Count - 1; i >= 0; i--)
                foreach (var s in scopes[i])
                {
                    if (qual != null && !Eq(s.Alias, qual) && !Eq(s.Table, qual)) continue;
                    var found = s.Cols?.FirstOrDefault(x => Eq(x.Name, col));
                    if (found != null) return found.Type;
                    if (qual != null) return null;
                }
            return null;
        }

        static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        public static string VarName(string name) => name.TrimStart('@').ToLowerInvariant();

        // ---- scopes: the tables a query's columns can come from ----
        void Push(FromClause from) { var l = new List<Source>(); if (from != null) foreach (var t in from.TableReferences) Collect(t, l); scopes.Add(l); }
        void Pop() => scopes.RemoveAt(scopes.Count - 1);
        void Collect(TableReference t, List<Source> l)
        {
            switch (t)
            {
                case NamedTableReference n:
                    var name = n.SchemaObject.BaseIdentifier.Value;
                    l.Add(new Source { Alias = n.Alias?.Value ?? name, Table = name, Cols = columns(name) }); break;
                case JoinTableReference j: Collect(j.FirstTableReference, l); Collect(j.SecondTableReference, l); break;
                case JoinParenthesisTableReference p: Collect(p.Join, l); break;
                case TableReferenceWithAlias a: l.Add(new Source { Alias = a.Alias?.Value }); break;
            }
        }

        // ---- statements ----
        public string Statement(TSqlStatement st)
        {
            switch (st)
            {
                case SelectStatement s: return Query(s.QueryExpression, true);
                case InsertStatement i: return Insert(i.InsertSpecification);
                case UpdateStatement u: return Update(u.UpdateSpecification);
                case DeleteStatement d: return Delete(d.DeleteSpecification);
                case CreateTableStatement c: return CreateTable(c);
                case DropTableStatement dt: return string.Join(";", dt.Objects.Select(o => "DROP TABLE " + Q(o.BaseIdentifier.Value)));
                case ExecuteStatement ex:
                    var proc = (ex.ExecuteSpecification.ExecutableEntity as ExecutableProcedureReference)?.ProcedureReference?.ProcedureReference?.Name?.BaseIdentifier?.Value;
                    // Any EXECUTE fails here with error 2812 naming the procedure, even one SQL
                    // Server would find and run; this stub never executes a procedure.
                    throw new SqlServerError("Could not find stored procedure '" + proc + "'.", 2812);
            }
            // Statement kinds outside the cases above are refused with error 40000, where SQL
            // Server would run them.
            throw new SqlServerError("The statement " + st.GetType().Name.Replace("Statement", "") + " is not supported by this server.", 40000);
        }

        /// <summary>
        /// Only a plain named table can be the target of INSERT, UPDATE or DELETE; SQL Server also
        /// accepts targets such as a table variable, which are refused here with error 40000.
        /// </summary>
        string TableName(TableReference t) => t is NamedTableReference n ? n.SchemaObject.BaseIdentifier.Value
            : throw new SqlServerError("Only plain table names are supported as a target.", 40000);

        string Insert(InsertSpecification s)
        {
            var table = TableName(s.Target); Tables.Add(table);
            var cols = columns(table) ?? new List<Col>();
            var names = s.Columns.Count > 0 ? s.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value).ToList()
                                             : cols.Where(c => !c.Auto).Select(c => c.Name).ToList();
            var sql = "INSERT INTO " + Q(table) + " (" + string.Join(", ", names.Select(Q)) + ") ";
            switch (s.InsertSource)
            {
                case ValuesInsertSource v when v.IsDefaultValues: return "INSERT INTO " + Q(table) + " DEFAULT VALUES";
                case ValuesInsertSource v:
                    return sql + "VALUES " + string.Join(", ", v.RowValues.Select(r => "(" + string.Join(", ", r.ColumnValues.Select((e, i) =>
                        To(i < names.Count ? cols.FirstOrDefault(c => Eq(c.Name, names[i]))?.Type : null, e))) + ")"));
                case SelectInsertSource q: return sql + Query(q.Select, false);
            }
            throw new SqlServerError("Unsupported INSERT source.", 40000);
        }

        /// <summary>A value written to a column of the given type, converted as SQL Server converts it.</summary>
        string To(string type, ScalarExpression e)
        {
            var v = E(e);
            if (type == null || e is NullLiteral) return v;
            switch (Kind(type))
            {
                case 'D': return "tsql_dt(" + v + ")";
                case 'N': return (IsIntType(type) ? "tsql_int(" : "tsql_float(") + v + ")";
            }
            return v;
        }

        string Update(UpdateSpecification u)
        {
            var table = TableName(u.Target); Tables.Add(table);
            var cols = columns(table);
            scopes.Add(new List<Source> { new Source { Alias = table, Table = table, Cols = cols } });
            try
            {
                var sets = u.SetClauses.Select(c =>
                {
                    var a = c as AssignmentSetClause ?? throw new SqlServerError("Unsupported SET clause.", 40000);
                    var name = a.Column.MultiPartIdentifier.Identifiers.Last().Value;
                    return Q(name) + " = " + To(cols?.FirstOrDefault(x => Eq(x.Name, name))?.Type, a.NewValue);
                });
                return "UPDATE " + Q(table) + " SET " + string.Join(", ", sets) + Where(u.WhereClause);
            }
            finally { Pop(); }
        }

        string Delete(DeleteSpecification d)
        {
            var table = TableName(d.Target); Tables.Add(table);
            scopes.Add(new List<Source> { new Source { Alias = table, Table = table, Cols = columns(table) } });
            try { return "DELETE FROM " + Q(table) + Where(d.WhereClause); } finally { Pop(); }
        }

        string Where(WhereClause w) => w == null ? "" : " WHERE " + B(w.SearchCondition);

        string CreateTable(CreateTableStatement c)
        {
            var def = c.Definition;
            var own = def.ColumnDefinitions.Where(d => d.DataType != null).Select(d => new Col { Name = d.ColumnIdentifier.Value, Type = TypeName(d.DataType) }).ToList();
            scopes.Add(new List<Source> { new Source { Cols = own } });
            try
            {
                var parts = def.ColumnDefinitions.Select(d =>
                {
                    var name = Q(d.ColumnIdentifier.Value);
                    if (d.ComputedColumnExpression != null)
                        return name + " " + (TypeOf(d.ComputedColumnExpression) ?? "") + " GENERATED ALWAYS AS (" + E(d.ComputedColumnExpression) + ") VIRTUAL";
                    // An identity column always becomes an auto-incrementing primary key, and the
                    // seed and increment given in IDENTITY(seed, increment), which SQL Server
                    // honors, are ignored; SQL Server does not make an identity column the table's
                    // key by itself.
                    if (d.IdentityOptions != null) return name + " INTEGER PRIMARY KEY AUTOINCREMENT";
                    var type = TypeName(d.DataType);
                    var sql = name + " " + type + (Kind(type) == 'S' ? " COLLATE TSQL" : "");
                    // Only NOT NULL, UNIQUE and PRIMARY KEY column constraints are carried over;
                    // CHECK and FOREIGN KEY constraints, which SQL Server enforces, are dropped
                    // without an error.
                    foreach (var k in d.Constraints)
                        if (k is NullableConstraintDefinition n && !n.Nullable) sql += " NOT NULL";
                        else if (k is UniqueConstraintDefinition u) sql += u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE";
                    if (d.DefaultConstraint != null) sql += " DEFAULT (" + E(d.DefaultConstraint.Expression) + ")";
                    return sql;
                }).ToList();
                // Likewise only UNIQUE and PRIMARY KEY table constraints are kept; CHECK and
                // FOREIGN KEY table constraints are left out of the SQLite table, unlike SQL
                // Server, which enforces them.
                foreach (var k in def.TableConstraints.OfType<UniqueConstraintDefinition>())
                    parts.Add((k.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", k.Columns.Select(x => Q(x.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")");
                return "CREATE TABLE " + Q(c.SchemaObjectName.BaseIdentifier.Value) + " (" + string.Join(", ", parts) + ")";
            }
            finally { Pop(); }
        }

        // ---- queries ----
        public string Query(QueryExpression q, bool top)
        {
            string sql;
            switch (q)
            {
                case QuerySpecification s: sql = Spec(s, top); break;
                case QueryParenthesisExpression p: sql = Query(p.QueryExpression, top); break;
                case BinaryQueryExpression b:
                    var op = b.BinaryQueryExpressionType == BinaryQueryExpressionType.Union ? (b.All ? " UNION ALL " : " UNION ")
                        : b.BinaryQueryExpressionType == BinaryQueryExpressionType.Except ? " EXCEPT " : " INTERSECT ";
                    sql = Query(b.FirstQueryExpression, top) + op + Query(b.SecondQueryExpression, false);
                    if (q.OrderByClause != null) sql += OrderBy(q.OrderByClause);
                    break;
                default: throw new SqlServerError("Unsupported query form.", 40000);
            }
            return sql;
        }

        string Spec(QuerySpecification s, bool top)
        {
            Push(s.FromClause);
            try
            {
                var cols = new List<string>();
                if (top) Hints = new List<string>();
                foreach (var el in s.SelectElements)
                    switch (el)
                    {
                        case SelectStarExpression star:
                            cols.Add(star.Qualifier == null ? "*" : Q(star.Qualifier.Identifiers.Last().Value) + ".*");
                            if (top) Hints = null; // the star's width is known only to SQLite
                            break;
                        case SelectScalarExpression se:
                            var name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression c && c.ColumnType == ColumnType.Regular
                                ? c.MultiPartIdentifier.Identifiers.Last().Value : "");
                            if (top) Hints?.Add(TypeOf(se.Expression));
                            cols.Add(E(se.Expression) + (top || se.ColumnName != null ? " AS " + Q(name) : ""));
                            break;
                        case SelectSetVariable sv:
                            (SetVars = SetVars ?? new List<string>()).Add(VarName(sv.Variable.Name));
                            cols.Add(E(sv.Expression));
                            break;
                    }
                var sql = "SELECT " + (s.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", cols);
                if (s.FromClause != null) sql += " FROM " + string.Join(", ", s.FromClause.TableReferences.Select(T));
                sql += Where(s.WhereClause);
                if (s.GroupByClause != null)
                    sql += " GROUP BY " + string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g =>
                        g is ExpressionGroupingSpecification eg ? E(eg.Expression) : throw new SqlServerError("Unsupported GROUP BY.", 40000)));
                if (s.HavingClause != null) sql += " HAVING " + B(s.HavingClause.SearchCondition);
                if (s.OrderByClause != null) sql += OrderBy(s.OrderByClause);
                // TOP becomes LIMIT on the row count alone: PERCENT and WITH TIES are ignored, so
                // TOP 10 PERCENT returns ten rows here rather than a tenth of them as in SQL
                // Server.
                if (s.TopRowFilter != null) sql += " LIMIT " + E(s.TopRowFilter.Expression);
                return sql;
            }
            finally { Pop(); }
        }

        string OrderBy(OrderByClause o) => " ORDER BY " + string.Join(", ", o.OrderByElements.Select(x => E(x.Expression) + (x.SortOrder == SortOrder.Descending ? " DESC" : "")));

        string T(TableReference t)
        {
            switch (t)
            {
                case NamedTableReference n:
                    var name = n.SchemaObject.BaseIdentifier.Value; Tables.Add(name);
                    return Q(name) + (n.Alias != null ? " AS " + Q(n.Alias.Value) : "");
                case QualifiedJoin j:
                    var kind = j.QualifiedJoinType == QualifiedJoinType.Inner ? " JOIN " : j.QualifiedJoinType == QualifiedJoinType.LeftOuter ? " LEFT JOIN "
                        : j.QualifiedJoinType == QualifiedJoinType.RightOuter ? " RIGHT JOIN " : " FULL JOIN ";
                    return T(j.FirstTableReference) + kind + T(j.SecondTableReference) + " ON " + B(j.SearchCondition);
                // Only CROSS JOIN is accepted among unqualified joins; CROSS APPLY and OUTER
                // APPLY, which SQL Server supports, fall through to the error 40000 below.
                case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                    return T(u.FirstTableReference) + " CROSS JOIN " + T(u.SecondTableReference);
                case JoinParenthesisTableReference p: return "(" + T(p.Join) + ")";
                case QueryDerivedTable d: return "(" + Query(d.QueryExpression, false) + ") AS " + Q(d.Alias.Value);
            }
            throw new SqlServerError("Unsupported table source.", 40000);
        }

        // ---- predicates ----
        public string B(BooleanExpression b)
        {
            switch (b)
            {
                case BooleanComparisonExpression c:
                    string op;
                    switch (c.ComparisonType)
                    {
                        case BooleanComparisonType.Equals: op = "="; break;
                        case BooleanComparisonType.GreaterThan: op = ">"; break;
                        case BooleanComparisonType.LessThan: op = "<"; break;
                        case BooleanComparisonType.GreaterThanOrEqualTo: case BooleanComparisonType.NotLessThan: op = ">="; break;
                        case BooleanComparisonType.LessThanOrEqualTo: case BooleanComparisonType.NotGreaterThan: op = "<="; break;
                        default: op = "<>"; break;
                    }
                    string lt = TypeOf(c.FirstExpression), rt = TypeOf(c.SecondExpression);
                    var sql = Cmp(c.FirstExpression, rt) + " " + op + " " + Cmp(c.SecondExpression, lt);
                    char? lk = Kind(lt), rk = Kind(rt);
                    return (lk == 'S' || rk == 'S') && lk != 'N' && rk != 'N' && lk != 'D' && rk != 'D' ? sql + " COLLATE TSQL" : sql;
                case BooleanBinaryExpression bb: return B(bb.FirstExpression) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + B(bb.SecondExpression);
                case BooleanNotExpression n: return "NOT " + B(n.Expression);
                case BooleanParenthesisExpression p: return "(" + B(p.Expression) + ")";
                case BooleanIsNullExpression i: return E(i.Expression) + (i.IsNot ? " IS NOT NULL" : " IS NULL");
                case LikePredicate l: return E(l.FirstExpression) + (l.NotDefined ? " NOT LIKE " : " LIKE ") + E(l.SecondExpression) + (l.EscapeExpression != null ? " ESCAPE " + E(l.EscapeExpression) : "");
                case InPredicate i:
                    var t = TypeOf(i.Expression);
                    return E(i.Expression) + (i.NotDefined ? " NOT IN (" : " IN (") + (i.Subquery != null ? Query(i.Subquery.QueryExpression, false) : string.Join(", ", i.Values.Select(v => Cmp(v, t)))) + ")";
                case BooleanTernaryExpression bt:
                    var ft = TypeOf(bt.FirstExpression);
                    return E(bt.FirstExpression) + (bt.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ") + Cmp(bt.SecondExpression, ft) + " AND " + Cmp(bt.ThirdExpression, ft);
                case ExistsPredicate ex: return "EXISTS (" + Query(ex.Subquery.QueryExpression, false) + ")";
            }
            throw new SqlServerError("Unsupported condition " + b.GetType().Name + ".", 40000);
        }

        /// <summary>One side of a comparison: a text literal compared with a date column is written as a stored date.</summary>
        string Cmp(ScalarExpression e, string otherType)
        {
            if (Kind(otherType) == 'D' && e is StringLiteral s) { var d = Values.Date(s.Value, false); if (d != null) return Lit(d); }
            return E(e);
        }

        // ---- scalar expressions ----
        public string E(ScalarExpression e)
        {
            switch (e)
            {
                case NullLiteral _: return "NULL";
                case StringLiteral s: return Lit(s.Value);
                case Literal l: return l.Value;
                case VariableReference v:
                    var name = VarName(v.Name);
                    if (!vars.ContainsKey(name)) throw new SqlServerError("Must declare the scalar variable \"" + v.Name + "\".", 137, 15);
                    UsedVars.Add(name); return "@" + name;
                case GlobalVariableExpression g: return global(g.Name.ToUpperInvariant());
                case ColumnReferenceExpression c:
                    if (c.ColumnType == ColumnType.Wildcard) return "*";
                    var ids = c.MultiPartIdentifier.Identifiers;
                    return string.Join(".", ids.Skip(Math.Max(0, ids.Count - 2)).Select(i => Q(i.Value)));
                case ParenthesisExpression p: return "(" + E(p.Expression) + ")";
                case ScalarSubquery sq: return "(" + Query(sq.QueryExpression, false) + ")";
                case UnaryExpression u: return (u.UnaryExpressionType == UnaryExpressionType.Negative ? "-(" : u.UnaryExpressionType == UnaryExpressionType.BitwiseNot ? "~(" : "(") + E(u.Expression) + ")";
                case BinaryExpression b:
                    // Parenthesized: the tree has T-SQL's precedence, and SQLite's differs (| and & below +, || above *).
                    string left = E(b.FirstExpression), right = E(b.SecondExpression);
                    switch (b.BinaryExpressionType)
                    {
                        case BinaryExpressionType.Add: return "(" + left + (IsConcat(TypeOf(b.FirstExpression), TypeOf(b.SecondExpression)) ? " || " : " + ") + right + ")";
                        case BinaryExpressionType.Subtract: return "(" + left + " - " + right + ")";
                        case BinaryExpressionType.Multiply: return "(" + left + " * " + right + ")";
                        case BinaryExpressionType.Divide: return "(" + left + " / " + right + ")";
                        case BinaryExpressionType.Modulo: return "(" + left + " % " + right + ")";
                        case BinaryExpressionType.BitwiseAnd: return "(" + left + " & " + right + ")";
                        case BinaryExpressionType.BitwiseOr: return "(" + left + " | " + right + ")";
                        default: return "((" + left + " | " + right + ") - (" + left + " & " + right + "))";
                    }
                case CastCall cc: return Convert(TypeName(cc.DataType), cc.Parameter, null);
                case ConvertCall cv: return Convert(TypeName(cv.DataType), cv.Parameter, cv.Style);
                case FunctionCall f: return Function(f);
                case CoalesceExpression co: return "coalesce(" + string.Join(", ", co.Expressions.Select(E)) + ")";
                case NullIfExpression ni: return "nullif(" + E(ni.FirstExpression) + ", " + E(ni.SecondExpression) + ")";
                case SearchedCaseExpression sc:
                    return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + B(w.WhenExpression) + " THEN " + E(w.ThenExpression)))
                        + (sc.ElseExpression != null ? " ELSE " + E(sc.ElseExpression) : "") + " END";
                case SimpleCaseExpression sc:
                    return "CASE " + E(sc.InputExpression) + string.Concat(sc.WhenClauses.Select(w => " WHEN " + E(w.WhenExpression) + " THEN " + E(w.ThenExpression)))
                        + (sc.ElseExpression != null ? " ELSE " + E(sc.ElseExpression) : "") + " END";
            }
            throw new SqlServerError("Unsupported expression " + e.GetType().Name + ".", 40000);
        }

        string Convert(string type, ScalarExpression arg, ScalarExpression style)
        {
            var v = E(arg);
            switch (Kind(type))
            {
                case 'D': return "tsql_dt(" + v + ")";
                case 'N': return (IsIntType(type) ? "tsql_int(" : "tsql_float(") + v + ")";
                case 'S':
                    if (Kind(TypeOf(arg)) == 'D') v = "tsql_dtstr(" + v + ", " + (style != null ? E(style) : "0") + ")";
                    int p = type.IndexOf('('), n = 30;
                    if (p > 0 && !int.TryParse(type.Substring(p + 1).TrimEnd(')'), out n)) return "CAST(" + v + " AS TEXT)"; // (max)
                    return "substr(CAST(" + v + " AS TEXT), 1, " + n + ")";
            }
            return v;
        }

        string Function(FunctionCall f)
        {
            var name = f.FunctionName.Value.ToLowerInvariant();
            var args = f.Parameters.Select(E).ToList();
            string A(int i) => i < args.Count ? args[i] : "NULL";
            switch (name)
            {
                case "isnull": return "ifnull(" + A(0) + ", " + A(1) + ")";
                case "len": return "length(rtrim(" + A(0) + "))";
                case "substring": return "substr(" + A(0) + ", " + A(1) + ", " + A(2) + ")";
                case "left": return "substr(" + A(0) + ", 1, " + A(1) + ")";
                case "right": return "substr(" + A(0) + ", -(" + A(1) + "))";
                // A third CHARINDEX argument, the position SQL Server starts searching from, is
                // dropped here, so the search always starts at the first character.
                case "charindex": return "instr(" + A(1) + ", " + A(0) + ")";
                case "getdate": return "tsql_now()";
                case "year": return "CAST(substr(tsql_dt(" + A(0) + "), 1, 4) AS INTEGER)";
                case "month": return "CAST(substr(tsql_dt(" + A(0) + "), 6, 2) AS INTEGER)";
                case "day": return "CAST(substr(tsql_dt(" + A(0) + "), 9, 2) AS INTEGER)";
                case "isnumeric": return "tsql_isnumeric(" + A(0) + ")";
                case "db_id": return "tsql_db_id(" + A(0) + ")";
            }
            return name + "(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", args) + ")";
        }
    }
}
