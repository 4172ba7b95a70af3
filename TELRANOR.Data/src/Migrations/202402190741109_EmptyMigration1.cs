/*
 * Links puzzles to sessions through a nullable, indexed SessionID foreign key to
 * dbo.PuzzleSessions.
 */
namespace TELRANOR.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class EmptyMigration1 : DbMigration
    {
        public override void Up()
        {
            // Nullable, so existing puzzle rows get no session.
            AddColumn("dbo.Puzzles", "SessionID", c => c.Int(nullable: true));
            CreateIndex("dbo.Puzzles", "SessionID");
            // With cascadeDelete, deleting a session also deletes its puzzles.
            AddForeignKey("dbo.Puzzles", "SessionID", "dbo.PuzzleSessions", "ID", cascadeDelete: true);
        }
        
        public override void Down()
        {
            // The constraint goes first, since the column cannot be dropped while it is
            // referenced.
            DropForeignKey("dbo.Puzzles", "SessionID", "dbo.PuzzleSessions");
            DropIndex("dbo.Puzzles", new[] { "SessionID" });
            DropColumn("dbo.Puzzles", "SessionID");
        }
    }
}
