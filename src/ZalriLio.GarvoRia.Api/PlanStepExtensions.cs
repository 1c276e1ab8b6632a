/*
 * Turns a plan step into a short description marked as known-safe, built from the step kind and
 * the object type names rather than object names.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Api;

public static class PlanStepExtensions
{
    /// <summary>
    /// Arms are tried in order. Rebind and unbind name both object types, and rename uses the new
    /// name's type. Any other step, such as a TransferDataStep or SectionMarkerStep, falls back to
    /// its runtime class name. For example, a CreateStep whose object type is Table gives "create
    /// Table".
    /// </summary>
    public static SensitiveString StepDescription(this PlanStep step) =>
        step switch
        {
            AlterStep alter => SensitiveString.KnownSafe($"alter {alter.ObjectDifference.ObjectType.Type}"),
            CreateStep create => SensitiveString.KnownSafe($"create {create.ToCreate.ObjectType.Type}"),
            DropStep drop => SensitiveString.KnownSafe($"drop {drop.ToDrop.ObjectType.Type}"),
            RebindStep rebind => SensitiveString.KnownSafe(
                $"rebind {rebind.ToRebind.ObjectType.Type} to {rebind.ToRebindTo.ObjectType.Type}"),
            UnbindStep unbind => SensitiveString.KnownSafe(
                $"unbind {unbind.ToUnbind.ObjectType.Type} from {unbind.ToUnbindFrom.ObjectType.Type}"),
            RenameStep rename => SensitiveString.KnownSafe($"rename {rename.NewName.ObjectType.Type}"),
            _ => SensitiveString.KnownSafe(step.GetType().Name)
        };
}
