// Stands in for Unity's UniLinq (its copy of LINQ): hands on to System.Linq.
using System;
using System.Collections;
using System.Collections.Generic;
using L = System.Linq.Enumerable;

namespace UniLinq
{
	public static class Enumerable
	{
		public static IEnumerable<T> Where<T>(this IEnumerable<T> s, Func<T, bool> p) => L.Where(s, p);
		public static IEnumerable<R> Select<T, R>(this IEnumerable<T> s, Func<T, R> f) => L.Select(s, f);
		public static T[] ToArray<T>(this IEnumerable<T> s) => L.ToArray(s);
		public static List<T> ToList<T>(this IEnumerable<T> s) => L.ToList(s);
		public static T First<T>(this IEnumerable<T> s) => L.First(s);
		public static T First<T>(this IEnumerable<T> s, Func<T, bool> p) => L.First(s, p);
		public static T FirstOrDefault<T>(this IEnumerable<T> s) => L.FirstOrDefault(s);
		public static T FirstOrDefault<T>(this IEnumerable<T> s, Func<T, bool> p) => L.FirstOrDefault(s, p);
		public static bool Any<T>(this IEnumerable<T> s) => L.Any(s);
		public static bool Any<T>(this IEnumerable<T> s, Func<T, bool> p) => L.Any(s, p);
		public static int Count<T>(this IEnumerable<T> s) => L.Count(s);
		public static int Count<T>(this IEnumerable<T> s, Func<T, bool> p) => L.Count(s, p);
		public static System.Linq.IOrderedEnumerable<T> OrderBy<T, K>(this IEnumerable<T> s, Func<T, K> k) => L.OrderBy(s, k);
		public static IEnumerable<T> Cast<T>(this IEnumerable s) => L.Cast<T>(s);
	}
}
