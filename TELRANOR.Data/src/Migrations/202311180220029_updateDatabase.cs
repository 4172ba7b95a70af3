/*
 * Migration whose Up makes no schema change, while Down rebuilds the Book table and ties each
 * Topics row to a Book through a required BookId column, an index and a cascading foreign key.
 */
namespace TELRANOR.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class updateDatabase : DbMigration
    {
        /// <summary>
        /// Applying this migration leaves the schema as it is.
        /// </summary>
        public override void Up()
        {
        }
        
        public override void Down()
        {
            // Book must exist before the foreign key at the end can reference its ID column.
            CreateTable(
                "dbo.Book",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        BookFullName = c.String(nullable: false, maxLength: 256),
                        NameEngel = c.String(maxLength: 500),
                        CreatedDate = c.DateTime(),
                        CreatedBy = c.String(maxLength: 256),
                        ModifiedDate = c.DateTime(),
                        ModifiedBy = c.String(maxLength: 256),
                        DeletedDate = c.DateTime(),
                        DeletedBy = c.String(maxLength: 256),
                        IsDeleted = c.Boolean(nullable: false),
                        PublishedDate = c.DateTime(),
                        Author = c.String(maxLength: 256),
                        CreatedByUserId = c.Int(),
                        ModifyByUserId = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
            AddColumn("dbo.Topics", "BookId", c => c.Int(nullable: false));
            CreateIndex("dbo.Topics", "BookId");
            // With cascadeDelete, deleting a Book row also deletes the Topics rows that point to
            // it.
            AddForeignKey("dbo.Topics", "BookId", "dbo.Book", "ID", cascadeDelete: true);
        }
    }
}
