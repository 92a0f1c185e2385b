/*
 * Extension methods that wrap a descriptor in a new outer link. They build chains such as
 * Int().Opcional().Valida(...).Descripcion(...), which ObtenerDefinicion later walks from the
 * outside in.
 */
using System.Text.RegularExpressions;


namespace Dalrazo.LineaDeComandos
{
    public static class UtilidadesArgumentos
    {
        public static IDescriptorArgumento Descripcion(this IDescriptorArgumento p_descriptor, string p_descripcion)
        {
            return new DescriptorDescripcion(p_descriptor, p_descripcion);
        }
        public static IDescriptorArgumento Valor(this IDescriptorArgumento p_descriptor, string p_valor)
        {
            return new DescriptorDescripcionValor(p_descriptor, p_valor);
        }

        public static IDescriptorDefinicion<T> Valida<T>(this IDescriptorDefinicion<T> p_descriptor, DelegadoDescriptorValidacion<T> p_validacion, string p_mensaje)
        {
            return new DescriptorValidacion<T>(p_descriptor, p_validacion, p_mensaje);
        }

        /// <summary>
        /// Regex.IsMatch succeeds on a match anywhere in the value, so the pattern needs ^ and $ to
        /// constrain the whole text.
        /// </summary>
        public static IDescriptorDefinicion<string> Valida(this IDescriptorDefinicion<string> p_descriptor, string p_patron, string p_mensaje)
        {
            return new DescriptorValidacion<string>(p_descriptor, p_valor => Regex.IsMatch(p_valor, p_patron), p_mensaje);
        }
    }
}
