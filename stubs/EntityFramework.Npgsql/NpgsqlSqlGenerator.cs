// Stand-in for the EF6 Npgsql provider's SQL generation: turns Entity Framework's query, insert,
// update and delete command trees into PostgreSQL text. Each relational node becomes (part of) a
// SELECT; a node is folded into its input's SELECT when that keeps the meaning, otherwise the input
// is wrapped as a derived table. Rows are trees of SQL expressions valid in the SELECT's FROM.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using NpgsqlTypes;

namespace Npgsql
{
    /// <summary>A scalar SQL expression, or a record of named values.</summary>
    sealed class SqlValue
    {
        public string Sql;
        public List<KeyValuePair<string, SqlValue>> Fields;

        public SqlValue(string sql) { Sql = sql; }
        public SqlValue(List<KeyValuePair<string, SqlValue>> fields) { Fields = fields; }

        public SqlValue Field(string name)
        {
            if (Fields == null) throw new NotSupportedException("'" + name + "' asked of a scalar value.");
            return Fields.First(f => f.Key == name).Value;
        }

        public IEnumerable<string> Leaves() => Fields == null ? new[] { Sql } : Fields.SelectMany(f => f.Value.Leaves());

        /// <summary>The same shape with the leaves replaced in order.</summary>
        public SqlValue Rebuild(IEnumerator<string> leaves)
        {
            if (Fields == null) { leaves.MoveNext(); return new SqlValue(leaves.Current); }
            return new SqlValue(Fields.Select(f => new KeyValuePair<string, SqlValue>(f.Key, f.Value.Rebuild(leaves))).ToList());
        }
    }

    sealed class SqlSelect
    {
        public string From;
        public SqlValue Row;
        public bool IsJoin, Projected, Distinct;
        public List<string> Where = new List<string>();
        public List<string> GroupBy, OrderBy;
        public string Limit, Offset;

        public bool HasClauses => Where.Count > 0 || GroupBy != null || OrderBy != null || Limit != null || Offset != null || Distinct;
    }

    public sealed class NpgsqlSqlGenerator
    {
        readonly NpgsqlProviderManifest manifest;
        readonly bool inlineConstants;
        readonly Dictionary<string, SqlValue> variables = new Dictionary<string, SqlValue>();
        int aliasCount;
        bool dml;

        /// <summary>Parameters made from the constants of a modification tree.</summary>
        public List<NpgsqlParameter> Parameters { get; } = new List<NpgsqlParameter>();

        /// <param name="inlineConstants">Write a modification tree's constants as literals (migration scripts) instead of parameters.</param>
        public NpgsqlSqlGenerator(NpgsqlProviderManifest manifest, bool inlineConstants = false)
        {
            this.manifest = manifest;
            this.inlineConstants = inlineConstants;
        }

        public static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

        public static string TableName(EntitySetBase set)
        {
            var schema = set.MetadataProperties.Contains("Schema") ? set.MetadataProperties["Schema"].Value as string : null;
            var table = set.MetadataProperties.Contains("Table") ? set.MetadataProperties["Table"].Value as string : null;
            return (string.IsNullOrEmpty(schema) ? "" : Quote(schema) + ".") + Quote(string.IsNullOrEmpty(table) ? set.Name : table);
        }

        public string Generate(DbCommandTree tree)
        {
            switch (tree)
            {
                case DbQueryCommandTree query:
                    var select = Relation(query.Query);
                    return ToSql(select, ColumnNames(select.Row));
                case DbInsertCommandTree insert:
                    return Insert(insert);
                case DbUpdateCommandTree update:
                    return Update(update);
                case DbDeleteCommandTree delete:
                    dml = true;
                    var table = BindTarget(delete.Target);
                    return "DELETE FROM " + table + Predicate(delete.Predicate);
                default:
                    throw new NotSupportedException("The Npgsql provider does not generate " + tree.GetType().Name + ".");
            }
        }

        #region Modification commands

        string BindTarget(DbExpressionBinding target)
        {
            var set = ((DbScanExpression)target.Expression).Target;
            variables[target.VariableName] = new SqlValue(set.ElementType.Members.OfType<EdmProperty>()
                .Select(p => new KeyValuePair<string, SqlValue>(p.Name, new SqlValue(Quote(p.Name)))).ToList());
            return TableName(set);
        }

