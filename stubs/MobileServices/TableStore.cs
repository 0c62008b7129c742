// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): the server's rows, one JSON array per table
// in $ELBERIO_HOME/server/<TableName>.json (table name from [DataTable] or the class name). Each row keeps its id
// as "id" and the system column "__createdAt".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal static class TableStore
    {
        private const string IdKey = "id";
        private const string CreatedAtKey = "__createdAt";
        private static readonly object Gate = new object();
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings());

        internal static string TableNameOf(Type type)
        {
            var attribute = type.GetCustomAttribute<DataTableAttribute>();
            return attribute != null ? attribute.Name : type.Name;
        }

        private static string FileOf(string table)
        {
            return Path.Combine(StubHome.Folder, "server", table + ".json");
        }

        private static JArray Read(string table)
        {
            var file = FileOf(table);
            if (!File.Exists(file))
                return new JArray();
            using (var reader = new JsonTextReader(new StreamReader(file)) { DateParseHandling = DateParseHandling.None })
                return JArray.Load(reader);
        }

        private static void Write(string table, JArray rows)
        {
            var file = FileOf(table);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, rows.ToString(Formatting.Indented));
        }

        internal static List<T> ReadAll<T>(string table)
        {
            lock (Gate)
                return ServerLapSummaries.Computed(table, ServerPhotos.Computed(table, ServerLeaders.Computed(table, Read(table)))).Select(row => row.ToObject<T>(Serializer)).ToList();
        }

        /// <summary>
        /// The client's InsertAsync copies the whole row the service returns back into the
        /// instance, but this copies back only the id and creation-time members. A duplicate id
        /// raises InvalidOperationException here, where the client raises
        /// MobileServiceInvalidOperationException for the service's 409 Conflict.
        /// </summary>
        internal static void Insert<T>(string table, T instance)
        {
            var idMember = FindMember(typeof(T), IdKey, "Id");
            var createdMember = FindMember(typeof(T), CreatedAtKey, "CreatedAt");
            lock (Gate)
            {
                var rows = Read(table);
                ServerLaps.RefuseRepeat(table, rows, ToRow(instance));
                var id = idMember == null ? null : Get(idMember, instance);
                if (IsEmpty(id))
                {
                    id = NewId(idMember, rows);
                    if (idMember != null)
                        Set(idMember, instance, id);
                }
                else if (IndexOf(rows, id) >= 0)
                    throw new InvalidOperationException($"Conflict: an item with id '{id}' already exists in {table}.");
                var now = DateTimeOffset.UtcNow;
                if (createdMember != null)
                    Set(createdMember, instance, now);
                var row = ToRow(instance);
                row[IdKey] = JToken.FromObject(id);
                if (row[CreatedAtKey] == null || row[CreatedAtKey].Type == JTokenType.Null)
                    row[CreatedAtKey] = now;
                rows.Add(row);
                Write(table, rows);
            }
        }

        internal static JToken InsertRow(string table, Type type, JObject instance)
        {
            lock (Gate)
            {
                var rows = Read(table);
                var row = Normalize((JObject)instance.DeepClone());
                object id = row[IdKey] is JValue value ? value.Value : null;
                if (IsEmpty(id))
                    row[IdKey] = JToken.FromObject(NewId(FindMember(type, IdKey, "Id"), rows));
                else if (IndexOf(rows, id) >= 0)
                    throw new InvalidOperationException($"Conflict: an item with id '{id}' already exists in {table}.");
                row[CreatedAtKey] = DateTimeOffset.UtcNow;
                rows.Add(row);
                Write(table, rows);
                return row.DeepClone();
            }
        }

        /// <summary>
        /// No __updatedAt or __version column is stamped, and the instance is left unchanged,
        /// whereas the service stamps both and the client copies the returned row back. A missing
        /// id raises InvalidOperationException rather than the client's
        /// MobileServiceInvalidOperationException for a 404.
        /// </summary>
        internal static void Update<T>(string table, T instance)
        {
            var id = IdOf(instance);
            lock (Gate)
            {
                var rows = Read(table);
                var changes = ToRow(instance);
                changes.Remove(CreatedAtKey);
                ((JObject)rows[Found(rows, id, table)]).Merge(changes, new JsonMergeSettings
                {
                    MergeArrayHandling = MergeArrayHandling.Replace,
                    MergeNullValueHandling = MergeNullValueHandling.Merge
                });
                Write(table, rows);
            }
        }

        internal static void Delete<T>(string table, T instance)
        {
            var id = IdOf(instance);
            lock (Gate)
            {
                var rows = Read(table);
                rows.RemoveAt(Found(rows, id, table));
                Write(table, rows);
            }
        }

        internal static T Lookup<T>(string table, object id)
        {
            lock (Gate)
            {
                var rows = Read(table);
                return rows[Found(rows, id, table)].ToObject<T>(Serializer);
            }
        }

        private static JObject ToRow(object instance)
        {
            return Normalize(JObject.FromObject(instance, Serializer));
        }

        // The id column is "id" whatever the case of the class's member.
        private static JObject Normalize(JObject row)
        {
            var id = row.Properties().FirstOrDefault(p => p.Name != IdKey && string.Equals(p.Name, IdKey, StringComparison.OrdinalIgnoreCase));
            if (id != null)
            {
                id.Remove();
                row[IdKey] = id.Value;
            }
            return row;
        }

        private static object IdOf(object instance)
        {
            var member = FindMember(instance.GetType(), IdKey, "Id");
            var id = member == null ? null : Get(member, instance);
            if (IsEmpty(id))
                throw new InvalidOperationException("The item has no id: it was never inserted.");
            return id;
        }

        private static int Found(JArray rows, object id, string table)
        {
            var index = IndexOf(rows, id);
            if (index < 0)
                throw new InvalidOperationException($"Not Found: no item with id '{id}' in {table}.");
            return index;
        }

        private static int IndexOf(JArray rows, object id)
        {
            var key = Convert.ToString(id, CultureInfo.InvariantCulture);
            for (int i = 0; i < rows.Count; i++)
            {
                var rowId = rows[i][IdKey];
                if (rowId != null && rowId.Type != JTokenType.Null && rowId.ToString() == key)
                    return i;
            }
            return -1;
        }

        private static bool IsEmpty(object id)
        {
            if (id == null)
                return true;
            if (id is string s)
                return s.Length == 0;
            return Convert.ToInt64(id, CultureInfo.InvariantCulture) == 0;
        }

        private static object NewId(MemberInfo idMember, JArray rows)
        {
            var type = idMember == null ? typeof(string) : Nullable.GetUnderlyingType(TypeOf(idMember)) ?? TypeOf(idMember);
            if (type == typeof(string))
                return Guid.NewGuid().ToString();
            long max = 0;
            foreach (var row in rows)
            {
                if (long.TryParse(row[IdKey]?.ToString(), out var n) && n > max)
                    max = n;
            }
            return Convert.ChangeType(max + 1, type, CultureInfo.InvariantCulture);
        }

        // The member serialized as jsonName ([JsonProperty]/[DataMember] name or own name), else the one named clrName.
        private static MemberInfo FindMember(Type type, string jsonName, string clrName)
        {
            var members = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .Cast<MemberInfo>().Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance)).ToList();
            return members.FirstOrDefault(m => string.Equals(JsonNameOf(m), jsonName, StringComparison.OrdinalIgnoreCase))
                ?? members.FirstOrDefault(m => string.Equals(m.Name, clrName, StringComparison.OrdinalIgnoreCase));
        }

        private static string JsonNameOf(MemberInfo member)
        {
            var json = member.GetCustomAttribute<JsonPropertyAttribute>();
            if (json != null && json.PropertyName != null)
                return json.PropertyName;
            var data = member.GetCustomAttribute<DataMemberAttribute>();
            if (data != null && data.Name != null)
                return data.Name;
            return member.Name;
        }

        private static Type TypeOf(MemberInfo member)
        {
            return member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static object Get(MemberInfo member, object instance)
        {
            return member is PropertyInfo p ? p.GetValue(instance) : ((FieldInfo)member).GetValue(instance);
        }

        private static void Set(MemberInfo member, object instance, object value)
        {
            var type = Nullable.GetUnderlyingType(TypeOf(member)) ?? TypeOf(member);
            if (value is DateTimeOffset date && type == typeof(DateTime))
                value = date.LocalDateTime;
            else if (type == typeof(string))
                value = Convert.ToString(value, CultureInfo.InvariantCulture);
            else if (!type.IsInstanceOfType(value))
                value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (member is PropertyInfo p)
                p.SetValue(instance, value);
            else
                ((FieldInfo)member).SetValue(instance, value);
        }
    }
}
