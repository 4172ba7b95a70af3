using System.Data.Entity;
using System.Data.Entity.Migrations;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<GDDbContext>
    {
        public Configuration()
        {
            // Schema changes need an explicit migration class, such as CreateTableAndUpdateFile.
            // EF will not alter tables on its own.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(GDDbContext context)
        {
            //  This method will be called after migrating to the latest version.

            //  You can use the DbSet<T>.AddOrUpdate() helper extension method 
            //  to avoid creating duplicate seed data.
        }
    }

}
