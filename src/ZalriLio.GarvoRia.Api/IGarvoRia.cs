using System;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Api
{
    /// <summary>
    /// Extends IDisposable, so each instance should be disposed when the caller is done with it.
    /// Long-running calls take a progress reporter, and live reads return a FurData value with
    /// their result.
    /// </summary>
    public interface IGarvoRia : IDisposable
    {
        /// <summary>
        /// When we don't need to interrogate a database, we can use this static model, which corresponds to a database with nothing in it.
        /// </summary>
        Task<Database> ModelDefault();
        /// <summary>
        /// Query a database to stitch its model together. It can be quite slow in large databases.
        /// </summary>
        Task<(Database model, FurData telemetry)> ModelLive(ConnectionInfo database, IRgcProgressReporter progress);
        /// <summary>
        /// Compare the model of two databases.
        /// </summary>
        Task<DatabaseDifference> Compare(Database source, Database target, ComparisonOptions options, IRgcProgressReporter progress);
        (Database source, Database target, ComparisonOptions unprocessedSchemaMappings) MapDatabases(Database source, Database target, ComparisonOptions options);
        /// <summary>
        /// From a pair of models and corresponding differences, we can generate a script to synchronize them.
        /// </summary>
        Task<DeploymentScript> GenerateScript(DatabaseDifference differences, DeploymentOptions deploymentOptions, IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress);
        /// <summary>
        /// Say you want to get to a new state of your database, by applying only a subset of a script. We can produce a model of the database after you've done this
        /// </summary>
        Database GenerateGoalModel(Database sourceModel, Database targetModel, DeploymentOptions deploymentOptions, SerializationOptions serializationOptions, ComparisonOptions comparisonOptions, IRgcProgressReporter progress);


        /// <summary>
        /// Run an SQL script on a database.
        /// </summary>
        Task<TimeSpan> RunScript(ConnectionInfo target, ScriptFile sql, RunScriptOptions options, IRgcProgressReporter progress);
        
        /// <returns>The set of object types that can be indexed in a model.</returns>
        ObjectTypeDescriptor[] GetObjectTypes();

        /// <summary>
        /// Describes supported options per command, where GetSupportedOperations describes
        /// operations.
        /// </summary>
        OptionsPerCommand GetSupportedOptions();
        /// <returns>the SQL that would have been run to create the given database object</returns>
        string GenerateSingleObjectCreationSql(DatabaseObject databaseObject);

        /// <summary>
        /// The comparison options are an input, so the same difference may get another id under
        /// other options. Pass the options the comparison used.
        /// </summary>
        string GenerateDifferenceId(DatabaseObjectPropertyDifference objectDifference,
            ComparisonOptions comparisonOptions);

        /// <summary>
        /// Builds the dependencies for a single model. GenerateScript needs two of these, one for
        /// the source database and one for the target.
        /// </summary>
        IDependencies CalculateDependenciesFor(Database db);


    }
}
