using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;
using System.Data.SQLite.Compat;
using System.IO;
using System.Linq;
using Microsoft.AspNet.Identity.EntityFramework;
using TELRANOR.Model.Models;

namespace TELRANOR.Data
{
    /// <summary>EF on SQLite (it stands in for SQL Server here): the provider set-up of the compat layer.</summary>
    public class GDDbConfiguration : SQLiteDbConfiguration
    {
    }

    public partial class GDDbContext : IdentityDbContext<ApplicationUser>
    {
        /// <summary>The connection string; by default the "GDDbContext" entry of the configuration file.</summary>
        public static string ConnectionString { get; set; }

        static GDDbContext()
        {
            // Turns off EF's database initializer, so EF never creates or checks the schema.
            // EnsureDatabase does that instead.
            Database.SetInitializer<GDDbContext>(null);
        }

        /// <summary>
        /// Uses ConnectionString when it is set, else the config entry; with neither, the lookup
        /// throws. Passing true lets the context dispose the connection.
        /// </summary>
        public GDDbContext()
            : base(new SQLiteConnection(ConnectionString ?? ConfigurationManager.ConnectionStrings["GDDbContext"].ConnectionString), true)
        {
            // Navigation properties are filled only by Include, and entities are plain objects,
            // not proxies.
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;
        }

        public static GDDbContext Create()
        {
            return new GDDbContext();
        }

        /// <summary>Creates the tables and the first data when the database has none (EF cannot create them on SQLite).</summary>
        public static void EnsureDatabase()
        {
            using (var db = new GDDbContext())
            {
                // AspNetUsers serves as the marker table. COUNT(*) comes back as a SQLite integer,
                // so it is read as long.
                var exists = db.Database.SqlQuery<long>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'AspNetUsers'").Single() > 0;
                if (exists) return;
                // The schema runs outside a transaction and the seed inside one. If the seed
                // fails, the next call finds AspNetUsers and returns without seeding.
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, ReadScript("Schema.sql"));
                db.Database.ExecuteSqlCommand(TransactionalBehavior.EnsureTransaction, ReadScript("SeedData.sql"));
            }
        }

        private static string ReadScript(string name)
        {
            // Looks up names such as TELRANOR.Data.Schema.sql. A missing resource gives a null
            // stream, and StreamReader throws on it.
            using (var stream = typeof(GDDbContext).Assembly.GetManifestResourceStream("TELRANOR.Data." + name))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        protected override void OnModelCreating(DbModelBuilder builder)
        {
            // Without this, a type lacking [Table] would map to a pluralized table name.
            builder.Conventions.Remove<PluralizingTableNameConvention>();
            base.OnModelCreating(builder);
        }
    }
}
