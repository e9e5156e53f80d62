/*
 * Builds and chains IProgress<T> reporters. Select wraps a target in Unsynchronized, which applies
 * the mapping and forwards the result on the reporting thread. The Portional overloads stack such
 * mappings to rescale a sub-task's reports into its slice of an outer range.
 */
using System;

namespace CalvoMex.Extensions
{
    public static class Progress
    {
        private class Unsynchronized<T> : IProgress<T>
        {
            public Action<T> Report;

            public Unsynchronized(Action<T> report)
            {
                Report = report;
            }

            void IProgress<T>.Report(T value) => Report(value);
        }

        public static Progress<T> Create<T>(Action<T> action) => new Progress<T>(action);

        public static void Report<T>(this IProgress<T> progress, T value) => progress.Report(value);

        public static IProgress<TSource> Select<TSource, TResult>(this IProgress<TResult> progress, Func<TSource, TResult> selector) =>
            new Unsynchronized<TSource>(report => progress.Report(selector(report)));

        public static IProgress<T> Select<T>(this IProgress<T> progress, Func<T, T> selector) => progress.Select<T, T>(selector);

        public static IProgress<double> Portional(this IProgress<double> progress, double portion) =>
            progress.Select<double>(report => portion * report);

        /// <summary>
        /// The Select runs first and the scaling second, so the outer reporter gets portion *
        /// (index + report). Example: count 4, index 2 and report 0.5 give 0.25 * 2.5 = 0.625.
        /// </summary>
        public static IProgress<double> Portional(this IProgress<double> progress, double portion, int index) =>
            progress.Portional(portion).Select<double>(report => index + report);

        public static IProgress<double> Portional(this IProgress<double> progress, int count, int index) =>
            progress.Portional(Math.Pow(count, -1), index);
    }
}
