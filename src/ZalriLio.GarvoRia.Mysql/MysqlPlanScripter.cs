/*
 * Turns each plan step into SQL text by finding the one scripter in a fixed list that accepts the
 * step and returning that scripter's lines. Header, footer and section-marker steps get small
 * scripters defined here. The other scripters each handle one create, alter or drop kind.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Plan;
using ZalriLio.GarvoRia.Core.PlanScripting;
using ZalriLio.GarvoRia.EngineApi;
using ZalriLio.GarvoRia.Mysql.PlanScripting;
namespace ZalriLio.GarvoRia.Mysql
{
    public class MysqlPlanScripter: IPlanScripter
    {
        /// <summary>
        /// Order in this list does not decide anything, because every entry is tested for each step
        /// and exactly one match is required.
        /// </summary>
        private static readonly IEnumerable<IObjectScripter> Scripters = new IObjectScripter[]
        {
            new CreateColumnScripter(),
            new AlterColumnScripter(),
            new DropColumnScripter(),
            new CreateDatabaseScripter(),
            new DropDatabaseScripter(),
            new CreateForeignKeyScripter(),
            new DropForeignKeyScripter(),
            new CreateFunctionScripter(),
            new DropFunctionScripter(),
            new CreateIndexScripter(),
            new DropIndexScripter(),
            new CreatePrimaryKeyScripter(),
            new DropPrimaryKeyScripter(),
            new CreateProcedureScripter(),
            new DropProcedureScripter(),
            new CreateTableScripter(),
            new DropTableScripter(),
            new CreateTriggerScripter(),
            new DropTriggerScripter(),
            new CreateViewScripter(),
            new DropViewScripter(),
            new AlterViewScripter(),
            new HeaderScripter(),
            new FooterScripter(),
            new SectionMarkerScripter()
        };

        public IEnumerable<string> Script(PlanStep step)
        {
            // ToArray runs every Matches once, so the match count can be checked before any SQL is
            // produced.
            var matchingScripters = Scripters.Where(scripter => scripter.Matches(step)).ToArray();
            // Both zero matches and two or more matches fail here, and the message reports the
            // count.
            RgcAssertions.FailIf(matchingScripters.Length != 1,
                                 $"Don't know how to script out plan step {step} : {matchingScripters.Length} scripters matched".KnownSafe());
            
            return matchingScripters.Single().Sql(step);
        }
    }

    /// <summary>
    /// Accepts every FooterStep it is given and writes nothing but one empty entry.
    /// </summary>
    internal class FooterScripter : ObjectScripter<FooterStep>
    {
        protected override bool Matches(FooterStep subType)
        {
            return true;
        }

        protected override IEnumerable<string> Sql(FooterStep step)
        {
            return new[] { "" };
        }
    }
    
    /// <summary>
    /// Accepts every SectionMarkerStep and emits one empty entry, so section markers add no SQL.
    /// </summary>
    internal class SectionMarkerScripter : ObjectScripter<SectionMarkerStep>
    {
        protected override bool Matches(SectionMarkerStep subType)
        {
            return true;
        }

        protected override IEnumerable<string> Sql(SectionMarkerStep step)
        {
            return new[] { "" };
        }
    }

    /// <summary>
    /// Writes the step's Comment as a SQL line comment.
    /// </summary>
    internal class HeaderScripter : ObjectScripter<HeaderStep>
    {
        protected override bool Matches(HeaderStep subType)
        {
            return true;
        }

        protected override IEnumerable<string> Sql(HeaderStep step)
        {
            // The comment line carries its own newline and is followed by an empty entry. For
            // example, Comment "Deploy" yields "-- Deploy\n" and then "".
            return new[] { $"-- {step.Comment}\n",
                           ""
                         };
        }
    }
}
