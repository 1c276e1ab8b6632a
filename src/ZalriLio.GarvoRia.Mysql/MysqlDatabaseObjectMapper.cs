/*
 * Supplies the MySQL engine's pairing of left and right object lists during comparison. It adds no
 * MySQL-specific rules and passes every argument straight to the shared NameMapper.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Core.Comparison;
using ZalriLio.GarvoRia.EngineApi;
namespace ZalriLio.GarvoRia.Mysql
{
    public class MysqlDatabaseObjectMapper : IDatabaseObjectListMapper
    {
        public IEnumerable<(DatabaseObject left, DatabaseObject right)> Map(IDatabaseObjectList left,
                                                                            IDatabaseObjectList right, ObjectType parentType,
                                                                            PropertyName parentProperty)
        {
            // A fresh NameMapper is built on each call, so no instance state carries over between
            // Map calls.
            return new NameMapper().Map(left, right, parentType, parentProperty);
        }
    }
}
