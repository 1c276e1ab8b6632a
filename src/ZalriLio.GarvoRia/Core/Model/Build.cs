/*
 * Provides shorthand factories that start a DatabaseObjectBuilder from either raw strings or
 * ready-made type and name values.
 */
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model;

public static class Build
{
    public static DatabaseObjectBuilder DbObject(string objectType, params string[] fullName) => new(objectType, fullName);
    public static DatabaseObjectBuilder DbObject(ObjectType objectType, ObjectName fullName) => new(objectType, fullName);
}
