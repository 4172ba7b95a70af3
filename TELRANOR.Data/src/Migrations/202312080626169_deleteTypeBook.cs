/*
 * Drops the TypeBook column from Files and adds it back as a non-null int on rollback.
 */
namespace TELRANOR.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class deleteTypeBook : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.Files", "TypeBook");
        }
        
        public override void Down()
        {
            // Rollback restores the column but not the values Up dropped.
            AddColumn("dbo.Files", "TypeBook", c => c.Int(nullable: false));
        }
    }
}
