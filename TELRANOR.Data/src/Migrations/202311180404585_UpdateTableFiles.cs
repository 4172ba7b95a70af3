/*
 * Migration that adds a required integer TypeBook column to dbo.Files and drops it again on
 * rollback.
 */
namespace TELRANOR.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class UpdateTableFiles : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Files", "TypeBook", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Files", "TypeBook");
        }
    }
}
