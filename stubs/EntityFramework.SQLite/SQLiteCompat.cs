// Stand-in for SQL Server's Entity Framework provider: joins the served EF6 provider (System.Data.SQLite.EF6 1.0.115.5)
// to System.Data.SQLite 2.0.4, which has no SQLite.Interop. SQLite stands in for SQL Server here (README.md).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace System.Data.SQLite.Compat
{
    /// <summary>Delegates to the real provider; builds its manifest without the call that 2.0.4 lacks.</summary>
    public sealed class SQLiteCompatProviderServices : DbProviderServices
    {
        public static readonly SQLiteCompatProviderServices Instance = new SQLiteCompatProviderServices();
        private readonly DbProviderServices inner =
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, System.Data.Entity.Core.Common.CommandTrees.DbCommandTree commandTree)
        {
            return inner.CreateCommandDefinition(providerManifest, commandTree);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return inner.GetProviderManifestToken(connection);
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            var asm = typeof(SQLiteProviderFactory).Assembly;
            var type = asm.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest", true);
            var manifest = FormatterServices.GetUninitializedObject(type);
            var getXml = type.GetMethod("GetProviderManifest", BindingFlags.NonPublic | BindingFlags.Static);
            var ctor = typeof(DbXmlEnabledProviderManifest).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(XmlReader) }, null);
            ctor.Invoke(manifest, new object[] { getXml.Invoke(null, null) });
            var options = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
            var builder = new DbConnectionStringBuilder();
            try { builder.ConnectionString = manifestToken ?? ""; } catch (ArgumentException) { }
            foreach (string key in builder.Keys) options[key] = Convert.ToString(builder[key]);
            type.GetMethod("SetFromOptions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manifest, new object[] { options });
            return (DbProviderManifest)manifest;
        }

        public override object GetService(Type type, object key)
        {
            return inner.GetService(type, key);
        }

        public override IEnumerable<object> GetServices(Type type, object key)
        {
            return inner.GetServices(type, key);
        }
    }

    /// <summary>The provider's INSERT/UPDATE SQL calls last_rows_affected(), which only SQLite.Interop defines.</summary>
    public sealed class SQLiteInteropShimInterceptor : IDbCommandInterceptor
    {
        private static void Fix(DbCommand command)
        {
            if (command.CommandText.IndexOf("last_rows_affected()", StringComparison.Ordinal) >= 0)
                command.CommandText = command.CommandText.Replace("last_rows_affected()", "changes()");
        }
        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { Fix(command); }
        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { Fix(command); }
        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { Fix(command); }
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }

    /// <summary>CHARINDEX(needle, haystack[, start]): 1-based, 0 when not found (string.Contains / IndexOf), ignoring case as NOCASE does.</summary>
    [SQLiteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
    public sealed class CharIndexFunction : SQLiteFunction
    {
        /// <summary>
        /// SQL Server's CHARINDEX follows the collation and can be case-sensitive; this one always
        /// ignores case. Like SQL Server, it gives null for a null argument and 0 for a start past
        /// the end.
        /// </summary>
        public override object Invoke(object[] args)
        {
            if (args.Length < 2 || args[0] == null || args[1] == null || args[0] is DBNull || args[1] is DBNull) return null;
            var needle = Convert.ToString(args[0]);
            var haystack = Convert.ToString(args[1]);
            var start = args.Length > 2 && !(args[2] is DBNull) ? Math.Max(Convert.ToInt32(args[2]) - 1, 0) : 0;
            if (start > haystack.Length) return 0L;
            return (long)(haystack.IndexOf(needle, start, StringComparison.OrdinalIgnoreCase) + 1);
        }
    }

    /// <summary>NOCASE as SQL Server's usual collation compares: without regard to letter case, Vietnamese capitals
    /// included (SQLite's own NOCASE folds ASCII only), but with regard to accents. It replaces the built-in one.</summary>
    [SQLiteFunction(Name = "NOCASE", FuncType = FunctionType.Collation)]
    public sealed class NoCaseCollation : SQLiteFunction
    {
        /// <summary>
        /// A SQL Server collation orders letters linguistically and ignores trailing spaces when
        /// testing equality. This compares uppercase code units instead, so accented letters sort
        /// after Z and "a " differs from "a".
        /// </summary>
        public override int Compare(string param1, string param2)
        {
            return string.Compare(param1, param2, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class SQLiteShims
    {
        private static bool registered;
        private static readonly object sync = new object();

        public static void Register()
        {
            lock (sync)
            {
                if (registered) return;
                SQLiteFunction.RegisterFunction(typeof(CharIndexFunction));
                SQLiteFunction.RegisterFunction(typeof(NoCaseCollation));
                registered = true;
            }
        }
    }

    /// <summary>EF configuration for SQLite: derive from it in the DbContext's assembly.</summary>
    public abstract class SQLiteDbConfiguration : DbConfiguration
    {
        public SQLiteDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", SQLiteCompatProviderServices.Instance);
            SetProviderServices("System.Data.SQLite.EF6", SQLiteCompatProviderServices.Instance);
            AddInterceptor(new SQLiteInteropShimInterceptor());
            SQLiteShims.Register();
        }
    }
}
