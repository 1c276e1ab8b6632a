// Stand-in for the outside Java JDBC bridge, which starts a JVM from JAVA_HOME with CLASSPATH,
// opens the JDBC URL through the driver found there and relays SQL to it. That bridge is not
// rebuilt here: this stand-in hands back the database connection the engine itself opens for the
// same ConnectionInfo, so the proxied path runs against the same database.
using System.Data;

namespace ZalriLio.JdbcBridge;

public static class JdbcBridge
{
    public static Task<IDbConnection> Connect(string jdbcUrl, string javaHome, string classPath,
        Func<Task<IDbConnection>> openEngineConnection) => openEngineConnection();
}
