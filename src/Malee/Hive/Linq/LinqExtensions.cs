/*
 * Every helper walks the source once with foreach and calls the delegate once per item, in source
 * order; nothing is cached or deferred.
 */
using System;
using System.Collections.Generic;

namespace Malee.Hive.Linq
{
	/// <summary>
	/// LINQ-like helpers that run at once and return Lists rather than lazy sequences.
	/// </summary>
	public static class LinqExtensions
	{
		public static List<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			List<T> result = new List<T>();
			foreach (T item in source) {
				if (predicate(item))
					result.Add(item);
			}
			return result;
		}

		public static List<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			List<TResult> result = new List<TResult>();
			foreach (TSource item in source)
				result.Add(selector(item));
			return result;
		}

		/// <summary>
		/// AddRange throws if the selector returns null for an item.
		/// </summary>
		public static List<TResult> SelectMany<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector)
		{
			List<TResult> result = new List<TResult>();
			foreach (TSource item in source)
				result.AddRange(selector(item));
			return result;
		}

		/// <summary>
		/// Stops at the first match; with no match it returns default(T), e.g. null or 0, so a
		/// matching default value cannot be told apart from a miss.
		/// </summary>
		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (T item in source) {
				if (predicate(item))
					return item;
			}
			return default(T);
		}

		/// <summary>
		/// Counts matches; an empty source gives 0.
		/// </summary>
		public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			int count = 0;
			foreach (T item in source) {
				if (predicate(item))
					count++;
			}
			return count;
		}

		public static List<T> ToList<T>(this IEnumerable<T> source)
		{
			return new List<T>(source);
		}

		/// <summary>
		/// Copies twice: the source goes into a List first, then into the array.
		/// </summary>
		public static T[] ToArray<T>(this IEnumerable<T> source)
		{
			return new List<T>(source).ToArray();
		}
	}
}
