/*
 * Holds one downloaded picture with its source plugin, captions, image URL and local file path.
 * These records are persisted in settings and shown in the grid.
 */
namespace PictureOfTheDay.Helper_Classes
{
    public class PictureInfos
    {
        #region Tags
        /// <summary>
        /// Short date string in the current culture, for display only.
        /// </summary>
        public string Date;
        public string PluginTitel;
        public string Titel;
        public string Photographer;
        public string Category;
        public string ImageOnline;
        /// <summary>
        /// Local file path, used across the program as the key that identifies a picture.
        /// </summary>
        public string ImageOffline;
        public string Description;
        #endregion

        /// <summary>
        /// Every field starts empty rather than null, so the string comparisons elsewhere see no
        /// nulls.
        /// </summary>
        public PictureInfos()
        {
            Date = string.Empty;
            PluginTitel = string.Empty;
            Titel = string.Empty;
            Photographer = string.Empty;
            Category = string.Empty;
            ImageOnline = string.Empty;
            ImageOffline = string.Empty;
            Description = string.Empty;
        }
    }
}
