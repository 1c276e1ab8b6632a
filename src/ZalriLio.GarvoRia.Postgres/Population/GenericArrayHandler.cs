/*
 * Dapper type handler that passes arrays through unchanged in both directions.
 */
using System.Data;
using Dapper;

namespace ZalriLio.GarvoRia.Postgres.Population;

class GenericArrayHandler<T> : SqlMapper.TypeHandler<T[]>
{
    public override void SetValue(IDbDataParameter parameter, T[] value)
    {
        parameter.Value = value;
    }

    public override T[] Parse(object value)
    {
        return (T[])value;
    }
}
