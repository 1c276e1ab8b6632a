/*
 * Rewrites triggers during a database visit so that their "table" property holds only the last
 * part of its object name. Other properties and other object types are left unchanged, and every
 * object is still passed to the base visitor.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql
{
	public class RemoveRedundantSchemaFromTriggerTableProperty : DatabaseVisitor
	{
		protected override DatabaseObject VisitDatabaseObject(DatabaseObject databaseObject)
		{
			if (databaseObject.ObjectType == MysqlObjectTypes.OTTrigger)
			{
				var properties = databaseObject.Properties
					.Select(UpdateTriggerTableProperty);
				// The with expression makes a copy that carries the rebuilt properties and leaves
				// the original object unchanged.
				databaseObject = databaseObject with { Properties = new PropertyDictionary(properties.ToDictionary(x => x.Key, x => x.Value)) };
			}

			return base.VisitDatabaseObject(databaseObject);
		}

		private KeyValuePair<PropertyName, Property> UpdateTriggerTableProperty(KeyValuePair<PropertyName, Property> kvp)
		{
			var (name, property) = kvp;
			if (name != "table")
				return kvp;

			var table = property.AsObjectName();
			return new KeyValuePair<PropertyName, Property>(name, table.Parts.Last().AsProperty());
		}
	}
}
