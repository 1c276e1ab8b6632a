using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZalriLio.GarvoRia.PlanScripting;

/// <summary>
/// Scripting code is mainly sequences of sensitive strings, and both the enclosing strings and <br/>
/// whitespace between them are sometimes optional. This class is to help keep scripting code tidy.
/// </summary>
public static class OptionalString
{
	public static string Optional(string? s)
		=> s ?? "";

	public static string Optional(
		[SuppressMessage("csharpsquid", "S4136", Justification = "Interpolated string is just for this call")]
		OptionalInterpolatedStringHandler handler)
		=> Optional(handler.GetFormattedText());

	public static string OptionalLine(string s)
		=> Optional($"\n{s}");

	/// <summary>
	/// Empty text gives "" with no newline, so a dropped piece leaves no blank line.
	/// </summary>
	public static string OptionalLine(
		[SuppressMessage("csharpsquid", "S4136", Justification = "Interpolated string is just for this call")]
		OptionalInterpolatedStringHandler handler)
		=> handler.GetFormattedText() switch
		{
			"" => "",
			var s => OptionalLine(s)
		};

	[InterpolatedStringHandler]
	public ref struct OptionalInterpolatedStringHandler
	{
		private StringBuilder? _sb;
		public OptionalInterpolatedStringHandler(int literalLength, int _)
			=> _sb = new(literalLength);
		public void AppendLiteral(string s)
			=> _sb?.Append(s);
		public void AppendFormatted<T>(T? t)
		{
			// A null value empties the whole piece: later literals and values are dropped too, so
			// the result is "".
			if (t == null) _sb = null;
			_sb?.Append(t);
		}

		/// <summary>
		/// With no value null, the full text comes back; after a null one, always "".
		/// </summary>
		internal string GetFormattedText() => _sb?.ToString() ?? "";
	}
}
