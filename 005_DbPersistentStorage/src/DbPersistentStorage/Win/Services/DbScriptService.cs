/*
 * Runs SQL scripts against a database file and records which scripts have been applied in the
 * InitScripts table. Every public method opens its own synchronous SQLiteConnection to the given
 * path inside Task.Run, which keeps the blocking work off the caller's thread, and disposes the
 * connection afterwards. RunScript splits the text into statements and executes them together with
 * the InitScripts insert in one transaction. GetExecutedScripts reads the recorded names back, and
 * IsDbVersionCapable reports whether that table exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbPersistentStorage.Win.Models;
using PersistentStorage.Interfaces;
using SQLite;

namespace DbPersistentStorage.Win.Services
{
  public class DbScriptService : IDbScriptService
  {
    public async Task RunScript(string globalDbPath, string scriptText, string scriptId)
    {
      await Task.Run(
                     () =>
                     {
                       var statements = ParseScript(scriptText);
                       using (var objConnection = new SQLiteConnection(globalDbPath, storeDateTimeAsTicks: false))
                       {
                         // RunInTransaction rolls back and rethrows if any statement fails. Either
                         // every statement runs and the script id is recorded, or nothing is kept
                         // and the script can be run again.
                         objConnection.RunInTransaction(
                                                        () =>
                                                        {
                                                          InsertScriptCommand(statements, objConnection);
                                                          InsertExecutedScriptId(scriptId, objConnection);
                                                        });
                         objConnection.Close();
                       }
                     });
    }

    public async Task<List<string>> GetExecutedScripts(string globalDbPath)
    {
      return await Task.Run(
                            () =>
                            {
                              using (var db = new SQLiteConnection(globalDbPath, storeDateTimeAsTicks: false))
                              {
                                var list = db.Table<InitScriptsEntity>()
                                             .ToList()
                                             .Select(e => e.ScriptName)
                                             .ToList();
                                db.Close();
                                return list;
                              }
                            });
    }

    public async Task<bool> IsDbVersionCapable(string globalDbPath)
    {
      return await Task.Run(
                            () =>
                            {
                              using (var db = new SQLiteConnection(globalDbPath, storeDateTimeAsTicks: false))
                              {
                                var tableInfos = db.GetTableInfo("InitScripts");
                                db.Close();
                                // GetTableInfo lists the table's columns and gives an empty list
                                // when the table is absent, so true means InitScripts exists.
                                return tableInfos != null && tableInfos.Count > 0;
                              }
                            });
    }

    /// <summary>
    /// Removes CR, turns LF into a space and trims the ends, then splits on every ';'. Empty
    /// pieces, such as the one after a trailing ';', are dropped, so an empty script runs no
    /// statements.
    /// </summary>
    private static string[] ParseScript(string scriptText)
    {
      // For "CREATE TABLE A(x);\r\nINSERT INTO A VALUES(1);" this yields "CREATE TABLE A(x)" and "
      // INSERT INTO A VALUES(1)". The leading space is left on the second piece.
      return scriptText
             .Replace("\r", string.Empty)
             .Replace("\n", " ")
             .Trim()
             .Split(new[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);
    }

    private static void InsertScriptCommand(string[] statements, SQLiteConnection objConnection)
    {
      foreach (var statement in statements)
      {
        objConnection.CreateCommand(statement)
                     .ExecuteNonQuery();
      }
    }

    private static void InsertExecutedScriptId(string scriptId, SQLiteConnection objConnection)
    {
      // The two values are bound in order to @param1 and @param2. Because the connection was
      // opened with storeDateTimeAsTicks false, the local time is stored as text rather than
      // ticks.
      objConnection.CreateCommand("INSERT INTO InitScripts (ScriptName,TimeStamp) VALUES (@param1, @param2);",
                                  scriptId,
                                  System.DateTime.Now)
                   .ExecuteNonQuery();
    }
  }
}
