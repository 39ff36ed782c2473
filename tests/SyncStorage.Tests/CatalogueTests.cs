/*
 * Exercises four SQLite-backed repositories against the fresh database that StorageTestBase
 * prepares. Each test builds a repository with the test itself as its folder source and calls
 * InitAsync before any other call. It then drives create, update, read and delete calls and checks
 * the stored rows through the same repository. The tests pin down the rules the repositories keep:
 * updates and deletes of missing rows throw, a delete can key on a different column than the
 * create, and closing an entry moves it between query results.
 */
using System.Linq;
using System.Threading.Tasks;
using Cross.Enums;
using DbPersistentStorage.Win.Services;
using PersistentStorage.Enums;
using PersistentStorage.Models;
using Xunit;

namespace SyncStorage.Tests
{
    public class CatalogueTests : StorageTestBase
    {
        [Fact]
        public async Task Msb_Create_Update_DeleteByExternalName()
        {
            // Passing this gives the repository GetAppFolder, which returns the per-test folder,
            // so the repository opens the database the base constructor initialised.
            var repository = new MsbSyncRepository(this);
            await repository.InitAsync();
            await repository.CreateEntryAsync(new MsbInfo(MsbTypeEnum.Backup) { MsbName = "a.msb", ExternalFileName = "ext.msb", Version = "1", Timestamp = Time });
            // An update for a name with no row throws instead of inserting a new one.
            await Assert.ThrowsAnyAsync<System.InvalidOperationException>(() => repository.UpdateEntryAsync(new MsbInfo(MsbTypeEnum.Release) { MsbName = "unknown" }));

            // Only type, version and timestamp come from the update; ExternalFileName keeps its
            // created value, as the tuple check below shows.
            await repository.UpdateEntryAsync(new MsbInfo(MsbTypeEnum.Release) { MsbName = "a.msb", Version = "2", Timestamp = Time });

            var msb = await repository.GetMsbByNameAsync("a.msb");
            Assert.Equal((MsbTypeEnum.Release, "2", "ext.msb"), (msb.MsbType, msb.Version, msb.ExternalFileName));
            // Deletion keys on the external file name, not on MsbName: "ext.msb" removes the row
            // created as "a.msb".
            await repository.DeleteEntryByNameAsync("ext.msb");
            Assert.Empty(await repository.GetMsbsAsync());
        }

        [Fact]
        public async Task MsbOperation_ThroughItsSteps()
        {
            var repository = new MsbOperationRepository(this);
            await repository.InitAsync();
            await repository.CreateEntryForMasterAsync(new MsbOperationModel { MasterId = "M1", OperationId = "op", OperationType = MsbOperationTypeEnum.Recovery, Step = MsbOperationStepEnum.Started });

            // While an entry is still open it is not offered for cloud synchronisation, even after
            // its step changes.
            await repository.UpdateEntryForMasterAsync("M1", MsbOperationStepEnum.Transferred, CloudOperationStateEnum.NotSet);
            Assert.Equal(MsbOperationStepEnum.Transferred, (await repository.GetActiveEntryByMasterIdAsync("M1")).Step);
            Assert.Empty(await repository.GetEntriesForCloudSynchronizationAsync());

            // Closing ends the active entry for M1 and makes it the single row returned for
            // synchronisation.
            await repository.CloseEntriesForMasterAsync("M1");
            Assert.Null(await repository.GetActiveEntryByMasterIdAsync("M1"));
            var closed = Assert.Single(await repository.GetEntriesForCloudSynchronizationAsync());
            Assert.Equal(("op", MsbOperationTypeEnum.Recovery), (closed.OperationId, closed.OperationType));

            await repository.DeleteEntryAsync(closed.Id);
            Assert.Empty(await repository.GetEntriesForCloudSynchronizationAsync());
            // A second delete of the same Id throws, so a delete of a missing row does not pass
            // silently.
            await Assert.ThrowsAsync<System.InvalidOperationException>(() => repository.DeleteEntryAsync(closed.Id));
        }

        [Fact]
        public async Task Parameters_StoreUpdateAndRead()
        {
            var repository = new DbParametersRespository(this);
            await repository.InitAsync();

            await repository.StoreParameterAsync("a", "1");
            // Storing an existing key overwrites it, so "a" reads "2", and a null value still
            // creates key "b".
            await repository.StoreParameterAsync("a", "2");
            await repository.StoreParameterAsync("b", null);

            Assert.Equal("2", await repository.GetParameterAsync("a"));
            Assert.Null(await repository.GetParameterAsync("missing"));
            Assert.Equal(new[] { "a", "b" }, (await repository.GetParametersAsync()).Keys.OrderBy(k => k));
        }

        [Fact]
        public async Task Logs_Create_Read_DeleteByIds_AndDropAll()
        {
            var repository = new LogSyncRepository(this);
            await repository.InitAsync();
            await repository.CreateEntryAsync(new LogModel { Date = Time, Type = LogOperationTypeEnum.Upload, OperationId = "op", LogFileName = "1.log" });
            await repository.CreateEntryAsync(new LogModel { Date = Time, Type = LogOperationTypeEnum.Download, OperationId = "op", LogFileName = "2.log" });

            var logs = await repository.GetLogsAsync();
            // Deletes by the Ids of the rows just read; the later call with no argument drops
            // every remaining log.
            await repository.DeleteEntriesAsync(logs.Where(l => l.LogFileName == "1.log").Select(l => l.Id));
            var left = Assert.Single(await repository.GetLogsAsync());
            Assert.Equal(LogOperationTypeEnum.Download, left.Type);

            await repository.DeleteEntriesAsync();
            Assert.Empty(await repository.GetLogsAsync());
        }
    }
}
