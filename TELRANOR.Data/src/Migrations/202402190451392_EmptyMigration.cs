/*
 * Removes the dbo.PuzzleSessions table on upgrade and rebuilds it on downgrade with a wider column
 * set than PuzzleSessionMigration creates.
 */
namespace TELRANOR.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class EmptyMigration : DbMigration
    {
        public override void Up()
        {
            // Any rows in the table are lost when it is dropped, and Down restores only the
            // structure.
            DropTable("dbo.PuzzleSessions");
        }
        
        public override void Down()
        {
            // The recreated table uses an identity integer ID as its primary key, so the database
            // assigns the ids of new rows.
            CreateTable(
                "dbo.PuzzleSessions",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        FinalFen = c.String(maxLength: 4000),
                        StartDate = c.DateTime(),
                        StartFen = c.String(maxLength: 256),
                        StartFenBlob = c.DateTime(),
                        StartFenName = c.String(maxLength: 256),
                        StopDate = c.DateTime(),
                        StopFen = c.String(maxLength: 256),
                        StopFenBlob = c.Boolean(nullable: false),
                        LastUpdated = c.DateTime(),
                        StopFenName = c.String(maxLength: 256),
                        ServerTimeComputed = c.Int(),
                        ClientTimeUsed = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
        }
    }
}
