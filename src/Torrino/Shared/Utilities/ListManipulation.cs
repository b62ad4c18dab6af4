using System;
using System.Collections.Generic;

namespace Torrino.Shared.Utilities
{
    public static class ListManipulation
    {
        private static readonly Random RandomNumber = new Random();

        /// <summary>
        /// A new list with the items in random order. A depth above 0 keeps only the first depth of
        /// them (e.g. at most that many tracks of one artist); 0 keeps all.
        /// </summary>
        public static List<T> Randomise<T>(List<T> list, int depth)
        {
            var remaining = new List<T>(list);
            var result = new List<T>();

            lock (RandomNumber)
            {
                while (remaining.Count > 0 && (depth <= 0 || result.Count < depth))
                {
                    var index = RandomNumber.Next(remaining.Count);
                    result.Add(remaining[index]);
                    remaining.RemoveAt(index);
                }
            }

            return result;
        }
    }
}
