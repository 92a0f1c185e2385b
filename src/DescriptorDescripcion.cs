/*
 * Chain links that carry display text only. Descripcion is shown after the name in the
 * per-parameter usage lines, and DescripcionValor after '=' in the synopsis. Both implement only
 * IDescriptorArgumento, so typed Opcional or Valida calls cannot follow them in a chain.
 */
namespace Dalrazo.LineaDeComandos
{
    public class DescriptorDescripcion : IDescriptorArgumento, IDescriptorTienePadre
    {
        public IDescriptorArgumento Padre { get; private set; }
        public string Descripcion { get; private set; }

        public DescriptorDescripcion(IDescriptorArgumento padre, string descripcion)
            : base()
        {
            this.Padre = padre;
            this.Descripcion = descripcion;
        }
    }
    public class DescriptorDescripcionValor : IDescriptorArgumento, IDescriptorTienePadre
    {
        public IDescriptorArgumento Padre { get; private set; }
        public string DescripcionValor { get; private set; }

        public DescriptorDescripcionValor(IDescriptorArgumento padre, string descripcionValor)
            : base()
        {
            this.Padre = padre;
            this.DescripcionValor = descripcionValor;
        }
    }
}
