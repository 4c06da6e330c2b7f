using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The few sequence queries the road code uses, handed on to System.Linq.
/// </summary>
namespace SLinq
{
	public static class SLinqExtensions
	{
		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			return Enumerable.Select(source, selector);
		}

		public static bool Any<TSource>(this IEnumerable<TSource> source)
		{
			return Enumerable.Any(source);
		}

		public static float Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
		{
			return Enumerable.Sum(source, selector);
		}
	}
}
