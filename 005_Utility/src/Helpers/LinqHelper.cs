/*
 * Extension helpers over sequences, dictionaries and predicate expressions, kept as one static
 * class so each call reads as a chained query step. Most helpers treat a null sequence like an
 * empty one through IsAny and IsNone, which the other members call for their guards. The min and
 * max helpers return a caller default or null for empty input instead of the exception the plain
 * LINQ operators throw. The sliding window helpers keep a running extreme in a queue, and the
 * batch helpers split a sequence into fixed-size slices, run serially or through Parallel.For.
 * Many helpers enumerate their source more than once, so a source that can only be read once or is
 * costly to read should be materialized first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Utility.Logging;

namespace Utility.Helpers {

	[System.Reflection.Obfuscation(Exclude=true)]
	public static class LinqHelper {
		/// <summary>
		/// Enumerates the source twice, once for the distinct count and once for the full count;
		/// [1,2,2] gives 2 &lt; 3, so true.
		/// </summary>
		public static bool HasDuplicates<T>(this IEnumerable<T> source) => source.Distinct().Count() < source.Count();

		/// <summary>
		/// Returns the single value every item shares, or default when the source is empty or holds
		/// two or more different values, so [4,4] gives 4 and [4,5] gives default.
		/// </summary>
		public static T UnanimousOrDefault<T>(this IEnumerable<T> source) {
			var distinctValues = source.Distinct();
			if (distinctValues.Count() != 1) return default;

			return distinctValues.First();
		}

		/// <summary>
		/// Each value that occurs more than once is yielded once, as its group key, so
		/// [1,2,2,2,3,3] yields 2 and 3.
		/// </summary>
		public static IEnumerable<T> GetDuplicates<T>(this IEnumerable<T> source) => source.GroupBy(i => i).Where(g => g.Count() > 1).Select(g => g.Key);

		[DebuggerStepThrough] public static IEnumerable<T> Exclude<T>(this IEnumerable<T> source, params T[] excludeValues) => source.Except(excludeValues);
		[DebuggerStepThrough] public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> predicate) => source.Where(i => !predicate(i));
		[DebuggerStepThrough] public static bool IsNone<TSource>(this IEnumerable<TSource> source) => !source.IsAny();
		/// <summary>
		/// Null counts as having no items, so the IsNone overloads return true for null.
		/// </summary>
		[DebuggerStepThrough] public static bool IsAny<TSource>(this IEnumerable<TSource> source) => source == null ? false : source.Any();
		public static bool IsAny<TTarget>(this IEnumerable source) => source == null ? false : source.OfType<TTarget>().Any();
		public static bool IsAny(this IEnumerable  source) => source == null ? false : source.Cast<object>().Any();

		public static string ToCSV<T>(this IEnumerable<T> values) => values.Join(",");
		public static string Join<T>(this IEnumerable<T> values, string separator) => values == null ? string.Empty : string.Join(separator, values);

		public static bool IsNone<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => !source.IsAny(predicate);
		public static bool IsNone(this IEnumerable source) => !source.IsAny();

		public static bool IsAny<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => source == null ? false : source.Any(predicate);
		/// <summary>
		/// The class constraint makes == a reference comparison here, so an equal but distinct
		/// instance does not match.
		/// </summary>
		public static bool IsAny<TSource>(this IEnumerable<TSource> source, TSource matchValue) where TSource : class => source == null ? false : source.Any(s => s == matchValue);

		public static ParallelQuery<TSource> AsParallel<TSource>(this IEnumerable<TSource> source, CancellationToken cancellationToken) =>
			source.AsParallel().WithCancellation(cancellationToken);

		public static IEnumerable<T> Ordered<T>(this IEnumerable<T> source) => source.OrderBy(x => x);
		public static IList<T> ToOrderedList<T>(this IEnumerable<T> source) => source.Ordered().ToList();

		public static IEnumerable<T> OrderedDescending<T>(this IEnumerable<T> source) => source.OrderByDescending(x => x);

		/// <summary>
		/// Guarding with IsNone avoids the exception Max throws on an empty sequence; a null source
		/// also returns defaultValue.
		/// </summary>
		public static TResult MaxOrDefault<TSource,TResult>(this IEnumerable<TSource> source, Func<TSource,TResult> selector, TResult defaultValue) => source.IsNone() ? defaultValue : source.Max(selector);
		public static TResult MaxOrDefault<TSource,TResult>(this IEnumerable<TSource> source, Func<TSource,TResult> selector) => source.MaxOrDefault(selector, default(TResult));
		public static TResult? MaxOrNull<TSource,TResult>(this IEnumerable<TSource> source, Func<TSource,TResult> selector) where TResult: struct => source.IsNone() ? (TResult?)null : source.Max(selector);
		public static double? MaxOrNull(this IEnumerable<double> source) => source.IsNone() ? (double?)null : source.Max();

		public static TResult MinOrDefault<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource,TResult> selector, TResult defaultValue) => source.IsNone() ? defaultValue : source.Min(selector);
		/// <summary>
		/// Returns null for an empty or null source; otherwise one pass finds both ends, starting
		/// from the first item, which is compared again with itself harmlessly.
		/// </summary>
		public static (T min, T max)? MinMax<T>(this IEnumerable<T> source) where T: IComparable<T> {
			if (source.IsNone()) return null;

			T min = source.First(), max = min;
			foreach (var s in source) {
				if (min.CompareTo(s) > 0) min = s;
				if (max.CompareTo(s) < 0) max = s;
			}
			return (min: min, max: max);
		}
		/// <summary>
		/// The minimum is taken over minFunc and the maximum over maxFunc, each seeded from the
		/// first item, so the two ends can come from different projections.
		/// </summary>
		public static (TVal Min, TVal Max)? MinMax<T, TVal>(this IEnumerable<T> source, Func<T, TVal> minFunc, Func<T, TVal> maxFunc) where TVal : IComparable<TVal> {
			if (source.IsNone()) return null;

			var first = source.First();
			TVal min = minFunc(first), max = maxFunc(first);

			foreach (var s in source) {
				TVal smin = minFunc(s);
				if (min.CompareTo(smin) > 0) min = smin;
				TVal smax = maxFunc(s);
				if (max.CompareTo(smax) < 0) max = smax;
			}
			return (Min: min, Max: max);
		}

		public static (T Min, T Max)? LastMinMaxBy<T, TVal>(this IEnumerable<T> source, Func<T, TVal> func) where TVal : IComparable<TVal> => source.MinMaxBy(func, true);
		public static (T Min, T Max)? MinMaxBy<T, TVal>(this IEnumerable<T> source, Func<T, TVal> func, bool last = false) where TVal : IComparable<TVal> => 
			source.MinMaxBy(func, func, last);
		/// <summary>
		/// Returns the items, not the keys; the thresholds pick which item wins a tie. With last
		/// false both are 0, so min moves only when the stored key is strictly greater and the
		/// first of equal keys stays. With last true, min moves when CompareTo &gt; -1, meaning on
		/// ties too, and max moves when CompareTo &lt; 1, so the last equal item wins. Keys [2,1,1]
		/// give the first 1 as Min with last false and the second 1 with last true.
		/// </summary>
		public static (T Min, T Max)? MinMaxBy<T, TVal>(this IEnumerable<T> source, Func<T, TVal> minFunc, Func<T, TVal> maxFunc, bool last = false) where TVal : IComparable<TVal> {
			if (source.IsNone()) return null;

			T min = source.First(), max = min;
			int gtMinByIsGreater  = last ? -1 : 0;
			int ltMaxByIsLesser = last ? 1 : 0;
			foreach (var s in source) {
				if (minFunc(min).CompareTo(minFunc(s)) > gtMinByIsGreater) min = s;
				if (maxFunc(max).CompareTo(maxFunc(s)) < ltMaxByIsLesser) max = s;
			}

			return (Min: min, Max: max);
		}

		public static TResult MinOrDefault<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) => source.MinOrDefault(selector, default(TResult));
		public static double? MinOrNull(this IEnumerable<double> source) => source.IsNone() ? (double?)null : source.Min();

		/// <summary>
		/// The first periods outputs all repeat funct over the first window, and each later output
		/// i covers the periods items ending at i. With periods 3 and [1,2,3,4,5] under an average:
		/// 2,2,2, then (2,3,4)=3, then (3,4,5)=4. A source no longer than periods takes the early
		/// return. The source is enumerated again for every window.
		/// </summary>
		public static IEnumerable<float> ApplySlidingWindowFunction(this IEnumerable<float> source, int periods, Func<IEnumerable<float>, float> funct) {
			var dataCount = source.Count();
			var firstValue = funct(source.Take(Math.Min(periods, dataCount)));
			if (dataCount <= periods) return firstValue.AsArray(dataCount);

			return source.Select((x, i) => i < periods ? firstValue : funct(source.Skip(i - periods + 1).Take(periods)));
		}

		/// <summary>
		/// The queue holds the last windowSize values. A new value below the current minimum
		/// replaces it directly; the window is rescanned only when the value just dropped equals
		/// the current minimum. With windowSize 2 and [3,1,4,5]: 3, 1, then 3 is dropped and 1
		/// stays, then 1 is dropped so the rescan of [4,5] gives 4.
		/// </summary>
		public static IEnumerable<float> SlidingWindowMin(this IEnumerable<float> source, int windowSize) {
			if (source.IsNone()) yield break;

			Queue<float> window = new Queue<float>(windowSize);
			float currentMin = source.First();
			foreach (float s in source) {
				window.Enqueue(s);
				float removed = float.NaN;
				if (window.Count > windowSize) removed = window.Dequeue();
				float newMin = s < currentMin ? s : removed == currentMin ? window.Min() : currentMin;
				currentMin = newMin;
				yield return currentMin;
			}
		}

		/// <summary>
		/// Mirror of SlidingWindowMin: a higher value takes over at once, and the window is
		/// rescanned only when the dropped value equals the current maximum.
		/// </summary>
		public static IEnumerable<float> SlidingWindowMax(this IEnumerable<float> source, int windowSize) {
			if (source.IsNone()) yield break;

			Queue<float> window = new Queue<float>(windowSize);
			float currentMax = source.First();
			foreach (float s in source) {
				window.Enqueue(s);
				float removed = float.NaN;
				if (window.Count > windowSize) removed = window.Dequeue();
				float newMax = s > currentMax ? s : removed == currentMax ? window.Max() : currentMax;
				currentMax = newMax;
				yield return currentMax;
			}
		}

		/// <summary>
		/// Runs the min and max updates of the two single-ended versions over one shared queue, so
		/// both ends come from the same window of windowSize values.
		/// </summary>
		public static IEnumerable<(float Min, float Max)?> SlidingWindowMinMax(this IEnumerable<float> source, int windowSize) {
			if (source.IsNone()) yield break;

			Queue<float> window = new Queue<float>(windowSize);
			float first = source.First();
			(float Min, float Max) currentMinMax = (Min: first, Max: first);
			foreach (float s in source) {
				window.Enqueue(s);
				float removed = float.NaN;
				if (window.Count > windowSize) removed = window.Dequeue();
				float newMax = s > currentMinMax.Max ? s : removed == currentMinMax.Max ? window.Max() : currentMinMax.Max;
				float newMin = s < currentMinMax.Min ? s : removed == currentMinMax.Min ? window.Min() : currentMinMax.Min;
				currentMinMax = (Min: newMin, Max: newMax);
				yield return currentMinMax;
			}
		}

		/// <summary>
		/// A null source leaves inputEnumerable null, which IsAny treats as empty, so null comes
		/// back; it also comes back when every selected value is null, while unassigned values are
		/// skipped in a non-empty sum.
		/// </summary>
		public static long? SumOrNull<TSource>(this IEnumerable<TSource> source, Func<TSource, long?> selector) {
			var inputEnumerable = source?.Select(selector).WhereAssigned();
			if (!inputEnumerable.IsAny()) return null;

			return inputEnumerable.Sum();
		}

		public static IEnumerable<TSource> WhereAssigned<TSource>(this IEnumerable<TSource> source) => source.Where(item => item != null);
		public static IEnumerable<T> WhereAssigned<T>(this IEnumerable<T?> source) where T: struct => source.Where(item => item.HasValue).Select(item => item.Value);
		public static IEnumerable<TSource> EmptyIfNull<TSource>(this IEnumerable<TSource> source) => source ?? Enumerable.Empty<TSource>();
		/// <summary>
		/// Turns an empty sequence into null, the reverse of EmptyIfNull.
		/// </summary>
		public static IEnumerable<TSource> NullIfEmpty<TSource>(this IEnumerable<TSource> source) => (source.IsNone() ? null : source);

		/// <summary>
		/// Groups by the projected value and keeps the first item of each group, in the order
		/// groups first appear.
		/// </summary>
		public static IEnumerable<TSource> DistinctBy<TSource, TValue>(this IEnumerable<TSource> source, Func<TSource, TValue> distinctBy)
				=> source.GroupBy(distinctBy).Select(grp => grp.First());

		/// <summary>
		/// A key without a value gives default with no dictionary lookup.
		/// </summary>
		[DebuggerStepThrough] public static TValue ItemWithKeyOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey? key) where TKey: struct => !key.HasValue ? default : source.ItemWithKeyOrDefault(key.Value);
		[DebuggerStepThrough] public static bool ContainsKeyOf<TKey,TValue>(this IDictionary<TKey,TValue> source, KeyValuePair<TKey,TValue> item) => source.ContainsKey(item.Key);
		[DebuggerStepThrough] public static IEnumerable<TValue> Values<TKey,TValue>(this IEnumerable<KeyValuePair<TKey,TValue>> source) => source.Select(x => x.Value);
		/// <summary>
		/// A null dictionary or missing key gives default rather than throwing.
		/// </summary>
		[DebuggerStepThrough] public static TValue ItemWithKeyOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key) => (source != null && source.TryGetValue(key, out TValue item)) ? item : default;

		/// <summary>
		/// The first item for a key wins and later items with that key are dropped; Count() reads
		/// the source once more just to size the dictionary.
		/// </summary>
		public static Dictionary<TKey, TElement> ToDictionaryIgnoreDuplicates<TSource,TKey,TElement>(this IEnumerable<TSource> source,  Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector) {
			var newDict = new Dictionary<TKey, TElement>(source.Count());
			foreach (var v in source) {
				var newKey = keySelector(v);
				if (!newDict.ContainsKey(newKey)) newDict.Add(newKey, elementSelector(v));
			}
			return newDict;
		}
		[DebuggerStepThrough] public static void AddTo<T>(this IEnumerable<T> source, List<T> dest) => dest.AddRange(source);

		/// <summary>
		/// Each item is tested as IEnumerable&lt;T&gt; before T, so an item that is both is spread
		/// into the list. A null item passes neither test and throws with an empty type name.
		/// </summary>
		public static void AddItems<T>(this List<T> source, params object[] items) {
			foreach (var item in items) {
				if (item is IEnumerable<T> ienum) {
					source.AddRange(ienum);
					continue;
				}
				if (item is T) {
					source.Add((T)item);
					continue;
				}

				throw new ArgumentException("Invalid item type " + item?.GetType().Name);
			}
		}

		public static Dictionary<TKey, TSource> ToDictionaryIgnoreDuplicates<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) => source.ToDictionaryIgnoreDuplicates<TSource, TKey, TSource>(keySelector, x => x);

		[DebuggerStepThrough]
		public static TValue? ItemWithKeyOrNull<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key) where TValue : struct
			=> (source != null && source.TryGetValue(key, out TValue item)) ? item : (TValue?)null;

		public static bool ForItemWithKey<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, Action<TValue> action) {
			var item = source.ItemWithKeyOrDefault(key);
			// A missing key and a stored null look the same, so the action is skipped for
			// both.
			if (item == null || source?.ContainsKey(key) != true) return false;

			action(item);
			return true;
		}

		public static void AddRanges<T>(this List<T> list, params IEnumerable<T>[] ranges) { foreach (var range in ranges) list.AddRange(range); }

		/// <summary>
		/// Depth-first: the root, then each child subtree, merged with Union, so a node reached
		/// twice under default equality appears once. The recursion ends only when getChildren
		/// returns an empty sequence.
		/// </summary>
		public static IEnumerable<T> Traverse<T>(this T root, Func<T, IEnumerable<T>> getChildren) => root.AsArray().Union(getChildren(root).Traverse(getChildren));
		/// <summary>
		/// Built eagerly into a list, so the whole tree is walked at the call; a null source gives
		/// an empty list.
		/// </summary>
		public static IEnumerable<T> Traverse<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> getChildren) {
			var nodes = new List<T>(1);
			if (source == null) return nodes;

			foreach (var node in source) nodes.AddRange(node.Traverse(getChildren));
			return nodes;
		}

		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			if (source.IsNone() || action == null) return;
			foreach (var i in source) action(i);
		}

		/// <summary>
		/// The action gets each item with its zero-based position.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action) {
			if (source.IsNone() || action == null) return;
			var ctr = 0;
			foreach (var i in source) action(i, ctr++);
		}

		public static SortedList<TKey, TValue> ToSortedList<TKey, TValue>(this IEnumerable<TValue> source, Func<TValue, TKey> keySelector) {
			if (source == null) return null;
			// ToDictionary throws on a duplicate key, so keySelector must give distinct keys.
			return new SortedList<TKey, TValue>(source.ToDictionary(keySelector));
		}

		public static int IndexOf<T>(this IEnumerable<T> source, T value, EqualityComparer<T> comparer = null) {
			if (comparer == null) comparer = EqualityComparer<T>.Default;
			return source.IndexOf(item => comparer.Equals(item, value));
		}

		/// <summary>
		/// Returns the position of the first match, or -1 when none matches or the source is empty.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			var idx = 0;
			foreach (var item in source) {
				if (predicate(item)) return idx;
				++idx;
			}
			return -1;
		}

		public static IEnumerable<TResult> SelectWithPrevious<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TSource, TResult> selector) {
			// A source of one item or none yields a single default before the loop, which then
			// yields nothing.
			if (source?.Skip(1).IsNone() == true) yield return default;

			// The selector gets the current item first and the previous item second, starting from
			// the second item.
			var prev = source.FirstOrDefault();
			foreach (var item in source.Skip(1)) {
				yield return selector(item, prev);
				prev = item;
			}
		}

		/// <summary>
		/// One pass counts both predicates, and an item can add to both counts.
		/// </summary>
		public static (int Count1, int Count2) Count<T>(this IEnumerable<T> source, Func<T, bool> predicate1, Func<T, bool> predicate2) {
			int c1 = 0, c2 = 0;
			foreach (var item in source) {
				if (predicate1(item)) c1++;
				if (predicate2(item)) c2++;
			}
			return (Count1: c1, Count2: c2);
		}

		/// <summary>
		/// Counts the source first, so it is enumerated twice. With 5 items n 2 skips 3; n 9 skips
		/// 0 and returns all; a negative n such as -2 skips 7 and returns nothing.
		/// </summary>
		public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int n) => source.Skip(Math.Max(0, source.Count() - n));

		[DebuggerStepThrough] public static void ParallelBatchBy<T>(this IEnumerable<T> source, int batchSize, Action<IEnumerable<T>, int> action, [CallerMemberName]string threadName = "")
			=> ParallelBatchBy<T, object>(source, batchSize, (batch, idx) => { action(batch, idx); return null; }, threadName);

		[DebuggerStepThrough] public static void BatchBy<T>(this IEnumerable<T> source, int batchSize, Action<IEnumerable<T>, int> action)
			=> BatchBy<T, object>(source, batchSize, (batch, idx) => { action(batch, idx); return null; });

		[DebuggerStepThrough] public static void ParallelBatchBy<T>(this IEnumerable<T> source, int batchSize, Action<IEnumerable<T>> action, [CallerMemberName]string threadName = "")
			=> ParallelBatchBy(source, batchSize, (batch, idx) => { action(batch); }, threadName);

		[DebuggerStepThrough] public static void BatchBy<T>(this IEnumerable<T> source, int batchSize, Action<IEnumerable<T>> action)
			=> BatchBy(source, batchSize, (batch, idx) => { action(batch); });

		[DebuggerStepThrough] public static IEnumerable<T1> ParallelBatchBy<T, T1>(this IEnumerable<T> source, int batchSize, Func<IEnumerable<T>, int, IEnumerable<T1>> function, [CallerMemberName]string threadName = "") {
			// An empty or null source or a zero batch size returns an empty list without running
			// any function.
			if (source.IsNone() || batchSize == 0) return new List<T1>();

			var numberOfItems = source.Count();
			// Always one more iteration than the whole batches: 10 items by 4 gives 3 slices, 0-3,
			// 4-7 and 8-9; 8 items by 4 also gives 3, the last slice empty.
			var numberOfIterations = (int)(1.0 * numberOfItems / batchSize) + 1;
			// Results are placed by input position, so output i lines up with input i; slots a
			// batch does not fill stay default(T1).
			var result = new T1[numberOfItems];

			Parallel.For(0, numberOfIterations, i => {
				using (Log.NamedThread($"{threadName}({i}/{numberOfIterations})")) { // name to help debug deadlocks
					var startItemIndex = i * batchSize;
					// Each iteration re-enumerates the source up to its slice, so the source must
					// support being read from several threads at once.
					var listSlice = source.Skip(startItemIndex).Take(batchSize).ToList();
					// The int passed to the function is the count of items before this slice: 0, 4
					// and 8 in the 10-by-4 case.
					var totalItemsProcessed = Math.Min(i * batchSize, numberOfItems);
					var resultSlice = function(listSlice, totalItemsProcessed);
					if (resultSlice.IsAny()) {
						var resultArray = resultSlice.ToArray();
						// Copies at most to the end of the array, so a batch returning extra
						// results cannot write past numberOfItems.
						Array.Copy(resultArray, 0, result, startItemIndex, Math.Min(resultArray.Length, numberOfItems - startItemIndex));
					}
				}
			});
			return result;
		}

		[DebuggerStepThrough] public static IEnumerable<T1> BatchBy<T, T1>(this IEnumerable<T> source, int batchSize, Func<IEnumerable<T>, IEnumerable<T1>> function)
			=> source.BatchBy(batchSize, (ts, count) => function(ts));

		/// <summary>
		/// Unlike the parallel version, the int passed is the count including the current slice, so
		/// 7 items by 3 give 3, 6 and 7. The remainder is copied to a list each pass so later Take
		/// and Skip work on that copy. A batch size of zero or less returns an empty list.
		/// </summary>
		[DebuggerStepThrough] public static IEnumerable<T1> BatchBy<T, T1>(this IEnumerable<T> source, int batchSize, Func<IEnumerable<T>, int, IEnumerable<T1>> function) {
			var numberOfItems = 0;
			var result = new List<T1>();
			while (batchSize > 0 && source.IsAny()) {
				var listSlice = source.Take(batchSize).ToList();
				source = source.Skip(batchSize).ToList();
				numberOfItems += listSlice.Count();
				var resultSlice = function(listSlice, numberOfItems);
				if (resultSlice != null) result.AddRange(resultSlice);
			}
			return result;
		}

		/// <summary>
		/// Returns the larger of the two, so 3.GreaterThan(5) gives 5 and 7.GreaterThan(5) gives 7.
		/// </summary>
		public static T GreaterThan<T>(this T source, T value) where T: IComparable<T> => source.CompareTo(value) < 0 ? value : source;
		/// <summary>
		/// Returns the smaller of the two, so 7.SmallerThan(5) gives 5.
		/// </summary>
		public static T SmallerThan<T>(this T source, T value) where T: IComparable<T> => source.CompareTo(value) > 0 ? value : source;
		/// <summary>
		/// Starts one task per action and blocks until every task finishes; a failure surfaces from
		/// WaitAll as an AggregateException.
		/// </summary>
		public static void RunInParallel(params Action[] actions) => Task.WaitAll(actions.Select(a => Task.Factory.StartNew(a)).ToArray());

		public static IEnumerable<T> Prepend<T>(this IEnumerable<T> source, IEnumerable<T> items) {
			// A null or empty source is returned as is, so items are added only in front of a
			// non-empty source.
			if (source.IsNone() || items.IsNone()) return source;
			return items.Concat(source);
		}

		public static IEnumerable<T> PrependConstant<T>(this IEnumerable<T> source, T value, int numberOfTimes) {
			// Relies on AsArray for the repeated values; a count of zero or less, or an empty
			// source, returns the source unchanged.
			if (source.IsNone() || numberOfTimes <= 0) return source;

			return source.Prepend(value.AsArray(numberOfTimes));
		}

		/// <summary>
		/// Same guard as Prepend: items go after a non-empty source only.
		/// </summary>
		public static IEnumerable<T> Append<T>(this IEnumerable<T> source, IEnumerable<T> items) {
			if (source.IsNone() || items.IsNone()) return source;
			return source.Concat(items);
		}

		public static IEnumerable<T> Enumerate<T>(params T[] items) {
			// A null params array yields nothing instead of throwing.
			if ((items).IsAny()) foreach (var item in items) yield return item;
		}

		public static IEnumerable<T> AppendConstant<T>(this IEnumerable<T> source, T value, int numberOfTimes) {
			if (source.IsNone() || numberOfTimes <= 0) return source;

			return source.Append(value.AsArray(numberOfTimes));
		}

		/// <summary>
		/// Null and empty count as equal, since IsNone is true for both; only after that does one
		/// null side give false. Both enumerators then advance in step, and the right side must
		/// also be exhausted, so [1,2] against [1,2,3] is false.
		/// </summary>
		public static  bool SequenceEqual<T>(this IEnumerable<T> source, IEnumerable<T> other, Func<T, T, bool> compare) {
			if (source == null && other == null) return true;
			if (source.IsNone() && other.IsNone()) return true;
			if (source == null || other == null) return false;

			if (compare == null) throw new ArgumentNullException(nameof(compare));

			using (var leftCol = source.GetEnumerator())
			using (var rightCol = other.GetEnumerator()) {
				while (leftCol.MoveNext()) {
					if (!rightCol.MoveNext() || !compare(leftCol.Current, rightCol.Current)) return false;
				}
				return rightCol.MoveNext() ? false : true;
			}
		}

		public static Expression<Func<T, bool>> True<T>() => f => true;
		public static Expression<Func<T, bool>> False<T>() => f => false;

		/// <summary>
		/// Invoking expr2 with expr1's parameters makes both bodies read the same parameter, and
		/// the result reuses that parameter list. OrElse short-circuits, so expr2 runs only when
		/// expr1 is false.
		/// </summary>
		public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2) {
			var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
			return Expression.Lambda<Func<T, bool>>(Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
		}
		/// <summary>
		/// Built the same way as Or, with AndAlso, so expr2 runs only when expr1 is true; starting
		/// from True&lt;T&gt;() lets conditions be chained with And.
		/// </summary>
		public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2) {
			var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
			return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
		}
	}
}
