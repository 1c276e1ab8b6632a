using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres;

/// <summary>
/// Maps a database object to the relative path it is exported to, and says whether the object gets
/// a file of its own.
/// </summary>
public class PostgresObjectToFilenameMapper : IObjectToFilenameMapper
{
    private static readonly Dictionary<ObjectType, string> FolderNamesByObjectType =
        PostgresObjectTypes.AllTopLevel.ToDictionary(x => x.Type, x => x.SentenceCasePlural);

    public (bool success, string relativeFilePath) GetFilePathForObjectInFolder(DatabaseObject obj)
    {
        // The schema is the first part and the object the last part of the final name segment.
        var schemaName = obj.FullName.Last().Parts.First();
        var objectName = obj.FullName.Last().Parts.Last();
        var type = obj.ObjectType;
        bool exportFile = true;
        
        // extensions + schemas are all top level, so the file containing the object export needs to be at most 1 level deep 
        if (type == PostgresObjectTypes.OTExtension)
        {
            return (true, FolderNamesByObjectType[type] + "/" + objectName);
        }

        // A schema is written to a file named after itself inside its own folder, e.g.
        // "sales/sales".
        if (type == PostgresObjectTypes.OTSchema)
        {
            return (true, schemaName + "/" + schemaName);
        }
        
        if (type == PostgresObjectTypes.OTFunction || type == PostgresObjectTypes.OTProcedure)
        {
            // The function name includes its arguments, but we don't want them to be part of the file path.
            objectName = PostgresFunctionNameManipulation.SplitFunctionName(obj.FullName).functionName.Parts.Last();
        }

        // Foreign keys, indexes and triggers resolve to their table's path and return false for
        // exportFile, since the table file already holds them.
        ObjectType? typeToUse = null;
        if (type == PostgresObjectTypes.OTForeignKey)
        {
            // we store foreign keys as part of the table script, so we need to set the type to table
            typeToUse = PostgresObjectTypes.OTTable;
            var fk = obj.AsForeignKey();
            objectName = fk.Table.Parts.Last();
            exportFile = false;
        }

        if (type == PostgresObjectTypes.OTIndex)
        {
            // we store indexes as part of the table script, so we need to set the type to table
            typeToUse = PostgresObjectTypes.OTTable;
            var index = obj.AsIndex();
            objectName = index.Table.Parts.Last();
            exportFile = false;
        }
        
        if (type == PostgresObjectTypes.OTTrigger)
        {
            // we store triggers as part of the table script, so we need to set the type to table
            typeToUse = PostgresObjectTypes.OTTable;
            var trigger = obj.AsTrigger();
            objectName = trigger.TableOrViewName.Parts.Last();
            exportFile = false;
        }

        // The dictionary holds only top-level types, so any other type not redirected to a table
        // above throws KeyNotFoundException here.
        return (exportFile, $"{schemaName}/{FolderNamesByObjectType[typeToUse ?? type]}/{objectName}");
    }
}
