using System.Collections;
using System.Collections.Generic;
using DorreVan.Common.Messaging.Messages;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>
    /// The store's tables, one per store, and the statements that write a message: one column per
    /// message property, in Message.getPropertyNames order, each value a parameter (?).
    /// </summary>
    public static class MessageUtil
    {
        public static string GetMessageStoreTableName(Enum_Store store)
        {
            return store == Enum_Store.eDeleted ? "DeletedMessages" : "ToDoMessages";
        }

        /// <summary>INSERT INTO table (each property) VALUES (? for each).</summary>
        public static string GetMessageInsertStmt(Enum_Store store)
        {
            List<string> columns = PropertyNames();
            return "INSERT INTO " + GetMessageStoreTableName(store) + " (" + string.Join(", ", columns.ToArray())
                + ") VALUES (" + string.Join(", ", columns.ConvertAll(column => "?").ToArray()) + ")";
        }

        /// <summary>UPDATE table SET each property but the Id =? ... WHERE Id=?.</summary>
        public static string GetMessageUpdateStmt(Enum_Store store)
        {
            List<string> columns = PropertyNames();
            columns.Remove(Message.ID);
            return "UPDATE " + GetMessageStoreTableName(store) + " SET " + string.Join(", ", columns.ConvertAll(column => column + "=?").ToArray())
                + " WHERE " + Message.ID + "=?";
        }

        private static List<string> PropertyNames()
        {
            List<string> names = new List<string>();
            IEnumerator keyNames = Message.getPropertyNames();
            while (keyNames.MoveNext())
            {
                names.Add((string)keyNames.Current);
            }
            return names;
        }
    }
}
