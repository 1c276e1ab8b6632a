/*
 * Carries the JDBC URL and credentials for reaching a database.
 */
namespace ZalriLio.GarvoRia.DomainTypes
{
	public record ConnectionInfo(string JdbcUrl, string Username, string Password);
}
