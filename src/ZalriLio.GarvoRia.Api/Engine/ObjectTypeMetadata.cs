namespace ZalriLio.GarvoRia.Api.Engine;

/// <summary>
/// Information on the kinds of schema objects supported by this engine.
/// </summary>
/// <param name="Code">A unique lowercase string denoting the type of the object, with underscores instead of spaces.</param>
/// <param name="InSentenceCase">A short description of the type of the subject.</param>
/// <param name="InSentenceCasePlural">The plural form of the object type.</param>
public record ObjectTypeMetadata(string Code, string InSentenceCase, string InSentenceCasePlural);
