/*
 * xUnit tests that drive Argumentos through Crear and Tratar, passing an anonymous object whose
 * property names become parameter names and whose values are descriptors built by chained calls.
 * They check typed parsing, required and optional parameters, unknown names, several errors
 * reported together, custom rules, usage text and a user/password@database form. Failures are
 * observed through ErrorArgumentosException, whose Message or Uso is compared word for word.
 */
using System;
using System.Reflection;
using Xunit;


namespace Dalrazo.LineaDeComandos
{
    public class ArgumentosTests
    {
        /// <summary>
        /// Requires Crear to throw ErrorArgumentosException and returns its message, so each test
        /// can compare the exact wording.
        /// </summary>
        private static string Error<T>(string[] p_args, T p_definiciones)
        {
            return Assert.Throws<ErrorArgumentosException>(() => Argumentos.Crear(p_args, p_definiciones)).Message;
        }

        [Fact]
        public void ValoresTipados()
        {
            // "-S" fills property s and "VACIO" reads back "vacio", so names are expected to match
            // regardless of case; "-vacio" with no '=' is expected to give an empty string.
            var v_argumentos = Argumentos.Crear(
                new[] { "-S=texto", "-vacio", "-i=7", "-i32=-3", "-l=5000000000", "-lg=6000000000", "-m=2.5", "-d=0.25", "-f=2024-01-31" },
                new
                {
                    s = Argumentos.String(),
                    vacio = Argumentos.String(),
                    i = Argumentos.Int(),
                    i32 = Argumentos.Int32(),
                    l = Argumentos.Int64(),
                    lg = Argumentos.Long(),
                    m = Argumentos.Decimal(),
                    d = Argumentos.Double(),
                    f = Argumentos.Date(),
                    nada = Argumentos.Int().Opcional(),
                });
            Assert.Equal("texto", v_argumentos["s"]);
            Assert.Equal("", v_argumentos["VACIO"]);
            Assert.Equal(7, v_argumentos["i"]);
            Assert.Equal(-3, v_argumentos["i32"]);
            // 5000000000 is above the Int32 range, so l and lg are declared Int64 and Long.
            Assert.Equal(5000000000L, v_argumentos["l"]);
            Assert.Equal(6000000000L, v_argumentos["lg"]);
            Assert.Equal(2.5m, v_argumentos["m"]);
            Assert.Equal(0.25, v_argumentos["d"]);
            Assert.Equal(new DateTime(2024, 1, 31), v_argumentos["f"]);
            // An optional parameter that is not given reads back as null.
            Assert.Null(v_argumentos["nada"]);
        }

        [Fact]
        public void ObligatoriosYOpcionales()
        {
            // A single missing name gives the singular message; the optional o is not reported.
            Assert.Equal("'n' es obligatorio.", Error(new string[0], new { n = Argumentos.Int(), o = Argumentos.String().Opcional() }));
            // Two missing names are listed in declaration order, separated by commas, with the
            // plural wording.
            Assert.Equal("'a', 'b' son obligatorios.", Error(new string[0], new { a = Argumentos.String(), b = Argumentos.Date() }));
        }

        [Fact]
        public void ParametrosDesconocidos()
        {
            Assert.Equal("'x' no es un parámetro válido.", Error(new[] { "-x=1" }, new { n = Argumentos.Int().Opcional() }));
            // The bare token "y", with no leading dash, is also reported as an unknown parameter
            // name.
            Assert.Equal("'x', 'y' no son parámetros válidos.", Error(new[] { "-x", "y" }, new { n = Argumentos.Int().Opcional() }));
        }

        [Fact]
        public void ComprobacionDeTiposEnUnaSolaExcepcion()
        {
            // An unknown name and two conversion errors all appear in one exception's message.
            string v_error = Error(new[] { "-x", "-n=abc", "-f=ayer" }, new { n = Argumentos.Int().Opcional(), f = Argumentos.Date().Opcional() });
            Assert.Contains("'x' no es un parámetro válido.", v_error);
            Assert.Contains("'n' no es un valor numérico válido.", v_error);
            Assert.Contains("'f' No es una fecha válida.", v_error);
        }

