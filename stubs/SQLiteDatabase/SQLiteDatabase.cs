// Stand-in for the database server part that the signal service's SQL Server would give: the served
// SQLite EF6 provider runs the queries, and this adds what it lacks here (creating the database from
// the model, telling whether it exists, deleting it) plus the provider registration that Mono needs.
// The host's config file names SQLiteDatabase.SQLiteDatabaseConfiguration as the EF configuration.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using System.Linq;

namespace SQLiteDatabase
{
    /// <summary>
    /// Configures Entity Framework 6 to reach SQLite through its ADO.NET and EF6 factories,
    /// resolving a SQLiteConnection to SQLiteFactory and any other connection through
    /// DbProviderFactories. The provider services registered under System.Data.SQLite pass query,
    /// manifest and parameter work to the SQLite EF6 services, and handle creating, finding and
    /// deleting the database themselves. Creation runs one script of CREATE TABLE statements built
    /// from the store model: a lone store-generated key becomes INTEGER PRIMARY KEY, and any other
    /// key set becomes a PRIMARY KEY clause. A database counts as existing once its file holds a
    /// table, and deleting it clears the connection pools before removing the file.
    /// </summary>
    public class SQLiteDatabaseConfiguration : DbConfiguration
    {
        public SQLiteDatabaseConfiguration()
        {
            var services = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", new SQLiteDatabaseServices(services));
            SetProviderFactoryResolver(new FactoryResolver());
        }

        private sealed class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }
    }

    /// <summary>
    /// SQLite's provider services, with the database itself made, found and deleted here.
    /// </summary>
    public class SQLiteDatabaseServices : DbProviderServices
    {
        private readonly DbProviderServices sqlite;

        public SQLiteDatabaseServices(DbProviderServices sqlite)
        {
            this.sqlite = sqlite;
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return sqlite.CreateCommandDefinition(providerManifest, commandTree);
        }

        public override DbCommandDefinition CreateCommandDefinition(DbCommand prototype)
        {
            return sqlite.CreateCommandDefinition(prototype);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return sqlite.GetProviderManifestToken(connection);
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return sqlite.GetProviderManifest(manifestToken);
        }

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
        {
            sqlite.SetParameterValue(parameter, parameterType, value);
        }

        public override object GetService(Type type, object key)
        {
            return sqlite.GetService(type, key);
        }

        public override IEnumerable<object> GetServices(Type type, object key)
        {
            return sqlite.GetServices(type, key);
        }

        /// <summary>
        /// One CREATE TABLE for each table of the store model.
        /// </summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var tables = storeItemCollection.GetItems<EntityContainer>()
                .SelectMany(container => container.BaseEntitySets.OfType<EntitySet>())
                .Select(set => $"CREATE TABLE [{set.Table ?? set.Name}] ({string.Join(", ", Columns(set.ElementType))});");
            return string.Join(Environment.NewLine, tables);
        }

        private static IEnumerable<string> Columns(EntityType table)
        {
            var keys = table.KeyProperties;
            var identityKey = keys.Count == 1 && keys[0].IsStoreGeneratedIdentity ? keys[0] : null;
            foreach (var column in table.Properties)
            {
                if (column == identityKey)
                    // Only this form makes SQLite number the rows for EF's identity keys.
                    yield return $"[{column.Name}] INTEGER PRIMARY KEY";
                else
                    yield return $"[{column.Name}] {column.TypeName}{(column.Nullable ? "" : " NOT NULL")}";
            }
            if (identityKey == null)
                yield return $"PRIMARY KEY ({string.Join(", ", keys.Select(key => $"[{key.Name}]"))})";
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var script = DbCreateDatabaseScript(null, storeItemCollection);
            WithOpen(connection, () =>
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = script;
                    command.ExecuteNonQuery();
                }
                return 0;
            });
        }

        /// <summary>
        /// A database exists once its file holds tables; opening a missing one only leaves an empty file.
        /// </summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return WithOpen(connection, () =>
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
                    return Convert.ToInt64(command.ExecuteScalar()) > 0;
                }
            });
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var file = WithOpen(connection, () => ((SQLiteConnection)connection).FileName);
            SQLiteConnection.ClearAllPools();
            File.Delete(file);
        }

        private static T WithOpen<T>(DbConnection connection, Func<T> action)
        {
            bool wasClosed = connection.State == System.Data.ConnectionState.Closed;
            if (wasClosed)
                connection.Open();
            try
            {
                return action();
            }
            finally
            {
                if (wasClosed)
                    connection.Close();
            }
        }
    }
}
