/*
 * Appends lines prefixed with HH:mm:ss to a per-day file MobCom_yyyyMMdd.log in a Log folder under
 * the given path, creating the folder when needed. When an exception is passed, its full text is
 * added on the lines after the message. A static lock serialises writes from all instances in the
 * process.
 */
using System;
using System.IO;

namespace Kcms.LogEvents
{
    /// <summary>
    /// Grava mensagens e exceções num arquivo de log diário na pasta Log do caminho informado.
    /// </summary>
    public class LogEvent
    {
        private static readonly object trava = new object();
        private readonly string pasta;

        public LogEvent(string caminho)
        {
            pasta = Path.Combine(caminho, "Log");
        }

        public void Save(string mensagem)
        {
            Save(mensagem, null);
        }

        public void Save(Exception ex)
        {
            Save(ex.Message, ex);
        }

        public void Save(string mensagem, Exception ex)
        {
            lock (trava)
            {
                Directory.CreateDirectory(pasta);
                File.AppendAllText(Path.Combine(pasta, "MobCom_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("HH:mm:ss") + " " + mensagem + (ex != null ? Environment.NewLine + ex : "") + Environment.NewLine);
            }
        }
    }
}
