/*
 * Pops a stack, returning T's default instead of throwing when it is empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Postgres.Population;

public static class StackExtensions
{
    public static T PopOrDefault<T>(this Stack<T> stack)
    {
        if (!stack.Any())
        {
            return default;
        }

        return stack.Pop();
    }
}
