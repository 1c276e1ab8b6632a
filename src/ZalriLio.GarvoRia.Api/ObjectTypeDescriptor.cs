/*
 * Pairs an object type with its sentence-case singular and plural display names and a flag for
 * schema types.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public record ObjectTypeDescriptor(ObjectType Type, string SentenceCase, string SentenceCasePlural, bool IsSchema = false)
{
    /// <summary>
    /// Builds the plural by appending "s", so "Table" gives "Tables"; irregular plurals need the
    /// four-argument constructor.
    /// </summary>
    public ObjectTypeDescriptor(ObjectType type, string sentenceCase, bool isSchema = false) : this(type, sentenceCase, sentenceCase + "s", isSchema)
    {
    }
}
