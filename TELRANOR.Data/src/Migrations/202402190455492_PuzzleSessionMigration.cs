/*
 * Creates dbo.PuzzleSessions with an identity key and a FinalFen string of up to 4000 characters,
 * and drops it on rollback.
 */
namespace TELRANOR.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PuzzleSessionMigration : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.PuzzleSessions",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        FinalFen = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.ID);
            
        }
        
        public override void Down()
        {
            // Rolling back deletes the table along with every stored session row.
            DropTable("dbo.PuzzleSessions");
        }
    }
}
