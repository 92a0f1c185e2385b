/*
 * Helpers for reading entry-assembly attributes and for printing usage text line by line.
 * EscribeUso splits the text at newlines and wraps each line to the console width. It writes every
 * piece to both the console and the trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;


namespace Dalrazo.LineaDeComandos
{
    internal static class Utilidades
    {
        /// <summary>
        /// Returns the selected value of the entry assembly's single attribute of type T, or the
        /// default when there is none. More than one such attribute makes SingleOrDefault throw.
        /// </summary>
        internal static U ObtenerValorAtributo<T, U>(Func<T, U> p_selector)
        {
            var v_lista = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(T), false);
            var v_valor =
                v_lista
                .OfType<T>()
                .Select(p_selector)
                .SingleOrDefault();
            return v_valor;
        }

        /// <summary>
        /// Same lookup specialised to string results: null when the attribute is absent.
        /// </summary>
        internal static string ObtenerValorAtributo<T>(Func<T, string> p_selector)
        {
            var v_lista = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(T), false);
            var v_valor =
                v_lista
                .OfType<T>()
                .Select(p_selector)
                .SingleOrDefault();
            return v_valor;
        }

        /// <summary>
        /// Splits on '\n' lazily. Empty or null input yields nothing, and a trailing newline adds
        /// no empty line. 'a\n\nb' yields 'a', '' and 'b', so blank lines in the middle survive.
        /// </summary>
        internal static IEnumerable<string> Lineas(string p_texto)
        {
            while (!string.IsNullOrEmpty(p_texto))
            {
                int v_salto = p_texto.IndexOf('\n');
                if (v_salto > -1)
                {
                    string v_linea = p_texto.Substring(0, v_salto);
                    yield return v_linea;
                    p_texto = p_texto.Substring(v_salto + 1);
                }
                else
                {
                    yield return p_texto;
                    p_texto = null;
                }
            }
        }

        /// <summary>
        /// Wraps by cutting before the last space or period within the first p_long characters,
        /// then resuming after it: 'ab cd ef' at width 5 yields 'ab', then 'cd ef'. A piece with no
        /// such character is yielded whole, even when longer.
        /// </summary>
        internal static IEnumerable<string> Lineas(string p_texto, int p_long)
        {
            while (p_texto != null)
            {
                if (p_texto.Length > p_long)
                {
                    string v_parte = p_texto.Substring(0, p_long);
                    int v_blanco = v_parte.LastIndexOfAny(new[] { ' ', '.' });
                    if (v_blanco > -1)
                    {
                        v_parte = v_parte.Substring(0, v_blanco);
                        yield return v_parte;
                        p_texto = p_texto.Substring(v_blanco + 1);
                    }
                    else
                    {
                        yield return p_texto;
                        p_texto = null;
                    }
                }
                else
                {
                    yield return p_texto;
                    p_texto = null;
                }
            }
        }

        internal static void EscribeUso(ErrorArgumentosException e)
        {
            foreach (var v_linea in Lineas(e.Uso).SelectMany(p_linea => Lineas(p_linea, Console.BufferWidth)))
            {
                Console.WriteLine(v_linea);
                Trace.WriteLine(v_linea);
            }
        }
    }
}
