using System;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.EventArgs
{
    /// <summary>
    /// Liefert Daten zum ExceptionEvent.
    /// </summary>
    public class ExceptionEventArgs : System.EventArgs
    {
        /// <summary>
        /// Ruft die aktuell aufgetretene Exception ab.
        /// </summary>
        public Exception Exception { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Initialisiert ein neues Objekt der <see cref=" ExceptionEventArgs "/> Klasse.
        /// </summary>
        /// <param name="exception">Aktuell aufgetretene Exception</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExceptionEventArgs(Exception exception)
        {
            // The setter is private, so the exception seen by handlers cannot be swapped after
            // construction; null is stored as given.
            Exception = exception;
        }
    }
}
