/*
 * Returns fixed localized strings for the saving-failed message and the saving caption, keyed by
 * the plugin's language id. Each language matches either its two-letter code or one listed
 * regional form exactly; any other id, including an unlisted region or null, falls back to
 * English.
 */
using System.Windows.Forms;


namespace ZenbeFen.Components.CoDIAbased.PrintControl
{
    /// <summary>
    /// Both methods use the same set of language ids, so a language added to one should be added to
    /// the other to keep captions and messages consistent.
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Used by SavingFailed, which prefixes the plugin label. Example: "de-AT" is not listed
        /// and therefore yields the English text.
        /// </summary>
        public static string SavingFailed(string languageId)
        {
            string ret;
            switch (languageId)
            {
                case "de":
                case "de-DE":
                    ret = "Speichern fehlgeschlagen.";
                    break;
                case "es":
                case "es-ES":
                    ret = "Ha fallado la operación de guardado";
                    break;
                case "fr":
                case "fr-FR":
                    ret = "Echec de l'enregistrement.";
                    break;
                case "it":
                case "it-IT":
                    ret = "Salvataggio non riuscito.";
                    break;
                case "ja":
                case "ja-JP":
                    ret = "保存に失敗しました。";
                    break;
                case "zh":
                case "zh-CHS":
                    ret = "保存失败。";
                    break;
                case "en":
                case "en-US":
                default:
                    ret = "Saving failed.";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Supplies the default caption UpdateText shows while a save runs, unless the
        /// configuration provides a Saving text.
        /// </summary>
        public static string Saving(string languageId)
        {
            string ret;
            switch (languageId)
            {
                case "de":
                case "de-DE":
                    ret = "Datei speichern";
                    break;
                case "es":
                case "es-ES":
                    ret = "Almacenado del fichero";
                    break;
                case "fr":
                case "fr-FR":
                    ret = "Enregistrement de fichier";
                    break;
                case "it":
                case "it-IT":
                    ret = "Salvataggio file in corso";
                    break;
                case "ja":
                case "ja-JP":
                    ret = "ファイルの保存";
                    break;
                case "zh":
                case "zh-CHS":
                    ret = "正在保存文件。";
                    break;
                case "en":
                case "en-US":
                default:
                    ret = "Saving file";
                    break;
            }
            return ret;
        }

    }
}
