/*
 * Maps a MySQL object to a relative path of the form database/folder/name, where the folder is the
 * object type's SentenceCasePlural. The database part is the first part of the last entry in
 * FullName. A database object maps to database/database. Foreign keys, indexes and triggers are
 * placed under their table's path and are returned with success false.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql
{
	public class MysqlObjectToFilenameMapper : IObjectToFilenameMapper
	{
		private static readonly Dictionary<ObjectType, string> FolderNamesByObjectType =
			MysqlObjectTypes.AllTopLevel.ToDictionary(x => x.Type, x => x.SentenceCasePlural);

		public (bool success, string relativeFilePath) GetFilePathForObjectInFolder(DatabaseObject obj)
		{
			var generateSucceeded = true;

			var databaseName = obj.FullName.Last().Parts.First();
			var objectName = obj.FullName.Last().Parts.Last();
			var objectType = obj.ObjectType;

			if (objectType == MysqlObjectTypes.OTDatabase)
			{
				return (true, $@"{databaseName}/{databaseName}");
			}
			if (objectType == MysqlObjectTypes.OTForeignKey)
			{
				objectType = MysqlObjectTypes.OTTable;
				objectName = obj.AsForeignKey().ReferencingTable.Parts.Last();

				generateSucceeded = false;
			}
			if (objectType == MysqlObjectTypes.OTIndex)
			{
				objectType = MysqlObjectTypes.OTTable;
				objectName = obj.AsIndex().TableName.Parts.Last();

				generateSucceeded = false;
			}
			if (objectType == MysqlObjectTypes.OTTrigger)
			{
				objectType = MysqlObjectTypes.OTTable;
				objectName = obj.AsTrigger().Table.Parts.Last();

				generateSucceeded = false;
			}

			// The indexer throws if objectType is not in MysqlObjectTypes.AllTopLevel; the
			// branches above turn foreign keys, indexes and triggers into tables before this
			// lookup.
			return (generateSucceeded, $@"{databaseName}/{FolderNamesByObjectType[objectType]}/{objectName}");
		}
	}
}