        string Predicate(DbExpression predicate) => predicate == null ? "" : " WHERE " + Scalar(predicate);

        string Returning(DbExpression returning)
        {
            if (returning == null) return "";
            var row = Visit(returning);
            return " RETURNING " + string.Join(", ", row.Fields.Select(f => f.Value.Sql + " AS " + Quote(f.Key)));
        }

        static string Column(DbSetClause clause) => Quote(((DbPropertyExpression)clause.Property).Property.Name);

        string Insert(DbInsertCommandTree tree)
        {
            dml = true;
            var sb = new StringBuilder("INSERT INTO ").Append(BindTarget(tree.Target));
            var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
            if (clauses.Count == 0) sb.Append(" DEFAULT VALUES");
            else sb.Append(" (").Append(string.Join(", ", clauses.Select(Column))).Append(") VALUES (")
                   .Append(string.Join(", ", clauses.Select(c => Scalar(c.Value)))).Append(")");
            return sb.Append(Returning(tree.Returning)).ToString();
        }

        string Update(DbUpdateCommandTree tree)
        {
            dml = true;
            var table = BindTarget(tree.Target);
            var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
            // With nothing to set, the row is still touched so the affected count proves it exists.
            var first = Quote(((DbScanExpression)tree.Target.Expression).Target.ElementType.KeyMembers.First().Name);
            var sets = clauses.Count == 0 ? first + " = " + first : string.Join(", ", clauses.Select(c => Column(c) + " = " + Scalar(c.Value)));
            return "UPDATE " + table + " SET " + sets + Predicate(tree.Predicate) + Returning(tree.Returning);
        }

        #endregion

        #region Relations

        string NewAlias(string prefix) => Quote(prefix + (++aliasCount));

        static SqlValue RowOf(EdmType type, Func<string, string> leaf)
        {
            if (type is StructuralType structural)
                return new SqlValue(structural.Members.OfType<EdmProperty>()
                    .Select(p => new KeyValuePair<string, SqlValue>(p.Name, RowOf(p.TypeUsage.EdmType, n => leaf(p.Name))))
                    .ToList());
            return new SqlValue(leaf(null));
        }

        static EdmType ElementType(DbExpression collection) => ((CollectionType)collection.ResultType.EdmType).TypeUsage.EdmType;

        static List<string> ColumnNames(SqlValue row)
        {
            if (row.Fields != null && row.Fields.All(f => f.Value.Fields == null))
            {
                var names = row.Fields.Select(f => f.Key).ToList();
                if (names.Distinct().Count() == names.Count && names.All(n => Encoding.UTF8.GetByteCount(n) < 64)) return names;
            }
            return row.Leaves().Select((_, i) => "C" + (i + 1)).ToList();
        }

        static string Unordinal(string sql) => sql.All(char.IsDigit) ? "CAST(" + sql + " AS int4)" : sql;

        string ToSql(SqlSelect s, List<string> names)
        {
            var sb = new StringBuilder("SELECT ");
            if (s.Distinct) sb.Append("DISTINCT ");
            sb.Append(string.Join(", ", s.Row.Leaves().Select((l, i) => l + " AS " + Quote(names[i]))));
            if (s.From != null) sb.Append(" FROM ").Append(s.From);
            if (s.Where.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", s.Where));
            if (s.GroupBy != null && s.GroupBy.Count > 0) sb.Append(" GROUP BY ").Append(string.Join(", ", s.GroupBy.Select(Unordinal)));
            if (s.OrderBy != null && s.OrderBy.Count > 0) sb.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy));
            if (s.Limit != null) sb.Append(" LIMIT ").Append(s.Limit);
            if (s.Offset != null) sb.Append(" OFFSET ").Append(s.Offset);
            return sb.ToString();
        }

        SqlSelect Wrap(SqlSelect s, string prefix = "Extent", bool lateral = false)
        {
            var names = ColumnNames(s.Row);
            var alias = NewAlias(prefix);
            return new SqlSelect
            {
                From = (lateral ? "LATERAL " : "") + "(" + ToSql(s, names) + ") AS " + alias,
                Row = s.Row.Rebuild(names.Select(n => alias + "." + Quote(n)).GetEnumerator())
            };
        }

