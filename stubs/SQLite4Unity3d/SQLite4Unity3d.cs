// Stands in for SQLite4Unity3d: the connection and attributes the studio uses, forwarded to sqlite-net.
using System;
using System.Linq;
using System.Reflection;
using SQLite;

namespace SQLite4Unity3d
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexedAttribute : SQLite.IndexedAttribute { }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public delegate void TraceHandler(string message);
        TraceHandler traceHandlers;

        public SQLiteConnection(string databasePath, bool storeDateTimeAsTicks = false) : base(databasePath, storeDateTimeAsTicks)
        {
            Tracer = message => { var handlers = traceHandlers; if (handlers != null) handlers(message); };
        }

        public event TraceHandler TraceEvent
        {
            add { traceHandlers += value; Trace = traceHandlers != null; }
            remove { traceHandlers -= value; Trace = traceHandlers != null; }
        }

        /// <summary>
        /// Map runs first only in these seven calls, made on this type. Other members inherited
        /// from sqlite-net (Find, Query, InsertAll and the like) skip it, as do these same calls
        /// made through a SQLite.SQLiteConnection reference. Until one of the seven has run for a
        /// type, those calls see a mapping with no key from these attributes, whereas
        /// SQLite4Unity3d reads its own attributes in every call.
        /// </summary>
        public new int CreateTable<T>(CreateFlags createFlags = CreateFlags.None) { Map(typeof(T)); return (int)base.CreateTable(typeof(T), createFlags); }
        public new int Insert(object obj) { Map(obj.GetType()); return base.Insert(obj); }
        public new int Update(object obj) { Map(obj.GetType()); return base.Update(obj); }
        public new T Get<T>(object pk) where T : new() { Map(typeof(T)); return base.Get<T>(pk); }
        public new int Delete<T>(object primaryKey) { Map(typeof(T)); return base.Delete<T>(primaryKey); }
        public new int DeleteAll<T>() { Map(typeof(T)); return base.DeleteAll<T>(); }
        public new TableQuery<T> Table<T>() where T : new() { Map(typeof(T)); return base.Table<T>(); }

        // sqlite-net knows only its own PrimaryKey and AutoIncrement: the mapping it made is given the ones declared with these.
        void Map(Type type)
        {
            var map = GetMapping(type);
            if (map.PK != null) return;
            foreach (var column in map.Columns)
            {
                var property = type.GetProperty(column.PropertyName);
                if (property == null || !property.IsDefined(typeof(PrimaryKeyAttribute), true)) continue;
                Set(column, "IsPK", true);
                Set(column, "IsNullable", false);
                Set(map, "PK", column);
                Set(map, "GetByPrimaryKeySql", string.Format("select * from \"{0}\" where \"{1}\" = ?", map.TableName, column.Name));
                if (!property.IsDefined(typeof(AutoIncrementAttribute), true)) continue;
                Set(column, column.ColumnType == typeof(Guid) ? "IsAutoGuid" : "IsAutoInc", true);
                if (column.ColumnType == typeof(Guid)) continue;
                Set(map, "HasAutoIncPK", true);
                Field("_autoPk").SetValue(map, column);
                Field("_insertColumns").SetValue(map, map.Columns.Where(c => !c.IsAutoInc).ToArray());
            }
        }

        static FieldInfo Field(string name) { return typeof(TableMapping).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic); }

        static void Set(object target, string property, object value)
        {
            target.GetType().GetProperty(property).GetSetMethod(true).Invoke(target, new[] { value });
        }
    }
}
