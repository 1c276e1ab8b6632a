using ZalriLio.GarvoRia.DomainTypes.Model;
using System.Linq;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter;
internal static class TwoPartNameChooser
{
	/// <summary>
	/// The name of this object without the schema.
	/// If this doesn't make sense as a concept it should return the object name.
	/// </summary>
	public static string NameWithoutSchema(ObjectName name)
	{
		if (name is null) return "";
		if (name.Parts.Length == 1) return name.Parts[0];
		// Everything after the first part is the name, so a three-part name like dbo.Table.Col
		// gives "Table.Col"; only the first part is treated as the schema.
		return string.Join('.', name.Parts.Skip(1));
	}

	/// <summary>
	/// The name of this object's schema.
	/// If this doesn't make sense as a concept it should return ""
	/// </summary>
	public static string SchemaName(ObjectName name)
	{
		if (name is null) return "";
		// A single-part name carries no schema.
		if (name.Parts.Length == 1) return "";
		return name.Parts.First();
	}
}
