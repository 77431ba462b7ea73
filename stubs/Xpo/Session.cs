// Stand-in for DevExpress XPO's Session: a SQLite table per persistent class.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo
{
    public class Session : System.ComponentModel.Component
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// Here every row is read at once, ordered by Oid, and the query then runs in memory; XPO's
        /// Query instead returns a lazy query that is translated to SQL when enumerated, with no
        /// set order unless one is given.
        /// </summary>
        public IQueryable<T> Query<T>() where T : XPObject
        {
            var rows = new List<T>();
            var columns = Columns(typeof(T));
            using (var connection = Open(typeof(T), columns))
            using (var command = new SqliteCommand("SELECT * FROM " + typeof(T).Name + " ORDER BY Oid", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = (T)Activator.CreateInstance(typeof(T), this);
                    foreach (var property in columns)
                    {
                        property.SetValue(row, Convert.ChangeType(reader[property.Name], property.PropertyType));
                    }
                    rows.Add(row);
                }
            }
            return rows.AsQueryable();
        }

        internal void Save(XPObject item)
        {
            Type type = item.GetType();
            var columns = Columns(type);
            string names = string.Join(",", columns.Select(property => property.Name));
            using (var connection = Open(type, columns))
            using (var command = new SqliteCommand("INSERT OR REPLACE INTO " + type.Name + " (" + names + ") VALUES (@" + names.Replace(",", ",@") + "); SELECT last_insert_rowid()", connection))
            {
                columns.ForEach(property => command.Parameters.AddWithValue("@" + property.Name, property.GetValue(item)));
                // A new row's Oid is 0; SQLite gives NULL the next key.
                command.Parameters["@Oid"].Value = item.Oid == 0 ? null : (object)item.Oid;
                item.Oid = Convert.ToInt32(command.ExecuteScalar());
            }
        }

        private static List<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties().Where(property => property.CanWrite).ToList();
        }

        private SqliteConnection Open(Type type, List<PropertyInfo> columns)
        {
            var connection = new SqliteConnection("Data Source=" + new DbConnectionStringBuilder { ConnectionString = ConnectionString }["data source"]);
            connection.Open();
            string definitions = string.Join(",", columns.Select(property => property.Name == "Oid" ? "Oid INTEGER PRIMARY KEY" : property.Name));
            using (var command = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + type.Name + " (" + definitions + ")", connection))
            {
                command.ExecuteNonQuery();
            }
            return connection;
        }
    }
}
