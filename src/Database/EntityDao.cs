/*
 * Maps rows to objects in two ways. The static EntityDao helpers run any given SQL through
 * Access.Select. EntityDao<T> builds its SQL from T's class name and public properties, then hands
 * its reads to those helpers. The table name, the column list and the Id property are found by
 * reflection once per T and kept in static fields, so every call reuses them. Values always travel
 * as named Parameters, while table and column names are pasted into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// Loads rows of any query into objects, by column name.
    /// </summary>
    public static class EntityDao
    {
        public static IList<T> LoadAll<T>(Access access, string sql, Parameters parameters, int seconds = Access.DefaultCommandTimeoutSeconds)
        {
            return access.Select<T>(sql, parameters, seconds);
        }

        /// <summary>
        /// The SQL carries {0} where the row count goes: with top 10, SELECT TOP {0} * FROM Email
        /// becomes SELECT TOP 10 * FROM Email. Any other braces in the SQL must therefore be
        /// doubled.
        /// </summary>
        public static IList<T> LoadAll<T>(Access access, int top, string sql, Parameters parameters, int seconds)
        {
            return LoadAll<T>(access, string.Format(sql, top), parameters, seconds);
        }

        public static IList<T> LoadAllByIds<T>(Access access, string sql, IList<Guid> ids)
        {
            var parameters = new Parameters();
            for (var i = 0; i < ids.Count; i++)
            {
                parameters.Add("id" + i, ids[i]);
            }

            return LoadAll<T>(access, string.Format(sql, string.Join(", ", ids.Select((id, i) => "@id" + i))), parameters);
        }

        public static T Load<T>(Access access, string sql, Parameters parameters = null, int seconds = Access.DefaultCommandTimeoutSeconds)
        {
            // Only the first row is kept; when no row matches, the result is default(T), which is
            // null for a class.
            return LoadAll<T>(access, sql, parameters, seconds).FirstOrDefault();
        }
    }

    /// <summary>
    /// Reads and writes the rows of one table: the table is named as the class, its columns as the public properties.
    /// </summary>
    public class EntityDao<T>
    {
        private static readonly string Table = typeof(T).Name;

        /// <summary>
        /// Properties marked NotMapped are left out of both the INSERT column list and the UPDATE
        /// assignments.
        /// </summary>
        private static readonly PropertyInfo[] Columns = typeof(T).GetProperties().Where(p => !p.IsDefined(typeof(NotMappedAttribute))).ToArray();

        /// <summary>
        /// T must have a public Guid property named Id for Read, Insert and Update; Insert casts
        /// its value to Guid.
        /// </summary>
        private static readonly PropertyInfo IdColumn = typeof(T).GetProperty("Id");

        public static T Read(Access access, Guid id)
        {
            var parameters = new Parameters();
            parameters.Add("Id", id);
            return Load(access, $"SELECT * FROM {Table} WHERE Id=@Id", parameters);
        }

        public static Guid Insert(Access access, T entity)
        {
            // An empty Id is replaced by a new Guid that is written back into the entity. A preset
            // Id is kept, and either way the returned id is whatever the entity holds.
            if ((Guid)IdColumn.GetValue(entity) == Guid.Empty)
            {
                IdColumn.SetValue(entity, Guid.NewGuid());
            }

            var names = Columns.Select(c => c.Name).ToList();
            // For columns Id and Name, this gives INSERT INTO T (Id, Name) VALUES (@Id, @Name).
            access.ExecuteCommand($"INSERT INTO {Table} ({string.Join(", ", names)}) VALUES (@{string.Join(", @", names)})", ToParameters(entity));
            return (Guid)IdColumn.GetValue(entity);
        }

        public static void Update(Access access, T entity)
        {
            // Id is left out of the SET list and matched in the WHERE clause; ToParameters still
            // supplies @Id.
            var assignments = Columns.Where(c => c.Name != "Id").Select(c => $"{c.Name}=@{c.Name}");
            access.ExecuteCommand($"UPDATE {Table} SET {string.Join(", ", assignments)} WHERE Id=@Id", ToParameters(entity));
        }

        public static IList<T> LoadAll(Access access)
        {
            return LoadAll(access, $"SELECT * FROM {Table}", null);
        }

        public static IList<T> LoadAll(Access access, string sql, Parameters parameters, int seconds = Access.DefaultCommandTimeoutSeconds)
        {
            return EntityDao.LoadAll<T>(access, sql, parameters, seconds);
        }

        public static T Load(Access access, string sql, Parameters parameters)
        {
            return EntityDao.Load<T>(access, sql, parameters);
        }

        private static Parameters ToParameters(T entity)
        {
            var parameters = new Parameters();
            foreach (var column in Columns)
            {
                var value = column.GetValue(entity);
                // Enums are stored by name, so ItemType.Email is written as Email. This is why the
                // ItemNew and ItemRelation queries pass their enum arguments through ToString().
                parameters.Add(column.Name, value is Enum ? value.ToString() : value);
            }

            return parameters;
        }
    }
}
