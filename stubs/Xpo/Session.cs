// Stand-in for DevExpress XPO's Session: a SQLite table per persistent class, in the data source file.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo
{
    public class Session
    {
        public string ConnectionString { get; set; }

        public IQueryable<T> Query<T>() where T : XPObject
        {
            var rows = new List<T>();
            using (var connection = Open(typeof(T)))
            using (var command = new SqliteCommand("SELECT * FROM " + typeof(T).Name + " ORDER BY Oid", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = (T)Activator.CreateInstance(typeof(T), this);
                    row.Oid = Convert.ToInt32(reader["Oid"]);
                    foreach (var property in Columns(typeof(T)))
                    {
                        object value = reader[property.Name];
                        property.SetValue(row, value is DBNull ? null : Convert.ChangeType(value, property.PropertyType));
                    }
                    rows.Add(row);
                }
            }
            return rows.AsQueryable();
        }

        internal void Save(XPObject item)
        {
            var columns = Columns(item.GetType()).ToList();
            string names = string.Join(", ", columns.Select(property => property.Name));
            string sql = "INSERT OR REPLACE INTO " + item.GetType().Name + " (Oid, " + names + ") VALUES (@Oid, @" + names.Replace(", ", ", @") + "); SELECT last_insert_rowid()";
            using (var connection = Open(item.GetType()))
            using (var command = new SqliteCommand(sql, connection))
            {
                // A new row's Oid is 0; NULL makes SQLite give it the next key.
                command.Parameters.AddWithValue("@Oid", item.Oid == 0 ? null : (object)item.Oid);
                foreach (var property in columns)
                {
                    command.Parameters.AddWithValue("@" + property.Name, property.GetValue(item));
                }
                item.Oid = Convert.ToInt32(command.ExecuteScalar());
            }
        }

        private static IEnumerable<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties().Where(property => property.GetSetMethod() != null);
        }

        // Creates the class's table when it is missing.
        private SqliteConnection Open(Type type)
        {
            var connection = new SqliteConnection("Data Source=" + new DbConnectionStringBuilder { ConnectionString = ConnectionString }["data source"]);
            connection.Open();
            string columns = string.Concat(Columns(type).Select(property => ", " + property.Name + (property.PropertyType == typeof(DateTime) ? " DATETIME" : "")));
            using (var command = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + type.Name + " (Oid INTEGER PRIMARY KEY" + columns + ")", connection))
            {
                command.ExecuteNonQuery();
            }
            return connection;
        }
    }
}
