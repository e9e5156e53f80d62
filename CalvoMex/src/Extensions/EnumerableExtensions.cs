using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using CalvoMex.Collections.FixedLength;
using CalvoMex.Delegates;

namespace CalvoMex.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Reads at most two items and stops. If fewer exist, any partly filled value is discarded
        /// and null is returned.
        /// </summary>
        public static Two<T>? FirstTwoOrNull<T>(this IEnumerable<T> source)
        {
            var firsts = default(Two<T>);

            using(var enumerator = source.GetEnumerator())
            if(
                enumerator.MoveNext(out firsts.Tuple.Item1) &&
                enumerator.MoveNext(out firsts.Tuple.Item2)
            )
            {
                return firsts;
            }

            return null;
        }

        /// <summary>
        /// Reads at most three items. With fewer, the result is null.
        /// </summary>
        public static Three<T>? FirstThreeOrNull<T>(this IEnumerable<T> source)
        {
            var firsts = default(Three<T>);

            using(var enumerator = source.GetEnumerator())
            if(
                enumerator.MoveNext(out firsts.Tuple.Item1) &&
                enumerator.MoveNext(out firsts.Tuple.Item2) &&
                enumerator.MoveNext(out firsts.Tuple.Item3)
            )
            {
                return firsts;
            }

            return null;
        }

        /// <summary>
        /// Reads at most four items. With fewer, the result is null.
        /// </summary>
        public static Four<T>? FirstFourOrNull<T>(this IEnumerable<T> source)
        {
            var firsts = default(Four<T>);

            using(var enumerator = source.GetEnumerator())
            if(
                enumerator.MoveNext(out firsts.Tuple.Item1) &&
                enumerator.MoveNext(out firsts.Tuple.Item2) &&
                enumerator.MoveNext(out firsts.Tuple.Item3) &&
                enumerator.MoveNext(out firsts.Tuple.Item4)
            )
            {
                return firsts;
            }

            return null;
        }

        /// <summary>
        /// Reads at most five items. With fewer, the result is null.
        /// </summary>
        public static Five<T>? FirstFiveOrNull<T>(this IEnumerable<T> source)
        {
            var firsts = default(Five<T>);

            using(var enumerator = source.GetEnumerator())
            if(
                enumerator.MoveNext(out firsts.Tuple.Item1) &&
                enumerator.MoveNext(out firsts.Tuple.Item2) &&
                enumerator.MoveNext(out firsts.Tuple.Item3) &&
                enumerator.MoveNext(out firsts.Tuple.Item4) &&
                enumerator.MoveNext(out firsts.Tuple.Item5)
            )
            {
                return firsts;
            }

            return null;
        }

        public static int IndexOf<T>(this IEnumerable<T> collection, T item)
        {
            return collection.IndexOf(item, EqualityComparer<T>.Default);
        }

        public static int IndexOf<T>(this IEnumerable<T> collection, T item, IEqualityComparer<T> comparer)
        {
            if(collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // DefaultIfEmpty supplies -1 when there is no match. Reading stops at the first match.
            return
                collection.IndicesOf(item, comparer)
                .DefaultIfEmpty(-1)
                .First();
        }


        public static int LastIndexOf<T>(this IEnumerable<T> collection, T item)
        {
            return collection.LastIndexOf(item, EqualityComparer<T>.Default);
        }

        public static int LastIndexOf<T>(this IEnumerable<T> collection, T item, IEqualityComparer<T> comparer)
        {
            if(collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // The whole collection is read to find the last match. The result is -1 when there is
            // none.
            return
                collection.IndicesOf(item, comparer)
                .DefaultIfEmpty(-1)
                .Last();
        }

        public static IEnumerable<int> IndicesOf<T>(this IEnumerable<T> collection, T item)
        {
            return collection.IndicesOf(item, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// The null check runs at call time. Indices are then produced lazily, so the collection is
        /// read on each enumeration.
        /// </summary>
        public static IEnumerable<int> IndicesOf<T>(this IEnumerable<T> collection, T item, IEqualityComparer<T> comparer)
        {
            if(collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if(comparer == null)
            {
                comparer = EqualityComparer<T>.Default;
            }

            // Non-matches map to -1 and are filtered out, which keeps the original positions of
            // matches.
            return
                collection.Select((a, i) => comparer.Equals(a, item) ? i : -1)
                .Where(i => i >= 0);
        }

        /// <summary>
        /// Enumerates only for side effects, for example of Do, discarding the items.
        /// </summary>
        public static void Iterate<T>(this IEnumerable<T> source)
        {
            foreach(var _ in source)
            {
            }
        }

        /// <summary>
        /// factory runs only when source is empty, and only when enumerated.
        /// </summary>
        public static IEnumerable<TSource> DefaultIfEmpty<TSource>(this IEnumerable<TSource> source, Func<TSource> factory)
        {
            using(var enumerator = source.GetEnumerator())
            if(enumerator.MoveNext())
            {
                do
                {
                    yield return enumerator.Current;
                }
                while(enumerator.MoveNext());
            }

            else
            {
                yield return factory();
            }
        }

        /// <summary>
        /// The source is read only far enough to tell none, one or some apart. For the some case,
        /// the two items already read are prepended to the rest of the enumerator, which is read at
        /// most once through memoization.
        /// </summary>
        public static TResult Case<TSource, TResult>(this IEnumerable<TSource> source, Func<TResult> none, Func<TSource, TResult> one, Func<IEnumerable<TSource>, TResult> some)
        {
            IEnumerator<TSource> enumerator = source.GetEnumerator();

            if(!enumerator.MoveNext())
            {
                enumerator.Dispose();

                return none();
            }

            var first = enumerator.Current;

            if(!enumerator.MoveNext())
            {
                enumerator.Dispose();

                return one(first);
            }

            var second = enumerator.Current;

            // The enumerator is not disposed here; it is handed to the memoized sequence.
            return some(enumerator.AsMemoizedEnumerable().Prepend(second).Prepend(first));
        }

        public static void Case<TSource>(this IEnumerable<TSource> source, Action none, Action<TSource> one, Action<IEnumerable<TSource>> many)
        {
            // The branch selects an action and only that action is invoked. none is never called
            // when source has items.
            source.Case(()=>none, item=>one.Apply(item), items=>many.Apply(items)).Invoke();
        }

        public static IEnumerable<TSource> Memo<TSource>(this IEnumerable<TSource> source)
        {
            // The enumerator is opened at call time, so the source starts being read here rather
            // than at first enumeration.
            return source.GetEnumerator().AsMemoizedEnumerable();
        }

        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        public static IEnumerable<TResult> EmptyIfNull<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            return source.EmptyIfNull().Select(selector);
        }

        public static IEnumerable<TResult> OfType<TSource, TResult>(this System.Collections.IEnumerable source, Func<TSource, TResult> selector)
        {
            return source.OfType<TSource>().Select(selector);
        }

        [DebuggerStepThrough]
        public static IEnumerable<TSource> Flatten<TSource>(this IEnumerable<IEnumerable<TSource>> source)
        {
            return source.SelectMany(a=>a);
        }

        public static IEnumerable<TResult> Flatten<TSource, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TResult> selector)
        {
            return source.SelectMany(a=>a.Select(selector));
        }

        /// <summary>
        /// Deferred: action runs once per item on every enumeration, and not at all if the result
        /// is never enumerated.
        /// </summary>
        public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> action)
        {
            return source.Select(a=>{ action(a); return a; });
        }

        public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            return source.Select((a, i)=>{ action(a, i); return a; });
        }

        public static IEnumerable<T> Do<T, TResult>(this IEnumerable<T> source, Func<T, TResult> func)
        {
            return source.Select(a=>{ func(a); return a; });
        }

        [DebuggerStepThrough]
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach(var obj in source)
            {
                action(obj);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            int i = 0;
            foreach(var obj in source)
            {
                action(obj, i++);
            }
        }

        public static void ForEach<T, TResult>(this IEnumerable<T> source, Func<T, TResult> func)
        {
            foreach(var obj in source)
            {
                func(obj);
            }
        }

        public static void EachInvoke(this IEnumerable<Action> actions)
        {
            actions.ForEach(Func.Invoke);
        }

        public static void EachInvoke<T>(this IEnumerable<Action<T>> actions, T obj)
        {
            actions.ForEach(action => action(obj));
        }

        /// <summary>
        /// Deferred: each function is invoked when its result is pulled, again on every
        /// enumeration.
        /// </summary>
        public static IEnumerable<TResult> EachInvoke<TResult>(this IEnumerable<Func<TResult>> funcs)
        {
            return funcs.Select(Func.Invoke);
        }

        public static IEnumerable<TResult> EachInvoke<TSource, TResult>(this IEnumerable<Func<TSource>> funcs, Func<TSource, TResult> selector)
        {
            return funcs.EachInvoke().Select(selector);
        }

        public static IEnumerable<TResult> EachInvoke<TSource, TResult>(this IEnumerable<Func<TSource>> funcs, Func<TSource, int, TResult> selector)
        {
            return funcs.EachInvoke().Select(selector);
        }

        public static IEnumerable<TResult> EachInvoke<T, TResult>(this IEnumerable<Func<T, TResult>> funcs, T arg)
        {
            return funcs.EachApply(arg).EachInvoke();
        }

        public static IEnumerable<TResult> EachInvoke<T, TSource, TResult>(this IEnumerable<Func<T, TSource>> funcs, T arg, Func<TSource, TResult> selector)
        {
            return funcs.EachInvoke(arg).Select(selector);
        }

        public static IEnumerable<TResult> EachInvoke<T, TSource, TResult>(this IEnumerable<Func<T, TSource>> funcs, T arg, Func<TSource, int, TResult> selector)
        {
            return funcs.EachInvoke(arg).Select(selector);
        }

        public static IEnumerable<Func<TResult>> EachApply<T, TResult>(this IEnumerable<Func<T, TResult>> funcs, T arg)
        {
            return Func.Return(arg).Before(funcs);
        }

        public static IEnumerable<Func<TResult>> EachBefore<TA, TResult>(this IEnumerable<Func<TA>> funcs, Func<TA, TResult> other)
        {
            return other.After(funcs);
        }

        public static IEnumerable<Func<T, TResult>> EachBefore<T, TA, TResult>(this IEnumerable<Func<T, TA>> funcs, Func<TA, TResult> other)
        {
            return other.After(funcs);
        }

        public static IEnumerable<Func<TResult>> EachAfter<TA, TResult>(this IEnumerable<Func<TA, TResult>> funcs, Func<TA> other)
        {
            return other.Before(funcs);
        }

        public static IEnumerable<Func<T, TResult>> EachAfter<T, TA, TResult>(this IEnumerable<Func<TA, TResult>> funcs, Func<T, TA> other)
        {
            return other.Before(funcs);
        }

        /// <summary>
        /// Yields a result for each pair predicate accepts. second is read again for each item
        /// of first.
        /// </summary>
        public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, bool> predicate, Func<TFirst, TSecond, TResult> resultSelector)
        {
            foreach(var firstObj in first)
            {
                using(var enumerator = second.GetEnumerator())
                {
                    while(enumerator.MoveNext())
                    {
                        if(predicate(firstObj, enumerator.Current))
                        {
                            yield return resultSelector(firstObj, enumerator.Current);
                        }
                    }
                }
            }
        }

        public static IEnumerable<Action> ZipApply<T>(this IEnumerable<Action<T>> actions, IEnumerable<T> objs)
        {
            return actions.Zip(objs, Func.Apply);
        }

        public static IEnumerable<Action<T2>> ZipApply<T1, T2>(this IEnumerable<Action<T1, T2>> actions, IEnumerable<T1> arg1s)
        {
            return actions.Zip(arg1s, Func.Apply);
        }

        public static IEnumerable<Action> ZipApply<T1, T2>(this IEnumerable<Action<T1, T2>> actions, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s)
        {
            return actions.ZipApply(arg1s).ZipApply(arg2s);
        }

        public static IEnumerable<Action<T2, T3>> ZipApply<T1, T2, T3>(this IEnumerable<Action<T1, T2, T3>> actions, IEnumerable<T1> arg1s)
        {
            return actions.Zip(arg1s, Func.Apply);
        }

        public static IEnumerable<Action<T3>> ZipApply<T1, T2, T3>(this IEnumerable<Action<T1, T2, T3>> actions, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s)
        {
            return actions.ZipApply(arg1s).ZipApply(arg2s);
        }

        public static IEnumerable<Action> ZipApply<T1, T2, T3>(this IEnumerable<Action<T1, T2, T3>> actions, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s, IEnumerable<T3> arg3s)
        {
            return actions.ZipApply(arg1s).ZipApply(arg2s).ZipApply(arg3s);
        }

        public static IEnumerable<Action> ZipApplyBack<T>(this IEnumerable<Action<T>> actions, IEnumerable<T> objs)
        {
            return actions.ZipApply(objs);
        }

        public static IEnumerable<Action> ZipApplyBack<T1, T2>(this IEnumerable<Action<T1, T2>> actions, IEnumerable<T2> arg2s, IEnumerable<T1> arg1s)
        {
            return actions.ZipApplyBack(arg2s).ZipApplyBack(arg1s);
        }

        public static IEnumerable<Action> ZipApplyBack<T1, T2, T3>(this IEnumerable<Action<T1, T2, T3>> actions, IEnumerable<T3> arg3s, IEnumerable<T2> arg2s, IEnumerable<T1> arg1s)
        {
            return actions.ZipApplyBack(arg3s).ZipApplyBack(arg2s, arg1s);
        }

        public static IEnumerable<Action<T1>> ZipApplyBack<T1, T2>(this IEnumerable<Action<T1, T2>> actions, IEnumerable<T2> arg2s)
        {
            return actions.Zip(arg2s, Func.ApplyBack);
        }

        public static IEnumerable<Action<T1>> ZipApplyBack<T1, T2, T3>(this IEnumerable<Action<T1, T2, T3>> actions, IEnumerable<T3> arg3s, IEnumerable<T2> arg2s)
        {
            return actions.ZipApplyBack(arg3s).ZipApplyBack(arg2s);
        }

        public static IEnumerable<Action<T1, T2>> ZipApplyBack<T1, T2, T3>(this IEnumerable<Action<T1, T2, T3>> actions, IEnumerable<T3> arg3s)
        {
            return actions.Zip(arg3s, Func.ApplyBack);
        }

        public static IEnumerable<Func<TResult>> ZipApply<T, TResult>(this IEnumerable<Func<T, TResult>> funcs, IEnumerable<T> args)
        {
            return funcs.Zip(args, Func.Apply);
        }

        public static IEnumerable<Func<T2, TResult>> ZipApply<T1, T2, TResult>(this IEnumerable<Func<T1, T2, TResult>> funcs, IEnumerable<T1> arg1s)
        {
            return funcs.Zip(arg1s, Func.Apply);
        }

        public static IEnumerable<Func<TResult>> ZipApply<T1, T2, TResult>(this IEnumerable<Func<T1, T2, TResult>> funcs, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s)
        {
            return funcs.ZipApply(arg1s).ZipApply(arg2s);
        }

        public static IEnumerable<Func<T2, T3, TResult>> ZipApply<T1, T2, T3, TResult>(this IEnumerable<Func<T1, T2, T3, TResult>> funcs, IEnumerable<T1> arg1s)
        {
            return funcs.Zip(arg1s, Func.Apply);
        }

        public static IEnumerable<Func<T3, TResult>> ZipApply<T1, T2, T3, TResult>(this IEnumerable<Func<T1, T2, T3, TResult>> funcs, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s)
        {
            return funcs.ZipApply(arg1s).ZipApply(arg2s);
        }

        public static IEnumerable<Func<TResult>> ZipApply<T1, T2, T3, TResult>(this IEnumerable<Func<T1, T2, T3, TResult>> funcs, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s, IEnumerable<T3> arg3s)
        {
            return funcs.ZipApply(arg1s).ZipApply(arg2s).ZipApply(arg3s);
        }

        public static IEnumerable<Func<TResult>> ZipApplyBack<T, TResult>(this IEnumerable<Func<T, TResult>> funcs, IEnumerable<T> args)
        {
            return funcs.ZipApply(args);
        }

        public static IEnumerable<Func<TResult>> ZipApplyBack<T1, T2, TResult>(this IEnumerable<Func<T1, T2, TResult>> funcs, IEnumerable<T2> arg2s, IEnumerable<T1> arg1s)
        {
            return funcs.ZipApplyBack(arg2s).ZipApplyBack(arg1s);
        }

        public static IEnumerable<Func<TResult>> ZipApplyBack<T1, T2, T3, TResult>(this IEnumerable<Func<T1, T2, T3, TResult>> funcs, IEnumerable<T3> arg3s, IEnumerable<T2> arg2s, IEnumerable<T1> arg1s)
        {
            return funcs.ZipApplyBack(arg3s).ZipApplyBack(arg2s, arg1s);
        }

        public static IEnumerable<Func<T1, TResult>> ZipApplyBack<T1, T2, TResult>(this IEnumerable<Func<T1, T2, TResult>> funcs, IEnumerable<T2> arg2s)
        {
            return funcs.Zip(arg2s, Func.ApplyBack);
        }

        public static IEnumerable<Func<T1, TResult>> ZipApplyBack<T1, T2, T3, TResult>(this IEnumerable<Func<T1, T2, T3, TResult>> funcs, IEnumerable<T3> arg3s, IEnumerable<T2> arg2s)
        {
            return funcs.ZipApplyBack(arg3s).ZipApplyBack(arg2s);
        }

        public static IEnumerable<Func<T1, T2, TResult>> ZipApplyBack<T1, T2, T3, TResult>(this IEnumerable<Func<T1, T2, T3, TResult>> funcs, IEnumerable<T3> arg3s)
        {
            return funcs.Zip(arg3s, Func.ApplyBack);
        }

        public static void ZipInvoke<T>(this IEnumerable<Action<T>> actions, IEnumerable<T> args)
        {
            actions.ZipApply(args).EachInvoke();
        }

        public static void ZipInvoke<T1, T2>(this IEnumerable<Action<T1, T2>> actions, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s)
        {
            actions.ZipApplyBack(arg2s, arg1s).EachInvoke();
        }

        public static void ZipInvoke<T1, T2, T3>(this IEnumerable<Action<T1, T2, T3>> actions, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s, IEnumerable<T3> arg3s)
        {
            actions.ZipApplyBack(arg3s, arg2s, arg1s).EachInvoke();
        }

        public static IEnumerable<TResult> ZipInvoke<T, TResult>(this IEnumerable<Func<T, TResult>> funcs, IEnumerable<T> args)
        {
            return funcs.ZipApplyBack(args).EachInvoke();
        }

        public static IEnumerable<TResult> ZipInvoke<T1, T2, TResult>(this IEnumerable<Func<T1, T2, TResult>> funcs, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s)
        {
            return funcs.ZipApplyBack(arg2s, arg1s).EachInvoke();
        }

        public static IEnumerable<TResult> ZipInvoke<T1, T2, T3, TResult>(this IEnumerable<Func<T1, T2, T3, TResult>> funcs, IEnumerable<T1> arg1s, IEnumerable<T2> arg2s, IEnumerable<T3> arg3s)
        {
            return funcs.ZipApplyBack(arg3s, arg2s, arg1s).EachInvoke();
        }

        /// <summary>
        /// The source is read once, and predicate is called once per item. A side with no items is
        /// an empty sequence, not null.
        /// </summary>
        public static (IEnumerable<T> True, IEnumerable<T> False) Partition<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var lookup = source.ToLookup(predicate);

            return (lookup[true], lookup[false]);
        }

        public static TSource SingleBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, bool> predicate)
        {
            return source.Single(keySelector.Compose(predicate));
        }

        public static IEnumerable<TSource> WhereBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, bool> predicate)
        {
            return source.Where(keySelector.Compose(predicate));
        }

        public static IEnumerable<TResult> Distinct<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            return source.Select(selector).Distinct();
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector)
        {
            return source.DistinctBy(keySelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            // The first item with each key is kept. The set lives in the iterator, so each
            // enumeration starts with an empty set.
            var set = new HashSet<TKey>(comparer);

            foreach(var obj in source.WhereBy(keySelector, set.Add))
            {
                yield return obj;
            }
        }

        /// <summary>
        /// Throws on an empty source through First. The source is enumerated twice. On equal keys
        /// the first item is kept.
        /// </summary>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var max = source.First();
            var maxKey = keySelector(max);

            foreach(var item in source.Skip(1))
            {
                var key = keySelector(item);

                if(Comparer<TKey>.Default.Compare(key, maxKey) > 0)
                {
                    max = item;
                    maxKey = key;
                }
            }

            return max;
        }

        /// <summary>
        /// Throws on an empty source. The source is enumerated twice, and ties keep the first item.
        /// </summary>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var min = source.First();
            var minKey = keySelector(min);

            foreach(var item in source.Skip(1))
            {
                var key = keySelector(item);

                if(Comparer<TKey>.Default.Compare(key, minKey) < 0)
                {
                    min = item;
                    minKey = key;
                }
            }

            return min;
        }

        public static IEnumerable<TSource> IntersectBy<TSource, TKey>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector)
        {
            return outerSource.IntersectBy(innerSource, keySelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TSource> IntersectBy<TSource, TKey>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
	        // The inner keys are read eagerly. Remove lets each inner key match only once, so an
	        // outer item with a repeated key after its first match is dropped.
	        var keys = innerSource.Select(keySelector).ToHashSet(comparer);

            foreach(var source in outerSource)
            {
                if(keys.Remove(keySelector(source)))
                {
                    yield return source;
                }
            }
        }

        public static IEnumerable<TSource> ExceptBy<TSource, TKey>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector)
        {
            return outerSource.ExceptBy(innerSource, keySelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TSource> ExceptBy<TSource, TKey>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            // Add both rejects keys present in inner and records each outer key, so outer items
            // with a repeated key are also reduced to their first occurrence.
            var keys = innerSource.Select(keySelector).ToHashSet(comparer);

            foreach (var source in outerSource.WhereBy(keySelector, keys.Add))
            {
                yield return source;
            }
        }

        public static IEnumerable<T> EachExcept<T>(this IEnumerable<T> source, T item)
        {
            return source.EachExcept(item, EqualityComparer<T>.Default);
        }

        public static IEnumerable<T> EachExcept<T>(this IEnumerable<T> source, T item, IEqualityComparer<T> comparer)
        {
            return source.Where(other => !comparer.Equals(other, item));
        }

        public static IEnumerable<T> EachExcept<T>(this IEnumerable<T> source, IEnumerable<T> items)
        {
            return source.EachExcept(items, EqualityComparer<T>.Default);
        }

        public static IEnumerable<T> EachExcept<T>(this IEnumerable<T> source, IEnumerable<T> items, IEqualityComparer<T> comparer)
        {
            // The exclusion set is built at call time. The filtering itself is deferred.
            var set = items.ToHashSet(comparer);

            return source.Where(a=>!set.Contains(a));
        }

        public static IEnumerable<TSource> EachExceptBy<TSource, TKey>(this IEnumerable<TSource> source, TSource item, Func<TSource, TKey> keySelector)
        {
	        return source.EachExceptBy(item, keySelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TSource> EachExceptBy<TSource, TKey>(this IEnumerable<TSource> source, TSource item, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            var key = keySelector(item);

            return source.Where(a=>!comparer.Equals(keySelector(a), key));
        }

        public static IEnumerable<TSource> EachExceptBy<TSource, TKey>(this IEnumerable<TSource> source, IEnumerable<TSource> items, Func<TSource, TKey> keySelector)
        {
	        return source.EachExceptBy(items, keySelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TSource> EachExceptBy<TSource, TKey>(this IEnumerable<TSource> source, IEnumerable<TSource> items, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            var set = items.Select(keySelector).ToHashSet(comparer);

            return source.Where(a=>!set.Contains(keySelector(a)));
        }

        public static IEnumerable<TResult> DisjointBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TKey>> keysSelector, Func<IEnumerable<TKey>, IEnumerable<TSource>, TResult> resultSelector)
        {
            return source.DisjointBy(keysSelector, a=>a, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> DisjointBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TKey>> keysSelector, Func<IEnumerable<TKey>, IEnumerable<TSource>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return source.DisjointBy(keysSelector, a=>a, resultSelector, comparer);
        }

        public static IEnumerable<TResult> DisjointBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TKey>> keysSelector, Func<TSource, TElement> elementSelector, Func<IEnumerable<TKey>, IEnumerable<TElement>, TResult> resultSelector)
        {
            return source.DisjointBy(keysSelector, elementSelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> DisjointBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TKey>> keysSelector, Func<TSource, TElement> elementSelector, Func<IEnumerable<TKey>, IEnumerable<TElement>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(keysSelector == null)
            {
                throw new ArgumentNullException(nameof(keysSelector));
            }

            if(elementSelector == null)
            {
                throw new ArgumentNullException(nameof(elementSelector));
            }

            if(resultSelector == null)
            {
                throw new ArgumentNullException(nameof(resultSelector));
            }
            
            if(comparer == null)
            {
                comparer = EqualityComparer<TKey>.Default;
            }

            return Enumerate();

            // Builds groups whose key sets overlap, transitively. Each item joins every existing
            // group that shares a key with it, and those groups are merged into the first of them.
            // Example: keys {a}, {b}, {a,b} end as one group holding all three items.
            IEnumerable<TResult> Enumerate()
            {
                var groups = new List<(HashSet<TKey> keys, List<TElement> items)>();

                foreach(var item in source)
                {
                    var keys = keysSelector(item).ToHashSet(comparer);
                    var element = elementSelector(item);
                    // The same overlap test both finds the first matching group and selects the
                    // further matching groups to fold into it.
                    var predicate = groups.Predicate(entry=>entry.keys.Overlaps(keys));
                    var index = groups.FindIndex(predicate);

                    if(index >= 0)
                    {
                        // index is moved past the first match so that only groups after it are
                        // taken and merged into it.
                        var entry = groups[index++];

                        foreach(var other in groups.TakeAll(index, predicate))
                        {
                            entry.keys.UnionWith(other.keys);
                            entry.items.AddRange(other.items);
                        }

                        // The new item's own keys are added after the merge so later items can
                        // connect through any of them.
                        entry.keys.UnionWith(keys);
                        entry.items.Add(element);
                    }

                    else
                    {
                        groups.Add((keys, new(){ element }));
                    }
                }

                // Groups come out in the order their first item appeared, after all of source has
                // been read.
                foreach(var (keys, items) in groups)
                {
                    yield return (keys, items).Let(resultSelector);
                }
            }
        }

        /// <summary>
        /// Cuts at the separator at most count times. After that, separators are kept as ordinary
        /// items. Adjacent separators produce empty pieces, and a trailing empty piece is not
        /// yielded. With separator 0 and count 1, 1 0 2 0 3 gives [1] and [2,0,3].
        /// </summary>
        public static IEnumerable<IEnumerable<TSource>> Split<TSource>(this IEnumerable<TSource> source, TSource separator, int count)
        {
            var piece = new List<TSource>();

            foreach(var item in source)
            {
                if(count > 0 && EqualityComparer<TSource>.Default.Equals(item, separator))
                {
                    yield return piece;

                    count--;
                    piece = new();
                }

                else
                {
                    piece.Add(item);
                }
            }

            if(piece.Count > 0)
            {
                yield return piece;
            }
        }

        public static IEnumerable<TResult> GroupJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, IEnumerable<TSource>, TResult> resultSelector)
        {
            return outerSource.GroupJoin(innerSource, keySelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> GroupJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, IEnumerable<TSource>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.GroupJoin(innerSource, keySelector, keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> GroupJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, IEnumerable<TSource>, TKey, TResult> resultSelector)
        {
            return outerSource.GroupJoin(innerSource, keySelector, keySelector, resultSelector);
        }

        public static IEnumerable<TResult> GroupJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, IEnumerable<TSource>, TKey, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.GroupJoin(innerSource, keySelector, keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> GroupJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, IEnumerable<TSource>, TKey, int, TResult> resultSelector)
        {
            return outerSource.GroupJoin(innerSource, keySelector, keySelector, resultSelector);
        }

        public static IEnumerable<TResult> GroupJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, IEnumerable<TSource>, TKey, int, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.GroupJoin(innerSource, keySelector, keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, IEnumerable<TInner>, TKey, TResult> resultSelector)
        {
            return outerSource.GroupJoin(innerSource, outerKeySelector, innerKeySelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, IEnumerable<TInner>, TKey, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return
                outerSource
                .Select(Outer=>(Outer, Key: outerKeySelector(Outer)))
                .GroupJoin(
                    innerSource,
                    selected=>selected.Key,
                    innerKeySelector,
                    (selected, inners)=>resultSelector(selected.Outer, inners, selected.Key),
                    comparer
                );
        }

        public static IEnumerable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, IEnumerable<TInner>, TKey, int, TResult> resultSelector)
        {
            return outerSource.GroupJoin(innerSource, outerKeySelector, innerKeySelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, IEnumerable<TInner>, TKey, int, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return
                outerSource
                .GroupJoin(
                    innerSource,
                    outerKeySelector,
                    innerKeySelector,
                    (Outer, Inners, Key)=>new {Outer, Inners, Key},
                    comparer
                )
                .Select(
                    (joined, index)=>resultSelector(joined.Outer, joined.Inners, joined.Key, index)
                );
        }

        public static IEnumerable<TResult> Join<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TResult> resultSelector)
        {
            return outerSource.Join(innerSource, keySelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> Join<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.Join(innerSource, keySelector, keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> Join<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TKey, int, TResult> resultSelector)
        {
            return outerSource.Join(innerSource, keySelector, keySelector, resultSelector);
        }

        public static IEnumerable<TResult> Join<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TKey, int, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.Join(innerSource, keySelector, keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> Join<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TKey, TResult> resultSelector)
        {
            return outerSource.Join(innerSource, keySelector, keySelector, resultSelector, EqualityComparer<TKey>.Default);
        }
        public static IEnumerable<TResult> Join<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TKey, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.Join(innerSource, keySelector, keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TKey, int, TResult> resultSelector)
        {
            return outerSource.Join(innerSource, outerKeySelector, innerKeySelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TKey, int, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return
                outerSource
                .Join(
                    innerSource,
                    outerKeySelector,
                    innerKeySelector,
                    (Outer, Inner, Key)=>new {Outer, Inner, Key},
                    comparer
                )
                .Select(
                    (join, index)=>resultSelector(join.Outer, join.Inner, join.Key, index)
                );
        }

        public static IEnumerable<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TKey, TResult> resultSelector)
        {
            return outerSource.Join(innerSource, outerKeySelector, innerKeySelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TKey, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return
                outerSource
                .Select(Outer=>(Outer, Key: outerKeySelector(Outer)))
                .Join(
                    innerSource,
                    selected=>selected.Key,
                    innerKeySelector,
                    (selected, inner)=>resultSelector(selected.Outer, inner, selected.Key),
                    comparer
                );
        }

        public static IEnumerable<TSource> FullJoin<TSource, TKey> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TSource> resultSelector)
        {
            return outerSource.FullJoin(innerSource, keySelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TSource> FullJoin<TSource, TKey> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TSource> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.FullJoin(innerSource, keySelector, a=>a, a=>a, resultSelector, comparer);
        }

        public static IEnumerable<TResult> FullJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TResult> outerResultSelector, Func<TSource, TResult> innerResultSelector, Func<TSource, TSource, TResult> resultSelector)
        {
            return outerSource.FullJoin(innerSource, keySelector, keySelector, outerResultSelector, innerResultSelector, resultSelector);
        }

        public static IEnumerable<TResult> FullJoin<TSource, TKey, TResult> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TResult> outerResultSelector, Func<TSource, TResult> innerResultSelector, Func<TSource, TSource, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return outerSource.FullJoin(innerSource, keySelector, keySelector, outerResultSelector, innerResultSelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> FullJoin<TOuter, TInner, TKey, TResult> (this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TResult> outerResultSelector, Func<TInner, TResult> innerResultSelector, Func<TOuter, TInner, TResult> resultSelector)
        {
            return outerSource.FullJoin(innerSource, outerKeySelector, innerKeySelector, outerResultSelector, innerResultSelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Produces matched pairs in outer order, then the unmatched outer items in place, then the
        /// inner items whose key no outer item hit. Those inner items come grouped by key in lookup
        /// order.
        /// </summary>
        public static IEnumerable<TResult> FullJoin<TOuter, TInner, TKey, TResult> (this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TResult> outerResultSelector, Func<TInner, TResult> innerResultSelector, Func<TOuter, TInner, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            // Inner is read fully before any outer item is read.
            var innerLookup = innerSource.ToLookup(innerKeySelector, comparer);
            var innerJoinKeys = new HashSet<TKey>(comparer);

            foreach(var outer in outerSource)
            {
                var key = outerKeySelector(outer);
                var inners = innerLookup[key];

                // An outer key that occurs several times is recorded once. Every occurrence still
                // pairs with all inner items for that key.
                if(inners.Any())
                {
                    innerJoinKeys.Add(key);

                    foreach(var inner in inners)
                    {
                        yield return resultSelector(outer, inner);
                    }
                }

                else
                {
                    yield return outerResultSelector(outer);
                }
            }

            foreach(var group in innerLookup)
            {
                if(!innerJoinKeys.Contains(group.Key))
                {
                    foreach(var inner in group)
                    {
                        yield return innerResultSelector(inner);
                    }
                }
            }
        }

        public static IEnumerable<TSource> RightJoin<TSource, TKey> (this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TSource, TSource, TSource> resultSelector)
        {
            return outerSource.RightJoin(innerSource, keySelector, keySelector, resultSelector);
        }

        public static IEnumerable<TInner> RightJoin<TOuter, TInner, TKey> (this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TInner> resultSelector)
        {
            return outerSource.RightJoin(innerSource, outerKeySelector, innerKeySelector, a=>a, resultSelector);
        }

        public static IEnumerable<TResult> RightJoin<TOuter, TInner, TKey, TResult> (this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector,  Func<TInner, TResult> innerResultSelector, Func<TOuter, TInner, TResult> resultSelector)
        {
            return outerSource.RightJoin(innerSource, outerKeySelector, innerKeySelector, innerResultSelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> RightJoin<TOuter, TInner, TKey, TResult> (this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector,  Func<TInner, TResult> innerResultSelector, Func<TOuter, TInner, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            // A right join is a left join with the sides swapped. The lambda swaps the arguments
            // back so resultSelector still receives (outer, inner).
            return innerSource.LeftJoin(outerSource, innerKeySelector, outerKeySelector, innerResultSelector, (inner, outer)=>resultSelector(outer, inner), comparer);
        }

        public static IEnumerable<TOuter> LeftJoin<TOuter, TInner, TKey>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TOuter> resultSelector)
        {
            return outerSource.LeftJoin(innerSource, outerKeySelector, innerKeySelector, a=>a, resultSelector);
        }

        public static IEnumerable<TResult> LeftJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TResult> outerResultSelector, Func<TOuter, TInner, TResult> resultSelector)
        {
            return outerSource.LeftJoin(innerSource, outerKeySelector, innerKeySelector, outerResultSelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> LeftJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outerSource, IEnumerable<TInner> innerSource, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TResult> outerResultSelector, Func<TOuter, TInner, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            // Each outer item yields one result per match. With no match it yields exactly one
            // result from outerResultSelector, and the results are flattened in outer order.
            return
                outerSource
                .GroupJoin(
                    innerSource,
                    outerKeySelector,
                    innerKeySelector,
                    (outer, group)=>
                        group
                        .Select(inner=>resultSelector(outer, inner))
                        .DefaultIfEmpty(()=>outerResultSelector(outer)),
                    comparer
                )
                .Flatten();
        }

        public static T[,] ToCartesianProduct<T>(this IEnumerable<IEnumerable<T>> source)
        {
            return source.ToArray().ToCartesianProduct();
        }

        public static IEnumerable<T[]> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> source)
        {
            return source.ToArray().CartesianProduct();
        }

        public static IEnumerable<TResult[]> CartesianProduct<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector)
        {
            return source.Select(selector).CartesianProduct();
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Re-yields the items, so the result cannot be cast back to the source's concrete
        /// collection type.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerable<T> source)
        {
            foreach(var item in source)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Running accumulation that yields every intermediate state. Over 1 2 3 with addition it
        /// gives 1, 3, 6. An empty source yields nothing.
        /// </summary>
        public static IEnumerable<TSource> Scan<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, TSource> accumulator)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(accumulator == null)
            {
                throw new ArgumentNullException(nameof(accumulator));
            }

            return source.Scan(a=>a, accumulator);
        }

        public static IEnumerable<TAccumulate> Scan<TSource, TAccumulate>(this IEnumerable<TSource> source, Func<TSource, TAccumulate> selector, Func<TAccumulate, TSource, TAccumulate> accumulator)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            if(accumulator == null)
            {
                throw new ArgumentNullException(nameof(accumulator));
            }

            return Enumerate();

            // The argument checks above run eagerly at call time. The local iterator then defers
            // all reading of source until enumeration.
            IEnumerable<TAccumulate> Enumerate()
            {
                using(var enumerator = source.GetEnumerator())
                if(enumerator.MoveNext())
                {
                    var state = selector(enumerator.Current);

                    yield return state;

                    while(enumerator.MoveNext())
                    {
                        var current = enumerator.Current;
                        yield return state = accumulator(state, current);
                    }
                }
            }
        }

        /// <summary>
        /// The running state restarts from selector whenever predicate rejects the next item. With
        /// addition and a predicate of current &gt; 0, the input 1 2 -1 4 gives 1, 3, -1, 3.
        /// </summary>
        public static IEnumerable<TAccumulate> Scan<TSource, TAccumulate>(this IEnumerable<TSource> source, Func<TSource, TAccumulate> selector, Func<TAccumulate, TSource, bool> predicate, Func<TAccumulate, TSource, TAccumulate> accumulator)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            if(predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            if(accumulator == null)
            {
                throw new ArgumentNullException(nameof(accumulator));
            }

            return
                source.Scan(
                    selector,
                    (state, current)=>predicate(state, current) ? accumulator(state, current) : selector(current)
                );
        }

        /// <summary>
        /// Pairs each item with its predecessor. 1 4 9 gives (1,4) and (4,9). Fewer than two items
        /// yield nothing, because the seed pair (first, first) is skipped.
        /// </summary>
        public static IEnumerable<(TSource Previous, TSource Current)> Delta<TSource>(this IEnumerable<TSource> source)
        {
            return
                source
                .Scan(first=>(first, first), (pair, next)=>(pair.Item2, next))
                .Skip(1);
        }

        public static IEnumerable<TResult> Delta<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TSource, TResult> resultSelector)
        {
            return source.Delta().Select(delta=>delta.Let(resultSelector));
        }

        public static IEnumerable<TSource> Segment<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, bool> predicate, Func<TSource, TSource, TSource> accumulator)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            if(accumulator == null)
            {
                throw new ArgumentNullException(nameof(accumulator));
            }

            return source.Segment(a=>a, predicate, accumulator);
        }

        public static IEnumerable<TSegment> Segment<TSource, TSegment>(this IEnumerable<TSource> source, Func<TSource, TSegment> selector, Func<TSegment, TSource, bool> predicate, Func<TSegment, TSource, TSegment> accumulator)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            if(predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            if(accumulator == null)
            {
                throw new ArgumentNullException(nameof(accumulator));
            }

            return Enumerate();

            // Adjacent items are folded together while predicate accepts them, and a segment is
            // emitted when it refuses. Every non-empty source yields at least one segment.
            IEnumerable<TSegment> Enumerate()
            {
                using(var enumerator = source.GetEnumerator())
                if(enumerator.MoveNext())
                {
                    var previous = selector(enumerator.Current);

                    while(enumerator.MoveNext())
                    {
                        var current = enumerator.Current;

                        if(predicate(previous, current))
                        {
                            previous = accumulator(previous, current);
                        }

                        else
                        {
                            yield return previous;

                            previous = selector(current);
                        }
                    }

                    // The last segment is flushed here, because no refusal closes it.
                    yield return previous;
                }
            }
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector)
        {
            return source.SegmentBy(keySelector, elementSelector, resultSelector, EqualityComparer<TKey>.Default);
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            if(comparer == null)
            {
                comparer = EqualityComparer<TKey>.Default;
            }

            // Equality is mapped onto a comparison, with 0 meaning same run and -1 meaning a new
            // run. Only the zero test matters to the grouping.
            return source.SegmentBy(keySelector, elementSelector, resultSelector, (previous, current)=>comparer.Equals(previous, current) ? 0 : -1);
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector, Comparison<TKey> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.SegmentBy(keySelector, elementSelector, resultSelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector, IComparer<TKey> comparer)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            if(elementSelector == null)
            {
                throw new ArgumentNullException(nameof(elementSelector));
            }

            if(resultSelector == null)
            {
                throw new ArgumentNullException(nameof(resultSelector));
            }
            
            if(comparer == null)
            {
                comparer = Comparer<TKey>.Default;
            }

            return Enumerate();

            // Groups consecutive items whose keys compare as 0 into runs. Equal keys that are not
            // adjacent form separate runs. Example: keys a a b a give runs (a,[2 items]), (b,[1]),
            // (a,[1]).
            IEnumerable<TResult> Enumerate()
            {
                using(var enumerator = source.GetEnumerator())
                if(enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    var currentKey = keySelector(current);

                    var elements = new List<TElement>{ elementSelector(current) };
                    
                    while(enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        var nextKey = keySelector(current);

                        if(comparer.Compare(currentKey, nextKey) == 0)
                        {
                            elements.Add(elementSelector(current));
                        }

                        else
                        {
                            // Finished runs are passed as copies because the list is cleared and
                            // reused. Only the last run receives the list itself.
                            yield return resultSelector(currentKey, elements.ToArray());
                            elements.Clear();
                            elements.Add(elementSelector(current));
                        }
                        
                        // Each item is compared with the key of the item just before it, not the
                        // first key of the run. With a non-transitive comparison a run can
                        // therefore drift.
                        currentKey = nextKey;
                    }

                    yield return resultSelector(currentKey, elements);
                }
            }
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector);
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector, comparer);
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, Comparison<TKey> comparison)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector, comparison);
        }

        public static IEnumerable<TResult> SegmentBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, IComparer<TKey> comparer)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector, comparer);
        }

        public static IEnumerable<TResult> SegmentManyBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, IEnumerable<TResult>> resultSelector)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector).Flatten();
        }

        public static IEnumerable<TResult> SegmentManyBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, IEnumerable<TResult>> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector, comparer).Flatten();
        }

        public static IEnumerable<TResult> SegmentManyBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, IEnumerable<TResult>> resultSelector, Comparison<TKey> comparison)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector, comparison).Flatten();
        }

        public static IEnumerable<TResult> SegmentManyBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, IEnumerable<TResult>> resultSelector, IComparer<TKey> comparer)
        {
            return source.SegmentBy(keySelector, a=>a, resultSelector, comparer).Flatten();
        }

        public static IEnumerable<TResult> SegmentDistinct<TSource, TResult>(this IEnumerable<TSource> source, Func<IEnumerable<TSource>, TResult> resultSelector)
        {
            return source.SegmentDistinct(resultSelector, null);
        }

        public static IEnumerable<TResult> SegmentDistinct<TSource, TResult>(this IEnumerable<TSource> source, Func<IEnumerable<TSource>, TResult> resultSelector, IEqualityComparer<TSource> comparer)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(resultSelector == null)
            {
                throw new ArgumentNullException(nameof(resultSelector));
            }
            
            if(comparer == null)
            {
                comparer = EqualityComparer<TSource>.Default;
            }
            
            return source.SegmentDistinctBy(a=>a, resultSelector, comparer);
        }

        public static IEnumerable<TResult> SegmentDistinctBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<IEnumerable<TSource>, TResult> resultSelector)
        {
            return source.SegmentDistinctBy(keySelector, resultSelector, null);
        }

        public static IEnumerable<TResult> SegmentDistinctBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<IEnumerable<TSource>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            if(resultSelector == null)
            {
                throw new ArgumentNullException(nameof(resultSelector));
            }
            
            if(comparer == null)
            {
                comparer = EqualityComparer<TKey>.Default;
            }

            return Enumerate();

            // Starts a new run as soon as a key repeats within the current run, so each run holds
            // distinct keys. Keys a b a c give [a,b] and [a,c].
            IEnumerable<TResult> Enumerate()
            {
                using(var enumerator = source.GetEnumerator())
                if(enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    var keys = new HashSet<TKey>(comparer){ keySelector(current) };
                    var elements = new List<TSource> { current };
                    
                    while(enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        var key = keySelector(current);

                        if(keys.Add(key))
                        {
                            elements.Add(current);
                        }

                        else
                        {
                            // The run is copied because the list and key set are reused for the
                            // next run. The final run below receives the live list.
                            yield return resultSelector(elements.ToArray());

                            // The repeated key opens the new run, so it is the first key recorded
                            // there.
                            keys.Clear();
                            keys.Add(key);

                            elements.Clear();
                            elements.Add(current);
                        }
                    }

                    yield return resultSelector(elements);
                }
            }
        }

        public static IEnumerable<IEnumerable<TSource>> SegmentDistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source.SegmentDistinctBy(keySelector, null);
        }

        public static IEnumerable<IEnumerable<TSource>> SegmentDistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            return source.SegmentDistinctBy(keySelector, a=>a, comparer);
        }

        public static IEnumerable<TResult> SegmentManyDistinctBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<IEnumerable<TSource>, IEnumerable<TResult>> resultSelector, IEqualityComparer<TKey> comparer)
        {
            return source.SegmentDistinctBy(keySelector, resultSelector, comparer).Flatten();
        }

        public static IEnumerable<TResult> SegmentManyDistinctBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<IEnumerable<TSource>, IEnumerable<TResult>> resultSelector)
        {
            return source.SegmentManyDistinctBy(keySelector, resultSelector, null);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TCollection, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector, Func<TKey, IEnumerable<TCollection>, TResult> resultSelector)
        {
            return source.Multiplex(collectionSelector, keySelector, resultSelector, (IComparer<TKey>)null);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TCollection, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector, Func<TKey, IEnumerable<TCollection>, TResult> resultSelector, Comparison<TKey> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(collectionSelector, keySelector, resultSelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TResult> Multiplex<TSource, TCollection, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector, Func<TKey, IEnumerable<TCollection>, TResult> resultSelector, IComparer<TKey> comparer)
        {
            if(collectionSelector == null)
            {
                throw new ArgumentNullException(nameof(collectionSelector));
            }

            return
                source
                .Select(collectionSelector)
                .Multiplex(keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection, TKey>(this IEnumerable<TSource> source, Func<TSource, int, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector)
        {
            return source.Multiplex(collectionSelector, keySelector, Comparer<TKey>.Default);
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection, TKey>(this IEnumerable<TSource> source, Func<TSource, int, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector, Comparison<TKey> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(collectionSelector, keySelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection, TKey>(this IEnumerable<TSource> source, Func<TSource, int, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector, IComparer<TKey> comparer)
        {
            if(collectionSelector == null)
            {
                throw new ArgumentNullException(nameof(collectionSelector));
            }

            return
                source
                .Select(collectionSelector)
                .Multiplex(keySelector, comparer);
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection, TKey>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector)
        {
            return source.Multiplex(collectionSelector, keySelector, Comparer<TKey>.Default);
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection, TKey>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector, Comparison<TKey> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(collectionSelector, keySelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection, TKey>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TCollection, TKey> keySelector, IComparer<TKey> comparer)
        {
            if(collectionSelector == null)
            {
                throw new ArgumentNullException(nameof(collectionSelector));
            }

            return
                source
                .Select(collectionSelector)
                .Multiplex(keySelector, comparer);
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector)
        {
            return source.Multiplex(collectionSelector, Comparer<TCollection>.Default);
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Comparison<TCollection> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(collectionSelector, Comparer<TCollection>.Create(comparison));
        }

        public static IEnumerable<TCollection> Multiplex<TSource, TCollection>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, IComparer<TCollection> comparer)
        {
            if(collectionSelector == null)
            {
                throw new ArgumentNullException(nameof(collectionSelector));
            }

            return source.Select(collectionSelector).Multiplex(comparer);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TElement, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector)
        {
            return source.Multiplex(keySelector, elementSelector, resultSelector, Comparer<TKey>.Default);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TElement, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector, Comparison<TKey> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(keySelector, elementSelector, resultSelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TElement, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector, IComparer<TKey> comparer)
        {
            if(comparer == null)
            {
                comparer = Comparer<TKey>.Default;
            }

            // The merged stream is then cut into runs of equal key. Because the inputs are sorted,
            // each key forms a single run that gathers its items from all sources.
            return
                source
                .Multiplex(keySelector, comparer)
                .SegmentBy(keySelector, elementSelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TResult>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector)
        {
            return new[]{ outerSource, innerSource }.Multiplex(keySelector, resultSelector);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TResult>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, Comparison<TKey> comparison)
        {
            return new[]{ outerSource, innerSource }.Multiplex(keySelector, resultSelector, comparison);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TResult>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, IComparer<TKey> comparer)
        {
            return new[]{ outerSource, innerSource }.Multiplex(keySelector, resultSelector, comparer);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector)
        {
            return source.Multiplex(keySelector, resultSelector, Comparer<TKey>.Default);
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, Comparison<TKey> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(keySelector, resultSelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TResult> Multiplex<TSource, TKey, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, IComparer<TKey> comparer)
        {
            if(keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            if(comparer == null)
            {
                comparer = Comparer<TKey>.Default;
            }

            return
                source
                .Multiplex(keySelector, comparer)
                .SegmentBy(keySelector, a=>a, resultSelector, comparer);
        }

        public static IEnumerable<TSource> Multiplex<TSource, TKey>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector)
        {
            return outerSource.Multiplex(innerSource, keySelector, Comparer<TKey>.Default);
        }

        public static IEnumerable<TSource> Multiplex<TSource, TKey>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, Comparison<TKey> comparison)
        {
            return outerSource.Multiplex(innerSource, keySelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TSource> Multiplex<TSource, TKey>(this IEnumerable<TSource> outerSource, IEnumerable<TSource> innerSource, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            return new[]{ outerSource, innerSource }.Multiplex(keySelector, comparer);
        }

        public static IEnumerable<TSource> Multiplex<TSource, TKey>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector)
        {
            return source.Multiplex(keySelector, Comparer<TKey>.Default);
        }

        public static IEnumerable<TSource> Multiplex<TSource, TKey>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, Comparison<TKey> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(keySelector, Comparer<TKey>.Create(comparison));
        }

        public static IEnumerable<TSource> Multiplex<TSource, TKey>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            if(keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            if(comparer == null)
            {
                comparer = Comparer<TKey>.Default;
            }

            // Both items are keyed on every comparison, so keySelector runs many times per item
            // during the merge.
            return source.Multiplex((x,y)=>comparer.Compare(keySelector(x), keySelector(y)));
        }

        public static IEnumerable<TSource> Multiplex<TSource>(this IEnumerable<IEnumerable<TSource>> source)
        {
            return source.Multiplex((IComparer<TSource>)null);
        }

        public static IEnumerable<TSource> Multiplex<TSource>(this IEnumerable<IEnumerable<TSource>> source, Comparison<TSource> comparison)
        {
            if(comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            return source.Multiplex(Comparer<TSource>.Create(comparison));
        }

        /// <summary>
        /// Merges any number of sequences that are each already sorted by comparer into one sorted
        /// sequence. When heads compare equal, the earlier source is taken first. The output is
        /// only sorted if every input is sorted.
        /// </summary>
        public static IEnumerable<TSource> Multiplex<TSource>(this IEnumerable<IEnumerable<TSource>> source, IComparer<TSource> comparer)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(comparer == null)
            {
                comparer = Comparer<TSource>.Default;
            }

            // This holds the enumerators still in play. An enumerator is removed and disposed as
            // soon as it is exhausted. The finally block disposes whatever remains, including when
            // the caller stops iterating early.
            var multiplexed = new List<IEnumerator<TSource>>();

            try
            {
                // Every source's enumerator is opened before anything is yielded. The sources list
                // itself is walked completely here.
                multiplexed.AddRange(source.Select(enumerable=>enumerable.GetEnumerator()));
                var count = multiplexed.Count;

                if(count <= 0)
                {
                    yield break;
                }

                else
                {
                    // Each enumerator is advanced once so its Current is valid. Empty sources are
                    // dropped at once, and i steps back so the element that slides into slot i is
                    // not skipped.
                    for(var i=0; i<count; i++)
                    {
                        var e = multiplexed[i];

                        if(!e.MoveNext())
                        {
                            multiplexed.RemoveAt(i);
                            e.Dispose();
                            count--;
                            i--;
                        }
                    }
                }

                while(count > 0)
                {
                    // This is a linear scan for the smallest head. The strict less-than keeps the
                    // lowest index among equal heads, which makes ties stable by source order.
                    var index = 0;
                    var enumerator = multiplexed[index];
                    var current = enumerator.Current;
                    var next = current;

                    for(var i=index+1; i<count; i++)
                    {
                        next = multiplexed[i].Current;

                        if(comparer.Compare(next, current) < 0)
                        {
                            index = i;
                            enumerator = multiplexed[i];
                            current = next;
                        }
                    }

                    yield return current;

                    // The winning source advances. If it runs dry it is removed, and index is
                    // stepped back so the sweep below resumes at the same position.
                    if(!enumerator.MoveNext())
                    {
                        multiplexed.RemoveAt(index);
                        enumerator.Dispose();
                        count--;
                        index--;
                    }

                    // Later sources whose head equals the value just yielded are drained one step
                    // each in the same round. Equal values from several inputs therefore come out
                    // together, in source order. Example: [1,3] and [1,2] give 1,1,2,3.
                    for(index++; index<count; index++)
                    {
                        enumerator = multiplexed[index];
                        next = enumerator.Current;

                        if(comparer.Compare(current, next) == 0)
                        {
                            current = next;
                            yield return current;

                            // Removing here shifts later enumerators down one place. The decrement
                            // of index makes the loop's increment land on the one that moved into
                            // this slot.
                            if(!enumerator.MoveNext())
                            {
                                multiplexed.RemoveAt(index);
                                enumerator.Dispose();
                                count--;
                                index--;
                            }
                        }
                    }
                }
            }

            finally
            {
                // This runs on normal completion, on an exception and on early disposal of the
                // iterator. Exhausted enumerators were already disposed and removed, so none is
                // disposed twice by this list.
                multiplexed.ForEach(enumerator=>enumerator.Dispose());
            }
        }

        /// <summary>
        /// Places delimiter between items. a b c gives a, delimiter, b, delimiter, c. No delimiter
        /// is placed at either end.
        /// </summary>
        public static IEnumerable<TSource> Delimit<TSource>(this IEnumerable<TSource> source, TSource delimiter)
        {
            using(var enumerator = source.GetEnumerator())
            if(enumerator.MoveNext())
            {
                yield return enumerator.Current;

                while(enumerator.MoveNext())
                {
                    yield return delimiter;
                    yield return enumerator.Current;
                }
            }
        }

        public static void AddEachInto<T>(this IEnumerable<T> source, ICollection<T> collection)
        {
            collection.AddEach(source);
        }

        /// <summary>
        /// Lazy: the collection only changes as the result is enumerated. Items are yielded where
        /// EnsureContains reports true.
        /// </summary>
        public static IEnumerable<T> EnsureContainedBy<T>(this IEnumerable<T> source, ICollection<T> collection)
        {
            foreach(var item in source)
            {
                if(collection.EnsureContains(item))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Lazy: nothing is removed until enumerated. Only items the collection actually removed
        /// are yielded.
        /// </summary>
        public static IEnumerable<T> RemoveFrom<T>(this IEnumerable<T> source, ICollection<T> collection)
        {
            foreach(var item in source)
            {
                if(collection.Remove(item))
                {
                    yield return item;
                }
            }
        }

        public static void InsertEachOrderedDescendingInto<TSource, Tkey>(this IEnumerable<TSource> source, IList<TSource> list, Func<TSource, Tkey> keySelector)
        {
            list.InsertEachOrderedByDescending(source, keySelector);
        }

        public static void InsertEachOrderedInto<TSource, TKey>(this IEnumerable<TSource> source, IList<TSource> list, Func<TSource, TKey> keySelector)
        {
            list.InsertEachOrderedBy(source, keySelector);
        }

        public static void InsertEachOrderedInto<TSource, TKey>(this IEnumerable<TSource> source, IList<TSource> list, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            list.InsertEachOrderedBy(source, keySelector, comparer);
        }

        /// <summary>
        /// Throws on an empty source, as Average does.
        /// </summary>
        public static double Mean(this IEnumerable<double> source)
        {
            return source.Average();
        }

        public static double Mean<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
        {
            return source.Average(selector);
        }

        public static double Median(this IEnumerable<double> source)
        {
            // Sorting happens before the empty check, so an empty source still throws, but only
            // after being read.
            var list = source.ToList();
            list.Sort();

            if(list.Count == 0)
            {
                throw new InvalidOperationException("Sequence contains no elements");
            }

            var mid = list.Count / 2;
            var median = list[mid];

            // An even count averages the two middle values. For 1 2 3 4, mid is 2 and the median
            // is (3 + 2) / 2 = 2.5.
            if(list.Count % 2 == 0)
            {
                median = (median + list[mid - 1]) / 2.0;
            }

            return median;
        }

        public static double Median<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
        {
            return source.Select(selector).Median();
        }

        /// <summary>
        /// Yields windows of count items, starting a new window every skip items. With count 3 and
        /// skip 1, a b c d gives [a,b,c], [b,c,d], then the trailing partial windows [c,d] and [d].
        /// With skip greater than count, items between windows are dropped: count 2, skip 3 over
        /// 1..6 gives [1,2], [4,5].
        /// </summary>
        public static IEnumerable<T[]> Chunk<T>(this IEnumerable<T> source, int count, int skip)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count), count, "Must be greater than 0.");
            }

            if(skip < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(skip), skip, "Must be greater than 0.");
            }

            // Ceiling of count/skip is the most windows that can overlap at once, so it serves as
            // the initial queue capacity.
            var queue = new Queue<T[]>((int)Math.Ceiling((double)count / skip));
            var head = 0;
            // tail starts at skip so that the first item always opens a window.
            var tail = skip;

            foreach(var item in source)
            {
                // A new window opens every skip items.
                if(++tail >= skip)
                {
                    queue.Enqueue(new T[count]);
                    tail = 0;
                }

                // head is the position the current item takes in the oldest open window. Each
                // younger window began skip items later, so its position is skip less. In the
                // oldest-first walk below, a negative position only arises when skip exceeds count
                // and no window is open. In that case the queue is empty and the item lands in
                // none.
                var index = head;

                foreach(var buffer in queue)
                {
                    buffer[index] = item;
                    index -= skip;
                }

                // The oldest window is full once head reaches count. It is then handed out, and
                // every later window's position shifts down by skip.
                if(++head < count)
                {
                    continue;
                }

                yield return queue.Dequeue();
                head -= skip;
            }

            // Windows still open at the end are yielded cut to the items they actually received.
            // Chunk(2) over 1..5 gives [1,2], [3,4], [5].
            foreach(var buffer in queue)
            {
                yield return buffer.Segment(0, head).ToArray();
                head -= skip;
            }
        }

        public static IEnumerable<T[]> Chunk<T>(this IEnumerable<T> source, int count)
        {
            return source.Chunk(count, count);
        }

        /// <summary>
        /// Task.WhenAll enumerates the selection, so every selector call happens here and all tasks
        /// start before any is awaited.
        /// </summary>
        public static Task WhenAll<T>(this IEnumerable<T> source, Func<T, Task> selector)
        {
            return Task.WhenAll(source.Select(selector));
        }

        public static Task<TResult[]> WhenAll<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> selector)
        {
            return Task.WhenAll(source.Select(selector));
        }
    }
}
