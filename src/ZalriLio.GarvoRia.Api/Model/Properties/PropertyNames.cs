namespace ZalriLio.GarvoRia.Api.Model.Properties;

/// <summary>
/// Names of the owner and privilege properties that the privilege code reads.
/// </summary>
public static class PropertyNames
{
    public static readonly PropertyName Owner = "owner";
    public static readonly PropertyName Privileges = "privileges";
    public static readonly PropertyName PrivilegeTypes = "privilegeTypes";
    public static readonly PropertyName Grantee = "grantee";
}
