/*
 * Parses command-line arguments against a definitions object whose properties hold descriptor
 * chains, and returns the converted values by parameter name. Crear reads each property by
 * reflection and turns its chain into a Definicion through ObtenerDefinicion. It then splits each
 * argument into a name and a value, and validates and converts that value. It gathers every error
 * and builds the usage text, then either throws ErrorArgumentosException or returns an Argumentos.
 * The Tratar overloads wrap Crear to report failures and exit with code 1, and static methods such
 * as Int and String start the chains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace Dalrazo.LineaDeComandos
{
    /// <summary>
    /// Holds the values that parsed successfully, looked up without regard to case, together with
    /// the usage text.
    /// </summary>
    public class Argumentos
    {
        /// <summary>
        /// Only parameters whose value validated and converted to a non-null object appear here,
        /// and keys compare ignoring case.
        /// </summary>
        private Dictionary<string, object> valores;

        /// <summary>
        /// Any ErrorArgumentosException or other exception from Crear reaches the caller, unlike
        /// the overloads that take a callback.
        /// </summary>
        public static Argumentos Tratar<T>(string[] p_args, T p_definiciones, string p_nombrePrograma, string p_descripcion = null)
        {
            return Argumentos.Crear(p_descripcion, p_nombrePrograma, p_args, p_definiciones);
        }

        /// <summary>
        /// Reports failures and ends the process instead of returning. An argument error goes to
        /// the trace and to the callback, and any other exception goes to the trace and the
        /// console. Both cases exit with code 1.
        /// </summary>
        public static Argumentos Tratar<T>(string[] p_args, T p_definiciones, Action<ErrorArgumentosException> p_mostrarErrorArgumentos, string p_nombrePrograma, string p_descripcion = null)
        {
            try
            {
                return Argumentos.Crear(p_descripcion, p_nombrePrograma, p_args, p_definiciones);
            }
            catch (ErrorArgumentosException e)
            {
                Trace.WriteLine(e.Message);
                p_mostrarErrorArgumentos(e);
                Environment.Exit(1);
                return null;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                Console.WriteLine(e.Message);
                Environment.Exit(1);
                return null;
            }
        }

        /// <summary>
        /// Takes the usage header from the entry assembly's description and product attributes. An
        /// error while reading them, such as more than one attribute of a kind, is printed and
        /// exits with code 1.
        /// </summary>
        public static Argumentos Tratar<T>(string[] p_args, T p_definiciones, Action<ErrorArgumentosException> p_mostrarErrorArgumentos)
        {
            try
            {
                string v_descripcion = Utilidades.ObtenerValorAtributo<System.Reflection.AssemblyDescriptionAttribute>(p_atributo => p_atributo.Description);
                string v_programa = Utilidades.ObtenerValorAtributo<System.Reflection.AssemblyProductAttribute>(p_atributo => p_atributo.Product);
                return Argumentos.Tratar<T>(p_args, p_definiciones, p_mostrarErrorArgumentos, v_programa, v_descripcion);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                Console.WriteLine(e.Message);
                Environment.Exit(1);
                return null;
            }
        }

        /// <summary>
        /// Default reporting prints the error message, a blank line, then the usage text wrapped to
        /// the console width.
        /// </summary>
        public static Argumentos Tratar<T>(string[] p_args, T p_definiciones)
        {
            return Tratar<T>(p_args, p_definiciones, p_excepcion =>
            {
                Console.WriteLine(p_excepcion.Message);
                Console.WriteLine();
                Utilidades.EscribeUso(p_excepcion);
            });
        }

        /// <summary>
        /// Usage text built by Crear; the same text travels on the exception when parsing fails.
        /// </summary>
        public string Uso { get; private set; }

        internal Argumentos(Dictionary<string, object> p_valores, string p_uso)
        {
            this.valores = p_valores;
            this.Uso = p_uso;
        }

        /// <summary>
        /// Returns null both for unknown names and for parameters not passed, so an omitted
        /// optional parameter reads as null. A stored object has the type its converter returns,
        /// such as int for Int().
        /// </summary>
        public object this[string p_parametro]
        {
            get
            {
                object v_valor;
                if (valores.TryGetValue(p_parametro, out v_valor))
                    return v_valor;
                else
                    return null;
            }
        }

        /// <summary>
        /// With no description or program name, the usage header starts directly with the synopsis.
        /// </summary>
        public static Argumentos Crear<T>(string[] p_args, T p_definiciones)
        {
            return Argumentos.Crear<T>(null, null, p_args, p_definiciones);
        }

        public static Argumentos Crear<T>(string p_descripcion, string p_programa, string[] p_args, T p_definiciones)
        {
            // Every property must hold an IDescriptorArgumento or the cast fails. There must be at
            // least one property, because the later Max and Aggregate calls throw on an empty set.
            var v_definiciones = p_definiciones.GetType().GetProperties()
                .Select(p => new { Parametro = p.Name, DescriptorDefinicion = (IDescriptorArgumento)p.GetValue(p_definiciones, null) })
                .ToDictionary(p => p.Parametro, p => Argumentos.ObtenerDefinicion(p.Parametro, p.DescriptorDefinicion), StringComparer.InvariantCultureIgnoreCase);
            // Each argument becomes one or more name/value pairs. '-edad=30' gives name 'edad'
            // with value '30'. '-v' gives name 'v' with an empty value. '-=x' gives an empty name,
            // which the Where below drops.
            var v_pasados = p_args.SelectMany(p_arg =>
            {
                if (p_arg.StartsWith("-", StringComparison.Ordinal))
                {
                    string v_lado1;
                    string v_lado2;
                    int eq = p_arg.IndexOf('=');
                    if (eq > 0)
                    {
                        v_lado1 = p_arg.Substring(1, eq - 1);
                        v_lado2 = p_arg.Substring(eq + 1);
                    }
                    else
                    {
                        v_lado1 = p_arg.Substring(1);
                        v_lado2 = "";
                    }
                    return new[] { new { Parametro = v_lado1, Valor = v_lado2 } };
                }
                else
                {
                    // When usuario, password and bd are all defined, an argument without a leading
                    // dash is read as usuario/password@bd. 'ana/clave@base' fills all three,
                    // 'ana@base' leaves password null, and 'ana' leaves the other two null.
                    if (v_definiciones.ContainsKey("usuario") && v_definiciones.ContainsKey("password") && v_definiciones.ContainsKey("bd"))
                    {
                        string valor = p_arg;
                        string usuario;
                        string pwd = null;
                        string bd = null;
                        int sep = valor.IndexOf('/');
                        if (sep > 0)
                        {
                            usuario = valor.Substring(0, sep);
                            valor = valor.Substring(sep + 1);
                            sep = valor.IndexOf('@');
                            if (sep > 0)
                            {
                                pwd = valor.Substring(0, sep);
                                bd = valor.Substring(sep + 1);
                            }
                            else
                            {
                                pwd = valor;
                            }
                        }
                        else
                        {
                            sep = valor.IndexOf('@');
                            if (sep > 0)
                            {
                                usuario = valor.Substring(0, sep);
                                bd = valor.Substring(sep + 1);
                            }
                            else
                            {
                                usuario = valor;
                            }
                        }
                        return new[]
                        {
                            new { Parametro = "usuario" , Valor = usuario },
                            new { Parametro = "password", Valor = pwd     },
                            new { Parametro = "bd"      , Valor = bd      },
                        };
                    }
                    else
                    {
                        // Otherwise a bare argument becomes a parameter name with a null value, so
                        // it is reported as invalid unless it matches a defined name.
                        return new[] { new { Parametro = p_arg, Valor = (string)null } };
                    }
                }
            })
            .Where(p => !string.IsNullOrEmpty(p.Parametro))
            .Select(p =>
            {
                // Unknown names keep Definicion null and Valido false, and that null marks them
                // for the invalid-parameter message below.
                bool v_valido = false;
                object v_valor = null;
                string v_noValido = null;
                Definicion v_definicion;
                if (v_definiciones.TryGetValue(p.Parametro, out v_definicion))
                {
                    v_valido = v_definicion.Validar(p.Valor, out v_noValido);
                    // Validator messages are normalised to follow the quoted name: 'No es un valor
                    // numérico válido' becomes 'no es un valor numérico válido.' A message already
                    // ending in a period, such as the date one, stays unchanged.
                    if (!string.IsNullOrEmpty(v_noValido) && !v_noValido.EndsWith("."))
                    {
                        if (v_noValido.Length > 1)
                        {
                            v_noValido = v_noValido.Substring(0, 1).ToLower() + v_noValido.Substring(1);
                        }
                        v_noValido += ".";
                    }
                    // Conversion runs only after every validator passed, so the Parse calls in the
                    // converters see text their TryParse checks accepted.
                    if (v_valido)
                    {
                        v_valor = v_definicion.Convertir(p.Valor);
                    }
                }
                return new { Parametro = p.Parametro, Definicion = v_definicion, Valido = v_valido, Valor = v_valor, Error = v_noValido };
            }).ToArray();
            // Pairs with a null value, unknown and failed ones included, are left out. A name
            // given twice with valid values makes ToDictionary throw ArgumentException.
            var valores = v_pasados
                .Where(p => p.Valor != null)
                .ToDictionary(s => s.Parametro, s => s.Valor, StringComparer.InvariantCultureIgnoreCase);

            // Errors accumulate in three groups, separated by newlines: unknown names, then rule
            // failures, then missing required parameters. The user sees all problems in one
            // message.
            string v_error = "";
            var v_noValidos = v_pasados.Where(p => p.Definicion == null).ToArray();
            if (v_noValidos.Length > 1)
                v_error = string.Format("{0} no son parámetros válidos.", v_noValidos.Select(p => string.Format("'{0}'", p.Parametro)).Aggregate((a, b) => a + ", " + b));
            else if (v_noValidos.Length == 1)
                v_error = string.Format("'{0}' no es un parámetro válido.", v_noValidos.First().Parametro);
            // Rule failures are listed one per line, as the defined name followed by its
            // normalised message.
            var v_noValidosPorReglas = v_pasados.Where(p => p.Definicion != null && !p.Valido).ToArray();
            if (v_noValidosPorReglas.Length > 0)
            {
                if (!string.IsNullOrEmpty(v_error))
                {
                    v_error += "\n";
                }
                v_error += string.Format("{0} ",
                    v_noValidosPorReglas.Select(p_noValido => string.Format("'{0}' {1}", p_noValido.Definicion.Parametro, p_noValido.Error)).Aggregate((a, b) => a + "\n" + b));
            }
            // A required parameter counts as missing when it has no converted value. One passed
            // with an invalid value is therefore reported both as invalid and as required.
            var v_obligatoriosNoPasados = v_definiciones.Where(d => !d.Value.Opcional).Where(d => !valores.ContainsKey(d.Key)).ToArray();
            if (v_obligatoriosNoPasados.Length > 1)
            {
                if (!string.IsNullOrEmpty(v_error))
                {
                    v_error += "\n";
                }
                v_error += string.Format("{0} son obligatorios.", v_obligatoriosNoPasados.Select(p => string.Format("'{0}'", p.Key)).Aggregate((a, b) => a + ", " + b));
            }
            else if (v_obligatoriosNoPasados.Length == 1)
            {
                if (!string.IsNullOrEmpty(v_error))
                {
                    v_error += "\n";
                }
                v_error += string.Format("'{0}' es obligatorio.", v_obligatoriosNoPasados.First().Key);
            }

            // The usage text is the optional description, a blank line, the program name, then the
            // synopsis, for example '[-edad=N] -nombre'. Optional parameters are bracketed, and
            // the value description follows '='.
            string v_cabeceraUso = "";
            if (!string.IsNullOrEmpty(p_descripcion))
            {
                v_cabeceraUso = p_descripcion;
            }
            if (!string.IsNullOrEmpty(p_programa))
            {
                if (!string.IsNullOrEmpty(v_cabeceraUso))
                {
                    v_cabeceraUso += "\n\n";
                }
                v_cabeceraUso += string.Format("{0} ", p_programa);
            }
            v_cabeceraUso +=
                v_definiciones.Select(d => string.Format(d.Value.Opcional ? "[-{0}{1}]" : "-{0}{1}", d.Key, (!string.IsNullOrEmpty(d.Value.Valor) ? "=" : "") + d.Value.Valor)).Aggregate((a, b) => a + " " + b);

            // Aligns descriptions in one column. With names 'edad' and 'bd' the width is 5, so
            // 'edad' gets 1 space and 'bd' gets 3, and both descriptions start after the two-space
            // indent at the same column.
            int v_espaciosTabulador = v_definiciones.Max(d => d.Key.Length) + 1;
            v_cabeceraUso += string.Format("\n\n{0}", v_definiciones.Select(d => d.Value.ObtenerDescripcionUso(v_espaciosTabulador - d.Key.Length)).Aggregate((a, b) => a + "\n" + b));

            // The usage text is built even on failure, so the exception can carry it for display.
            if (!string.IsNullOrEmpty(v_error))
            {
                throw new ErrorArgumentosException(v_error, v_cabeceraUso);
            }

            return new Argumentos(valores, v_cabeceraUso);
        }

        /// <summary>
        /// Walks the chain from the outermost link inward through Padre, collecting optionality,
        /// texts, validators and the converter. When a kind appears twice, the inner link is read
        /// last and its value wins.
        /// </summary>
        private static Definicion ObtenerDefinicion(string p_parametro, IDescriptorArgumento p_descriptor)
        {
            bool v_opcional = false;
            string v_descripcion = "";
            string v_valorDescripcion = "";
            var v_validadores = new List<Validador>();
            DelegadoConversor v_conversor = null;

            var v_descriptor = p_descriptor;
            while (v_descriptor != null)
            {
                // Type descriptors end the chain, since they are not IDescriptorTienePadre. Each
                // adds a parse check and the matching converter.
                if (v_descriptor is DescriptorInt)
                {
                    v_validadores.Add(
                        new Validador(p_valor => { int v_valor; return int.TryParse((string)p_valor, out v_valor); },
                        "No es un valor numérico válido"));
                    v_conversor = p_valor => int.Parse(p_valor);
                }
                else if (v_descriptor is DescriptorLong)
                {
                    v_validadores.Add(
                        new Validador(p_valor => { long v_valor; return long.TryParse((string)p_valor, out v_valor); },
                        "No es un valor numérico válido"));
                    v_conversor = p_valor => long.Parse(p_valor);
                }
                else if (v_descriptor is DescriptorDecimal)
                {
                    v_validadores.Add(
                        new Validador(p_valor => { decimal v_valor; return decimal.TryParse((string)p_valor, out v_valor); },
                        "No es un valor numérico válido"));
                    v_conversor = p_valor => decimal.Parse(p_valor);
                }
                else if (v_descriptor is DescriptorDouble)
                {
                    v_validadores.Add(
                        new Validador(p_valor => { double v_valor; return double.TryParse((string)p_valor, out v_valor); },
                        "No es un valor numérico válido"));
                    v_conversor = p_valor => double.Parse(p_valor);
                }
                else if (v_descriptor is DescriptorFormatoString)
                {
                    // Strings get no type check, and the value passes through as given.
                    v_conversor = p_valor => p_valor;
                }
                else if (v_descriptor is DescriptorDate)
                {
                    v_validadores.Add(
                        new Validador(p_valor => { DateTime v_valor; return DateTime.TryParse((string)p_valor, out v_valor); },
                        "No es una fecha válida."));
                    v_conversor = p_valor => DateTime.Parse(p_valor);
                }
                else if (v_descriptor is IDescriptorOpcional)
                {
                    v_opcional = true;
                }
                else if (v_descriptor is DescriptorDescripcion)
                {
                    v_descripcion = ((DescriptorDescripcion)v_descriptor).Descripcion;
                }
                else if (v_descriptor is DescriptorDescripcionValor)
                {
                    v_valorDescripcion = ((DescriptorDescripcionValor)v_descriptor).DescripcionValor;
                }
                else if (v_descriptor is IDescriptorValidador)
                {
                    v_validadores.Add(
                        new Validador(((IDescriptorValidador)v_descriptor).Validar, ((IDescriptorValidador)v_descriptor).MensajeError));
                }
                else
                {
                    // A descriptor kind not handled above cannot become a definition.
                    throw new NotSupportedException();
                }

                if (v_descriptor is IDescriptorTienePadre)
                {
                    v_descriptor = ((IDescriptorTienePadre)v_descriptor).Padre;
                }
                else
                {
                    v_descriptor = null;
                }

            }
            // Validators were collected outermost first, and reversing puts the type check first.
            // For Int().Valida(v => v > 0, ...), 'abc' fails the numeric check before the custom
            // rule tries to convert it.
            v_validadores.Reverse();
            return new Definicion(p_parametro, p_descriptor, v_opcional, v_descripcion, v_valorDescripcion, v_validadores.ToArray(), v_conversor);
        }

        /// <summary>
        /// Factory methods that start a chain; Int32 and Int64 return the same descriptors as Int
        /// and Long.
        /// </summary>
        public static DescriptorFormatoString String()
        {
            return new DescriptorFormatoString();
        }

        public static DescriptorInt Int()
        {
            return new DescriptorInt();
        }

        public static DescriptorLong Long()
        {
            return new DescriptorLong();
        }

        public static DescriptorDecimal Decimal()
        {
            return new DescriptorDecimal();
        }

        public static DescriptorDouble Double()
        {
            return new DescriptorDouble();
        }

        public static DescriptorInt Int32()
        {
            return new DescriptorInt();
        }

        public static DescriptorLong Int64()
        {
            return new DescriptorLong();
        }

        public static DescriptorDate Date()
        {
            return new DescriptorDate();
        }

        /// <summary>
        /// Flattened form of one descriptor chain; Valor holds the value description shown after
        /// '=' in the synopsis.
        /// </summary>
        private class Definicion
        {
            public string Parametro { get; private set; }
            public IDescriptorArgumento Descriptor { get; private set; }
            public bool Opcional { get; private set; }
            public string Descripcion { get; private set; }
            public string Valor { get; private set; }
            public Validador[] Validadores { get; private set; }
            public DelegadoConversor Conversor { get; private set; }

            /// <summary>
            /// Stops at the first failing validator and returns its message; on success the message
            /// is null.
            /// </summary>
            public bool Validar(string p_valor, out string p_mensaje)
            {
                foreach (Validador v_validador in this.Validadores)
                {
                    if (!v_validador.Validar(p_valor))
                    {
                        p_mensaje = v_validador.MensajeError;
                        return false;
                    }
                }
                p_mensaje = null;
                return true;
            }

            /// <summary>
            /// Uses the converter set by the chain's type descriptor.
            /// </summary>
            public object Convertir(string p_valor)
            {
                return Conversor(p_valor);
            }

            public Definicion(string p_parametro, IDescriptorArgumento p_descriptor, bool p_opcional, string p_descripcion, string p_descripcionValor, Validador[] p_validadores, DelegadoConversor p_conversor)
            {
                this.Parametro = p_parametro;
                this.Descriptor = p_descriptor;
                this.Opcional = p_opcional;
                this.Descripcion = p_descripcion;
                this.Valor = p_descripcionValor;
                this.Validadores = p_validadores;
                this.Conversor = p_conversor;
            }

            /// <summary>
            /// Builds '  name', then the padding, then the description; the caller passes the
            /// padding so the columns line up.
            /// </summary>
            public string ObtenerDescripcionUso(int p_espaciosTabulador)
            {
                string v_espaciosTabulador = new string(' ', p_espaciosTabulador);
                return string.Format("  {0}{2}{1}", Parametro, Descripcion, v_espaciosTabulador);
            }

        }

        /// <summary>
        /// Converts a validated string to the parameter's typed value, boxed as object.
        /// </summary>
        private delegate object DelegadoConversor(string p_valor);
    }
}
