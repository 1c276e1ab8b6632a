/*
 * Upgrades a stored Postgres database model to version 3.0 by handing three migrations to a
 * ModelMigrator, each tagged with the version it produces. Step 1.1 adds a "database-flavor"
 * property set to "postgres" at database level. Step 2.0 rewrites every "primaryKeys" property
 * into a single "primaryKey" object. Step 3.0 turns each index's column strings into property
 * bags. Each step builds new records with `with` instead of changing the model it receives.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Model.Properties;

using System.Collections.Generic;
using Property = ZalriLio.GarvoRia.Api.Model.Properties.Property;

namespace ZalriLio.GarvoRia.Postgres.Model;

public static class PostgresModelMigrator
{
    /// <summary>
    /// The last migration and the migrator's current version both use this one value, so they
    /// cannot drift apart.
    /// </summary>
    private static readonly System.Version CurrentModelVersion = new System.Version(3, 0);

    public static StringProperty CurrentModelVersionProperty => ModelMigrator.VersionToProperty(CurrentModelVersion);

    /// <summary>
    /// A model without a version counts as 1.0; the migrations run in ascending version order.
    /// </summary>
    public static ModelMigrator Create() => new ModelMigrator(new[]
    {
        new Migration(new System.Version(1, 1), new AddDatabaseFlavorProperty().VisitDatabase),
        new Migration(new System.Version(2, 0), new MigrateCollectionPrimaryKeysToSingleObject().VisitDatabase),
        new Migration(CurrentModelVersion, new ChangeIndexColumnsToPropertyBags().VisitDatabase)
    }, CurrentModelVersion, new System.Version(1, 0));
}

public class AddDatabaseFlavorProperty
{
    public Database VisitDatabase(Database database)
    {
        // The copied dictionary is filled through a collection initializer, which calls Add, so a
        // model that already has "database-flavor" throws instead of being overwritten.
        return database with
        {
            DatabaseLevelProperties = new PropertyDictionary(new Dictionary<PropertyName, Property>(database.DatabaseLevelProperties)
            {
                { new PropertyName("database-flavor"), "postgres".AsProperty() }
            })
        };
    }
}

public class MigrateCollectionPrimaryKeysToSingleObject : DatabaseVisitor
{
    protected override (PropertyName, Property)? VisitProperty(PropertyName name, Property value)
    {
        if (name == new PropertyName("primaryKeys"))
        {
            // Single throws unless the list holds exactly one object, so a model with zero or
            // several primary keys fails this migration.
            return (new PropertyName("primaryKey"), new DatabaseObjectProperty(value.AsDatabaseObjectList().Single()));
        }

        return base.VisitProperty(name, value);
    }
}

public class ChangeIndexColumnsToPropertyBags : DatabaseVisitor
{
    protected override DatabaseObject VisitDatabaseObject(DatabaseObject databaseObject)
    {
        if (databaseObject.ObjectType == PostgresObjectTypes.OTIndex)
        {
            // For example, columns ["a", "lower(b)"] become two bags: one whose "definition" is
            // "a" and one whose "definition" is "lower(b)".
            Property[] columnsV3 = databaseObject.Properties[new PropertyName("columns")].AsStringArray().Select(MakeColumnAsPropertyBag).ToArray();
            // Assigning through the indexer replaces the old "columns" entry; Add would throw on
            // the duplicate key.
            var propertiesV3 = new Dictionary<PropertyName, Property>(databaseObject.Properties)
            {
                [new PropertyName("columns")] = columnsV3.AsProperty()
            };
            return databaseObject with { Properties = new PropertyDictionary(propertiesV3) };
        }

        // Only non-index objects reach the base visitor, because the index branch returns early.
        return base.VisitDatabaseObject(databaseObject);
    }

    private static Property MakeColumnAsPropertyBag(string columnDefinition) => new PropertyBag(
        new PropertyDictionary(new Dictionary<PropertyName, Property>
        {
            { new PropertyName("definition"), columnDefinition.AsProperty() }
        }));
}