        SqlSelect Bound(DbExpressionBinding binding, Func<SqlSelect, bool> mustWrap)
        {
            var s = Relation(binding.Expression);
            if (mustWrap(s)) s = Wrap(s);
            variables[binding.VariableName] = s.Row;
            return s;
        }

        /// <summary>The FROM item of a join input, wrapping the input where its row would not survive.</summary>
        string JoinItem(DbExpressionBinding binding, bool nullable, bool lateral)
        {
            var s = Relation(binding.Expression);
            if (lateral || s.HasClauses || (nullable && s.Projected)) s = Wrap(s, "Join", lateral);
            variables[binding.VariableName] = s.Row;
            return s.IsJoin ? "(" + s.From + ")" : s.From;
        }

        SqlSelect JoinResult(string from, IList<DbExpressionBinding> inputs)
        {
            var fields = inputs.Select(b => new KeyValuePair<string, SqlValue>(b.VariableName, variables[b.VariableName])).ToList();
            return new SqlSelect { From = from, Row = new SqlValue(fields), IsJoin = true, Projected = true };
        }

        string Order(DbSortClause key) => Unordinal(Scalar(key.Expression)) + (key.Ascending ? " ASC" : " DESC") + (key.Ascending ? " NULLS FIRST" : " NULLS LAST");

        SqlSelect Relation(DbExpression e)
        {
            SqlSelect s;
            switch (e)
            {
                case DbScanExpression scan:
                    var alias = NewAlias("Extent");
                    var source = scan.Target.DefiningQuery != null ? "(" + scan.Target.DefiningQuery + ")" : TableName(scan.Target);
                    return new SqlSelect { From = source + " AS " + alias, Row = RowOf(scan.Target.ElementType, c => alias + "." + Quote(c)) };

                case DbFilterExpression filter:
                    s = Bound(filter.Input, x => x.Distinct || x.GroupBy != null || x.Limit != null || x.Offset != null);
                    s.Where.Add(Scalar(filter.Predicate));
                    return s;

                case DbProjectExpression project:
                    s = Bound(project.Input, x => x.Distinct);
                    s.Row = Visit(project.Projection);
                    s.Projected = true;
                    return s;

                case DbSortExpression sort:
                    s = Bound(sort.Input, x => x.Distinct || x.Limit != null || x.Offset != null);
                    s.OrderBy = sort.SortOrder.Select(Order).ToList();
                    return s;

                case DbSkipExpression skip:
                    s = Bound(skip.Input, x => x.Distinct || x.Limit != null || x.Offset != null);
                    s.OrderBy = skip.SortOrder.Select(Order).ToList();
                    s.Offset = Scalar(skip.Count);
                    return s;

                case DbLimitExpression limit:
                    s = Relation(limit.Argument);
                    if (s.Limit != null) s = Wrap(s);
                    s.Limit = Scalar(limit.Limit);
                    return s;

                case DbDistinctExpression distinct:
                    s = Relation(distinct.Argument);
                    if (s.Limit != null || s.Offset != null || s.OrderBy != null) s = Wrap(s);
                    s.Distinct = true;
                    return s;

                case DbGroupByExpression group:
                    s = Relation(group.Input.Expression);
                    if (s.HasClauses && (s.Distinct || s.GroupBy != null || s.OrderBy != null || s.Limit != null || s.Offset != null)) s = Wrap(s);
                    variables[group.Input.VariableName] = s.Row;
                    variables[group.Input.GroupVariableName] = s.Row;
                    var rowType = (RowType)ElementType(group);
                    var fields = new List<KeyValuePair<string, SqlValue>>();
                    s.GroupBy = new List<string>();
                    for (int i = 0; i < group.Keys.Count; i++)
                    {
                        var key = Scalar(group.Keys[i]);
                        s.GroupBy.Add(key);
                        fields.Add(new KeyValuePair<string, SqlValue>(rowType.Properties[i].Name, new SqlValue(key)));
                    }
                    for (int i = 0; i < group.Aggregates.Count; i++)
                        fields.Add(new KeyValuePair<string, SqlValue>(rowType.Properties[group.Keys.Count + i].Name, new SqlValue(Aggregate(group.Aggregates[i]))));
                    s.Row = new SqlValue(fields);
                    s.Projected = true;
                    return s;

                case DbJoinExpression join:
                    var left = JoinItem(join.Left, join.ExpressionKind == DbExpressionKind.FullOuterJoin, false);
                    var right = JoinItem(join.Right, join.ExpressionKind != DbExpressionKind.InnerJoin, false);
                    var kind = join.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN "
                        : join.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                    return JoinResult(left + kind + right + " ON " + Scalar(join.JoinCondition), new[] { join.Left, join.Right });

                case DbCrossJoinExpression cross:
                    var items = cross.Inputs.Select(b => JoinItem(b, false, false)).ToList();
                    return JoinResult(string.Join(" CROSS JOIN ", items), cross.Inputs);

                case DbApplyExpression apply:
                    var outer = JoinItem(apply.Input, false, false);
                    var applied = JoinItem(apply.Apply, apply.ExpressionKind == DbExpressionKind.OuterApply, true);
                    var from = apply.ExpressionKind == DbExpressionKind.CrossApply
                        ? outer + " CROSS JOIN " + applied : outer + " LEFT OUTER JOIN " + applied + " ON TRUE";
                    return JoinResult(from, new[] { apply.Input, apply.Apply });

                case DbUnionAllExpression _:
                case DbIntersectExpression _:
                case DbExceptExpression _:
                    var binary = (DbBinaryExpression)e;
                    var l = Relation(binary.Left);
                    var r = Relation(binary.Right);
                    var names = ColumnNames(l.Row);
                    var op = e is DbUnionAllExpression ? " UNION ALL " : e is DbIntersectExpression ? " INTERSECT " : " EXCEPT ";
                    var setAlias = NewAlias("Union");
                    return new SqlSelect
                    {
                        From = "((" + ToSql(l, names) + ")" + op + "(" + ToSql(r, names) + ")) AS " + setAlias,
                        Row = l.Row.Rebuild(names.Select(n => setAlias + "." + Quote(n)).GetEnumerator())
                    };

                case DbNewInstanceExpression multiset:
                    var rows = multiset.Arguments.Select(a => new SqlSelect { Row = Visit(a) }).ToList();
                    if (rows.Count == 0)
                    {
                        var empty = new SqlSelect { Row = RowOf(ElementType(e), c => "CAST(NULL AS int4)") };
                        empty.Where.Add("FALSE");
                        rows.Add(empty);
                    }
                    var rowNames = ColumnNames(rows[0].Row);
                    var single = NewAlias("SingleRowTable");
                    return new SqlSelect
                    {
                        From = "(" + string.Join(" UNION ALL ", rows.Select(x => ToSql(x, rowNames))) + ") AS " + single,
                        Row = rows[0].Row.Rebuild(rowNames.Select(n => single + "." + Quote(n)).GetEnumerator())
                    };

                default:
                    throw new NotSupportedException("The Npgsql provider does not translate " + e.ExpressionKind + " as a relation.");
            }
        }

