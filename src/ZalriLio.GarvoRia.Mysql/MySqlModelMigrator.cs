using System;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.Mysql
{
	public static class MysqlModelMigrator
	{
		/// <summary>
		/// Exposed as a string property through ModelMigrator.VersionToProperty, currently 1.1.
		/// </summary>
		private static readonly Version CurrentModelVersion = new (1, 1);
		public static StringProperty CurrentModelVersionProperty => ModelMigrator.VersionToProperty(CurrentModelVersion);

		/// <summary>
		/// A model without a version counts as 1.0; 1.1 keeps only the table's own name in a
		/// trigger's "table" property.
		/// </summary>
		public static ModelMigrator Create() => new ModelMigrator(new[]
		{
			new Migration(CurrentModelVersion, new RemoveRedundantSchemaFromTriggerTableProperty().VisitDatabase)
		}, CurrentModelVersion, new Version(1, 0));
	}
}
