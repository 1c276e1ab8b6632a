/*
 * Reports the top-level MySQL object types and the four option lists passed to OptionsPerCommand;
 * the first list is empty, and OmitSchemaNamesOption appears in both the second and third lists.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Options;
using static ZalriLio.GarvoRia.EngineOptionsParsing.OptionsParsing;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql
{
	public class MysqlMetadataProvider : IDbMetadataProvider
	{
		public ObjectTypeDescriptor[] GetTopLevelObjectTypes()
		{
			return MysqlObjectTypes.AllTopLevel;
		}

		public OptionsPerCommand GetSupportedOptions()
		{
			return new OptionsPerCommand(
				[],
				[
					FilterFileOption.Metadata,
					SourceSchemasOption.Metadata,
					TargetSchemasOption.Metadata,
					OmitSchemaNamesOption.Metadata,
					NewlineHandlingOption.Metadata
				],
				[
					IncludeCommentHeaderOption.Metadata,
					ModelFormatOption.Metadata,
					OmitSchemaNamesOption.Metadata
				],
				[
					UseDatabaseOption.Metadata
				]);
		}
	}
}
