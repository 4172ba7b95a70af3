namespace TELRANOR.Data.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class deleteTypeBook : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(deleteTypeBook));
        
        string IMigrationMetadata.Id
        {
            get { return "202312080626169_deleteTypeBook"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
