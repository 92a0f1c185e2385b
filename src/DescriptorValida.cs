/*
 * Validador pairs a check with its error message, as stored in a parsed definition.
 * DescriptorValidacion is the chain link for a caller-supplied check: it keeps the typed function
 * and message and exposes an object-based Validar.
 */
using System;


namespace Dalrazo.LineaDeComandos
{
    public class Validador
    {
        public DelegadoValidador Validar { get; private set; }
        public string MensajeError { get; private set; }

        public Validador(DelegadoValidador p_validar, string p_mensajeError)
        {
            this.Validar = p_validar;
            this.MensajeError = p_mensajeError;
        }
    }

    public class DescriptorValidacion<T> : IDescriptorDefinicion<T>, IDescriptorValidador
    {
        public IDescriptorArgumento Padre { get; private set; }
        public string MensajeError { get; private set; }

        private readonly DelegadoDescriptorValidacion<T> func;

        public DescriptorValidacion(IDescriptorArgumento p_padre, DelegadoDescriptorValidacion<T> p_func, string p_mensaje)
        {
            this.Padre = p_padre;
            this.func = p_func;
            this.MensajeError = p_mensaje;
        }

        /// <summary>
        /// Converts the raw string to T, or to its underlying type when T is nullable, with
        /// Convert.ChangeType, then calls the check. It runs after the type check, so the text
        /// already parses.
        /// </summary>
        public bool Validar(object p_valor)
        {
            var v_valor = (T)Convert.ChangeType(p_valor, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            return func(v_valor);
        }
    }
}
