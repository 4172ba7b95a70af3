namespace TELRANOR.Data.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class DeleteFiles : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DeleteFiles));
        
        string IMigrationMetadata.Id
        {
            get { return "202401040251466_DeleteFiles"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            DropForeignKey("dbo.Files", "CourseId", "dbo.Courses");
            DropForeignKey("dbo.Files", "TopicId", "dbo.Topics");
            DropForeignKey("dbo.Files", "TypeBookId", "dbo.TypeBooks");
            DropForeignKey("dbo.Files", "TypeLessonId", "dbo.TypeLessonPlans");
            DropForeignKey("dbo.Files", "TypeLibraryId", "dbo.TypeLibrarys");
            DropIndex("dbo.Files", new[] { "TypeLibraryId" });
            DropIndex("dbo.Files", new[] { "TypeBookId" });
            DropIndex("dbo.Files", new[] { "TypeLessonId" });
            DropIndex("dbo.Files", new[] { "CourseId" });
            DropIndex("dbo.Files", new[] { "TopicId" });
            DropTable("dbo.Files");
            DropTable("dbo.TypeBooks");
            DropTable("dbo.TypeLessonPlans");
            DropTable("dbo.TypeLibrarys");
        }
        
        public override void Down()
        {
            CreateTable(
                "dbo.TypeLibrarys",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTime(),
                        CreatedBy = c.String(maxLength: 256),
                        Modified = c.DateTime(),
                        ModifiedBy = c.String(maxLength: 256),
                        Deleted = c.DateTime(),
                        DeletedBy = c.String(maxLength: 256),
                        Is_Deleted = c.Boolean(nullable: false),
                        AuthorId = c.String(maxLength: 128),
                        UserId = c.String(maxLength: 128),
                        SchoolId = c.String(maxLength: 128),
                        StatusId = c.Int(nullable: false),
                        LanguageId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.TypeLessonPlans",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTime(),
                        CreatedBy = c.String(maxLength: 256),
                        Modified = c.DateTime(),
                        ModifiedBy = c.String(maxLength: 256),
                        Deleted = c.DateTime(),
                        DeletedBy = c.String(maxLength: 256),
                        Is_Deleted = c.Boolean(nullable: false),
                        AuthorId = c.String(maxLength: 128),
                        UserId = c.String(maxLength: 128),
                        SchoolId = c.String(maxLength: 128),
                        StatusId = c.Int(nullable: false),
                        LanguageId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.TypeBooks",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTime(),
                        CreatedBy = c.String(maxLength: 256),
                        Modified = c.DateTime(),
                        ModifiedBy = c.String(maxLength: 256),
                        Deleted = c.DateTime(),
                        DeletedBy = c.String(maxLength: 256),
                        Is_Deleted = c.Boolean(nullable: false),
                        AuthorId = c.String(maxLength: 128),
                        UserId = c.String(maxLength: 128),
                        SchoolId = c.String(maxLength: 128),
                        StatusId = c.Int(nullable: false),
                        LanguageId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.Files",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Size = c.Int(nullable: false),
                        FilePath = c.String(nullable: false, maxLength: 4000),
                        FileSize = c.Double(nullable: false),
                        Name = c.String(maxLength: 4000),
                        FullName = c.String(maxLength: 4000),
                        Author = c.Int(nullable: false),
                        School = c.Int(nullable: false),
                        Students = c.Int(nullable: false),
                        Classes = c.Int(nullable: false),
                        Description = c.String(maxLength: 4000),
                        Created = c.DateTime(),
                        CreatedBy = c.String(maxLength: 256),
                        Modified = c.DateTime(),
                        ModifiedBy = c.String(maxLength: 256),
                        Deleted = c.DateTime(),
                        DeletedBy = c.String(maxLength: 256),
                        Is_Deleted = c.Boolean(nullable: false),
                        TopicId = c.Int(),
                        CourseId = c.Int(),
                        TypeLessonId = c.Int(),
                        TypeBookId = c.Int(),
                        TypeLibraryId = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateIndex("dbo.Files", "TopicId");
            CreateIndex("dbo.Files", "CourseId");
            CreateIndex("dbo.Files", "TypeLessonId");
            CreateIndex("dbo.Files", "TypeBookId");
            CreateIndex("dbo.Files", "TypeLibraryId");
            AddForeignKey("dbo.Files", "TypeLibraryId", "dbo.TypeLibrarys", "ID");
            AddForeignKey("dbo.Files", "TypeLessonId", "dbo.TypeLessonPlans", "ID");
            AddForeignKey("dbo.Files", "TypeBookId", "dbo.TypeBooks", "ID");
            AddForeignKey("dbo.Files", "TopicId", "dbo.Topics", "ID");
            AddForeignKey("dbo.Files", "CourseId", "dbo.Courses", "ID");
        }
    }
}
