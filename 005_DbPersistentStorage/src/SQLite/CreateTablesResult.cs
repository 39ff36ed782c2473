/*
 * Maps each table type to an integer result; only this assembly can create one.
 */
using System;
using System.Collections.Generic;

namespace SQLite
{
  public class CreateTablesResult
  {
    public Dictionary<Type, int> Results { get; private set; }

    internal CreateTablesResult ()
    {
      Results = new Dictionary<Type, int> ();
    }
  }
}
