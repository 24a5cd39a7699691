/*
 * Converts between lists of objects and System.Data tables by reflection, pairing each public
 * instance field and property with a column. The mapping helpers (AddExistColumn for a table that
 * already has columns, AddNewColumn to build one) fill the shared columns map. The row-level
 * Serialize and Deserialize then walk that map, so a mapping step must come before any row is read
 * or written. A column is named after a non-empty XmlAttribute name, or else after the member, and
 * NonSerialized fields are skipped. The three-argument Serialize overloads write one object as a
 * row whose RowState (Added, Deleted or Modified with both versions) records the change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;

namespace ZALRELIN.AppData.Serialization
{
    public sealed class DataSerializer
    {
        /// <summary>
        /// Shared by every call on this instance and never cleared: each mapping call adds entries
        /// and the row methods read all of them, so mapping the same member a second time on one
        /// instance makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<MemberInfo, DataColumn> columns = new Dictionary<MemberInfo, DataColumn>();

        #region Deserialize

        /// <summary>
        /// Maps T's public fields and properties onto columns the table already has, then builds
        /// one T per row in row order and copies the row's non-null cells into it. Members without
        /// a matching column keep their default values.
        /// </summary>
        public List<T> Deserialize<T>(DataTable table)
        {
            Type objType = typeof(T);

            FieldInfo[] fieldInfos = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] propInfos = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            AddExistColumns(table, fieldInfos);
            AddExistColumns(table, propInfos);

            // GetConstructor returns null when T has no public parameterless constructor, so such
            // a T fails at the first Invoke; an empty table never reaches Invoke and yields an
            // empty list.
            ConstructorInfo ctor = objType.GetConstructor(Type.EmptyTypes);

            List<T> list = new List<T>(table.Rows.Count);

            foreach (DataRow row in table.Rows)
            {
                T obj = (T)ctor.Invoke(null);
                Deserialize(row, obj);

                list.Add(obj);
            }

            return list;
        }

        /// <summary>
        /// Adds nothing to the columns map, so a mapping against row's own table must already exist
        /// on this instance; with an empty map the new object keeps its defaults and only the
        /// deserialization callback runs.
        /// </summary>
        public object Deserialize(DataRow row, Type objType)
        {
            object obj = CreateObject(objType);
            Deserialize(row, obj);

            return obj;
        }

        private object CreateObject(Type objType)
        {
            return Activator.CreateInstance(objType);
        }

        /// <summary>
        /// The map's members must belong to obj's type; a mismatch fails inside SetMemberValue,
        /// which traces it and moves on to the next column.
        /// </summary>
        private void Deserialize(DataRow row, object obj)
        {
            foreach (var pair in this.columns)
            {
                object val = row[pair.Value];
                // A null or DBNull cell is skipped, so the member keeps whatever the constructor
                // gave it.
                if (val == null || val is DBNull) continue;

                SetMemberValue(pair.Key, obj, val);
            }

            // Runs after every member is set, so the object can derive further state from its
            // fields; the DataRow is passed as the sender argument.
            IDeserializationCallback cb = obj as IDeserializationCallback;
            if (cb != null) cb.OnDeserialization(row);
        }

        /// <summary>
        /// Any exception from conversion or assignment is written to Trace with the type and member
        /// name and then swallowed, so one bad cell leaves that member unset while the rest of the
        /// row is still copied. A MemberInfo that is neither a field nor a property is ignored.
        /// </summary>
        private void SetMemberValue(MemberInfo memberInfo, object obj, object value)
        {
            FieldInfo fieldInfo = memberInfo as FieldInfo;

            if (fieldInfo != null)
            {
                try
                {
                    fieldInfo.SetValue(obj, ConvertValueType(memberInfo, fieldInfo.FieldType, obj, value));
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Deserialize {0}.{1} error:", obj.GetType().FullName, memberInfo.Name) + ex.Message);
                }
            }
            else
            {
                PropertyInfo propInfo = memberInfo as PropertyInfo;
                if (propInfo != null)
                {
                    try
                    {
                        propInfo.SetValue(obj, ConvertValueType(memberInfo, propInfo.PropertyType, obj, value), null);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Deserialize {0}.{1} error:", obj.GetType().FullName, memberInfo.Name) + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Shapes a cell value to the member's type before assignment. Generic types other than
        /// Nullable&lt;T&gt;, such as List&lt;T&gt;, pass through unchanged, so assigning them
        /// succeeds only if the cell already holds that exact type.
        /// </summary>
        private object ConvertValueType(MemberInfo memberInfo, Type dataType, object obj, object value)
        {
            // An object member takes the cell as the table holds it, with none of the conversions
            // below.
            if (dataType == typeof(object))
            {
                return value;
            }
            // Only a string cell is Base64-decoded for a byte[] member, e.g. "AQID" gives the
            // bytes 1, 2, 3.
            if (value is string && dataType.IsArray && dataType == typeof(byte[]))
            {
                value = Convert.FromBase64String((string)value);
            }
            else if (dataType.IsEnum)
            {
                // String cells are parsed by name ignoring case, so "active" and "Active" give the
                // same member.
                if (value is string)
                {
                    value = Enum.Parse(dataType, (string)value, true);
                }
                else
                {
                    // A non-string cell is taken as the enum's underlying number; Enum.ToObject
                    // throws for a non-integral value, which the caller traces.
                    value = Enum.ToObject(dataType, value);
                }
            }
            else if (!dataType.IsGenericType)
            {
                // Handles IConvertible targets; e.g. the string "42" for an int member becomes 42,
                // while a value that cannot convert throws FormatException or
                // InvalidCastException, traced by SetMemberValue.
                value = System.Convert.ChangeType(value, dataType);
            }
            else if (Nullable.GetUnderlyingType(dataType) != null)
            {
                // A nullable member takes the value converted to its underlying type.
                value = System.Convert.ChangeType(value, Nullable.GetUnderlyingType(dataType));
            }

            return value;
        }

        #endregion

        #region Serialize

        /// <summary>
        /// Columns come from typeof(T), so members that only a derived item type has are not
        /// written. Each row stays in the Added state, since AcceptChanges is never called here.
        /// </summary>
        public DataTable Serialize<T>(IList<T> dataList)
        {
            DataTable table = new DataTable();

            Type objType = typeof(T);

            FieldInfo[] fieldInfos = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] propInfos = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            AddNewColumns(table, fieldInfos);
            AddNewColumns(table, propInfos);

            foreach (T obj in dataList)
            {
                DataRow row = table.NewRow();
                Serialize(objType, fieldInfos, propInfos, obj, row);

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Writes one object as a single-row table: Added holds currentData, Deleted holds
        /// originalData, and Modified holds originalData as the Original version and currentData as
        /// the Current one. Members come from currentData's runtime type, or from originalData's
        /// when currentData is null, so at least one of them must be non-null.
        /// </summary>
        public DataTable Serialize(object originalData, object currentData, DataItemState itemState)
        {
            DataTable table = new DataTable();

            Type objType;
            if (currentData != null)
            {
                objType = currentData.GetType();
            }
            else
            {
                objType = originalData.GetType();
            }

            FieldInfo[] fieldInfos = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] propInfos = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            AddNewColumns(table, fieldInfos);
            AddNewColumns(table, propInfos);

            // The row joins the table before it is filled so that AcceptChanges can act on it; any
            // other itemState leaves it Added with every column DBNull.
            DataRow row = table.NewRow();
            table.Rows.Add(row);

            switch (itemState)
            {
                case DataItemState.Added:
                    Serialize(objType, fieldInfos, propInfos, currentData, row);
                    break;
                case DataItemState.Deleted:
                    Serialize(objType, fieldInfos, propInfos, originalData, row);
                    // The row is accepted first, so Delete marks it Deleted instead of removing it.
                    row.AcceptChanges();
                    row.Delete();
                    break;
                case DataItemState.Modified:
                    Serialize(objType, fieldInfos, propInfos, originalData, row);
                    // Accepting first makes the original values the Original version; the edit
                    // then writes currentData over them, and EndEdit leaves the row Modified with
                    // both versions readable through DataRowVersion.
                    row.AcceptChanges();
                    row.BeginEdit();
                    Serialize(objType, fieldInfos, propInfos, currentData, row);
                    row.EndEdit();

                    break;
            }

            return table;
        }

        /// <summary>
        /// Same three cases as the overload above, but the row is appended to the caller's table
        /// and the same table is returned. Members are mapped only to columns that table already
        /// has by name; a member with no column is neither written nor required.
        /// </summary>
        public DataTable Serialize(object originalData, object currentData, DataItemState itemState, DataTable table)
        {
            Type objType;
            if (currentData != null)
            {
                objType = currentData.GetType();
            }
            else
            {
                objType = originalData.GetType();
            }

            FieldInfo[] fieldInfos = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] propInfos = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            AddExistColumns(table, fieldInfos);
            AddExistColumns(table, propInfos);

            DataRow row = table.NewRow();
            table.Rows.Add(row);

            switch (itemState)
            {
                case DataItemState.Added:
                    Serialize(objType, fieldInfos, propInfos, currentData, row);
                    break;
                case DataItemState.Deleted:
                    Serialize(objType, fieldInfos, propInfos, originalData, row);
                    row.AcceptChanges();
                    row.Delete();
                    break;
                case DataItemState.Modified:
                    Serialize(objType, fieldInfos, propInfos, originalData, row);
                    row.AcceptChanges();
                    row.BeginEdit();
                    Serialize(objType, fieldInfos, propInfos, currentData, row);
                    row.EndEdit();

                    break;
            }

            return table;
        }

        /// <summary>
        /// Writes every mapped member of obj into row and nothing else, so obj must be a non-null
        /// instance of the mapped type; reading an instance member from null throws.
        /// </summary>
        private void Serialize(Type objType, FieldInfo[] fieldInfos, PropertyInfo[] propInfos, object obj, DataRow row)
        {
            foreach (var pair in this.columns)
            {
                FieldInfo fieldInfo = pair.Key as FieldInfo;
                if (fieldInfo != null)
                {
                    // A null member value is stored as DBNull, which is what a column takes.
                    row[pair.Value] = fieldInfo.GetValue(obj) ?? DBNull.Value;
                }
                else
                {
                    PropertyInfo propInfo = pair.Key as PropertyInfo;
                    if (propInfo != null)
                    {
                        row[pair.Value] = propInfo.GetValue(obj, null) ?? DBNull.Value;
                    }
                }
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// Used before reading rows or writing into a caller's table: a member with no column of
        /// its name is left out of the map instead of failing.
        /// </summary>
        private void AddExistColumn(DataTable table, MemberInfo memberInfo)
        {
            if (Attribute.GetCustomAttribute(memberInfo, typeof(NonSerializedAttribute), true) != null)
            {
                // memberInfo标记了NonSerializedAttribute，不需要反序列化。
                return;
            }

            // A non-empty XmlAttribute name overrides the member name, so [XmlAttribute("id")] on
            // a field Key maps to column "id", while a bare [XmlAttribute] keeps the member name.
            // XmlElement names are never consulted.
            XmlAttributeAttribute xmlAttribute = (XmlAttributeAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(XmlAttributeAttribute), true);
            string columnName;
            if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.AttributeName))
            {
                columnName = xmlAttribute.AttributeName;
            }
            else
            {
                columnName = memberInfo.Name;
            }

            // The string indexer of DataColumnCollection gives null when no column has this name,
            // which marks the member as unmapped.
            DataColumn column = table.Columns[columnName];
            if (column != null)
            {
                this.columns.Add(memberInfo, column);
            }
        }

        /// <summary>
        /// Unlike AddExistColumn, this always ends with the member mapped, creating the column when
        /// it is absent.
        /// </summary>
        private void AddNewColumn(DataTable table, MemberInfo memberInfo, Type dataType)
        {
            // NonSerializedAttribute can only be placed on fields, so properties are never
            // excluded here.
            if (Attribute.GetCustomAttribute(memberInfo, typeof(NonSerializedAttribute), true) != null)
            {
                // memberInfo标记了NonSerializedAttribute，不需要序列化。
                return;
            }

            XmlAttributeAttribute xmlAttribute = (XmlAttributeAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(XmlAttributeAttribute), true);
            string columnName;
            if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.AttributeName))
            {
                columnName = xmlAttribute.AttributeName;
            }
            else
            {
                columnName = memberInfo.Name;
            }

            DataColumn column = table.Columns[columnName];
            // An existing column of the same name is reused even if its type differs.
            // A table has no nullable column types, so a nullable member gets its underlying type.
            if (column == null)
            {
                column = table.Columns.Add(columnName, Nullable.GetUnderlyingType(dataType) ?? dataType);
            }

            this.columns.Add(memberInfo, column);
        }

        private void AddExistColumns(DataTable table, FieldInfo[] members)
        {
            foreach (FieldInfo fieldInfo in members)
            {
                AddExistColumn(table, fieldInfo);
            }
        }

        private void AddExistColumns(DataTable table, PropertyInfo[] members)
        {
            foreach (PropertyInfo propInfo in members)
            {
                AddExistColumn(table, propInfo);
            }
        }

        /// <summary>
        /// Callers run the field overload before the property overload, so in a new table every
        /// field column comes before every property column.
        /// </summary>
        private void AddNewColumns(DataTable table, FieldInfo[] members)
        {
            foreach (FieldInfo fieldInfo in members)
            {
                AddNewColumn(table, fieldInfo, fieldInfo.FieldType);
            }
        }

        private void AddNewColumns(DataTable table, PropertyInfo[] members)
        {
            foreach (PropertyInfo propInfo in members)
            {
                AddNewColumn(table, propInfo, propInfo.PropertyType);
            }
        }

        #endregion
    }
}
