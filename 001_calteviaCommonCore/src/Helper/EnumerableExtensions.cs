using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.Helper
{
    /// <summary>
    /// Diese Klasse stellt erweiterte Methoden für IEnumerable Objekte zur Verfügung.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Teilt ein IEnumerable Objekt in IEnumerable Objekte mit der maximalen Anzahl
        /// der Listenobjekte <paramref name="max"/> auf.
        /// </summary>
        /// <typeparam name="T">Typ der Objekte in der Source Liste.</typeparam>
        /// <param name="source">IEnumerable Objekte die aufgeteilt werden soll.</param>
        /// <param name="max">Maximale Anzahl der Objekte die ein IEnumerable Objekte enthalten darf.</param>
        /// <returns>Liste von IEnumerable Objekten.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<List<T>> InSetsOf<T>(this IEnumerable<T> source, int max)
        {
            // With max of zero or less the List constructor throws, but only once enumeration
            // starts, since this is an iterator.
            List<T> toReturn = new List<T>(max);
            foreach (var item in source)
            {
                toReturn.Add(item);
                // Only Count equal to max starts a new batch; for 7 items and max 3 the batches
                // are 3, 3 and 1.
                if (toReturn.Count == max)
                {
                    yield return toReturn;
                    // A fresh list is made after each yield so a batch already handed out is never
                    // changed afterwards.
                    toReturn = new List<T>(max);
                }
            }
            // Leaves out the trailing empty batch, so an empty source or an exact multiple of max
            // yields no empty list.
            if (toReturn.Any())
            {
                yield return toReturn;
            }
        }
    }
}
