/*
 * Carries four lookups keyed by object name: candidate objects for index targets and view targets,
 * the tables, and each table's indexes.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql
{
	public record PreprocessResult(
		Dictionary<ObjectName, DatabaseObject> PossibleIndexTargets,
		Dictionary<ObjectName, DatabaseObject> PossibleViewTargets,
		Dictionary<ObjectName, Table> TableLookup,
		Dictionary<ObjectName, MysqlIndex[]> IndexesByTable
		);
}
