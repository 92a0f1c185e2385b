/*
 * Declares empty marker interfaces; IDescriptorDefinicion<T> extends IDescriptorArgumento.
 */
namespace Dalrazo.LineaDeComandos
{
    public interface IDescriptorArgumento
    {
    }
    public interface IDescriptorDefinicion<T> : IDescriptorArgumento
    {
    }
    public interface IDescriptorOpcional
    {
    }
}
