/*
 * Supplies the Spanish message strings, returned by LanguageControll.language when ProgressPatch's
 * language is Languages.Spanich. Each property returns one constant, so reading it has no side
 * effects and any two instances give equal text; several entries here are fuller sentences than
 * the matching ones in the other tables.
 */
namespace MGPatcherClient.ClientLanguages
{
    public class Spanich : LanguageBase
    {
        /// <summary>
        /// Prefix joined in ProgressPatch.Update with CurrentVersion, a slash and LastVersion, e.g.
        /// "Version 2.0/2.1".
        /// </summary>
        public override string Version
        {
            get
            {
                return "Version ";
            }
        }

        public override string CheckVersion
        {
            get
            {
                return "Comprobando version";
            }
        }

        /// <summary>
        /// Given a size in brackets by DownloadFile; when the HEAD request fails, the bracket shows
        /// only the bytes received so far, like "[512.00 KB]".
        /// </summary>
        public override string DownloadingFile
        {
            get
            {
                return "Descargando archivo ";
            }
        }

        public override string Open
        {
            get
            {
                return "Abrir ";
            }
        }

        public override string Removing
        {
            get
            {
                return "Borrando ";
            }
        }

        public override string Add
        {
            get
            {
                return "Añadir ";
            }
        }

        public override string Modifing
        {
            get
            {
                return "Modificando ";
            }
        }

        public override string Checking
        {
            get
            {
                return "Comprobando ";
            }
        }

        public override string ExtractFile
        {
            get
            {
                return "Extraiendo archivos ";
            }
        }

        /// <summary>
        /// Keeps the trailing space that the UpdateDone entries of the other tables also have.
        /// </summary>
        public override string UpdateDone
        {
            get
            {
                return "Actualizacion completada! Pulse Jugar ";
            }
        }

        /// <summary>
        /// Has no trailing space, as with CheckVersion and UpdateR in this table.
        /// </summary>
        public override string UpdateNR
        {
            get
            {
                return "Última  versión, instalada! no se requiere actualizar";
            }
        }

        public override string UpdateR
        {
            get
            {
                return "Existe una nueva versión, se requiere actualizar";
            }
        }

        public override string InvalidPatchFile
        {
            get
            {
                return "Actualizacion invalida, contacte con soporte ";
            }
        }

        public override string PatcherBrokeClient
        {
            get
            {
                return "El programa detubo el juego ";
            }
        }
        public override string CurrentVersionNotFound
        {
            get
            {
                return "Versión actual del archivo no encontrado ";
            }
        }
        public override string CurrentVersionIsEmpty
        {
            get
            {
                return "La versión actual está vacía ";
            }
        }
        /// <summary>
        /// All LanguageBase members are overridden; a new abstract member there would need an
        /// override here before this compiles.
        /// </summary>
        public override string CantDownloadVersion
        {
            get
            {
                return "No se puede descargar la versión ";
            }
        }
    }

}
