namespace LANLENOR.Class
{
    /// <summary>
    /// Formulário que se traduz de novo quando o idioma muda (LanguageManager.NotificarFormsAbertos).
    /// </summary>
    public interface IFormularioTraduzivel
    {
        void AplicarIdioma();
    }
}
