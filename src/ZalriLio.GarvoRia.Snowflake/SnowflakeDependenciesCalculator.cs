/*
 * Computes object dependencies for a Snowflake database by giving every schema-qualified object a
 * create-before dependency on its schema. CalculateDependenciesFor walks all objects, and
 * TryGetSchemaRefFromObjectRef derives the schema reference from the first part of the reference's
 * first name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake;

public class SnowflakeDependenciesCalculator : IDependenciesCalculator
{
    public IDependencies CalculateDependenciesFor(Database database)
    {
        var result = new Dependencies();
        foreach (var obj in database.Objects)
        {
            MakeSchemaObjectsDependOnTheirSchema(obj, result);
        }

        return result;
    }

    private static void MakeSchemaObjectsDependOnTheirSchema(DatabaseObject obj, Dependencies result)
    {
        if (TryGetSchemaRefFromObjectRef(obj.FullName, out var schemaReference))
        {
            result[obj.FullName].Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, schemaReference));
        }
    }

    private static bool TryGetSchemaRefFromObjectRef(ObjectReference possibleSchemaObject, [NotNullWhen(true)] out ObjectReference? schemaReference)
    {
        // Only the first name of the reference is examined. With parts SALES and ORDERS the schema
        // reference is SALES, while a one-part name, such as a schema's own, gets no dependency.
        var parts = possibleSchemaObject.First().Parts;
        if (parts.Length > 1)
        {
            schemaReference = new ObjectReference(SnowflakeObjectTypes.OTSchema, new ObjectName(parts.First()));

            return true;
        }

        schemaReference = null;
        return false;
    }
}
