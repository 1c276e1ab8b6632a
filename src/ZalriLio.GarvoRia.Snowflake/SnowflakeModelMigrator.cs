/*
 * Builds the Snowflake model migrator with an empty migration list, a current model version of 0.1
 * and a second version argument that is also 0.1.
 */
using System;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake;

public class SnowflakeModelMigrator
{
    public static readonly Version CurrentModelVersion = new Version(0, 1);

    public static ModelMigrator Create() => new ModelMigrator(Array.Empty<GarvoRia.Model.Migration>(), CurrentModelVersion, new Version(0, 1));
}
