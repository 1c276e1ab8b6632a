/*
 * Describes what a command-line engine supports (verbs, object types and per-command options) and
 * merges all option groups into one list ordered by key.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DomainTypes.Options;

namespace ZalriLio.GarvoRia.CompareEngineApi
{
    public record CliEngineMetadata(string[] SupportedVerbs, ObjectTypeMetadata[] ObjectTypes, OptionsPerCommand OptionsPerCommand)
    {
        /// <summary>
        /// Union drops options that compare equal, so one shared by several groups appears once;
        /// the list is rebuilt on every read.
        /// </summary>
        public IEnumerable<OptionMetadata> OptionsMetadata =>
            OptionsPerCommand.ModelOptions
                .Union(OptionsPerCommand.ComparisonOptions)
                .Union(OptionsPerCommand.GenerationOptions)
                .ToArray()
                .OrderBy(x => x.Key);
    }
}
