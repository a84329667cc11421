// Stand-in for the EF6 Npgsql provider's migration SQL generator: the DDL for the operations that
// code-first migrations and automatic migrations produce (tables, columns, keys, indexes, renames,
// moves, the migration history rows), written for PostgreSQL. Given SQL operations pass unchanged.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Npgsql
{
    /// <summary>
    /// Turns EF6 migration operations into PostgreSQL statements. Each Generate call resets the
    /// statement list and the manifest from the token, then a type switch appends statements in
    /// input order; it throws NotSupportedException for idempotent scripts and unknown operations.
    /// A table name without a dot goes to schema dbo. A name over 63 UTF-8 bytes keeps its first 50
    /// characters plus an underscore and 8 hex digits of its MD5 hash. Column types map SQL Server
    /// store names first. Timestamp columns get bytea and integer identities get serial types.
    /// Strings with no length, or a length over 10485760, get text.
    /// </summary>
    public class NpgsqlMigrationSqlGenerator : MigrationSqlGenerator
    {
        List<MigrationStatement> statements;
        NpgsqlProviderManifest manifest;

        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            statements = new List<MigrationStatement>();
            manifest = new NpgsqlProviderManifest(providerManifestToken);
            foreach (var operation in migrationOperations) Generate(operation);
            return statements;
        }

        void Emit(string sql, bool suppressTransaction = false) =>
            statements.Add(new MigrationStatement { Sql = sql, SuppressTransaction = suppressTransaction });

        static string Q(string identifier) => NpgsqlSqlGenerator.Quote(identifier);

        static string Schema(string name) => name.Contains('.') ? name.Substring(0, name.IndexOf('.')) : "dbo";
        static string Bare(string name) => name.Contains('.') ? name.Substring(name.IndexOf('.') + 1) : name;
        static string Table(string name) => Q(Schema(name)) + "." + Q(Bare(name));

        /// <summary>PostgreSQL keeps 63 bytes of a name; longer ones get a stable hashed ending.</summary>
        static string Name(string name)
        {
            if (Encoding.UTF8.GetByteCount(name) <= 63) return name;
            using (var md5 = MD5.Create())
            {
                var hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(name))).Replace("-", "").Substring(0, 8);
                return name.Substring(0, 50) + "_" + hash;
            }
        }

        /// <summary>Index names are per schema in PostgreSQL, so each carries its table's name.</summary>
        static string IndexName(string table, string index) => Name(Bare(table) + "_" + index);

        static string Columns(IEnumerable<string> columns) => string.Join(", ", columns.Select(Q));

        void EnsureSchema(string name) => Emit("CREATE SCHEMA IF NOT EXISTS " + Q(Schema(name)));

        void Generate(MigrationOperation operation)
        {
            switch (operation)
            {
                case CreateTableOperation create:
                    EnsureSchema(create.Name);
                    var parts = create.Columns.Select(c => Q(c.Name) + " " + ColumnDefinition(c)).ToList();
                    if (create.PrimaryKey != null)
                        parts.Add("CONSTRAINT " + Q(Name(create.PrimaryKey.Name)) + " PRIMARY KEY (" + Columns(create.PrimaryKey.Columns) + ")");
                    Emit("CREATE TABLE " + Table(create.Name) + " (" + string.Join(", ", parts) + ")");
                    break;
                case DropTableOperation drop:
                    Emit("DROP TABLE " + Table(drop.Name));
                    break;
                case RenameTableOperation rename:
                    Emit("ALTER TABLE " + Table(rename.Name) + " RENAME TO " + Q(Bare(rename.NewName)));
                    break;
                case MoveTableOperation move:
                    EnsureSchema(move.NewSchema + ".x");
                    Emit("ALTER TABLE " + Table(move.Name) + " SET SCHEMA " + Q(move.NewSchema));
                    break;
                case AddColumnOperation add:
                    var column = add.Column;
                    if (!column.IsNullable.GetValueOrDefault(true) && column.DefaultValue == null && string.IsNullOrWhiteSpace(column.DefaultValueSql)
                        && !column.IsIdentity && !column.IsTimestamp)
                        column.DefaultValue = column.ClrDefaultValue;
                    Emit("ALTER TABLE " + Table(add.Table) + " ADD COLUMN " + Q(column.Name) + " " + ColumnDefinition(column));
                    break;
                case DropColumnOperation dropColumn:
                    Emit("ALTER TABLE " + Table(dropColumn.Table) + " DROP COLUMN " + Q(dropColumn.Name));
                    break;
                case AlterColumnOperation alter:
                    var c = alter.Column;
                    var type = ColumnType(c);
                    var sql = "ALTER TABLE " + Table(alter.Table) + " ALTER COLUMN " + Q(c.Name) + " TYPE " + type + " USING " + Q(c.Name) + "::" + type
                        + ", ALTER COLUMN " + Q(c.Name) + (c.IsNullable.GetValueOrDefault(true) ? " DROP NOT NULL" : " SET NOT NULL");
                    var defaultValue = Default(c);
                    sql += ", ALTER COLUMN " + Q(c.Name) + (defaultValue == null ? " DROP DEFAULT" : " SET" + defaultValue);
                    Emit(sql);
                    break;
                case RenameColumnOperation renameColumn:
                    Emit("ALTER TABLE " + Table(renameColumn.Table) + " RENAME COLUMN " + Q(renameColumn.Name) + " TO " + Q(renameColumn.NewName));
                    break;
                case AddPrimaryKeyOperation addKey:
                    Emit("ALTER TABLE " + Table(addKey.Table) + " ADD CONSTRAINT " + Q(Name(addKey.Name)) + " PRIMARY KEY (" + Columns(addKey.Columns) + ")");
                    break;
                case DropPrimaryKeyOperation dropKey:
                    Emit("ALTER TABLE " + Table(dropKey.Table) + " DROP CONSTRAINT " + Q(Name(dropKey.Name)));
                    break;
                case AddForeignKeyOperation foreignKey:
                    Emit("ALTER TABLE " + Table(foreignKey.DependentTable) + " ADD CONSTRAINT " + Q(Name(foreignKey.Name))
                        + " FOREIGN KEY (" + Columns(foreignKey.DependentColumns) + ") REFERENCES " + Table(foreignKey.PrincipalTable)
                        + " (" + Columns(foreignKey.PrincipalColumns) + ")" + (foreignKey.CascadeDelete ? " ON DELETE CASCADE" : ""));
                    break;
                case DropForeignKeyOperation dropForeignKey:
                    Emit("ALTER TABLE " + Table(dropForeignKey.DependentTable) + " DROP CONSTRAINT " + Q(Name(dropForeignKey.Name)));
                    break;
                case CreateIndexOperation index:
                    Emit("CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + Q(IndexName(index.Table, index.Name)) + " ON " + Table(index.Table)
                        + " (" + Columns(index.Columns) + ")");
                    break;
                case DropIndexOperation dropIndex:
                    Emit("DROP INDEX " + Q(Schema(dropIndex.Table)) + "." + Q(IndexName(dropIndex.Table, dropIndex.Name)));
                    break;
                case RenameIndexOperation renameIndex:
                    Emit("ALTER INDEX " + Q(Schema(renameIndex.Table)) + "." + Q(IndexName(renameIndex.Table, renameIndex.Name))
                        + " RENAME TO " + Q(IndexName(renameIndex.Table, renameIndex.NewName)));
                    break;
                case SqlOperation given:
                    Emit(given.Sql, given.SuppressTransaction);
                    break;
                case HistoryOperation history:
                    foreach (var tree in history.CommandTrees)
                        Emit(new NpgsqlSqlGenerator(manifest, inlineConstants: true).Generate(tree));
                    break;
                case UpdateDatabaseOperation _:
                    throw new NotSupportedException("The Npgsql provider does not write idempotent migration scripts.");
                default:
                    throw new NotSupportedException("The Npgsql provider does not generate " + operation.GetType().Name + ".");
            }
        }

        string ColumnDefinition(ColumnModel column)
        {
            return ColumnType(column) + (column.IsNullable.GetValueOrDefault(true) ? "" : " NOT NULL") + (Default(column) ?? "");
        }

        string Default(ColumnModel column)
        {
            if (!string.IsNullOrWhiteSpace(column.DefaultValueSql)) return " DEFAULT " + column.DefaultValueSql;
            if (column.DefaultValue != null) return " DEFAULT " + NpgsqlSqlGenerator.Literal(column.DefaultValue, null);
            if (column.IsIdentity && column.Type == PrimitiveTypeKind.Guid) return " DEFAULT gen_random_uuid()";
            return null;
        }

        /// <summary>The SQL Server names a model may give, as their PostgreSQL types.</summary>
        public static string PgTypeName(string storeType)
        {
            switch (storeType.ToLowerInvariant())
            {
                case "ntext": case "xml": return "text";
                case "nvarchar": return "varchar";
                case "nchar": case "char": return "bpchar";
                case "image": case "varbinary": case "binary": case "rowversion": return "bytea";
                case "datetime": case "datetime2": case "smalldatetime": return "timestamp";
                case "datetimeoffset": return "timestamptz";
                case "bit": return "bool";
                case "tinyint": case "smallint": return "int2";
                case "int": return "int4";
                case "bigint": return "int8";
                case "float": return "float8";
                case "real": return "float4";
                case "money": case "decimal": return "numeric";
                case "uniqueidentifier": return "uuid";
                case "time": return "interval";
                default: return storeType;
            }
        }

        string ColumnType(ColumnModel c)
        {
            var pg = c.StoreType != null ? PgTypeName(c.StoreType) : null;
            if (c.IsTimestamp) return "bytea";
            if (c.IsIdentity)
            {
                if (c.Type == PrimitiveTypeKind.Int32) return "serial";
                if (c.Type == PrimitiveTypeKind.Int64) return "bigserial";
                if (c.Type == PrimitiveTypeKind.Int16) return "smallserial";
            }
            switch (pg ?? manifest.GetStoreType(c.TypeUsage).EdmType.Name)
            {
                case "varchar":
                case "bpchar":
                    if (c.MaxLength == null || c.MaxLength > 10485760) return "text";
                    return (pg == "bpchar" || c.IsFixedLength == true ? "char(" : "varchar(") + c.MaxLength + ")";
                case "numeric":
                    return c.StoreType != null && c.StoreType.ToLowerInvariant() == "money" ? "numeric(19,4)"
                        : "numeric(" + (c.Precision ?? 18) + "," + (c.Scale ?? 2) + ")";
                case "timestamp":
                    return c.Precision != null ? "timestamp(" + Math.Min((int)c.Precision, 6) + ")" : "timestamp";
                case string name:
                    return name;
            }
            return null;
        }
    }
}
