/*
 * Static entry points for the fluent builder. Each DbObject overload only constructs a
 * DatabaseObjectBuilder, taking either raw strings or already-built type and name values.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Model;

public static class Build
{
    public static DatabaseObjectBuilder DbObject(string objectType, params string[] fullName)
    {
        return new DatabaseObjectBuilder(objectType, fullName);
    }

    public static DatabaseObjectBuilder DbObject(ObjectType objectType, ObjectName fullName)
    {
        return new DatabaseObjectBuilder(objectType, fullName);
    }
}
