/*
 * Creates the ExamQuestions table as an Entity Framework 6 migration and drops it again on
 * rollback. The migration runner calls Up when applying this step and Down when reverting it. The
 * companion partial class supplies this migration's Id and the Target model snapshot.
 */
namespace TELRANOR.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CreateExamQuestions : DbMigration
    {
        /// <summary>
        /// ID is the identity primary key. Name and Answer are required and hold at most 256
        /// characters. C is the only string column with no length limit. The audit and
        /// delete-tracking columns are nullable, except IsDeleted, which is required.
        /// </summary>
        public override void Up()
        {
            CreateTable(
                "dbo.ExamQuestions",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 256),
                        Answer = c.String(nullable: false, maxLength: 256),
                        A = c.Int(nullable: false),
                        B = c.Int(nullable: false),
                        C = c.String(),
                        D = c.Int(nullable: false),
                        AnswerNumber = c.Int(nullable: false),
                        CreateTime = c.DateTime(),
                        CreateMan = c.String(maxLength: 256),
                        UpdateTime = c.DateTime(),
                        UpdateMan = c.String(maxLength: 256),
                        DeleteTime = c.DateTime(),
                        DeleteMan = c.String(maxLength: 256),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleteFlag = c.DateTime(),
                        DeleteFlagString = c.String(maxLength: 256),
                        IsAnaylsFile = c.Int(),
                        Questionfilepath = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
        }
        
        public override void Down()
        {
            // Dropping the table also removes its primary key and every stored question, so
            // rolling back loses that data.
            DropTable("dbo.ExamQuestions");
        }
    }
}
