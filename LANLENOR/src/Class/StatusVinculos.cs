namespace LANLENOR.Class
{
    // Resultado da consulta de vínculos (complexClass.ConsultarVinculos...). Os nomes lidos pelas
    // telas (Sucesso, OK, Concluida) são o mesmo valor que complexClass grava (Ok).
    public enum StatusConsultaVinculos
    {
        Ok,
        FalhaVerificacao,
        Sucesso = Ok,
        OK = Ok,
        Concluida = Ok
    }

    // Resultado da exclusão permanente guardada por vínculos. Sucesso e Excluido são o Ok gravado.
    public enum StatusExclusaoPermanente
    {
        Ok,
        Erro,
        FalhaVerificacao,
        NadaExcluido,
        BloqueadoPorVinculos,
        Sucesso = Ok,
        Excluido = Ok
    }
}
