/*
 * Sets up a SQLite sync database in the folder given on the command line and then exercises each
 * sync repository in turn. The liuid argument is checked first, and its master id and text form
 * are stamped on the records created below. SQL scripts from the Scripts folder beside the program
 * are run in file-name order, skipping any whose names are already recorded as executed. Every
 * repository is built over the same FolderManager and initialised with InitAsync before it is used
 * to add, flag, read and delete test entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ApplicationFolderManager.Enums;
using ApplicationFolderManager.Interfaces;
using Cross.Enums;
using Cross.Master5;
using DbPersistentStorage.Win.Services;
using PersistentStorage.Enums;
using PersistentStorage.Models;

namespace SyncStorage
{
    /// <summary>
    /// The caller's part: a folder manager over the folder given on the command line.
    /// </summary>
    internal class FolderManager : IFolderManager
    {
        /// <summary>
        /// This one folder is returned for every kind of application folder.
        /// </summary>
        private readonly string _folder;

        public FolderManager(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Every AppFolderEnum value maps to the command-line folder, so each repository built over
        /// this manager works in that folder.
        /// </summary>
        public string GetAppFolder(AppFolderEnum folder) => _folder;

        /// <summary>
        /// A relative name is resolved against the current directory; with C:\work as the working
        /// directory, db becomes C:\work\db.
        /// </summary>
        public string ConvertLocalNameToGlobal(string folder) => Path.GetFullPath(folder);
    }

    internal static class Program
    {
        // usage: SyncStorage.exe <database folder> <liuid>
        private static async Task<int> Main(string[] args)
        {
            // Because of short-circuit evaluation, args[1] is read only when at least two
            // arguments exist. An invalid liuid gets the same usage message and exit code 1.
            if (args.Length < 2 || !new Liuid(args[1]).IsValid)
            {
                Console.WriteLine("usage: SyncStorage.exe <database folder> <liuid>");
                return 1;
            }

            // Creates the database folder if it is missing and does nothing if it already exists,
            // so the database path below has a folder to live in.
            Directory.CreateDirectory(args[0]);
            var folderManager = new FolderManager(args[0]);
            var liuid = new Liuid(args[1]);
            Console.WriteLine($"liuid valid={liuid.IsValid} version={liuid.Version} master={liuid.MasterId}");
            var master = liuid.MasterId;

            // Init scripts beside the program, each run once.
            var dbPath = Path.Combine(folderManager.ConvertLocalNameToGlobal(args[0]), "sync.sqlite");
            var scripts = new DbScriptService();
            // When IsDbVersionCapable returns false, the executed list starts empty and every
            // script file is run.
            var executed = await scripts.IsDbVersionCapable(dbPath) ? await scripts.GetExecutedScripts(dbPath) : new List<string>();
            // GetFiles guarantees no order, so the paths are sorted. All files share one folder,
            // so this is file-name order: 001_init.sql runs before 002_tables.sql.
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts"), "*.sql").OrderBy(f => f))
            {
                // The file name without its extension is the script id. For example, 001_init.sql
                // gives 001_init, which is both looked up in the executed list and passed to
                // RunScript.
                var id = Path.GetFileNameWithoutExtension(file);
                if (executed.Contains(id))
                {
                    Console.WriteLine($"script {id}: already run");
                    continue;
                }
                await scripts.RunScript(dbPath, File.ReadAllText(file), id);
                Console.WriteLine($"script {id}: run");
            }
            // Reads the executed list again, so the output includes the scripts run just now.
            Console.WriteLine($"executed scripts: {string.Join(", ", await scripts.GetExecutedScripts(dbPath))}");

            var now = DateTime.Now;
            // Drops the fraction of a second, so 12:30:45.678 becomes 12:30:45 and the value
            // matches its seconds-precision text used as the MDDB key.
            var time = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

            // Process data
            var pde = new PdeSyncRepository(folderManager);
            await pde.InitAsync();
            // Fresh GUIDs on each run keep these entries apart from rows left by earlier runs.
            var pdeIds = new[] { Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
            // Each entry spans five minutes: with a time of 12:30:45, StartTime is 12:25:45 and
            // StopTime is 12:30:45. The file name is the entry's GUID plus .pde.
            await pde.AddEntriesAsync(pdeIds.Select(id => new PdeModel { Uuid = id, OpMode = "Auto", StartTime = time.AddMinutes(-5), StopTime = time, Time = time, MasterId = master, Liuid = liuid.ToString(), Size = 1024, FileName = id + ".pde" }));
            Console.WriteLine($"pde not synchronised: {(await pde.GetNotSynchronizedGuidsAsync(master)).Count}");
            // Picks out the model of the first GUID, so the flags below change only that entry and
            // the second stays unflagged.
            var first = (await pde.GetAllPdeOfMachineAsync(master)).Where(p => p.Uuid == pdeIds[0]).ToList();
            await pde.SetFlagAsync(first, DataStatusFlagEnum.IsSyncWithCloud);
            await pde.SetFlagAsync(first, DataStatusFlagEnum.IsMasterDeletionRequested);
            // Prints the counts after both flags, for comparison with the count before flagging.
            Console.WriteLine($"pde not synchronised after flag: {(await pde.GetNotSynchronizedGuidsAsync(master)).Count}, models: {(await pde.GetNotSynchronizedModelsAsync()).Count}");
            Console.WriteLine($"pde requested to delete: {string.Join(", ", (await pde.GetRequestedToDeleteGuidsAsync(master)).Select(p => p.Uuid))}");
            var pdeEntry = await pde.GetEntryByGuid(pdeIds[1]);
            Console.WriteLine($"pde entry: {pdeEntry.Uuid} {pdeEntry.OpMode} {pdeEntry.StartTime:s}-{pdeEntry.StopTime:s} size={pdeEntry.Size}");
            // Both test entries are deleted one by one, so the count of the machine's entries
            // printed next no longer includes them.
            foreach (var id in pdeIds) await pde.DeleteByGuid(id);
            Console.WriteLine($"pde of machine after delete: {(await pde.GetAllPdeOfMachineAsync(master)).Count}");

            // Blackbox
            var blackbox = new BlackboxSyncRepository(folderManager);
            await blackbox.InitAsync();
            var bbId = Guid.NewGuid();
            await blackbox.AddEntriesAsync(new[] { new BlackboxModel { Uuid = bbId.ToString(), OpMode = "Manual", StartTime = time, StopTime = time, Time = time, MasterId = master, Liuid = liuid.ToString(), Size = 2048, FileName = "bb.bin" } });
            Console.WriteLine($"blackbox not synchronised: {(await blackbox.GetNotSynchronizedGuidsAsync(master)).Count}");
            // The blackbox repository takes Guid values in a set for flags, while it adds, reads
            // and deletes by the GUID's string form.
            await blackbox.SetFlagAsync(new HashSet<Guid> { bbId }, DataStatusFlagEnum.IsSyncWithCloud);
            await blackbox.SetFlagAsync(new HashSet<Guid> { bbId }, DataStatusFlagEnum.IsDeletedOnClient);
            var bbEntry = await blackbox.GetEntryByGuid(bbId.ToString());
            Console.WriteLine($"blackbox after flags: not synchronised {(await blackbox.GetNotSynchronizedGuidsAsync(master)).Count}, of machine {(await blackbox.GetGuidsAsync(master)).Count}, deleted on client {bbEntry.IsDeletedOnClient}");
            await blackbox.DeleteByGuid(bbId.ToString());
            // Prints true if looking up the deleted GUID returns null.
            Console.WriteLine($"blackbox after delete: {(await blackbox.GetEntryByGuid(bbId.ToString())) == null}");

            // Samples and sample configurations
            var samples = new SampleSyncRepository(folderManager);
            await samples.InitAsync();
            // Samples are keyed by master id: the same id is used to add or update, flag, read and
            // delete the entry.
            await samples.AddOrUpdateEntryAsync(new SampleModel { MasterId = master, FileName = "sample.csv", Liuid = liuid.ToString(), Size = 10, Time = time });
            await samples.SetSyncWithCloudFlagAsync(master);
            var sample = await samples.GetEntryMasterId(master);
            Console.WriteLine($"sample: {sample.FileName} synchronised={sample.IsSyncWithCloud} all={(await samples.GetAllModelsAsync()).Count}");
            await samples.DeleteByMasterId(master);
            // Sample configurations are only initialised and counted; no entry is added.
            var sampleConfigs = new SampleConfigurationSyncRepository(folderManager);
            await sampleConfigs.InitAsync();
            Console.WriteLine($"sample configs: {(await sampleConfigs.GetAllModelsAsync()).Count}");

            // MDDB
            var mddb = new MddbSyncRepository(folderManager);
            await mddb.InitAsync();
            await mddb.AddOrUpdateEntryAsync(new MddbModel { MasterId = master, FileName = "mddb.xml", Liuid = liuid.ToString(), Size = 20, Time = time });
            // The MDDB key pairs the master id with the time in yyyy.MM.dd HH:mm:ss form, and this
            // same tuple is used to flag, read and delete the entry.
            var key = Tuple.Create(master, time.ToString("yyyy.MM.dd HH:mm:ss"));
            await mddb.SetSyncWithCloudFlagAsync(key);
            var mddbEntry = await mddb.GetEntryMasterId(key);
            Console.WriteLine($"mddb: {mddbEntry.FileName} synchronised={mddbEntry.IsSyncWithCloud} all={(await mddb.GetAllModelsAsync()).Count}");
            await mddb.DeleteByMasterId(key);

            // MSB catalogue
            var msbs = new MsbSyncRepository(folderManager);
            await msbs.InitAsync();
            await msbs.CreateEntryAsync(new MsbInfo(MsbTypeEnum.Backup) { MsbName = "backup.msb", ExternalFileName = "backup_ext.msb", MsbId = "1", Timestamp = time, Creator = "example", Version = "1.0" });
            // The update gives the same MsbName with the type Release, id 2 and version 1.1, and
            // sets no external file name. The read by name below shows the values that are stored
            // after it.
            await msbs.UpdateEntryAsync(new MsbInfo(MsbTypeEnum.Release) { MsbName = "backup.msb", MsbId = "2", Timestamp = time, Creator = "example", Version = "1.1" });
            var msb = await msbs.GetMsbByNameAsync("backup.msb");
            Console.WriteLine($"msb: {msb.MsbName} type={msb.MsbType} version={msb.Version} all={(await msbs.GetMsbsAsync()).Count}");
            // The delete uses the external file name given at creation, and the next line prints
            // whether the lookup by MsbName then returns null.
            await msbs.DeleteEntryByNameAsync("backup_ext.msb");
            Console.WriteLine($"msb after delete: {(await msbs.GetMsbByNameAsync("backup.msb")) == null}");

            // MSB operation through its steps
            var operations = new MsbOperationRepository(folderManager);
            await operations.InitAsync();
            // The operation starts at step Started and moves to Transferred below with cloud state
            // NotSet, and the active entry is then read back for the master.
            await operations.CreateEntryForMasterAsync(new MsbOperationModel { MasterId = master, OperationId = "op-1", OperationType = MsbOperationTypeEnum.Backup, MsbLocalPath = "backup.msb", OperationLocalPath = "op-1", Step = MsbOperationStepEnum.Started });
            await operations.UpdateEntryForMasterAsync(master, MsbOperationStepEnum.Transferred, CloudOperationStateEnum.NotSet);
            var active = await operations.GetActiveEntryByMasterIdAsync(master);
            Console.WriteLine($"msb operation active: {active.OperationId} step={active.Step} state={active.CloudOperationStatus}");
            // After closing, the line below prints whether an active entry is still found for the
            // master, along with the entries returned for cloud synchronisation.
            await operations.CloseEntriesForMasterAsync(master);
            var toSync = await operations.GetEntriesForCloudSynchronizationAsync();
            Console.WriteLine($"msb operation closed: active={(await operations.GetActiveEntryByMasterIdAsync(master)) != null} for cloud={string.Join(", ", toSync.Select(o => o.OperationId + " " + o.CloudOperationStatus))}");
            // Deletes by Id each operation returned for cloud synchronisation.
            foreach (var operation in toSync) await operations.DeleteEntryAsync(operation.Id);

            // Parameters
            var parameters = new DbParametersRespository(folderManager);
            await parameters.InitAsync();
            // Parameters are stored as name and text pairs; the time uses the sortable s format,
            // such as 12:30:45 written after the date and a T.
            await parameters.StoreParameterAsync("LastRun", time.ToString("s"));
            await parameters.StoreParameterAsync("Liuid", liuid.ToString());
            Console.WriteLine($"parameter LastRun: {await parameters.GetParameterAsync("LastRun")}; all: {string.Join(", ", (await parameters.GetParametersAsync()).Keys)}");

            // Logs
            var logs = new LogSyncRepository(folderManager);
            await logs.InitAsync();
            await logs.CreateEntryAsync(new LogModel { Date = time, Type = LogOperationTypeEnum.Download, OperationId = "op-1", Liuid = liuid.ToString(), LogFileName = "op-1.log" });
            var logList = await logs.GetLogsAsync();
            Console.WriteLine($"logs: {string.Join(", ", logList.Select(l => l.Id + " " + l.Type + " " + l.LogFileName))}");
            // Deletes by Id exactly the logs listed above, and the next line prints how many
            // remain.
            await logs.DeleteEntriesAsync(logList.Select(l => l.Id));
            Console.WriteLine($"logs after delete: {(await logs.GetLogsAsync()).Count}");
            return 0;
        }
    }
}
