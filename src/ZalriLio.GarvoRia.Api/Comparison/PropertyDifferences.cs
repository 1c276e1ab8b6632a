/*
 * Records describing differences between a source and a target, each tagged with a DifferenceType.
 * Variants hold either two string values, a list of object differences, or a map from PropertyName
 * to further differences, so object and property-bag differences can nest to any depth.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Api.Comparison
{
	public abstract record PropertyDifferenceBase(DifferenceType DifferenceType);
	public record StringPropertyDifference(DifferenceType DifferenceType, StringProperty ValueInSource, StringProperty ValueInTarget) : PropertyDifferenceBase(DifferenceType);
	public record DatabaseObjectListPropertyDifference(DifferenceType DifferenceType, DatabaseObjectPropertyDifference[] Objects) : PropertyDifferenceBase(DifferenceType);

	public record DatabaseObjectPropertyDifference(DifferenceType DifferenceType, ObjectReference? SourceReference, ObjectReference? TargetReference, Dictionary<PropertyName, PropertyDifferenceBase> Properties) : PropertyDifferenceBase(DifferenceType)
	{
		/// <summary>
		/// Takes the type from the source reference, falling back to the target, so at least one
		/// reference must be set.
		/// </summary>
		public ObjectType ObjectType => (SourceReference ?? TargetReference)!.ObjectType;
		/// <summary>
		/// Null when SourceReference is absent; likewise TargetName.
		/// </summary>
		public ObjectName SourceName => SourceReference?.Last()!;
		public ObjectName TargetName => TargetReference?.Last()!;
	}

	public record PropertyBagDifference(DifferenceType DifferenceType, Dictionary<PropertyName, PropertyDifferenceBase> Properties) : PropertyDifferenceBase(DifferenceType);
}