        string Aggregate(DbAggregate aggregate)
        {
            var function = ((DbFunctionAggregate)aggregate).Function;
            var argument = aggregate.Arguments.Count == 0 ? "*" : Scalar(aggregate.Arguments[0]);
            var distinct = ((DbFunctionAggregate)aggregate).Distinct ? "DISTINCT " : "";
            string name;
            switch (function.Name)
            {
                case "Count": return "CAST(count(" + distinct + argument + ") AS int4)";
                case "BigCount": return "count(" + distinct + argument + ")";
                case "Avg": name = "avg"; break;
                case "StDev": name = "stddev_samp"; break;
                case "StDevP": name = "stddev_pop"; break;
                case "Var": name = "var_samp"; break;
                case "VarP": name = "var_pop"; break;
                default: name = function.Name.ToLowerInvariant(); break;
            }
            return "CAST(" + name + "(" + distinct + argument + ") AS " + CastType(aggregate.ResultType) + ")";
        }

        #endregion

        #region Scalars

        string Scalar(DbExpression e)
        {
            var value = Visit(e);
            if (value.Fields == null) return value.Sql;
            var leaves = value.Leaves().ToList();
            if (leaves.Count == 1) return leaves[0];
            throw new NotSupportedException("A record was used where one value is expected.");
        }

