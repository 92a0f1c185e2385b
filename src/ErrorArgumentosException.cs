/*
 * Exception for invalid command-line arguments that also carries the usage text, so a handler can
 * print both the problems and how to call the program.
 */
using System;
using System.Runtime.Serialization;


namespace Dalrazo.LineaDeComandos
{
    [Serializable]
    public class ErrorArgumentosException : Exception
    {
        /// <summary>
        /// Set only by the constructor taking a message and usage text; the other constructors
        /// leave it null.
        /// </summary>
        public string Uso
        {
            get;
            private set;
        }

        // Para garantizar la interoperabilidad de código, es necesario implementar este constructor de la clase.
        public ErrorArgumentosException()
        {
        }
        public ErrorArgumentosException(string message)
        : base(message)
        {
        }
        public ErrorArgumentosException(string message, Exception inner)
        : base(message, inner)
        {
        }
        protected ErrorArgumentosException(SerializationInfo info, StreamingContext context)
        : base(info, context)
        {
        }

        public ErrorArgumentosException(string message, string uso)
            : base(message)
        {
            this.Uso = uso;
        }
    }
}
