namespace TELRANOR.Data.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class CreateTableAndUpdateFile : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CreateTableAndUpdateFile));
        
        string IMigrationMetadata.Id
        {
            get { return "202312080621571_CreateTableAndUpdateFile"; }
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
            CreateTable(
                "dbo.TypeBooks",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        CreateDate = c.DateTime(),
                        CreateBy = c.String(maxLength: 256),
                        ModifyDate = c.DateTime(),
                        ModifyBy = c.String(maxLength: 256),
                        PublishDate = c.DateTime(),
                        PublishBy = c.String(maxLength: 256),
                        Publish = c.Boolean(nullable: false),
                        DeleteDate = c.DateTime(),
                        Deleteby = c.String(maxLength: 256),
                        IsFix = c.Int(),
                        IsMove = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.TypeLessonPlans",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        CreateDate = c.DateTime(),
                        CreateBy = c.String(maxLength: 256),
                        ModifyDate = c.DateTime(),
                        ModifyBy = c.String(maxLength: 256),
                        PublishDate = c.DateTime(),
                        PublishBy = c.String(maxLength: 256),
                        Publish = c.Boolean(nullable: false),
                        DeleteDate = c.DateTime(),
                        Deleteby = c.String(maxLength: 256),
                        IsFix = c.Int(),
                        IsMove = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.TypeLibrarys",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        CreateDate = c.DateTime(),
                        CreateBy = c.String(maxLength: 256),
                        ModifyDate = c.DateTime(),
                        ModifyBy = c.String(maxLength: 256),
                        PublishDate = c.DateTime(),
                        PublishBy = c.String(maxLength: 256),
                        Publish = c.Boolean(nullable: false),
                        DeleteDate = c.DateTime(),
                        Deleteby = c.String(maxLength: 256),
                        IsFix = c.Int(),
                        IsMove = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
            AddColumn("dbo.Files", "TypeLibraryId", c => c.Int());
            AddColumn("dbo.Files", "TypeBookId", c => c.Int());
            AddColumn("dbo.Files", "TypeLessonId", c => c.Int());
            CreateIndex("dbo.Files", "TypeLibraryId");
            CreateIndex("dbo.Files", "TypeBookId");
            CreateIndex("dbo.Files", "TypeLessonId");
            AddForeignKey("dbo.Files", "TypeBookId", "dbo.TypeBooks", "ID", cascadeDelete: true);
            AddForeignKey("dbo.Files", "TypeLessonId", "dbo.TypeLessonPlans", "ID", cascadeDelete: true);
            AddForeignKey("dbo.Files", "TypeLibraryId", "dbo.TypeLibrarys", "ID", cascadeDelete: true);
            DropColumn("dbo.Files", "Type");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Files", "Type", c => c.Int(nullable: false));
            DropForeignKey("dbo.Files", "TypeLibraryId", "dbo.TypeLibrarys");
            DropForeignKey("dbo.Files", "TypeLessonId", "dbo.TypeLessonPlans");
            DropForeignKey("dbo.Files", "TypeBookId", "dbo.TypeBooks");
            DropIndex("dbo.Files", new[] { "TypeLessonId" });
            DropIndex("dbo.Files", new[] { "TypeBookId" });
            DropIndex("dbo.Files", new[] { "TypeLibraryId" });
            DropColumn("dbo.Files", "TypeLessonId");
            DropColumn("dbo.Files", "TypeBookId");
            DropColumn("dbo.Files", "TypeLibraryId");
            DropTable("dbo.TypeLibrarys");
            DropTable("dbo.TypeLessonPlans");
            DropTable("dbo.TypeBooks");
        }
    }
}
