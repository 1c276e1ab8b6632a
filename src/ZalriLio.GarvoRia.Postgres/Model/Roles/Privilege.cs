/*
 * Reads grants held as property data in the form PrivilegeFromCatalog writes them. Each entry is a
 * bag whose "grantee" is a string and whose "privilegeTypes" is a string array. The difference
 * helpers rebuild one side's "privilege" property, then read it through the same array path. Build
 * makes a "privilege" database object keyed by grantee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using static ZalriLio.GarvoRia.Model.Comparison.DifferenceExtensions;
using static ZalriLio.GarvoRia.Model.Properties.PropertyExtensions;

namespace ZalriLio.GarvoRia.Postgres.Model.Roles;

public record Privilege(string FormattedGrantee, IEnumerable<string> Types)
{
    public static IEnumerable<Privilege> PrivilegesFromProperty(Property privilegesProperty)
    {
        // The Select is lazy, so the bags are read again each time the result is enumerated.
        return privilegesProperty.AsArray().Select(privilegeBag => {
            var property = privilegeBag.AsPropertyDictionary();
            return new Privilege(
                property[(PropertyName)"grantee"].AsString(),
                property[(PropertyName)"privilegeTypes"].AsStringArray()
                );
        });
    }

    public static Privilege PrivilegeFromSourceDifference(PropertyDifferenceBase privilegeDifference)
    {
        // The rebuilt property is wrapped in a one-element array so PrivilegesFromProperty can be
        // reused, and Single then takes its only entry.
        var privilege = privilegeDifference.ReconstructSourceProperty("privilege");
        return PrivilegesFromProperty(new PropertyArray(new[] { privilege })).Single();
    }
    public static Privilege PrivilegeFromTargetDifference(PropertyDifferenceBase privilegeDifference)
    {
        var privilege = privilegeDifference.ReconstructTargetProperty("privilege");
        return PrivilegesFromProperty(new PropertyArray(new[] { privilege })).Single();
    }

    public static DatabaseObject Build(string grantee, DatabaseObject @object, string[] privilegeTypes)
    {
        // The grantee serves both as the object's name and as its "grantee" property, and the
        // granted-on object is nested as a property.
        var builder = ZalriLio.GarvoRia.Model.Build.DbObject("privilege", grantee);
        builder = builder.WithProperty((PropertyName)"grantee", grantee.AsProperty());
        builder = builder.WithProperty((PropertyName)"privilegeTypes", privilegeTypes.AsProperty());
        builder = builder.WithProperty((PropertyName)"object", @object.AsProperty());
        return builder;
    }
}
