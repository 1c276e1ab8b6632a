/*
 * Mirrors the grant scripter for a privilege drop step and produces one REVOKE ... FROM statement.
 * It reads grantee, object and privilegeTypes the same way, and column, function and procedure
 * targets get their own forms. All other types take their keyword from
 * CreatePrivilegeScripter.SqlTypeName, so the two scripters share that mapping.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class DropPrivilegeScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step) => step.ToDrop.ObjectType == new ObjectType("privilege");

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        yield return RevokeStatement(step);
    }

    private string RevokeStatement(DropStep step)
    {
        var objectToRevoke = step.ToDrop;
        var grantee = objectToRevoke.Properties["grantee"].AsString();
        var grantedOn = objectToRevoke.Properties["object"].AsDatabaseObject();
        var privilegeTypes = objectToRevoke.Properties["privilegeTypes"].AsStringArray();

        if (grantedOn.ObjectType == PostgresObjectTypes.OTColumn)
        {
            // Column-level grants follow the "SELECT (col1, col2) ON t" syntax, which differs from both the table-level
            // and sequence-level forms like "... ON TABLE t" and "... ON SEQUENCE s"
            return RevokeOnColumn(grantedOn, grantee, privilegeTypes);
        }

        if (grantedOn.ObjectType == PostgresObjectTypes.OTFunction)
        {
            return RevokeFromFunction(grantedOn.AsFunction(), grantee, privilegeTypes);
        }

        if (grantedOn.ObjectType == PostgresObjectTypes.OTProcedure)
        {
            return RevokeFromProcedure(grantedOn.AsProcedure(), grantee, privilegeTypes);
        }

        // Because SqlTypeName is shared, an unsupported type throws here just as it does for
        // grants.
        var sqlTypeName = CreatePrivilegeScripter.SqlTypeName(grantedOn.ObjectType);
        // As with grants, only the last element of FullName is escaped and used as the object
        // name.
        return $@"REVOKE {string.Join(", ", privilegeTypes)} ON {sqlTypeName} {grantedOn.FullName.Last().Escaped()} FROM {grantee};";
    }

    /// <summary>
    /// Passing false to the function scripter's Args omits argument defaults from the signature.
    /// </summary>
    private static string RevokeFromFunction(Function function, string grantee, IReadOnlyList<string> privilegeTypes)
    {
        return $"REVOKE {string.Join(", ", privilegeTypes)} ON FUNCTION {function.NameWithoutArguments}({CreateFunctionScripter.Args(function.Arguments, false)}) FROM {grantee};";
    }

    private static string RevokeFromProcedure(Procedure procedure, string grantee, IReadOnlyList<string> privilegeTypes)
    {
        // Uses the grant form: the escaped name plus arguments without defaults.
        return $"REVOKE {string.Join(", ", privilegeTypes)} ON PROCEDURE {procedure.Name.Escaped()}({CreateProcedureScripter.Args(procedure.Arguments, false)}) FROM {grantee};";
    }

    private string RevokeOnColumn(DatabaseObject dbObject, string grantee, IReadOnlyCollection<string> privilegeTypes)
    {
        var column = new TableColumn(dbObject);
        var tableName = column.TableName;
        // Each privilege is tied to the single column. For example, SELECT and INSERT on column c
        // revoke SELECT (c), INSERT (c) on the column's table.
        var privilegeColumns = privilegeTypes.Select(x => x + " (" + column.Name.Escaped() + ")");
        return $"REVOKE {string.Join(", ", privilegeColumns)} ON TABLE {tableName.Escaped()} FROM {grantee};";
    }
}
