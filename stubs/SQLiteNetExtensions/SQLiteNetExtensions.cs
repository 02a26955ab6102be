// Stand-in for SQLiteNetExtensions (package not served here): [OneToMany], [ForeignKey] and
// GetAllWithChildren over sqlite-net. A [OneToMany] List/collection property of a parent gets the rows of
// the child table whose [ForeignKey(typeof(Parent))] column equals the parent's [PrimaryKey].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions
{
    // `using SQLiteNetExtensions;` appears in the app; nothing in it is called.
    internal static class NamespaceMarker { }
}

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// In this stub only None and All exist; the library's flags enum also has CascadeRead,
    /// CascadeInsert and CascadeDelete, which All combines.
    /// </summary>
    public enum CascadeOperation { None = 0, All = 7 }

    /// <summary>Derives from IgnoreAttribute so sqlite-net maps no column for the relationship.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType) { ForeignType = foreignType; }
        public Type ForeignType { get; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            var query = conn.Table<T>();
            var list = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var item in list)
                LoadChildren(conn, item, recursive);
            return list;
        }

        static void LoadChildren(SQLiteConnection conn, object parent, bool recursive)
        {
            var parentType = parent.GetType();
            var pk = conn.GetMapping(parentType).PK;
            foreach (var prop in parentType.GetProperties())
            {
                if (prop.GetCustomAttribute<OneToManyAttribute>() == null || pk == null)
                    continue;
                var childType = prop.PropertyType.GetGenericArguments().FirstOrDefault();
                var fk = childType?.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == parentType);
                if (fk == null)
                    continue;
                var childMap = conn.GetMapping(childType);
                var fkColumn = childMap.FindColumnWithPropertyName(fk.Name).Name;
                var rows = conn.Query(childMap, $"select * from \"{childMap.TableName}\" where \"{fkColumn}\" = ?", pk.GetValue(parent));
                var collection = (IList)Activator.CreateInstance(prop.PropertyType);
                foreach (var row in rows)
                {
                    // In this stub, recursive loading follows every [OneToMany] regardless of
                    // CascadeOperations, unlike SQLiteNetExtensions, which recurses only into
                    // relationships marked CascadeRead.
                    if (recursive)
                        LoadChildren(conn, row, true);
                    collection.Add(row);
                }
                prop.SetValue(parent, collection);
            }
        }
    }
}
