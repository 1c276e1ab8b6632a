/*
 * Wraps a column database object and reads its type, nullability, default and comment from named
 * properties. Build creates such an object under the same property names, so a column built here
 * reads back with the same values.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Mysql.Model
{
    public class TableColumn
    {
        private readonly DatabaseObject _underlying;

        public TableColumn(DatabaseObject underlying)
        {
            _underlying = underlying;
        }

        public ObjectReference Reference => _underlying.FullName;

        public string DataType => _underlying.Properties[new PropertyName("type")].AsString();

        public ObjectName Name => _underlying.FullName.Last();
        public ObjectName TableName => _underlying.FullName.Split(MysqlObjectTypes.OTTable, MysqlObjectTypes.OTColumn).Item1;

        /// <summary>
        /// Build stores "null" only as "NOT NULL" for non-nullable columns, so an absent property
        /// reads back as "NULL".
        /// </summary>
        public string Null => _underlying.Properties.GetValueOrDefault(new PropertyName("null"))?.AsString() ?? "NULL";

        public string DefaultValue => _underlying.Properties.GetValueOrDefault(new PropertyName("default"))?.AsString();

        /// <summary>
        /// Build stores the comment only when it is not "", and an absent comment reads back as "".
        /// </summary>
        public string Comment => _underlying.Properties.GetValueOrDefault(new PropertyName("comment"))?.AsString() ?? "";

        public static DatabaseObject Build(string columnName, string dataType, bool isNullable, string defaultValue, string comment)
        {
            return ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTColumn, new ObjectName(columnName))
                .WithProperty("type", dataType.AsProperty())
                .WithOptionalProperty("null", isNullable == false, "NOT NULL".AsProperty())
                .WithPropertyIfNotNull("default", defaultValue?.AsProperty())
                .WithPropertyIfNotDefault("comment", comment, "");
        }
    }
}
