/*
 * Turns a privilege create step into one GRANT statement. The grantee, the granted-on object and
 * the privilege list are read from the step's properties. The granted-on object's type then picks
 * the form: column, function and procedure each have their own builder because their syntax needs
 * a column or an argument list. Every other type gets its keyword from SqlTypeName, which the
 * revoke scripter also uses.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class CreatePrivilegeScripter : ObjectScripter<CreateStep>
{
    /// <summary>
    /// Privileges are matched by a type built from the literal name privilege.
    /// </summary>
    protected override bool Matches(CreateStep step) => step.ToCreate.ObjectType == new ObjectType("privilege");

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        yield return GrantStatement(step);
    }

    private string GrantStatement(CreateStep step)
    {
        var objectToGrant = step.ToCreate;
        var grantee = objectToGrant.Properties["grantee"].AsString();
        var grantedOn = objectToGrant.Properties["object"].AsDatabaseObject();
        var privilegeTypes = objectToGrant.Properties["privilegeTypes"].AsStringArray();

        if (grantedOn.ObjectType == PostgresObjectTypes.OTColumn)
        {
            // Column-level grants follow the "SELECT (col1, col2) ON t" syntax, which differs from both the table-level
            // and sequence-level forms like "... ON TABLE t" and "... ON SEQUENCE s"
            return GrantOnColumn(grantedOn, grantee, privilegeTypes);
        }

        if (grantedOn.ObjectType == PostgresObjectTypes.OTFunction)
        {
            return GrantOnFunction(grantedOn.AsFunction(), grantee, privilegeTypes);
        }

        if (grantedOn.ObjectType == PostgresObjectTypes.OTProcedure)
        {
            return GrantOnProcedure(grantedOn.AsProcedure(), grantee, privilegeTypes);
        }

        var sqlTypeName = SqlTypeName(grantedOn.ObjectType);
        // Only the last element of FullName is escaped and used. For example, SELECT and UPDATE on
        // a table give GRANT SELECT, UPDATE ON TABLE, then that name, then TO and the grantee.
        return $@"GRANT {string.Join(", ", privilegeTypes)} ON {sqlTypeName} {grantedOn.FullName.Last().Escaped()} TO {grantee};";
    }

    /// <summary>
    /// Passing false to the function scripter's Args leaves argument defaults out of the signature.
    /// NameWithoutArguments is inserted without further escaping.
    /// </summary>
    private static string GrantOnFunction(Function function, string grantee, IReadOnlyList<string> privilegeTypes)
    {
        return $"GRANT {string.Join(", ", privilegeTypes)} ON FUNCTION {function.NameWithoutArguments}({CreateFunctionScripter.Args(function.Arguments, false)}) TO {grantee};";
    }

    /// <summary>
    /// Identifies the procedure by its escaped name plus arguments without defaults, the same
    /// signature that ALTER PROCEDURE uses in CreateProcedureScripter.
    /// </summary>
    private static string GrantOnProcedure(Procedure procedure, string grantee, IReadOnlyList<string> privilegeTypes)
    {
        return $"GRANT {string.Join(", ", privilegeTypes)} ON PROCEDURE {procedure.Name.Escaped()}({CreateProcedureScripter.Args(procedure.Arguments, false)}) TO {grantee};";
    }

    private string GrantOnColumn(DatabaseObject dbObject, string grantee, IReadOnlyCollection<string> privilegeTypes)
    {
        var column = new TableColumn(dbObject);
        var tableName = column.TableName;
        // Each privilege is tied to the one column, so SELECT and UPDATE on column c become SELECT
        // (c), UPDATE (c) on the column's table.
        var privilegeColumns = privilegeTypes.Select(x => x + " (" + column.Name.Escaped() + ")");
        return $"GRANT {string.Join(", ", privilegeColumns)} ON TABLE {tableName.Escaped()} TO {grantee};";
    }

    internal static string SqlTypeName(ObjectType objectType)
    {
        if (objectType == PostgresObjectTypes.OTCompositeType ||
            objectType == PostgresObjectTypes.OTEnum ||
            objectType == PostgresObjectTypes.OTDomain)
            return "TYPE";

        if (objectType == PostgresObjectTypes.OTTable)
            return "TABLE";

        // Views take the TABLE keyword, and the inline SQL comment marks the object as a view.
        if (objectType == PostgresObjectTypes.OTView)
            return "TABLE /* VIEW */";

        if (objectType == PostgresObjectTypes.OTSequence)
            return "SEQUENCE";

        // Any other object type throws rather than producing a statement.
        throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("This object type is currently not supported by privilege scripting"));
    }
}