        SqlValue Visit(DbExpression e)
        {
            switch (e)
            {
                case DbVariableReferenceExpression variable:
                    return variables[variable.VariableName];
                case DbPropertyExpression property:
                    return Visit(property.Instance).Field(property.Property.Name);
                case DbNewInstanceExpression instance when instance.ResultType.EdmType is RowType row:
                    return new SqlValue(row.Properties.Select((p, i) => new KeyValuePair<string, SqlValue>(p.Name, Visit(instance.Arguments[i]))).ToList());
                case DbParameterReferenceExpression parameter:
                    return new SqlValue("@" + parameter.ParameterName);
                case DbConstantExpression constant:
                    return new SqlValue(dml && !inlineConstants ? Parameter(constant) : Literal(constant.Value, constant.ResultType));
                case DbNullExpression _:
                    return new SqlValue("CAST(NULL AS " + CastType(e.ResultType) + ")");
                default:
                    return new SqlValue(ScalarSql(e));
            }
        }

        string ScalarSql(DbExpression e)
        {
            switch (e)
            {
                case DbComparisonExpression c:
                    string op;
                    switch (c.ExpressionKind)
                    {
                        case DbExpressionKind.Equals: op = " = "; break;
                        case DbExpressionKind.NotEquals: op = " <> "; break;
                        case DbExpressionKind.LessThan: op = " < "; break;
                        case DbExpressionKind.LessThanOrEquals: op = " <= "; break;
                        case DbExpressionKind.GreaterThan: op = " > "; break;
                        default: op = " >= "; break;
                    }
                    return "(" + Scalar(c.Left) + op + Scalar(c.Right) + ")";
                case DbAndExpression and:
                    return "(" + Scalar(and.Left) + " AND " + Scalar(and.Right) + ")";
                case DbOrExpression or:
                    return "(" + Scalar(or.Left) + " OR " + Scalar(or.Right) + ")";
                case DbNotExpression not:
                    return "(NOT " + Scalar(not.Argument) + ")";
                case DbIsNullExpression isNull:
                    return "(" + Visit(isNull.Argument).Leaves().First() + " IS NULL)";
                case DbArithmeticExpression a:
                    if (a.ExpressionKind == DbExpressionKind.UnaryMinus) return "(-" + Scalar(a.Arguments[0]) + ")";
                    var arithmetic = a.ExpressionKind == DbExpressionKind.Plus ? " + " : a.ExpressionKind == DbExpressionKind.Minus ? " - "
                        : a.ExpressionKind == DbExpressionKind.Multiply ? " * " : a.ExpressionKind == DbExpressionKind.Divide ? " / " : " % ";
                    return "(" + Scalar(a.Arguments[0]) + arithmetic + Scalar(a.Arguments[1]) + ")";
                case DbCaseExpression @case:
                    var sb = new StringBuilder("CASE");
                    for (int i = 0; i < @case.When.Count; i++)
                        sb.Append(" WHEN ").Append(Scalar(@case.When[i])).Append(" THEN ").Append(Scalar(@case.Then[i]));
                    return sb.Append(" ELSE ").Append(Scalar(@case.Else)).Append(" END").ToString();
                case DbCastExpression cast:
                    return "CAST(" + Scalar(cast.Argument) + " AS " + CastType(cast.ResultType) + ")";
                case DbLikeExpression like:
                    var escape = like.Escape is DbNullExpression ? "''" : Scalar(like.Escape);
                    return "(" + Scalar(like.Argument) + " LIKE " + Scalar(like.Pattern) + " ESCAPE " + escape + ")";
                case DbInExpression @in:
                    return "(" + Scalar(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Scalar)) + "))";
                case DbElementExpression element:
                    var inner = Relation(element.Argument);
                    return "(" + ToSql(inner, ColumnNames(inner.Row)) + ")";
                case DbIsEmptyExpression isEmpty:
                    var subquery = Relation(isEmpty.Argument);
                    return "(NOT EXISTS (" + ToSql(subquery, ColumnNames(subquery.Row)) + "))";
                case DbQuantifierExpression quantifier:
                    var q = Bound(quantifier.Input, x => x.Distinct || x.GroupBy != null || x.Limit != null || x.Offset != null);
                    var predicate = Scalar(quantifier.Predicate);
                    q.Where.Add(quantifier.ExpressionKind == DbExpressionKind.Any ? predicate : "(NOT COALESCE(" + predicate + ", FALSE))");
                    return "(" + (quantifier.ExpressionKind == DbExpressionKind.Any ? "" : "NOT ") + "EXISTS (" + ToSql(q, ColumnNames(q.Row)) + "))";
                case DbFunctionExpression function:
                    return Function(function);
                default:
                    throw new NotSupportedException("The Npgsql provider does not translate " + e.ExpressionKind + ".");
            }
        }

        string Function(DbFunctionExpression e)
        {
            var a = e.Arguments.Select(Scalar).ToList();
            if (e.Function.NamespaceName != "Edm")
                return (e.Function.Schema != null && e.Function.NamespaceName != NpgsqlProviderManifest.ProviderNamespace ? Quote(e.Function.Schema) + "." : "")
                    + (e.Function.MetadataProperties.Contains("StoreFunctionNameAttribute") ? (string)e.Function.MetadataProperties["StoreFunctionNameAttribute"].Value : e.Function.Name)
                    + "(" + string.Join(", ", a) + ")";
            string Part(string part) => "CAST(date_part('" + part + "', " + a[0] + ") AS int4)";
            string Add(string unit) => "(" + a[0] + " + make_interval(" + unit + " => " + a[1] + "))";
            string Epoch(double seconds) => "CAST(floor(date_part('epoch', " + a[1] + " - " + a[0] + ") / " + seconds.ToString(CultureInfo.InvariantCulture) + ") AS int4)";
            switch (e.Function.Name)
            {
                case "Concat": return "(" + a[0] + " || " + a[1] + ")";
                case "Contains": return "(strpos(" + a[0] + ", " + a[1] + ") > 0)";
                case "StartsWith": return "(left(" + a[0] + ", char_length(" + a[1] + ")) = " + a[1] + ")";
                case "EndsWith": return "(right(" + a[0] + ", char_length(" + a[1] + ")) = " + a[1] + ")";
                case "IndexOf": return "strpos(" + a[1] + ", " + a[0] + ")";
                case "Length": return "char_length(" + a[0] + ")";
                case "Left": return "left(" + a[0] + ", " + a[1] + ")";
                case "Right": return "right(" + a[0] + ", " + a[1] + ")";
                case "Substring": return "substr(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "Trim": return "btrim(" + a[0] + ")";
                case "LTrim": return "ltrim(" + a[0] + ")";
                case "RTrim": return "rtrim(" + a[0] + ")";
                case "ToLower": return "lower(" + a[0] + ")";
                case "ToUpper": return "upper(" + a[0] + ")";
                case "Replace": return "replace(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "Reverse": return "reverse(" + a[0] + ")";
                case "Year": return Part("year");
                case "Month": return Part("month");
                case "Day": return Part("day");
                case "Hour": return Part("hour");
                case "Minute": return Part("minute");
                case "Second": return "CAST(floor(date_part('second', " + a[0] + ")) AS int4)";
                case "Millisecond": return "(CAST(floor(date_part('milliseconds', " + a[0] + ")) AS int4) % 1000)";
                case "DayOfYear": return Part("doy");
                case "CurrentDateTime": return "LOCALTIMESTAMP";
                case "CurrentUtcDateTime": return "(now() AT TIME ZONE 'UTC')";
                case "CurrentDateTimeOffset": return "now()";
                case "TruncateTime": return "date_trunc('day', " + a[0] + ")";
                case "CreateDateTime": return "make_timestamp(" + a[0] + ", " + a[1] + ", " + a[2] + ", " + a[3] + ", " + a[4] + ", CAST(" + a[5] + " AS float8))";
                case "AddYears": return Add("years");
                case "AddMonths": return Add("months");
                case "AddDays": return Add("days");
                case "AddHours": return Add("hours");
                case "AddMinutes": return Add("mins");
                case "AddSeconds": return Add("secs");
                case "AddMilliseconds": return "(" + a[0] + " + make_interval(secs => " + a[1] + " / 1000.0))";
                case "DiffYears": return "(" + Part2("year") + ")";
                case "DiffMonths": return "(" + Part2("year") + " * 12 + " + Part2("month") + ")";
                case "DiffDays": return "CAST(date_trunc('day', " + a[1] + ")::date - date_trunc('day', " + a[0] + ")::date AS int4)";
                case "DiffHours": return Epoch(3600);
                case "DiffMinutes": return Epoch(60);
                case "DiffSeconds": return Epoch(1);
                case "Abs": return "abs(" + a[0] + ")";
                case "Ceiling": return "ceiling(" + a[0] + ")";
                case "Floor": return "floor(" + a[0] + ")";
                case "Power": return "power(" + a[0] + ", " + a[1] + ")";
                case "Round": return a.Count == 1 ? "round(" + a[0] + ")" : "CAST(round(CAST(" + a[0] + " AS numeric), " + a[1] + ") AS " + CastType(e.ResultType) + ")";
                case "Truncate": return "CAST(trunc(CAST(" + a[0] + " AS numeric), " + a[1] + ") AS " + CastType(e.ResultType) + ")";
                case "NewGuid": return "gen_random_uuid()";
                case "BitwiseAnd": return "(" + a[0] + " & " + a[1] + ")";
                case "BitwiseOr": return "(" + a[0] + " | " + a[1] + ")";
                case "BitwiseXor": return "(" + a[0] + " # " + a[1] + ")";
                case "BitwiseNot": return "(~" + a[0] + ")";
                default: throw new NotSupportedException("The Npgsql provider does not translate the function Edm." + e.Function.Name + ".");
            }
            string Part2(string part) => "(CAST(date_part('" + part + "', " + a[1] + ") AS int4) - CAST(date_part('" + part + "', " + a[0] + ") AS int4))";
        }

        #endregion

        #region Types and values

        /// <summary>The PostgreSQL type name for a type usage, in either EDM or store space.</summary>
        string CastType(TypeUsage type)
        {
            var primitive = (PrimitiveType)type.EdmType;
            var store = primitive.NamespaceName == NpgsqlProviderManifest.ProviderNamespace ? type : manifest.GetStoreType(type);
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String: return "text";
                case PrimitiveTypeKind.Decimal: return "numeric";
                case PrimitiveTypeKind.Binary: return "bytea";
            }
            return NpgsqlMigrationSqlGenerator.PgTypeName(store.EdmType.Name);
        }

        string Parameter(DbConstantExpression constant)
        {
            var parameter = new NpgsqlParameter("p" + Parameters.Count, constant.Value ?? DBNull.Value)
            {
                NpgsqlDbType = DbType(((PrimitiveType)constant.ResultType.EdmType).PrimitiveTypeKind)
            };
            Parameters.Add(parameter);
            return "@" + parameter.ParameterName;
        }

        public static NpgsqlDbType DbType(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return NpgsqlDbType.Smallint;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Int64: return NpgsqlDbType.Bigint;
                case PrimitiveTypeKind.DateTime: return NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.DateTimeOffset: return NpgsqlDbType.TimestampTz;
                case PrimitiveTypeKind.Time: return NpgsqlDbType.Interval;
                case PrimitiveTypeKind.Decimal: return NpgsqlDbType.Numeric;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.Single: return NpgsqlDbType.Real;
                case PrimitiveTypeKind.Guid: return NpgsqlDbType.Uuid;
                default: return NpgsqlDbType.Text;
            }
        }

        /// <summary>A constant written into the SQL text.</summary>
        public static string Literal(object value, TypeUsage type)
        {
            if (value == null) return "NULL";
            var inv = CultureInfo.InvariantCulture;
            switch (value)
            {
                case bool b: return b ? "TRUE" : "FALSE";
                case byte _:
                case sbyte _:
                case short _: return "CAST(" + Convert.ToString(value, inv) + " AS int2)";
                case int i: return i.ToString(inv);
                case long l: return "CAST(" + l.ToString(inv) + " AS int8)";
                case decimal d: return "CAST(" + d.ToString(inv) + " AS numeric)";
                case double d: return "CAST('" + d.ToString("R", inv) + "' AS float8)";
                case float f: return "CAST('" + f.ToString("R", inv) + "' AS float4)";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case DateTime dt: return "TIMESTAMP '" + dt.ToString("yyyy-MM-dd HH:mm:ss.ffffff", inv) + "'";
                case DateTimeOffset dto: return "TIMESTAMPTZ '" + dto.ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", inv) + "'";
                case TimeSpan ts: return "INTERVAL '" + ts.TotalSeconds.ToString("R", inv) + " seconds'";
                case Guid g: return "CAST('" + g.ToString() + "' AS uuid)";
                case byte[] bytes: return "decode('" + BitConverter.ToString(bytes).Replace("-", "") + "', 'hex')";
                default: throw new NotSupportedException("The Npgsql provider cannot write a constant of type " + value.GetType() + ".");
            }
        }

        #endregion
    }
}
