/*
 * Padre links descriptors into chains; validators always have one, so the walk continues past
 * them.
 */
namespace Dalrazo.LineaDeComandos
{
    public interface IDescriptorTienePadre
    {
        IDescriptorArgumento Padre { get; }
    }
    public interface IDescriptorValidador : IDescriptorTienePadre
    {
        bool Validar(object p_valor);
        string MensajeError { get; }
    }
}
