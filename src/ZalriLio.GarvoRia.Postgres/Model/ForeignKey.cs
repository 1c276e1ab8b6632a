/*
 * Wraps a stored foreign-key DatabaseObject in typed accessors and builds such objects from
 * catalog values. Build writes the property keys columns, referencedTable, referencedColumns,
 * onUpdate and onDelete, and the getters read those same keys back, so renaming a key on one side
 * breaks the other. The table and constraint names are not stored as properties; they are split
 * out of the object's full name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ModelBuild = ZalriLio.GarvoRia.Model.Build;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Postgres.Model
{
    public class ForeignKey
    {
        private readonly DatabaseObject _underlying;
        
        public ForeignKey(DatabaseObject underlying)
        {
            _underlying = underlying;
        }

        public ObjectReference Reference => _underlying.FullName;

        /// <summary>
        /// Single requires the reference to hold exactly one name; dropping its last part leaves
        /// the owning table, e.g. parts public, orders, fk_customer give public.orders.
        /// </summary>
        public ObjectName Table
            => new(_underlying.FullName.Single().Parts.SkipLast(1).ToArray());
        
        public ObjectName ReferencedTable => _underlying[(PropertyName)"referencedTable"].AsObjectName();
        
        /// <summary>
        /// The last part of that same name is the constraint itself, fk_customer in the example
        /// above.
        /// </summary>
        public ObjectName Name
            => new(_underlying.FullName.Single().Parts.Last());

        public IReadOnlyCollection<ObjectName> Columns => _underlying[(PropertyName)"columns"].AsNameArray();
        
        public IReadOnlyCollection<ObjectName> ReferencedColumns => _underlying[(PropertyName)"referencedColumns"].AsNameArray();
        
        /// <summary>
        /// Null when Build was given a null onUpdate, because that property is then never written;
        /// OnDelete works the same way.
        /// </summary>
        public string? OnUpdate => _underlying.Properties.GetValueOrDefault((PropertyName)"onUpdate")?.AsString();
        
        public string? OnDelete => _underlying.Properties.GetValueOrDefault((PropertyName)"onDelete")?.AsString();

        public static DatabaseObject Build(
            ObjectName fkName, 
            string[] referencingColumns,
            string referencedSchema,
            string referencedTable,
            string[] referencedColumns,
            string onUpdate,
            string onDelete)
        {
            // Each column and the schema-qualified referenced table are stored as escaped name
            // strings, which the getters parse back with AsNameArray and AsObjectName.
            return ModelBuild.DbObject(PostgresObjectTypes.OTForeignKey, fkName)
                .WithArray((PropertyName)"columns", referencingColumns.Select(x =>
                    new ObjectName(x).ToEscapedString().AsProperty()).ToArray())
                .WithProperty((PropertyName)"referencedTable", new ObjectName(referencedSchema, referencedTable)
                    .ToEscapedString().AsProperty())
                .WithArray((PropertyName)"referencedColumns", referencedColumns.Select(x =>
                    new ObjectName(x).ToEscapedString().AsProperty()).ToArray())
                .WithPropertyIfNotNull((PropertyName)"onUpdate", onUpdate?.AsProperty())
                .WithPropertyIfNotNull((PropertyName)"onDelete", onDelete?.AsProperty());
        }
    }
}
