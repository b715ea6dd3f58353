/*
 * Splits a list into consecutive sublists of chunkSize items each, keeping the original order. The
 * last sublist can be shorter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreRo
{
    public static class ListExtensions
    {
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
    }
}
