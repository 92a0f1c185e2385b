/*
 * Typed checks are for callers; object-based checks are stored by Validador.
 */
namespace Dalrazo.LineaDeComandos
{
    public delegate bool DelegadoDescriptorValidacion<T>(T p_valor);
    public delegate bool DelegadoValidador(object p_valor);
}
