/*
 * Loads views by running the provider's views query and building a View from each row's schema,
 * name, definition and security type. A row with a null definition stops the whole load with a
 * permissions error that names the view.
 */
using Dapper;
using JetBrains.Annotations;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;using ZalriLio.GarvoRia.DomainTypes.Model.Objects;using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql.Population
{
    [PublicAPI]
    public class ViewPopulation
    {
        public static async Task<DatabaseObjectList> PopulateViews(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection)
        {
            var viewsQuery = catalogQueryProvider.ViewsQuery();
            var viewRows = await connection.QueryAsync<ViewRow>(viewsQuery);
            return FindViews(viewRows);
        }

        private static DatabaseObjectList FindViews(IEnumerable<ViewRow> viewRows)
        {
            // ToArray runs every row through ConstructView immediately, so a missing definition
            // throws here, before any list is returned.
            return new DatabaseObjectList(viewRows.Select(ConstructView).ToArray());
        }

        private static DatabaseObject ConstructView(ViewRow x)
        {
            // Only null is treated as an unreadable definition; an empty string passes through to
            // View.Build.
            if (x.ViewDefinition == null)
            {
                var escapedViewName = Escaped(new ObjectName(x.TableSchema, x.TableName));
                // The message is wrapped as a SensitiveString, and no key-value details are
                // attached.
                throw new RgcException(
                    ErrorCode.SqlPermissionsError,
                    SensitiveString.From(
                        $"Unable to view the definition of view {escapedViewName}. " +
                        $"You may need to `grant select on *.*`, " +
                        $"connect as the user that created the view or connect as root."),
                    Array.Empty<KeyValuePair<string, SensitiveString>>());
            }
            return View.Build(x.TableSchema, x.TableName, x.ViewDefinition, x.SecurityType);
        }
    }

    /// <summary>
    /// Dapper fills this from the views query's columns by name.
    /// </summary>
    public record ViewRow(string TableSchema, string TableName, string ViewDefinition, string SecurityType);
}
