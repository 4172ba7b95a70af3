/*
 * Deletes the ExamQuestions table when applied and recreates its schema when rolled back. Up and
 * Down come from the DbMigration base class, which runs one or the other depending on the
 * direction. The rows are not kept, so Down returns an empty table with the earlier column layout.
 */
namespace TELRANOR.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class deleteExamQuestion : DbMigration
    {
        public override void Up()
        {
            // Removes the table with all its rows, and nothing in this migration copies them
            // elsewhere.
            DropTable("dbo.ExamQuestions");
        }
        
        public override void Down()
        {
            // Only ID is declared as an identity primary key, with no foreign keys or indexes, so
            // ExamID and QuestionID come back as plain int columns.
            CreateTable(
                "dbo.ExamQuestions",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Code = c.String(nullable: false, maxLength: 256),
                        Name = c.String(nullable: false, maxLength: 256),
                        ExamID = c.Int(nullable: false),
                        QuestionID = c.Int(nullable: false),
                        TypeID = c.String(),
                        IsRightAns = c.Int(nullable: false),
                        IsMulchoice = c.Int(nullable: false),
                        CtrateDate = c.DateTime(),
                        Creater = c.String(maxLength: 256),
                        ModifyDate = c.DateTime(),
                        Modifier = c.String(maxLength: 256),
                        EffictiveDate = c.DateTime(),
                        EffictiveMan = c.String(maxLength: 256),
                        IsActive = c.Boolean(nullable: false),
                        IsDeleting = c.DateTime(),
                        DeleteStamp = c.String(maxLength: 256),
                        IsAssociated = c.Int(),
                        Page = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
        }
    }
}
