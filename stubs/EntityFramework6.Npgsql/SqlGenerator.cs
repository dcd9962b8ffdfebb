// Stand-in for EntityFramework6.Npgsql: turns EF6 command trees into PostgreSQL statements.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using NpgsqlTypes;

namespace Npgsql
{
    /// <summary>
    /// Every relational node becomes a SELECT over its input as a subquery. A row or entity value
    /// is carried as a list of columns, each with its path in the value ("Extent1.Name"), so a
    /// property access only picks columns. Query constants are written as literals; the
    /// constants of insert/update/delete trees become parameters of the command.
    /// </summary>
    internal class SqlGenerator
    {
        class Col
        {
            public string Path, Sql;
            public Col(string path, string sql) { Path = path; Sql = sql; }
        }

        /// <summary>A table, or a SELECT whose columns are Cols (Sql = column name there).</summary>
        class Rel
        {
            public string Table, Select;
            public bool Projected;
            public List<Col> Cols;
            public string From { get { return Table != null ? Q(Table) : "(" + Select + ")"; } }
        }

        readonly Dictionary<string, KeyValuePair<string, Rel>> vars = new Dictionary<string, KeyValuePair<string, Rel>>();
        readonly NpgsqlCommand dml;
        int names;

        public SqlGenerator(NpgsqlCommand dmlCommand)
        {
            dml = dmlCommand;
        }

