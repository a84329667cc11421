// Stand-in for the EF6 Npgsql provider's services (EntityFramework6.Npgsql is not served): what
// Entity Framework 6 calls of a provider. Register it in the config file's entityFramework section
// as <provider invariantName="Npgsql" type="Npgsql.NpgsqlServices, EntityFramework.Npgsql" />, with
// Npgsql's factory under system.data/DbProviderFactories. It brings its migration SQL generator and
// table existence checker along as dependency resolvers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Migrations.Sql;
using System.Linq;

namespace Npgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        public const string ProviderInvariantName = "Npgsql";
        const string ManifestToken = "9.5";

        public static NpgsqlServices Instance { get; } = new NpgsqlServices();

        public NpgsqlServices()
        {
            AddDependencyResolver(new SingletonDependencyResolver<Func<MigrationSqlGenerator>>(
                () => new NpgsqlMigrationSqlGenerator(), ProviderInvariantName));
            AddDependencyResolver(new SingletonDependencyResolver<TableExistenceChecker>(
                new NpgsqlTableExistenceChecker(), ProviderInvariantName));
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var generator = new NpgsqlSqlGenerator((NpgsqlProviderManifest)providerManifest);
            var command = new NpgsqlCommand(generator.Generate(commandTree));
            foreach (var parameter in commandTree.Parameters)
            {
                var kind = ((PrimitiveType)parameter.Value.EdmType).PrimitiveTypeKind;
                command.Parameters.Add(new NpgsqlParameter(parameter.Key, NpgsqlSqlGenerator.DbType(kind)));
            }
            command.Parameters.AddRange(generator.Parameters.ToArray());
            return CreateCommandDefinition(command);
        }

        /// <summary>
        /// Always returns the fixed token and never opens or reads the connection, so every
        /// manifest here is built from the same token. The EF6 Npgsql provider instead derives the
        /// token from the server version of the connection it is given.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => ManifestToken;

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new NpgsqlProviderManifest(manifestToken);

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
        {
            parameter.Value = value ?? DBNull.Value;
        }

        #region Database create, exists, delete

        static string DatabaseName(DbConnection connection) => new NpgsqlConnectionStringBuilder(connection.ConnectionString).Database;

        /// <summary>Runs a command on the server's maintenance database with the connection's credentials.</summary>
        static T OnServer<T>(DbConnection connection, int? timeout, string sql, Func<NpgsqlCommand, T> run)
        {
            var builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString) { Database = "postgres", Pooling = false };
            using (var server = new NpgsqlConnection(builder.ConnectionString))
            using (var command = new NpgsqlCommand(sql, server))
            {
                if (timeout.HasValue) command.CommandTimeout = timeout.Value;
                command.Parameters.AddWithValue("name", DatabaseName(connection));
                server.Open();
                return run(command);
            }
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return OnServer(connection, commandTimeout, "SELECT count(*) FROM pg_database WHERE datname = @name",
                c => Convert.ToInt64(c.ExecuteScalar()) > 0);
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            OnServer(connection, commandTimeout, "CREATE DATABASE " + NpgsqlSqlGenerator.Quote(DatabaseName(connection)), c => c.ExecuteNonQuery());
            var script = DbCreateDatabaseScript(ManifestToken, storeItemCollection);
            if (script.Length == 0) return;
            var builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString) { Pooling = false };
            using (var database = new NpgsqlConnection(builder.ConnectionString))
            using (var command = new NpgsqlCommand(script, database))
            {
                database.Open();
                command.ExecuteNonQuery();
            }
        }

        // Ends the other sessions of this login on the database (PostgreSQL ends its own autovacuum
        // workers there when the database is dropped).
        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            NpgsqlConnection.ClearAllPools();
            OnServer(connection, commandTimeout,
                "SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = @name AND pid <> pg_backend_pid() AND usename = current_user",
                c => c.ExecuteNonQuery());
            OnServer(connection, commandTimeout, "DROP DATABASE " + NpgsqlSqlGenerator.Quote(DatabaseName(connection)), c => c.ExecuteNonQuery());
        }

        /// <summary>The tables and keys of a store model, for a database created without migrations.</summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var manifest = new NpgsqlProviderManifest(providerManifestToken);
            var sets = storeItemCollection.GetItems<EntityContainer>().SelectMany(c => c.BaseEntitySets).ToList();
            var script = new List<string>();
            foreach (var set in sets.OfType<EntitySet>())
            {
                script.Add("CREATE SCHEMA IF NOT EXISTS " + NpgsqlSqlGenerator.Quote(set.Schema ?? "dbo"));
                var columns = set.ElementType.Properties.Select(p => NpgsqlSqlGenerator.Quote(p.Name) + " "
                    + (p.IsStoreGeneratedIdentity && p.PrimitiveType.PrimitiveTypeKind == PrimitiveTypeKind.Int32 ? "serial"
                      : p.IsStoreGeneratedIdentity && p.PrimitiveType.PrimitiveTypeKind == PrimitiveTypeKind.Int64 ? "bigserial"
                      : StoreTypeText(p.TypeUsage))
                    + (p.Nullable ? "" : " NOT NULL")).ToList();
                columns.Add("PRIMARY KEY (" + string.Join(", ", set.ElementType.KeyMembers.Select(k => NpgsqlSqlGenerator.Quote(k.Name))) + ")");
                script.Add("CREATE TABLE " + NpgsqlSqlGenerator.TableName(set) + " (" + string.Join(", ", columns) + ")");
            }
            foreach (var association in sets.OfType<AssociationSet>())
            {
                var constraint = association.ElementType.Constraint;
                if (constraint == null) continue;
                var principal = association.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                var dependent = association.AssociationSetEnds[constraint.ToRole.Name].EntitySet;
                script.Add("ALTER TABLE " + NpgsqlSqlGenerator.TableName(dependent) + " ADD FOREIGN KEY ("
                    + string.Join(", ", constraint.ToProperties.Select(p => NpgsqlSqlGenerator.Quote(p.Name))) + ") REFERENCES "
                    + NpgsqlSqlGenerator.TableName(principal) + " (" + string.Join(", ", constraint.FromProperties.Select(p => NpgsqlSqlGenerator.Quote(p.Name))) + ")"
                    + (constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : ""));
            }
            return string.Join(";\n", script);
        }

        static string StoreTypeText(TypeUsage type)
        {
            var name = NpgsqlMigrationSqlGenerator.PgTypeName(type.EdmType.Name);
            if (name == "numeric" && type.Facets.TryGetValue("Precision", false, out Facet p) && !p.IsUnbounded && p.Value != null
                && type.Facets.TryGetValue("Scale", false, out Facet s) && s.Value != null)
                return "numeric(" + p.Value + "," + s.Value + ")";
            if ((name == "varchar" || name == "bpchar") && type.Facets.TryGetValue("MaxLength", false, out Facet m) && !m.IsUnbounded && m.Value != null)
                return name + "(" + m.Value + ")";
            return name == "varchar" || name == "bpchar" ? "text" : name;
        }

        #endregion
    }

    /// <summary>Tells Entity Framework whether any of a model's tables is already in the database.</summary>
    public class NpgsqlTableExistenceChecker : TableExistenceChecker
    {
        public override bool AnyModelTableExistsInDatabase(ObjectContext context, DbConnection connection, IEnumerable<EntitySet> modelTables, string edmMetadataContextTableName)
        {
            var names = modelTables.Select(t => (t.Schema ?? "dbo") + "." + GetTableName(t)).ToArray();
            if (names.Length == 0) return false;
            var wasClosed = connection.State != ConnectionState.Open;
            if (wasClosed) connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT count(*) FROM information_schema.tables WHERE table_schema || '.' || table_name = ANY(@names)";
                    command.Parameters.Add(new NpgsqlParameter("names", names));
                    return Convert.ToInt64(command.ExecuteScalar()) > 0;
                }
            }
            finally
            {
                if (wasClosed) connection.Close();
            }
        }
    }
}
