/*
 * Type descriptors that start each argument chain, plus the optional wrappers their Opcional
 * methods return. The string wrapper keeps the type string, while the numeric and date wrappers
 * expose the nullable type. So a Valida call chained after Opcional receives, for example, int?,
 * and DescriptorValidacion converts to the underlying int. Each wrapper keeps the type descriptor
 * as Padre, so the chain walk still reaches its parse check and converter.
 */
namespace Dalrazo.LineaDeComandos
{
    public class DescriptorFormatoString : IDescriptorDefinicion<string>
    {
        public DescriptorOpcional<string> Opcional()
        {
            return new DescriptorOpcional<string>(this);
        }
    }
    public class DescriptorInt : IDescriptorDefinicion<int>
    {
        public DescriptorOpcionalNulable<int> Opcional()
        {
            return new DescriptorOpcionalNulable<int>(this);
        }
    }
    public class DescriptorLong : IDescriptorDefinicion<long>
    {
        public DescriptorOpcionalNulable<long> Opcional()
        {
            return new DescriptorOpcionalNulable<long>(this);
        }
    }
    public class DescriptorDecimal : IDescriptorDefinicion<decimal>
    {
        public DescriptorOpcionalNulable<decimal> Opcional()
        {
            return new DescriptorOpcionalNulable<decimal>(this);
        }
    }
    public class DescriptorDouble : IDescriptorDefinicion<double>
    {
        public DescriptorOpcionalNulable<double> Opcional()
        {
            return new DescriptorOpcionalNulable<double>(this);
        }
    }
    public class DescriptorDate : IDescriptorDefinicion<System.DateTime>
    {
        public DescriptorOpcionalNulable<System.DateTime> Opcional()
        {
            return new DescriptorOpcionalNulable<System.DateTime>(this);
        }
    }
    /// <summary>
    /// Marks a reference-typed parameter optional and adds no check of its own.
    /// </summary>
    public class DescriptorOpcional<T> : IDescriptorDefinicion<T>, IDescriptorOpcional, IDescriptorTienePadre
        where T : class
    {
        public IDescriptorArgumento Padre { get; private set; }

        public DescriptorOpcional(IDescriptorDefinicion<T> padre)
            : base()
        {
            this.Padre = padre;
        }
    }

    /// <summary>
    /// Value-type counterpart: the interface is declared over T?, while Padre still points at the
    /// non-nullable type descriptor.
    /// </summary>
    public class DescriptorOpcionalNulable<T> : IDescriptorDefinicion<T?>, IDescriptorOpcional, IDescriptorTienePadre
        where T : struct
    {
        public IDescriptorArgumento Padre { get; private set; }

        public DescriptorOpcionalNulable(IDescriptorDefinicion<T> padre)
            : base()
        {
            this.Padre = padre;
        }
    }
}
