namespace LANLENOR.Visual.videoPrincipal
{
    /// <summary>
    /// Vídeo de introdução (menu Ajuda): o mesmo vídeo publicado na versão, com o título próprio.
    /// </summary>
    public class frmVideoPrincipal : videoAtualizacao.frmVideoAtualizacao
    {
        public frmVideoPrincipal()
        {
            Name = "frmVideoPrincipal";
            Text = Class.LanguageManager.T(Name + "_Form_Text");
        }
    }
}
