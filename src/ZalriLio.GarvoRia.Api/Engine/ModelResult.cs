namespace ZalriLio.GarvoRia.Api.Engine
{
    /// <summary>
    /// <para>Typically, a database model is a build from a folder of DACPAC files...but it need not be.</para>
    /// <para>Any method which needs to utilise a model requires a <see cref="ModelResult"/>. This object
    /// is the output of either the Filter or Finalise methods, as well as one of the CreateModelFrom methods,
    /// such as <see cref="Sdk.ModelSources.CreateModelFromDacpac"/>.</para>
    /// <para>FUR data is included so that Filtering/Finalising functionality can be implemented for arbitrary
    /// model sources, such as a source control repository.
    /// </para>
    /// </summary>
    /// <param name="FileContents">The file containing the model.</param>
    /// <param name="FurData">The Finalisation data.</param>
    public record ModelResult(FileContents FileContents, FurData FurData);
}
