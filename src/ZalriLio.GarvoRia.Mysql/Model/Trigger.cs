/*
 * Wraps a trigger database object whose full name is a single schema-qualified name and exposes
 * its timing, action, orientation, statement and table as strings. Build creates that object from
 * plain strings. WithDifferentSchema reads the values back, maps the schema through
 * SchemaNameMapper, rewrites schema names inside the statement text, and builds a new object.
 */
using System;
using System.Linq;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Lexing;
using static ZalriLio.GarvoRia.Api.Model.Properties.PropertyExtensions;
using static ZalriLio.GarvoRia.Model.Properties.PropertyExtensions;

namespace ZalriLio.GarvoRia.Mysql.Model
{
    public class Trigger
    {
        private readonly DatabaseObject _underlying;

        public Trigger(DatabaseObject underlying)
        {
            _underlying = underlying;
        }
        
        public ObjectReference Reference => _underlying.FullName;

        public ObjectName Name => _underlying.FullName.Single();
        public string ActionTiming => _underlying["actionTiming"].AsString();
        public string Action => _underlying["action"].AsString();

        /// <summary>
        /// The table name is qualified with the trigger's own schema, the first part of its name,
        /// not with anything stored on the table.
        /// </summary>
        public ObjectName Table => new ObjectName(_underlying.FullName.Single().Parts.First(), _underlying["table"].AsString());
        
        public string ActionOrientation => _underlying["actionOrientation"].AsString();
        public string ActionStatement => _underlying["actionStatement"].AsString();

        /// <summary>
        /// TrimEnd strips every trailing semicolon, so "SET x=1;;" is stored as "SET x=1". A
        /// semicolon followed by whitespace is kept.
        /// </summary>
        public static DatabaseObject Build(string schema, string name, string table, string actionTiming, string action, string actionOrientation, string actionStatement)
        {
            return ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTTrigger, new ObjectName(schema, name))
                .WithProperty("table", table.AsProperty())
                .WithProperty("actionTiming", actionTiming.AsProperty())
                .WithProperty("action", action.AsProperty())
                .WithProperty("actionOrientation", actionOrientation.AsProperty())
                .WithProperty("actionStatement", actionStatement.TrimEnd(';').AsProperty());
        }
        
        public DatabaseObject WithDifferentSchema(SchemaNameMapper mapper)
        {
            return Build(mapper.MapNameFromSourceToTarget(Name.Parts.First()),
                Name.Parts.Last(),
                Table.Parts.Last(),
                ActionTiming,
                Action,
                ActionOrientation,
                TextManipulation.ReplaceSchemasInObjectText(ActionStatement, mapper));
        }
    }
}
