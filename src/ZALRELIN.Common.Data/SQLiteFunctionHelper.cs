using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace ZALRELIN.Common.Data
{
    public static class SQLiteFunctionHelper
    {
        private static readonly List<Type> registered = new List<Type>();

        /// <summary>
        /// Registers a SQLiteFunction class once (callers hold SqliteHelper.SyncRoot).
        /// </summary>
        public static void SafeRegisterFunction(Type functionType)
        {
            if (!registered.Contains(functionType))
            {
                SQLiteFunction.RegisterFunction(functionType);
                registered.Add(functionType);
            }
        }
    }
}
