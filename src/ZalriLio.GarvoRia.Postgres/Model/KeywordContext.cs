/*
 * Categories of places where a keyword may appear in Postgres SQL.
 */
namespace ZalriLio.GarvoRia.Postgres.Model;

enum KeywordContext
{
	Other = 0,
	ColumnName = 1,
	FunctionOrTypeName = 2,
	SelectColumnAlias = 3,
}
