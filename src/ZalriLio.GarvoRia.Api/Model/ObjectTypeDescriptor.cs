/*
 * Pairs an object type with singular and plural display text; the short constructor builds the
 * plural by appending s.
 */
namespace ZalriLio.GarvoRia.Api.Model
{
    public record ObjectTypeDescriptor(ObjectType Type, string SentenceCase, string SentenceCasePlural)
    {
        public ObjectTypeDescriptor(ObjectType type, string sentenceCase) : this(type, sentenceCase, sentenceCase + "s")
        {
        }
    }
}
