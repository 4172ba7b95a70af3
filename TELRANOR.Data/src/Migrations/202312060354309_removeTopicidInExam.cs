/*
 * Removes the TopicId link from Exams to Topics, and restores it on rollback.
 */
namespace TELRANOR.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class removeTopicidInExam : DbMigration
    {
        public override void Up()
        {
            // The foreign key and the index depend on the column, so both are dropped before the
            // column itself.
            DropForeignKey("dbo.Exams", "TopicId", "dbo.Topics");
            DropIndex("dbo.Exams", new[] { "TopicId" });
            DropColumn("dbo.Exams", "TopicId");
        }
        
        public override void Down()
        {
            // Rebuilt in reverse order: first the column, then its index, then the cascade-delete
            // key to Topics.ID.
            AddColumn("dbo.Exams", "TopicId", c => c.Int(nullable: false));
            CreateIndex("dbo.Exams", "TopicId");
            AddForeignKey("dbo.Exams", "TopicId", "dbo.Topics", "ID", cascadeDelete: true);
        }
    }
}
