using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex
{
    /// <summary>
    /// Delegate composition helpers: identity, invocation, partial application (from the front or the
    /// back), continuations and function composition.
    /// </summary>
    public static class Func
    {
        public static T Id<T>(T value) => value;

        public static void Nothing() { }

        public static void Invoke(Action action) => action();

        public static TResult Invoke<TResult>(Func<TResult> func) => func();

        public static Func<T> Return<T>(T value) => () => value;

        /// <summary>
        /// Runs the action and gives no value, so an Action can stand where a Func is wanted.
        /// </summary>
        public static Func<object> Return(this Action action) => () => { action(); return null; };

        /// <summary>
        /// Binds arg to a step that takes a continuation; the step is run with the continuation it
        /// is given later.
        /// </summary>
        public static Action<Action> Continuation<T>(Action<T, Action> step, T arg) => continuation => step(arg, continuation);

        /// <summary>
        /// Wraps the step around the continuation: the step runs first and calls the continuation.
        /// </summary>
        public static Action Apply(Action continuation, Action<Action> step) => () => step(continuation);

        public static Action Apply<T>(this Action<T> action, T arg) => () => action(arg);

        public static Action<T2> Apply<T1, T2>(this Action<T1, T2> action, T1 arg1) => arg2 => action(arg1, arg2);

        public static Action<T2, T3> Apply<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1) => (arg2, arg3) => action(arg1, arg2, arg3);

        public static Func<TResult> Apply<T, TResult>(this Func<T, TResult> func, T arg) => () => func(arg);

        public static Func<T2, TResult> Apply<T1, T2, TResult>(this Func<T1, T2, TResult> func, T1 arg1) => arg2 => func(arg1, arg2);

        public static Func<T2, T3, TResult> Apply<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> func, T1 arg1) => (arg2, arg3) => func(arg1, arg2, arg3);

        public static Action<T1> ApplyBack<T1, T2>(Action<T1, T2> action, T2 arg2) => arg1 => action(arg1, arg2);

        public static Action<T1, T2> ApplyBack<T1, T2, T3>(Action<T1, T2, T3> action, T3 arg3) => (arg1, arg2) => action(arg1, arg2, arg3);

        public static Func<T1, TResult> ApplyBack<T1, T2, TResult>(Func<T1, T2, TResult> func, T2 arg2) => arg1 => func(arg1, arg2);

        public static Func<T1, T2, TResult> ApplyBack<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T3 arg3) => (arg1, arg2) => func(arg1, arg2, arg3);

        /// <summary>
        /// first feeds its result into func: x => func(first(x)).
        /// </summary>
        public static Func<T, TResult> Compose<T, TA, TResult>(this Func<T, TA> first, Func<TA, TResult> func) => arg => func(first(arg));

        /// <summary>
        /// Each of funcs is run on the result of first.
        /// </summary>
        public static IEnumerable<Func<TResult>> Before<TA, TResult>(this Func<TA> first, IEnumerable<Func<TA, TResult>> funcs) => funcs.Select(func => (Func<TResult>)(() => func(first())));

        public static IEnumerable<Func<T, TResult>> Before<T, TA, TResult>(this Func<T, TA> first, IEnumerable<Func<TA, TResult>> funcs) => funcs.Select(first.Compose);

        /// <summary>
        /// func is run on the result of each of funcs.
        /// </summary>
        public static IEnumerable<Func<TResult>> After<TA, TResult>(this Func<TA, TResult> func, IEnumerable<Func<TA>> funcs) => funcs.Select(first => (Func<TResult>)(() => func(first())));

        public static IEnumerable<Func<T, TResult>> After<T, TA, TResult>(this Func<TA, TResult> func, IEnumerable<Func<T, TA>> funcs) => funcs.Select(first => first.Compose(func));

        /// <summary>
        /// One delegate over a tuple that converts each item with the converter in its position.
        /// </summary>
        public static Func<ValueTuple<T1, T2>, ValueTuple<U1, U2>> Split<T1, U1, T2, U2>(Func<T1, U1> converter1, Func<T2, U2> converter2)
            => tuple => (converter1(tuple.Item1), converter2(tuple.Item2));

        public static Func<ValueTuple<T1, T2, T3>, ValueTuple<U1, U2, U3>> Split<T1, U1, T2, U2, T3, U3>(Func<T1, U1> converter1, Func<T2, U2> converter2, Func<T3, U3> converter3)
            => tuple => (converter1(tuple.Item1), converter2(tuple.Item2), converter3(tuple.Item3));

        public static Func<ValueTuple<T1, T2, T3, T4>, ValueTuple<U1, U2, U3, U4>> Split<T1, U1, T2, U2, T3, U3, T4, U4>(Func<T1, U1> converter1, Func<T2, U2> converter2, Func<T3, U3> converter3, Func<T4, U4> converter4)
            => tuple => (converter1(tuple.Item1), converter2(tuple.Item2), converter3(tuple.Item3), converter4(tuple.Item4));

        public static Func<ValueTuple<T1, T2, T3, T4, T5>, ValueTuple<U1, U2, U3, U4, U5>> Split<T1, U1, T2, U2, T3, U3, T4, U4, T5, U5>(Func<T1, U1> converter1, Func<T2, U2> converter2, Func<T3, U3> converter3, Func<T4, U4> converter4, Func<T5, U5> converter5)
            => tuple => (converter1(tuple.Item1), converter2(tuple.Item2), converter3(tuple.Item3), converter4(tuple.Item4), converter5(tuple.Item5));
    }
}
