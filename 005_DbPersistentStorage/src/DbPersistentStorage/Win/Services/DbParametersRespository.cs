/*
 * Stores named string parameters in the sync.sqlite database as rows of DbParametersEntity,
 * through a RepositoryBase created in the constructor. InitAsync hands the file name to that base.
 * Each read or write method then takes the base's connection, casts it to SQLiteAsyncConnection
 * and looks rows up by Name. Storing writes only when the new value differs from the stored one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ApplicationFolderManager.Interfaces;
using DbPersistentStorage.Win.Models;
using PersistentStorage.Interfaces;
using SQLite;

namespace DbPersistentStorage.Win.Services
{
  public class DbParametersRespository : IDbParametersRespository
  {
    private readonly IRepository _repositoryBase;
    private const string DbParametersDbName = "sync.sqlite";

    public DbParametersRespository(IFolderManager folderManager)
    {
      _repositoryBase = new RepositoryBase<DbParametersEntity>(folderManager);
    }

    public async Task InitAsync()
    {
      await _repositoryBase.InitAsync(DbParametersDbName);
    }

    public async Task<string> GetParameterAsync(string parameterName)
    {
      // Returns null both when no row has this name and when the stored value itself is null.
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var parameter = await db.Table<DbParametersEntity>()
                              .Where(s => s.Name == parameterName)
                              .FirstOrDefaultAsync();
      return parameter?.Value;
    }

    public async Task<Dictionary<string, string>> GetParametersAsync()
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var parameters = await db.Table<DbParametersEntity>()
                               .ToListAsync();
      var parametersDic = new Dictionary<string, string>();
      foreach (var entity in parameters)
      {
        // Indexer assignment is used instead of Add, so if two rows share a name the later one
        // wins instead of throwing. An empty table gives an empty dictionary.
        parametersDic[entity.Name] = entity.Value;
      }

      return parametersDic;
    }

    public async Task StoreParameterAsync(string parameterName, string value)
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var parameter = await db.Table<DbParametersEntity>()
                              .Where(s => s.Name == parameterName)
                              .FirstOrDefaultAsync();
      if (parameter != null)
      {
        if (parameter.Value == value)
        {
          return;
        }

        parameter.Value = value;
        await db.UpdateAsync(parameter);
      }
      else
      {
        await db.InsertAsync(new DbParametersEntity {Name = parameterName, Value = value});
      }
    }
  }
}
