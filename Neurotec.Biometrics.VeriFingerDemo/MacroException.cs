/*
 * Exception that carries an integer index next to its message, set once when it is built and
 * readable through Index.
 */
using System;

namespace Neurotec.Biometrics.VeriFingerDemo
{
    public class MacroException : Exception
    {
        private int index;

        public MacroException(string message, int index) :
            this(message, index, null)
        {
        }

        public MacroException(string message, int index, Exception innerException) :
            base(message, innerException)
        {
            this.index = index;
        }

        /// <summary>
        /// MacroVariable.Execute passes -1 here when a value-type variable is read before it has a
        /// value.
        /// </summary>
        public int Index
        {
            get { return index; }
        }
    }
}
