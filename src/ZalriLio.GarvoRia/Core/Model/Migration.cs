/*
 * Pairs a change's version with a function that transforms a database model.
 */
using System;

namespace ZalriLio.GarvoRia.Core.Model
{
    public record Migration (Version VersionOfChange, Func<Api.Model.Database, Api.Model.Database> Migrate);
}
