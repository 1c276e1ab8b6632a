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
	}
}