        public static string Q(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                var r = Relation(query.Query);
                if (r.Projected) return r.Select;
                var a = Alias();
                return "SELECT " + string.Join(", ", r.Cols.Select(c => a + "." + Q(c.Sql))) + " FROM " + r.From + " AS " + a;
            }
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var table = Target(insert.Target);
                var sets = insert.SetClauses.Cast<DbSetClause>().ToList();
                return "INSERT INTO " + table + " (" + string.Join(", ", sets.Select(s => Q(((DbPropertyExpression)s.Property).Property.Name)))
                    + ") VALUES (" + string.Join(", ", sets.Select(s => Sc(s.Value))) + ")" + Returning(insert.Returning);
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                var table = Target(update.Target);
                var sets = update.SetClauses.Cast<DbSetClause>().Select(s => Q(((DbPropertyExpression)s.Property).Property.Name) + " = " + Sc(s.Value)).ToList();
                if (sets.Count == 0)
                {
                    var key = Q(((EntitySetBase)((DbScanExpression)update.Target.Expression).Target).ElementType.KeyMembers[0].Name);
                    sets.Add(key + " = " + key);
                }
                return "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + Sc(update.Predicate) + Returning(update.Returning);
            }
            var delete = (DbDeleteCommandTree)tree;
            return "DELETE FROM " + Target(delete.Target) + " WHERE " + Sc(delete.Predicate);
        }

        string Target(DbExpressionBinding target)
        {
            var set = ((DbScanExpression)target.Expression).Target;
            var table = set.Table ?? set.Name;
            vars[target.VariableName] = new KeyValuePair<string, Rel>(Q(table), new Rel { Table = table, Cols = set.ElementType.Members.Select(m => new Col(m.Name, m.Name)).ToList() });
            return Q(table);
        }

        string Returning(DbExpression returning)
        {
            return returning == null ? "" : " RETURNING " + string.Join(", ", Flat(returning).Select(c => c.Sql));
        }

        string Alias()
        {
            return "t" + (names++);
        }

        #region 关系表达式

        /// <summary>Compiles the input and puts its variable in scope; returns "from AS alias".</summary>
        string Bind(DbExpression input, string variable, out Rel rel)
        {
            rel = Relation(input);
            var alias = Alias();
            vars[variable] = new KeyValuePair<string, Rel>(alias, rel);
            return rel.From + " AS " + alias;
        }

        string Bind(DbExpressionBinding b)
        {
            Rel rel;
            return Bind(b.Expression, b.VariableName, out rel);
        }

        /// <summary>An input of LATERAL must be a subquery.</summary>
        string Lateral(DbExpressionBinding b)
        {
            Rel rel;
            var from = Bind(b.Expression, b.VariableName, out rel);
            return rel.Table != null ? "(SELECT * FROM " + from + ") AS " + vars[b.VariableName].Key : from;
        }

        static Rel Same(Rel input, string select)
        {
            return new Rel { Select = select, Cols = input.Cols };
        }

        Rel Project(IEnumerable<Col> items, string rest)
        {
            var cols = new List<Col>();
            var list = new List<string>();
            foreach (var c in items)
            {
                var name = "c" + (names++);
                list.Add(c.Sql + " AS " + Q(name));
                cols.Add(new Col(c.Path, name));
            }
            return new Rel { Select = "SELECT " + string.Join(", ", list) + " FROM " + rest, Cols = cols, Projected = true };
        }

        /// <summary>The columns of a variable in scope, with the variable name before each path.</summary>
        IEnumerable<Col> Columns(string variable)
        {
            var v = vars[variable];
            return v.Value.Cols.Select(c => new Col(Join(variable, c.Path), v.Key + "." + Q(c.Sql)));
        }

        static string Join(string path, string sub)
        {
            return sub == "" ? path : path + "." + sub;
        }

        string OrderBy(IList<DbSortClause> keys)
        {
            return " ORDER BY " + string.Join(", ", keys.Select(k => Key(k.Expression) + (k.Ascending ? " ASC NULLS FIRST" : " DESC NULLS LAST")));
        }

        /// <summary>A bare constant in GROUP BY / ORDER BY would be read as a column number.</summary>
        string Key(DbExpression e)
        {
            return e is DbConstantExpression ? "CAST(" + Sc(e) + " AS " + TypeName(e.ResultType) + ")" : Sc(e);
        }

        Rel Relation(DbExpression e)
        {
            Rel input;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var set = ((DbScanExpression)e).Target;
                    return new Rel { Table = set.Table ?? set.Name, Cols = set.ElementType.Members.Select(m => new Col(m.Name, m.Name)).ToList() };
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    var from = Bind(filter.Input.Expression, filter.Input.VariableName, out input);
                    return Same(input, "SELECT * FROM " + from + " WHERE " + Sc(filter.Predicate));
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    var order = "";
                    var sort = project.Input.Expression as DbSortExpression;
                    if (sort != null)
                    {
                        from = Bind(sort.Input);
                        vars[project.Input.VariableName] = vars[sort.Input.VariableName];
                        order = OrderBy(sort.SortOrder);
                    }
                    else from = Bind(project.Input);
                    return Project(Flat(project.Projection), from + order);
                case DbExpressionKind.Sort:
                    sort = (DbSortExpression)e;
                    from = Bind(sort.Input.Expression, sort.Input.VariableName, out input);
                    return Same(input, "SELECT * FROM " + from + OrderBy(sort.SortOrder));
                case DbExpressionKind.Skip:
                    var skip = (DbSkipExpression)e;
                    from = Bind(skip.Input.Expression, skip.Input.VariableName, out input);
                    return Same(input, "SELECT * FROM " + from + OrderBy(skip.SortOrder) + " OFFSET " + Sc(skip.Count));
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    sort = limit.Argument as DbSortExpression;
                    if (sort != null)
                    {
                        from = Bind(sort.Input.Expression, sort.Input.VariableName, out input) + OrderBy(sort.SortOrder);
                    }
                    else
                    {
                        input = Relation(limit.Argument);
                        from = input.From + " AS " + Alias();
                    }
                    return Same(input, "SELECT * FROM " + from + " LIMIT " + Sc(limit.Limit));
                case DbExpressionKind.Distinct:
                    input = Relation(((DbDistinctExpression)e).Argument);
                    return Same(input, "SELECT DISTINCT * FROM " + input.From + " AS " + Alias());
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                    var join = (DbJoinExpression)e;
                    var kind = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                    from = Bind(join.Left) + kind + Bind(join.Right);
                    return Project(Columns(join.Left.VariableName).Concat(Columns(join.Right.VariableName)).ToList(), from + " ON " + Sc(join.JoinCondition));
                case DbExpressionKind.CrossJoin:
                    var cross = (DbCrossJoinExpression)e;
                    from = string.Join(" CROSS JOIN ", cross.Inputs.Select(Bind).ToList());
                    return Project(cross.Inputs.SelectMany(i => Columns(i.VariableName)).ToList(), from);
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    var apply = (DbApplyExpression)e;
                    from = Bind(apply.Input);
                    from += e.ExpressionKind == DbExpressionKind.CrossApply ? " CROSS JOIN LATERAL " + Lateral(apply.Apply) : " LEFT JOIN LATERAL " + Lateral(apply.Apply) + " ON TRUE";
                    return Project(Columns(apply.Input.VariableName).Concat(Columns(apply.Apply.VariableName)).ToList(), from);
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.UnionAll:
                    return SetOperation((DbBinaryExpression)e, " UNION ALL ");
                case DbExpressionKind.Except:
                    return SetOperation((DbBinaryExpression)e, " EXCEPT ");
                case DbExpressionKind.Intersect:
                    return SetOperation((DbBinaryExpression)e, " INTERSECT ");
                case DbExpressionKind.NewInstance:
                    var rows = ((DbNewInstanceExpression)e).Arguments.Select(a => Flat(a).ToList()).ToList();
                    var cols = rows[0].Select(c => new Col(c.Path, "c" + (names++))).ToList();
                    return new Rel { Cols = cols, Select = string.Join(" UNION ALL ", rows.Select(r => "SELECT " + string.Join(", ", r.Select((c, i) => c.Sql + " AS " + Q(cols[i].Sql))))) };
            }
            throw new NotSupportedException("PostgreSQL: " + e.ExpressionKind);
        }

        Rel GroupBy(DbGroupByExpression g)
        {
            Rel input;
            var from = Bind(g.Input.Expression, g.Input.VariableName, out input);
            vars[g.Input.GroupVariableName] = vars[g.Input.VariableName];
            var props = ((RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType).Properties;
            var items = new List<Col>();
            var keys = new List<string>();
            int i = 0;
            foreach (var k in g.Keys)
            {
                var name = props[i++].Name;
                if (k is DbConstantExpression)
                {
                    items.Add(new Col(name, Sc(k)));
                    keys.Add(Key(k));
                    continue;
                }
                foreach (var c in Flat(k))
                {
                    items.Add(new Col(Join(name, c.Path), c.Sql));
                    keys.Add(c.Sql);
                }
            }
            foreach (var a in g.Aggregates)
            {
                var f = (DbFunctionAggregate)a;
                items.Add(new Col(props[i++].Name, Aggregate(f.Function.Name, f.Distinct, f.Arguments.Count == 0 ? "*" : Sc(f.Arguments[0]), a.ResultType)));
            }
            return Project(items, from + (keys.Count > 0 ? " GROUP BY " + string.Join(", ", keys) : ""));
        }

        string Aggregate(string name, bool distinct, string argument, TypeUsage type)
        {
            switch (name)
            {
                case "Count": case "BigCount": name = "count"; break;
                case "StDev": name = "stddev_samp"; break;
                case "StDevP": name = "stddev_pop"; break;
                case "Var": name = "var_samp"; break;
                case "VarP": name = "var_pop"; break;
            }
            return "CAST(" + name + "(" + (distinct ? "DISTINCT " : "") + argument + ") AS " + TypeName(type) + ")";
        }

        Rel SetOperation(DbBinaryExpression e, string op)
        {
            var left = Relation(e.Left);
            var right = Relation(e.Right);
            var cols = left.Cols.Select(c => new Col(c.Path, "c" + (names++))).ToList();
            Func<Rel, string> side = r =>
            {
                var a = Alias();
                return "SELECT " + string.Join(", ", cols.Select(c => a + "." + Q(r.Cols.First(x => x.Path == c.Path).Sql) + " AS " + Q(c.Sql))) + " FROM " + r.From + " AS " + a;
            };
            return new Rel { Select = side(left) + op + side(right), Cols = cols };
        }

        #endregion

        #region 标量表达式

        /// <summary>A value as its columns: one with path "" for a primitive, one per property path for a row or entity.</summary>
        IEnumerable<Col> Flat(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.VariableReference:
                    var v = vars[((DbVariableReferenceExpression)e).VariableName];
                    return v.Value.Cols.Select(c => new Col(c.Path, v.Key + "." + Q(c.Sql)));
                case DbExpressionKind.Property:
                    var p = (DbPropertyExpression)e;
                    var name = p.Property.Name;
                    var ni = p.Instance as DbNewInstanceExpression;
                    if (ni != null)
                        return Flat(ni.Arguments[((StructuralType)ni.ResultType.EdmType).Members.IndexOf(p.Property)]);
                    return Flat(p.Instance).Where(c => c.Path == name || c.Path.StartsWith(name + "."))
                        .Select(c => new Col(c.Path.Length == name.Length ? "" : c.Path.Substring(name.Length + 1), c.Sql)).ToList();
                case DbExpressionKind.NewInstance:
                    var n = (DbNewInstanceExpression)e;
                    var members = ((StructuralType)n.ResultType.EdmType).Members;
                    return n.Arguments.SelectMany((a, i) => Flat(a).Select(c => new Col(Join(members[i].Name, c.Path), c.Sql))).ToList();
                case DbExpressionKind.Element:
                    var element = (DbElementExpression)e;
                    var r = Relation(element.Argument);
                    var alias = Alias();
                    var cols = r.Cols.Select(c => new Col(c.Path, "(SELECT " + alias + "." + Q(c.Sql) + " FROM " + r.From + " AS " + alias + ")")).ToList();
                    if (element.ResultType.EdmType is PrimitiveType) cols[0].Path = "";
                    return cols;
            }
            return new[] { new Col("", Sc(e)) };
        }

        string Sc(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Constant((DbConstantExpression)e);
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + TypeName(e.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.VariableReference:
                case DbExpressionKind.Property:
                case DbExpressionKind.Element:
                    return Flat(e).Single().Sql;
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.NotEquals: return Binary(e, " <> ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.LessThan: return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Not:
                    var not = ((DbNotExpression)e).Argument;
                    return not.ExpressionKind == DbExpressionKind.IsEmpty ? "(EXISTS " + Exists(((DbIsEmptyExpression)not).Argument) + ")" : "(NOT " + Sc(not) + ")";
                case DbExpressionKind.Plus: return Arithmetic(e, " + ");
                case DbExpressionKind.Minus: return Arithmetic(e, " - ");
                case DbExpressionKind.Multiply: return Arithmetic(e, " * ");
                case DbExpressionKind.Divide: return Arithmetic(e, " / ");
                case DbExpressionKind.Modulo: return Arithmetic(e, " % ");
                case DbExpressionKind.UnaryMinus: return "(-" + Sc(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + string.Join(" AND ", Flat(((DbIsNullExpression)e).Argument).Select(c => c.Sql + " IS NULL")) + ")";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    return "(" + Sc(like.Argument) + " LIKE " + Sc(like.Pattern) + (like.Escape is DbNullExpression ? "" : " ESCAPE " + Sc(like.Escape)) + ")";
                case DbExpressionKind.Case:
                    var c = (DbCaseExpression)e;
                    return "(CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Sc(w) + " THEN " + Sc(c.Then[i]))) + " ELSE " + Sc(c.Else) + " END)";
                case DbExpressionKind.Cast:
                    return "CAST(" + Sc(((DbCastExpression)e).Argument) + " AS " + TypeName(e.ResultType) + ")";
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
                case DbExpressionKind.IsEmpty:
                    return "(NOT EXISTS " + Exists(((DbIsEmptyExpression)e).Argument) + ")";
                case DbExpressionKind.In:
                    var @in = (DbInExpression)e;
                    return @in.List.Count == 0 ? "FALSE" : "(" + Sc(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Sc)) + "))";
                case DbExpressionKind.Any:
                case DbExpressionKind.All:
                    var q = (DbQuantifierExpression)e;
                    var from = Bind(q.Input);
                    return e.ExpressionKind == DbExpressionKind.Any
                        ? "(EXISTS (SELECT 1 FROM " + from + " WHERE " + Sc(q.Predicate) + "))"
                        : "(NOT EXISTS (SELECT 1 FROM " + from + " WHERE NOT (" + Sc(q.Predicate) + ")))";
            }
            throw new NotSupportedException("PostgreSQL: " + e.ExpressionKind);
        }

        string Binary(DbExpression e, string op)
        {
            var b = (DbBinaryExpression)e;
            return "(" + Sc(b.Left) + op + Sc(b.Right) + ")";
        }

        string Arithmetic(DbExpression e, string op)
        {
            var a = ((DbArithmeticExpression)e).Arguments;
            return "(" + Sc(a[0]) + op + Sc(a[1]) + ")";
        }

        string Exists(DbExpression e)
        {
            var r = Relation(e);
            return "(SELECT 1 FROM " + r.From + " AS " + Alias() + ")";
        }

        string Constant(DbConstantExpression e)
        {
            var value = e.Value;
            if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            if (dml != null)
            {
                var p = new NpgsqlParameter("p" + dml.Parameters.Count, DbType(e.ResultType)) { Value = value };
                dml.Parameters.Add(p);
                return "@" + p.ParameterName;
            }
            if (value is bool) return (bool)value ? "TRUE" : "FALSE";
            if (value is string) return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is DateTime) return "TIMESTAMP '" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
            if (value is Guid) return "CAST('" + value + "' AS uuid)";
            if (value is byte[]) return "CAST('\\x" + BitConverter.ToString((byte[])value).Replace("-", "") + "' AS bytea)";
            if (value is double || value is float) return "CAST('" + ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture) + "' AS " + TypeName(e.ResultType) + ")";
            var text = ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return value is int ? (text.StartsWith("-") ? "(" + text + ")" : text) : "CAST(" + text + " AS " + TypeName(e.ResultType) + ")";
        }

        string Function(DbFunctionExpression f)
        {
            var name = f.Function.Name;
            if (f.Arguments.Count == 1 && f.Arguments[0].ResultType.EdmType is CollectionType)
            {
                var r = Relation(f.Arguments[0]);
                var alias = Alias();
                var arg = name == "Count" || name == "BigCount" ? "*" : alias + "." + Q(r.Cols[0].Sql);
                return "(SELECT " + Aggregate(name, false, arg, f.ResultType) + " FROM " + r.From + " AS " + alias + ")";
            }
            var a = f.Arguments.Select(Sc).ToList();
            if (f.Function.NamespaceName != "Edm")
                return name + "(" + string.Join(", ", a) + ")";
            switch (name)
            {
                case "Concat": return "(" + a[0] + " || " + a[1] + ")";
                case "Contains": return "(strpos(" + a[0] + ", " + a[1] + ") > 0)";
                case "StartsWith": return "(strpos(" + a[0] + ", " + a[1] + ") = 1)";
                case "EndsWith": return "(right(" + a[0] + ", char_length(" + a[1] + ")) = " + a[1] + ")";
                case "IndexOf": return "strpos(" + a[1] + ", " + a[0] + ")";
                case "Length": return "char_length(" + a[0] + ")";
                case "Substring": return "substr(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "Trim": return "btrim(" + a[0] + ")";
                case "ToLower": return "lower(" + a[0] + ")";
                case "ToUpper": return "upper(" + a[0] + ")";
                case "Left": case "Right": case "LTrim": case "RTrim": case "Replace": case "Reverse":
                case "Abs": case "Ceiling": case "Floor": case "Power":
                    return name.ToLowerInvariant() + "(" + string.Join(", ", a) + ")";
                case "Round": case "Truncate":
                    var fn = name == "Round" ? "round(" : "trunc(";
                    return a.Count == 1 ? fn + a[0] + ")" : "CAST(" + fn + "CAST(" + a[0] + " AS numeric), " + a[1] + ") AS " + TypeName(f.ResultType) + ")";
                case "BitwiseAnd": return "(" + a[0] + " & " + a[1] + ")";
                case "BitwiseOr": return "(" + a[0] + " | " + a[1] + ")";
                case "BitwiseXor": return "(" + a[0] + " # " + a[1] + ")";
                case "BitwiseNot": return "(~ " + a[0] + ")";
                case "NewGuid": return "gen_random_uuid()";
                case "CurrentDateTime": return "LOCALTIMESTAMP";
                case "CurrentUtcDateTime": return "(now() AT TIME ZONE 'UTC')";
                case "Year": case "Month": case "Day": case "Hour": case "Minute": case "DayOfYear":
                    return "CAST(date_part('" + (name == "DayOfYear" ? "doy" : name.ToLowerInvariant()) + "', " + a[0] + ") AS int4)";
                case "Second": return "CAST(floor(date_part('second', " + a[0] + ")) AS int4)";
                case "Millisecond": return "(CAST(floor(date_part('milliseconds', " + a[0] + ")) AS int4) % 1000)";
                case "TruncateTime": return "date_trunc('day', " + a[0] + ")";
                case "AddYears": case "AddMonths": case "AddDays": case "AddHours": case "AddMinutes": case "AddSeconds": case "AddMilliseconds":
                    return "(" + a[0] + " + " + a[1] + " * INTERVAL '1 " + name.Substring(3, name.Length - 4).ToLowerInvariant() + "')";
                case "DiffYears": return "CAST(date_part('year', " + a[1] + ") - date_part('year', " + a[0] + ") AS int4)";
                case "DiffMonths":
                    return "CAST((date_part('year', " + a[1] + ") - date_part('year', " + a[0] + ")) * 12 + date_part('month', " + a[1] + ") - date_part('month', " + a[0] + ") AS int4)";
                case "DiffDays": return Diff("day", 86400, a);
                case "DiffHours": return Diff("hour", 3600, a);
                case "DiffMinutes": return Diff("minute", 60, a);
                case "DiffSeconds": return Diff("second", 1, a);
                case "DiffMilliseconds": return Diff("milliseconds", 0.001, a);
            }
            throw new NotSupportedException("PostgreSQL: Edm." + name);
        }

        /// <summary>Boundaries of the unit crossed from a[0] to a[1].</summary>
        static string Diff(string unit, double seconds, List<string> a)
        {
            return "CAST(round(date_part('epoch', date_trunc('" + unit + "', " + a[1] + ") - date_trunc('" + unit + "', " + a[0] + ")) / "
                + seconds.ToString(CultureInfo.InvariantCulture) + ") AS int4)";
        }

        #endregion

        #region 类型

        public static string TypeName(TypeUsage type)
        {
            var name = type.EdmType.Name;
            if (type.EdmType.NamespaceName != "Npgsql")
            {
                switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
                {
                    case PrimitiveTypeKind.Boolean: return "bool";
                    case PrimitiveTypeKind.Byte: case PrimitiveTypeKind.SByte: case PrimitiveTypeKind.Int16: return "int2";
                    case PrimitiveTypeKind.Int32: return "int4";
                    case PrimitiveTypeKind.Int64: return "int8";
                    case PrimitiveTypeKind.Single: return "float4";
                    case PrimitiveTypeKind.Double: return "float8";
                    case PrimitiveTypeKind.Decimal: return "numeric";
                    case PrimitiveTypeKind.DateTime: return "timestamp";
                    case PrimitiveTypeKind.Guid: return "uuid";
                    case PrimitiveTypeKind.Binary: return "bytea";
                    // Any other kind, such as Time or DateTimeOffset, becomes text in this stub,
                    // where the EF6 Npgsql provider uses time and timestamptz.
                    default: return "text";
                }
            }
            Facet f;
            if (name == "varchar" && type.Facets.TryGetValue("MaxLength", false, out f) && !f.IsUnbounded && f.Value != null)
                return "varchar(" + f.Value + ")";
            return name;
        }

        public static NpgsqlDbType DbType(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Byte: case PrimitiveTypeKind.SByte: case PrimitiveTypeKind.Int16: return NpgsqlDbType.Smallint;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Int64: return NpgsqlDbType.Bigint;
                case PrimitiveTypeKind.Single: return NpgsqlDbType.Real;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.Decimal: return NpgsqlDbType.Numeric;
                case PrimitiveTypeKind.DateTime: return NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.Guid: return NpgsqlDbType.Uuid;
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                // Time and DateTimeOffset parameters are sent as Text here, where the EF6 Npgsql
                // provider uses its time and timestamptz types.
                default: return NpgsqlDbType.Text;
            }
        }

        #endregion
    }
}
