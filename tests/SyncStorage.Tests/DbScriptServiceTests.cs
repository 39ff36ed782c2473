/*
 * Checks DbScriptService on a database file with no init script run, since runInitScript is false
 * for the base. Running a script records its name. A failing script records nothing and leaves
 * none of its statements applied. A repository refuses use before InitAsync and refuses a second
 * InitAsync.
 */
using System;
using System.Threading.Tasks;
using DbPersistentStorage.Win.Services;
using SQLite;
using Xunit;

namespace SyncStorage.Tests
{
    public class DbScriptServiceTests : StorageTestBase
    {
        public DbScriptServiceTests() : base(runInitScript: false) { }

        [Fact]
        public async Task InitScript_RunsOnce_AndIsRecorded()
        {
            var service = new DbScriptService();
            // Before any script has run the database is not version capable; running the init
            // script makes it so.
            Assert.False(await service.IsDbVersionCapable(DbPath));

            await service.RunScript(DbPath, InitScript, "001_Init");

            Assert.True(await service.IsDbVersionCapable(DbPath));
            Assert.Equal(new[] { "001_Init" }, await service.GetExecutedScripts(DbPath));
            // Run again, its tables exist: nothing more is recorded.
            await Assert.ThrowsAsync<SQLiteException>(() => service.RunScript(DbPath, InitScript, "001_Init"));
            Assert.Equal(new[] { "001_Init" }, await service.GetExecutedScripts(DbPath));
        }

        [Fact]
        public async Task RunScript_StatementsOverLines_AndFailingScriptLeavesNothing()
        {
            var service = new DbScriptService();
            await service.RunScript(DbPath, InitScript, "001_Init");

            // A statement may span several lines: the INSERT over two lines still puts 1 into T.
            await service.RunScript(DbPath, "CREATE TABLE T (x integer);\nINSERT INTO T\nVALUES (1);\n", "002");
            // Table U is created before the failing INSERT, yet GetTableInfo finds no columns for
            // it afterwards, so the script's statements are undone together.
            await Assert.ThrowsAsync<SQLiteException>(() => service.RunScript(DbPath, "CREATE TABLE U (x integer);\nINSERT INTO Missing VALUES (1);", "003"));

            Assert.Equal(new[] { "001_Init", "002" }, await service.GetExecutedScripts(DbPath));
            using (var db = new SQLiteConnection(DbPath, false))
            {
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT x FROM T"));
                Assert.Empty(db.GetTableInfo("U"));
            }
        }

        [Fact]
        public async Task Repository_RefusesUseBeforeInit_AndSecondInit()
        {
            var repository = new RepositoryBase<object>(this);
            // Asking for the connection before InitAsync throws rather than opening a database.
            Assert.Throws<InvalidOperationException>(() => repository.GetConnetion());
            await repository.InitAsync("sync.sqlite");
            await Assert.ThrowsAsync<InvalidOperationException>(() => repository.InitAsync("other.sqlite"));
        }
    }
}
