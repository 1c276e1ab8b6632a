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
        Database ModelDefault();
        /// <summary>
        /// Query a database to stitch its model together. It can be quite slow in large databases.
        /// </summary>
        Task<(Database database, FurData)> ModelLive(ConnectionInfo database, PopulationOptions options, IRgcProgressReporter progress);
        /// <summary>
        /// Compare the model of two databases.
        /// </summary>
        DatabaseDifference Compare(Database source, Database target, ComparisonOptions options, IRgcProgressReporter progress);
        (Database source, Database target, ComparisonOptions compareInfo) MapDatabases(Database source, Database target, ComparisonOptions options);
        /// <summary>
        /// From a pair of models and corresponding differences, we can generate a script to synchronize them.
        /// </summary>
        DeploymentScript GenerateScript(DatabaseDifference differences, DeploymentOptions deploymentOptions, IDependencies sourceDependencies, IDependencies targetDependencies, System.Text.Encoding encoding, IRgcProgressReporter progress);
        /// <summary>
        /// Say you want to get to a new state of your database, by applying only a subset of a script. We can produce a model of the database after you've done this
        /// </summary>
        Database GenerateGoalModel(Database sourceModel, Database targetModel, DeploymentOptions deploymentOptions, SerializationOptions serializationOptions, ComparisonOptions comparisonOptions, IRgcProgressReporter progress);

        /// <summary>
        /// Say you want to get to a new state of your database, by applying only a subset of a script. This will generate the goal model and the steps required to get there.
        /// </summary>
        DatabaseDifference GenerateGoalDifferences(DatabaseDifference input, GenericDeploymentOptions options, IRgcProgressReporter progress);

        /// <summary>
        /// Run an SQL script on a database.
        /// </summary>
        Task<TimeSpan> RunScript(ConnectionInfo target, ScriptFile sql, RunScriptOptions options, IRgcProgressReporter progress);
        /// <returns>The set of operations that might be counted, and whether they're supported</returns>
        SupportedOperations GetSupportedOperations();
        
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

        /// <summary>
        /// Produce the inverse set of differences, reversing the "source" and "target" roles.
        /// Intended for confirming the correctness of input differences.
        /// </summary>
        DatabaseDifference ReverseDifferences(DatabaseDifference input);

        (StaticDataCandidateTable[], FurData) GetStaticDataCandidates(ConnectionInfo connection, IRgcProgressReporter progress);
    }
}
