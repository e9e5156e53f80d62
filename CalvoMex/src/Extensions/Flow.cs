/*
 * Runs an action and, if it throws, runs a compensating action before the failure escapes.
 */
using System;
using System.Diagnostics;

namespace CalvoMex.Extensions
{
    public static class Flow
    {
        [DebuggerStepThrough]
        public static void Transact ( Action commit, Action revert )
        {
            try
            {

                commit ();
            }
            catch ( Exception ex )
            {
                try
                {

                    revert ();
                }
                catch ( Exception ex2 )
                {
                    // Keeps both the commit failure and the revert failure.
                    throw new AggregateException ( ex, ex2 );
                }

                // Rethrows the commit failure with its original stack trace.
                throw;
            }
        }
    }
}
