using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;
using ApiModel = ZalriLio.GarvoRia.Api.Model;
using DomainTypeModel = ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Postgres.Comparison;

/// <summary>
/// Separates the privileges as defined in a database object by pulling them out and returning them
/// as a list of additional database objects to be created afterwards, along with the original
/// database object definition stripped of any privileges.
/// </summary>
internal class PrivilegeSeparatorVisitor : DatabaseVisitor
{
    private readonly List<DatabaseObject> _privileges = new List<DatabaseObject>();

    /// <summary>
    /// A fresh visitor per call, so the privilege list never mixes objects from separate runs.
    /// </summary>
    public static (DatabaseObject, List<DatabaseObject>) Run(DatabaseObject databaseObject)
    {
        var visitor = new PrivilegeSeparatorVisitor();
        var databaseObjectWithoutPrivileges = visitor.VisitDatabaseObject(databaseObject);

        return (databaseObjectWithoutPrivileges, visitor._privileges);
    }

    protected override DatabaseObject VisitDatabaseObject(DatabaseObject databaseObject)
    {
        // Children are visited first, so nested objects' privileges are collected before this
        // object's.
        var databaseObjectInternal = base.VisitDatabaseObject(databaseObject);

        var propertyDictionary = new Dictionary<ApiModel.Properties.PropertyName, ApiModel.Properties.Property>(
            databaseObjectInternal.Properties.Where(x => x.Key != ApiModel.Properties.PropertyNames.Privileges));
        // Privileges are built against the stripped object, so the grant step never re-creates
        // privileges itself.
        var databaseObjectWithoutPrivileges = databaseObjectInternal with
        {
            Properties = new PropertyDictionary(propertyDictionary)
        };

        if (databaseObjectInternal.Properties.TryGetValue(ApiModel.Properties.PropertyNames.Privileges,
                out var privilegeProperty))
        {
            foreach (var privilege in Privilege.PrivilegesFromProperty(privilegeProperty))
            {
                // Each grantee yields one privilege object holding all its types, e.g. SELECT and
                // INSERT for one role become one object.
                _privileges.Add(Privilege.Build(privilege.FormattedGrantee, databaseObjectWithoutPrivileges,
                    privilege.Types.ToArray()));
            }
        }

        return databaseObjectWithoutPrivileges;
    }
}
