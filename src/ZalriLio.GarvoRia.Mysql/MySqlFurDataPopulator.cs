/*
 * Collects summary facts about a MySQL database model into a string-keyed dictionary and wraps
 * them in FurData. DatabaseObjectFur first adds the version and flavor read from the
 * database-level properties. Each Add*Facts helper then filters the database's objects by one type
 * and, only when that type is present, passes one size per object to AddStatistics. AddStatistics
 * writes an average and a maximum under keys built from a shared base.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Mysql
{
	public class MysqlFurDataPopulator : IFurDataPopulator
	{
		public FurData DatabaseObjectFur(Database database)
		{
			var databaseProperties = new DatabaseProperties(database.DatabaseLevelProperties);
			var facts = new Dictionary<string, string>
			{
				// Facts that describe the database under comparison.
				{ "database-version", databaseProperties.MysqlVersionString },
				{ "database-flavor", databaseProperties.MysqlFlavorString },
			};

			AddTableFacts(facts, database);
			AddFunctionFacts(facts, database);
			AddProcedureFacts(facts, database);
			AddViewFacts(facts, database);

			return new FurData(facts);
		}

		private static void AddTableFacts(IDictionary<string, string> facts, Database database)
		{
			var tables = database.Objects.Where(x => x.ObjectType == MysqlObjectTypes.OTTable)
				.Select(x => x.AsTable())
				.ToArray();

			// Average and Max throw on an empty sequence, so a database with no tables adds no
			// table-column-count keys instead of failing; the other helpers guard the same way.
			if (tables.Any())
			{
				AddStatistics(facts, tables.Select(x => x.Columns.Length), "table-column-count");
			}
		}

		private static void AddFunctionFacts(IDictionary<string, string> facts, Database database)
		{
			var functions = database.Objects.Where(x => x.ObjectType == MysqlObjectTypes.OTFunction)
				.Select(x => x.AsFunction())
				.ToArray();

			if (functions.Any())
			{
				AddStatistics(facts, functions.Select(x => x.Text.Length), "function-text-size");
				AddStatistics(facts, functions.Select(x => x.Parameters.Length), "function-arg-count");
			}
		}

		private static void AddProcedureFacts(IDictionary<string, string> facts, Database database)
		{
			var procedures = database.Objects.Where(x => x.ObjectType == MysqlObjectTypes.OTProcedure)
				.Select(x => x.AsProcedure())
				.ToArray();

			if (procedures.Any())
			{
				AddStatistics(facts, procedures.Select(x => x.Text.Length), "procedure-text-size");
				AddStatistics(facts, procedures.Select(x => x.Parameters.Length), "procedure-arg-count");
			}
		}

		private static void AddViewFacts(IDictionary<string, string> facts, Database database)
		{
			var views = database.Objects.Where(x => x.ObjectType == MysqlObjectTypes.OTView)
				.Select(x => x.AsView())
				.ToArray();

			if (views.Any())
			{
				AddStatistics(facts, views.Select(x => x.Text.Length), "view-text-size");
			}
		}

		private static void AddStatistics(IDictionary<string, string> facts, IEnumerable<int> counts, string keyBase)
		{
			// Tables with 3 and 4 columns give table-column-count-average "3.50" and
			// table-column-count-max "4". Add throws on a repeated key, so each keyBase may be
			// used only once per dictionary.
			facts.Add(keyBase + "-average", counts.Average().ToString("0.00"));
			facts.Add(keyBase + "-max", counts.Max().ToString());
		}
	}
}
