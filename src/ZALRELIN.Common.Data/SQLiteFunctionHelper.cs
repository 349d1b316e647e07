using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace ZALRELIN.Common.Data
{
    public static class SQLiteFunctionHelper
    {
        private static readonly List<Type> registered = new List<Type>();

        /// <summary>
        /// Registers a SQLiteFunction class once; SqliteHelper binds the registered functions to each connection
        /// it opens (System.Data.SQLite's global registry is not safe against connections opened meanwhile).
        /// </summary>
        public static void SafeRegisterFunction(Type functionType)
        {
            lock (registered)
            {
                if (!registered.Contains(functionType))
                {
                    registered.Add(functionType);
                }
            }
        }

        internal static void BindFunctions(SQLiteConnection connection)
        {
            lock (registered)
            {
                foreach (Type functionType in registered)
                {
                    SQLiteFunctionAttribute attribute = (SQLiteFunctionAttribute)Attribute.GetCustomAttribute(functionType, typeof(SQLiteFunctionAttribute));
                    connection.BindFunction(attribute, (SQLiteFunction)Activator.CreateInstance(functionType, true));
                }
            }
        }
    }
}
