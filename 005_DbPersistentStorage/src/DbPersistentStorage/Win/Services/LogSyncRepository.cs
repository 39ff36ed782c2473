/*
 * Keeps log synchronisation records in the sync.sqlite database through a RepositoryBase of
 * LogSyncEntity. CreateEntryAsync copies a LogModel into a new row, and GetLogsAsync maps every
 * row back to a LogModel, including its Id. Those Ids are what DeleteEntriesAsync(ids) matches
 * when removing rows. The parameterless overload hands deletion to the base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApplicationFolderManager.Interfaces;
using DbPersistentStorage.Win.Models;
using PersistentStorage.Interfaces;
using PersistentStorage.Models;
using SQLite;

namespace DbPersistentStorage.Win.Services
{
  public class LogSyncRepository : ILogSyncRepository
  {
    private readonly IRepository _repositoryBase;
    private const string LogSyncDbName = "sync.sqlite";

    public LogSyncRepository(IFolderManager folderManager)
    {
      _repositoryBase = new RepositoryBase<LogSyncEntity>(folderManager);
    }

    public async Task InitAsync()
    {
      await _repositoryBase.InitAsync(LogSyncDbName);
    }

    public async Task DeleteEntriesAsync()
    {
      await _repositoryBase.DeleteEntriesAsync();
    }

    public async Task CreateEntryAsync(LogModel model)
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      // Id is not copied from the model. The stored row's Id is only known after reading it back
      // through GetLogsAsync.
      var entity = new LogSyncEntity
                   {
                     Date = model.Date,
                     Type = model.Type,
                     OperationId = model.OperationId,
                     Liuid = model.Liuid,
                     LogFileName = model.LogFileName
                   };
      await db.InsertAsync(entity);
    }
    public async Task DeleteEntriesAsync(IEnumerable<int> entryIds)
    {
      var db = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();
      // Contains becomes an IN filter, so the matching rows are loaded first and then deleted one
      // statement at a time. Ids without a row are ignored, and an empty list deletes nothing.
      var collectionToDelete = await db.Table<LogSyncEntity>().Where(e => entryIds.Contains(e.Id)).ToListAsync();
      foreach (var element in collectionToDelete)
      {
        await db.DeleteAsync(element);
      }
    }

    public async Task<List<LogModel>> GetLogsAsync()
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var collection = await db.Table<LogSyncEntity>()
                               .ToListAsync();
      return collection.Select(CreateModelFromEntity)
                       .ToList();
    }

    private static LogModel CreateModelFromEntity(LogSyncEntity entity)
    {
      return new LogModel
             {
               Type = entity.Type,
               OperationId = entity.OperationId,
               Liuid = entity.Liuid,
               Date = entity.Date,
               LogFileName = entity.LogFileName,
               Id = entity.Id
             };
    }
  }
}
