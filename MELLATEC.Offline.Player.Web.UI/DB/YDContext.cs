/*
 * Entity Framework context with one set per entity. Callers create a new instance for each
 * operation rather than sharing one.
 */
using System.Data.Entity;
using MELLATEC.Offline.Player.Web.UI.DB.Entities;

namespace MELLATEC.Offline.Player.Web.UI.DB
{
    public class YDContext:DbContext
    {

        public DbSet<Account> Accounts { get; set; }
        public DbSet<Book> Books { get; set; }
        public DbSet<BookUnit> BookUnits { get; set; }
        public DbSet<BookPackage> BookPackages { get; set; }
        public DbSet<BookUnitParts> BookUnitParts { get; set; }
        public DbSet<Statement> Statements { get; set; }
        public DbSet<Subeler> Subelers { get; set; }

    }
}
