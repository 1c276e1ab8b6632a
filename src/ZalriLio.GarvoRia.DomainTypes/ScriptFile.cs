/*
 * A record pairing a script's name with its full text, with record-style printing, equality,
 * copying and deconstruction written out by hand. Equality and hashing cover the runtime type and
 * both strings, so two scripts match only if name and contents are identical.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZalriLio.GarvoRia.DomainTypes;

public record ScriptFile
{
    private readonly string scriptName;
    private readonly string scriptContents;

    public string ScriptName
    {
        get => scriptName;
        init => scriptName = value;
    }
    public string ScriptContents
    {
        get => scriptContents;
        init => scriptContents = value;
    }

    public ScriptFile(string ScriptName, string ScriptContents)
    {
        this.scriptName = ScriptName;
        this.scriptContents = ScriptContents;
    }

    public override string ToString()
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("ScriptFile");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("ScriptName = ");
        builder.Append(ScriptName);
        builder.Append(", ScriptContents = ");
        // The whole script body is printed, so ToString can be as long as the script itself.
        builder.Append(ScriptContents);
        return true;
    }

    public override int GetHashCode()
    {
        // Combines type, name and contents by multiply-and-add; a null string hashes as 0 under
        // the default comparer.
        return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(scriptName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(scriptContents);
    }

    public virtual bool Equals(ScriptFile other)
    {
        // String comparison is ordinal and case-sensitive, as with string.Equals.
        return (object)this == other || ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(scriptName, other.scriptName) && EqualityComparer<string>.Default.Equals(scriptContents, other.scriptContents));
    }

    /// <summary>
    /// Copy constructor used by with expressions; both strings are carried over unchanged.
    /// </summary>
    protected ScriptFile(ScriptFile original)
    {
        scriptName = original.scriptName;
        scriptContents = original.scriptContents;
    }

    public void Deconstruct(out string ScriptName, out string ScriptContents)
    {
        ScriptName = this.ScriptName;
        ScriptContents = this.ScriptContents;
    }
}
