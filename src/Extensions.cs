using System;
using System.Linq;
using System.Collections.Generic;

namespace Keyfile_editor
{
    internal static class Extensions
    {
        /// <summary>
        /// A very simple extension method that will take any IList and clone each element using ICloneable and return a list of clones
        /// </summary>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            if (listToClone == null)
            {
                // Throws explicitly because extension methods can be called on a null reference.
                throw new NullReferenceException("listToClone is null!");
            }
            // Returns a new List; each element is only as deep a copy as its Clone makes it.
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
