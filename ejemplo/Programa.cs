/*
 * Builds typed argument definitions from an anonymous object, hands them with the command-line
 * arguments to Argumentos.Tratar, then prints each resulting value by name.
 */
using System;


namespace Dalrazo.LineaDeComandos
{
    public static class Programa
    {
        public static void Main(string[] p_args)
        {
            var v_argumentos = Argumentos.Tratar(p_args, new
            {
                usuario = Argumentos.String().Descripcion("Usuario de la base de datos"),
                password = Argumentos.String().Opcional().Descripcion("Contraseña del usuario"),
                bd = Argumentos.String().Opcional().Descripcion("Base de datos"),
                desde = Argumentos.Date().Descripcion("Fecha desde la que se listan las filas").Valor("fecha"),
                maximo = Argumentos.Int().Opcional().Valida(p => p > 0, "Debe ser mayor que cero").Descripcion("Número máximo de filas").Valor("n"),
            });
            // These strings must match the anonymous object's property names, because values are
            // looked up by string key.
            foreach (string v_parametro in new[] { "usuario", "password", "bd", "desde", "maximo" })
            {
                Console.WriteLine("{0} = {1}", v_parametro, v_argumentos[v_parametro]);
            }
        }
    }
}
