using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.BD;

namespace LANLENOR.Class
{
    /// <summary>
    /// Lista os formularios abertos que podem ser usados na thread atual.
    /// </summary>
    internal static class FormsAbertosHelper
    {
        /// <summary>Devolve os formularios abertos, nao descartados, que pertencem a thread atual.</summary>
        internal static List<Form> ObterFormsDaThreadAtual()
        {
            List<Form> formularios = new List<Form>();
            FormCollection formsAbertos = Application.OpenForms;
            if (formsAbertos == null) return formularios;

            // Count is read again on every pass because forms can close during the loop.
            for (int indiceForm = 0; indiceForm < formsAbertos.Count; indiceForm++)
            {
                Form formAbertoAtual = ObterPorIndice(formsAbertos, indiceForm);
                if (PodeSerUsadoNaThreadAtual(formAbertoAtual))
                    formularios.Add(formAbertoAtual);
            }
            return formularios;
        }

        // Absorve um form fechado durante a iteracao (indice fora da colecao).
        private static Form ObterPorIndice(FormCollection formsAbertos, int indice)
        {
            try
            {
                return formsAbertos[indice];
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        private static bool PodeSerUsadoNaThreadAtual(Form form)
        {
            if (form == null || form.IsDisposed) return false;
            // Forms created on another UI thread are left out, since touching them here would be a
            // cross-thread call.
            return !form.InvokeRequired;
        }
    }
}
