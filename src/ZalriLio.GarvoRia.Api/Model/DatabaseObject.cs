/*
 * A database object pairs its reference with a property dictionary; its type is taken from the
 * reference's last pair, and its indexer looks up one property by name.
 */
namespace ZalriLio.GarvoRia.Api.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using Properties;

    public record DatabaseObject(ObjectReference FullName, IPropertyDictionary Properties)
    {
        public ObjectType ObjectType => FullName.ObjectType;

        public Property this[PropertyName property] => Properties[property];

        /// <summary>
        /// Renders each property pair as key =&gt; value, joined by semicolons.
        /// </summary>
        public override string ToString() =>
            $"{FullName} with properties {string.Join("; ", from KeyValuePair<PropertyName, Property> pair in (IEnumerable<KeyValuePair<PropertyName, Property>>) Properties select (string) $"{pair.Key} => {pair.Value}")}";
    }
}
