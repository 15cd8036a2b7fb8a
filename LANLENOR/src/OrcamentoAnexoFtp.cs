/*
 * Keeps attachment files on the FTP server given by the global host setting. It checks a file's
 * extension against a fixed list, builds a collision-resistant remote name, uploads a local file
 * while returning its SHA-256 hex hash, downloads a remote file to disk and deletes one. Each
 * transfer builds its own request from the global host, user and password, so nothing is held
 * between calls. Failures are passed to ErroHelper.Registrar with the remote name and reported as
 * false rather than thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace LANLENOR
{
   internal static class OrcamentoAnexoFtp
   {
      /// <summary>
      /// Lower-case extensions with the leading dot, matching what Path.GetExtension returns.
      /// ExtensaoPermitida compares against these exactly, and FiltroDeArquivos repeats the same 24
      /// patterns, so adding or removing one means changing both.
      /// </summary>
      private static readonly string[] ExtensoesPermitidas = new string[]
      {
         ".pdf", ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff",
         ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".txt", ".csv",
         ".zip", ".rar", ".7z", ".dwg", ".dxf", ".step", ".stp", ".igs"
      };

      internal static string FiltroDeArquivos()
      {
         // Builds a file-dialog filter in the label|patterns form: the label is the translated
         // text for the given key and the patterns are a semicolon-separated list.
         return LANLENOR.Class.LanguageManager.T("tx_feacd39e24") + "|*.pdf;*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff;*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx;*.txt;*.csv;*.zip;*.rar;*.7z;*.dwg;*.dxf;*.step;*.stp;*.igs";
      }

      internal static bool ExtensaoPermitida(string extensao)
      {
         if (string.IsNullOrEmpty(extensao))
         {
            return false;
         }
         // Lowering first makes the match case-insensitive: ".PDF" becomes ".pdf" and passes,
         // while "pdf" without the dot never matches any entry.
         string lower = extensao.ToLowerInvariant();
         for (int i = 0; i < ExtensoesPermitidas.Length; i++)
         {
            if (ExtensoesPermitidas[i] == lower)
            {
               return true;
            }
         }
         return false;
      }

      internal static decimal TamanhoEmMb(long bytes)
      {
         // Divides twice by 1024 and keeps three decimals: 1,000,000 bytes gives 0.95367431640625,
         // rounded to 0.954. Decimal arithmetic keeps binary floating-point error out of the
         // result.
         return Math.Round((decimal)bytes / 1024m / 1024m, 3);
      }

      // Nome remoto unico (ORC_EMPRESA_TS_GUID).
      internal static string GerarNomeRemoto(int idEmpresa, string nomeOriginal)
      {
         // The extension keeps its original case and dot, and a name without one yields a remote
         // name with no extension. For company 7 and "Planta.PDF" the result is ORC_7_ followed by
         // the 17-digit local timestamp, an underscore, the first 8 hex digits of a new GUID, and
         // .PDF.
         string ext = Path.GetExtension(nomeOriginal);
         return "ORC_" + idEmpresa.ToString(CultureInfo.InvariantCulture)
             + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture)
             + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ext;
      }

      // Envia o arquivo para o FTP (gv.g_FTPHost) e devolve o hash SHA-256.
      internal static bool Enviar(string caminhoLocal, string nomeRemoto, out string hash)
      {
         // Set before anything can throw so the out parameter is assigned on every path. It stays
         // empty if opening or hashing fails, but keeps the hash when only the upload fails.
         hash = "";
         try
         {
            using (FileStream fsOrigem = new FileStream(caminhoLocal, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
               using (SHA256 sha = SHA256.Create())
               {
                  // ComputeHash reads the stream to its end. The digest becomes lowercase hex with
                  // BitConverter's dashes removed, 64 characters for SHA-256.
                  hash = BitConverter.ToString(sha.ComputeHash(fsOrigem)).Replace("-", "").ToLowerInvariant();
               }

               // The URI is a plain concatenation of host and name, so g_FTPHost must already end
               // with the directory separator.
               FtpWebRequest requisicao = (FtpWebRequest)WebRequest.Create(
                  gv.GlobalVariables.g_FTPHost + nomeRemoto);
               requisicao.Method = WebRequestMethods.Ftp.UploadFile;
               requisicao.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
               requisicao.UseBinary = true;
               requisicao.UsePassive = true;

               // Rewinds after hashing; without this the loop below would read zero bytes and
               // upload an empty file.
               fsOrigem.Position = 0;
               using (Stream requestStream = requisicao.GetRequestStream())
               {
                  byte[] buffer = new byte[8192];
                  int lidos;
                  while ((lidos = fsOrigem.Read(buffer, 0, buffer.Length)) > 0)
                  {
                     requestStream.Write(buffer, 0, lidos);
                  }
               }

               using (FtpWebResponse resposta = (FtpWebResponse)requisicao.GetResponse())
               {
                  // Any 2xx reply, such as 226 after a completed transfer, counts as success.
                  // Error replies surface as WebException and go to the catch instead.
                  return (int)resposta.StatusCode >= 200 && (int)resposta.StatusCode < 300;
               }
            }
         }
         catch (Exception ex)
         {
            LANLENOR.Class.ErroHelper.Registrar(ex, "Falha no upload FTP do anexo do orcamento: " + nomeRemoto);
            return false;
         }
      }

      internal static bool Baixar(string nomeRemoto, string caminhoDestino)
      {
         try
         {
            FtpWebRequest requisicao = (FtpWebRequest)WebRequest.Create(
               gv.GlobalVariables.g_FTPHost + nomeRemoto);
            requisicao.Method = WebRequestMethods.Ftp.DownloadFile;
            requisicao.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
            requisicao.UseBinary = true;
            requisicao.UsePassive = true;

            // The response, its stream and the destination file are disposed when the copy ends,
            // and FileMode.Create replaces any existing file at caminhoDestino.
            using (FtpWebResponse resposta = (FtpWebResponse)requisicao.GetResponse())
            using (Stream respStream = resposta.GetResponseStream())
            using (FileStream fsDestino = new FileStream(caminhoDestino, FileMode.Create, FileAccess.Write))
            {
               byte[] buffer = new byte[8192];
               int lidos;
               while ((lidos = respStream.Read(buffer, 0, buffer.Length)) > 0)
               {
                  fsDestino.Write(buffer, 0, lidos);
               }
            }
            // Reached only after the whole stream has been copied; any exception during the
            // request or the copy returns false instead.
            return true;
         }
         catch (Exception ex)
         {
            LANLENOR.Class.ErroHelper.Registrar(ex, "Falha ao baixar do FTP o anexo do orcamento: " + nomeRemoto);
            return false;
         }
      }

      // Arquivo ja ausente no FTP nao conta como falha: o objetivo e deixar de existir.
      internal static bool Remover(string nomeRemoto)
      {
         // A missing name means there is nothing to delete, so it succeeds without contacting the
         // server.
         if (string.IsNullOrEmpty(nomeRemoto))
         {
            return true;
         }
         try
         {
            FtpWebRequest requisicao = (FtpWebRequest)WebRequest.Create(
               gv.GlobalVariables.g_FTPHost + nomeRemoto);
            requisicao.Method = WebRequestMethods.Ftp.DeleteFile;
            requisicao.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
            requisicao.UsePassive = true;

            using (FtpWebResponse resposta = (FtpWebResponse)requisicao.GetResponse())
            {
               return (int)resposta.StatusCode >= 200 && (int)resposta.StatusCode < 300;
            }
         }
         catch (WebException ex)
         {
            FtpWebResponse respostaErro = ex.Response as FtpWebResponse;
            // FTP reply 550 (file unavailable) is read from the error response and treated as
            // success, since the file is already gone. Other WebExceptions go to
            // ErroHelper.Registrar and return false.
            if (respostaErro != null && respostaErro.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
               return true;
            }
            LANLENOR.Class.ErroHelper.Registrar(ex, "Falha ao remover do FTP o anexo do orcamento: " + nomeRemoto);
            return false;
         }
         catch (Exception ex)
         {
            LANLENOR.Class.ErroHelper.Registrar(ex, "Falha ao remover do FTP o anexo do orcamento: " + nomeRemoto);
            return false;
         }
      }
   }
}