        [Fact]
        public void ReglasPropias()
        {
            // Valida can be chained; the lambda rules receive the converted value, and the string
            // rule takes a pattern such as three upper-case letters.
            var v_definiciones = new
            {
                n = Argumentos.Int().Valida(p => p > 0, "Debe ser mayor que cero").Valida(p => p % 2 == 0, "Debe ser par"),
                d = Argumentos.Decimal().Opcional().Valida(p => p < 10, "Menor que 10"),
                codigo = Argumentos.String().Opcional().Valida("^[A-Z]{3}$", "Debe tener tres mayúsculas"),
            };
            var v_argumentos = Argumentos.Crear(new[] { "-n=4", "-d=3.5", "-codigo=ABC" }, v_definiciones);
            Assert.Equal(4, v_argumentos["n"]);
            Assert.Equal(3.5m, v_argumentos["d"]);
            Assert.Equal("ABC", v_argumentos["codigo"]);

            string v_error = Error(new[] { "-n=-3", "-d=13.5", "-codigo=abc" }, v_definiciones);
            // A rule's text is prefixed with the quoted name, its first letter lowered and a
            // period added: "Debe ser mayor que cero" becomes "'n' debe ser mayor que cero.".
            Assert.Contains("'n' debe ser mayor que cero.", v_error);
            Assert.Contains("'d' menor que 10.", v_error);
            Assert.Contains("'codigo' debe tener tres mayúsculas.", v_error);
            // "abc" fails conversion, so the numeric error is reported for n.
            Assert.Contains("'n' no es un valor numérico válido.", Error(new[] { "-n=abc" }, v_definiciones));
        }

        [Fact]
        public void TextoDeUso()
        {
            var v_definiciones = new
            {
                n = Argumentos.Int().Valida(p => p > 0, "Debe ser mayor que cero").Descripcion("Número de filas").Valor("n"),
                nombre = Argumentos.String().Opcional().Descripcion("Nombre"),
            };
            // Description, blank line, program name with "-n=n" (from Valor) for the required
            // parameter and "[-nombre]" for the optional one, blank line, then names padded to the
            // longest ("n" to six characters) followed by their descriptions.
            string v_uso = "Lista filas\n\nprograma -n=n [-nombre]\n\n  n      Número de filas\n  nombre Nombre";
            Assert.Equal(v_uso, Argumentos.Crear("Lista filas", "programa", new[] { "-n=3" }, v_definiciones).Uso);
            // The same usage text travels on the exception thrown when the required n is missing.
            Assert.Equal(v_uso, Assert.Throws<ErrorArgumentosException>(() => Argumentos.Crear("Lista filas", "programa", new string[0], v_definiciones)).Uso);
        }

        [Fact]
        public void CadenaDeConexion()
        {
            // Reads one bare token as usuario, optionally "/password" and "@bd"; any part left out
            // comes back null.
            Func<string, object[]> v_leer = p_arg =>
            {
                var v_argumentos = Argumentos.Crear(new[] { p_arg }, new { usuario = Argumentos.String(), password = Argumentos.String().Opcional(), bd = Argumentos.String().Opcional() });
                return new[] { v_argumentos["usuario"], v_argumentos["password"], v_argumentos["bd"] };
            };
            Assert.Equal(new object[] { "scott", "tiger", "orcl" }, v_leer("scott/tiger@orcl"));
            Assert.Equal(new object[] { "scott", null, "orcl" }, v_leer("scott@orcl"));
            Assert.Equal(new object[] { "scott", "tiger", null }, v_leer("scott/tiger"));
            Assert.Equal(new object[] { "scott", null, null }, v_leer("scott"));
        }

        [Fact]
        public void TratarDevuelveLosValoresYElUsoDelPrograma()
        {
            var v_definiciones = new { n = Argumentos.Int().Descripcion("Número de filas") };
            var v_argumentos = Argumentos.Tratar(new[] { "-n=4" }, v_definiciones);
            Assert.Equal(4, v_argumentos["n"]);
            // When no program name is given, Tratar is expected to use the entry assembly's
            // product name in the usage text.
            string v_producto = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product;
            Assert.Contains(v_producto + " -n", v_argumentos.Uso);

            // This overload takes an error callback that fails the test if called, then the
            // program name and the description, an order opposite to Crear's.
            var v_explicito = Argumentos.Tratar(new[] { "-n=4" }, v_definiciones, p_error => Assert.Fail(p_error.Message), "programa", "Lista filas");
            Assert.StartsWith("Lista filas\n\nprograma -n", v_explicito.Uso);
        }
    }
}
