/*
 * A record holding a read-only list of script files, with record-style printing, equality, copying
 * and deconstruction written out member by member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZalriLio.GarvoRia.DomainTypes;

public record ScriptCollection
{
    private readonly IReadOnlyList<ScriptFile> scripts;

    public IReadOnlyList<ScriptFile> Scripts
    {
        get => scripts;
        init => scripts = value;
    }

    public ScriptCollection(IReadOnlyList<ScriptFile> Scripts)
    {
        scripts = Scripts;
    }

    public override string ToString()
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("ScriptCollection");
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
        // Throws InsufficientExecutionStackException instead of overflowing the stack when
        // printing recurses deeply.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("Scripts = ");
        // Appending the list as an object writes the list's own ToString, not each script.
        builder.Append(Scripts);
        return true;
    }

    public override int GetHashCode()
    {
        return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<IReadOnlyList<ScriptFile>>.Default.GetHashCode(scripts);
    }

    public virtual bool Equals(ScriptCollection other)
    {
        // Requiring an equal EqualityContract keeps a derived record from equalling a base one;
        // the list uses its default equality, which for List<T> and arrays is by reference.
        return (object)this == other || ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<IReadOnlyList<ScriptFile>>.Default.Equals(scripts, other.scripts));
    }

    /// <summary>
    /// Used by with expressions; the copy shares the same list instance.
    /// </summary>
    protected ScriptCollection(ScriptCollection original)
    {
        scripts = original.scripts;
    }

    public void Deconstruct(out IReadOnlyList<ScriptFile> Scripts)
    {
        Scripts = this.Scripts;
    }
}
