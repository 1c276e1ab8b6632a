/*
 * Wraps a view database object and reads back its definition text and SQL security type.
 * WithDifferentSchema maps the schema name, rewrites schema references inside the text, and
 * rebuilds the view through Build.
 */
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Lexing;
using static ZalriLio.GarvoRia.Model.Properties.PropertyExtensions;

namespace ZalriLio.GarvoRia.Mysql.Model
{
    public class View
    {
        private readonly DatabaseObject _underlying;

        public View(DatabaseObject underlying)
        {
            _underlying = underlying;
        }

        private static string DefaultSecurityType => "DEFINER";

        public ObjectName Name => _underlying.FullName.Last();

        public string Text => _underlying["text"].AsString();

        /// <summary>
        /// Build omits "securityType" when it equals "DEFINER", so this returns null for definer
        /// views.
        /// </summary>
        public string SecurityType => _underlying.Properties.GetValueOrDefault(new PropertyName("securityType"))?.AsString();

        public ObjectReference Reference => _underlying.FullName;

        public static DatabaseObject Build(string dbName, string viewName, string viewDefinition, string securityType)
        {
            return ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTView, new ObjectName(dbName, viewName))
                .WithProperty(new PropertyName("text"), viewDefinition.AsProperty())
                .WithPropertyIfNotDefault("securityType", securityType, DefaultSecurityType);
        }

        /// <summary>
        /// A null SecurityType is replaced with "DEFINER" before rebuilding, and Build then leaves
        /// that value out again.
        /// </summary>
        public DatabaseObject WithDifferentSchema(SchemaNameMapper mapper)
        {
            return Build(mapper.MapNameFromSourceToTarget(Name.Parts.First()),
                Name.Parts.Last(),
                TextManipulation.ReplaceSchemasInObjectText(Text, mapper),
                SecurityType ?? DefaultSecurityType);
        }
    }
}
