/*
 * Downloads one web page when the object is built and cuts five text fields out of its HTML,
 * returning them through the plugin's read-only properties. The constructor must fill _webText
 * before the extractors run, because each one searches it. Each extractor finds a marker string,
 * moves to a fixed offset past it, and takes the text up to the next delimiter character.
 */
using System;
using System.IO;
using System.Net;
using IPlugin;

namespace Frankfurter_Allgemeine
{
    public class Infos : IPlugin.IPlugin
    {
        private const string Url = "http://www.faz.net/aktuell/bilder-des-tages-fuer-den-einen-moment-1135321.html";

        public string Name { get { return "Frankfurter Allgemeine"; } }
        public string Titel { get{return _titel;} }
        public string Photographer { get{ return _photographer; } }
        public string Category { get{ return _category; } }
        public string Image { get{ return _image; } }
        public string Description { get{ return _description; } }

        /// <summary>
        /// Raw page HTML; it stays empty when the response stream is null.
        /// </summary>
        private readonly string _webText = string.Empty;
        private readonly string _titel = string.Empty;
        private readonly string _photographer = string.Empty;
        private readonly string _category = string.Empty;
        private readonly string _image = string.Empty;
        private readonly string _description = string.Empty;

        public Infos()
        {
            var request = WebRequest.Create(Url);
            request.Credentials = CredentialCache.DefaultCredentials;
            var stream = request.GetResponse().GetResponseStream();
            if (stream != null)
            {
                using (var reader = new StreamReader(stream))
                    _webText = reader.ReadToEnd();
            }

            // These calls must come after the download, since every Get method reads _webText.
            _titel = GetTitel();
            _photographer = GetPhotographer();
            _category = GetCategory();
            _image = GetImage();
            _description = GetDescription();
        }

        private string GetTitel()
        {
            // The +1 skips the '>' that follows the marker, and the text runs up to the next '<'.
            // For example, with '>' at 120 and '<' at 140, pos is 121 and the length is 19.
            var pos = _webText.IndexOf(">", _webText.IndexOf("Bildueberschrift", StringComparison.Ordinal), StringComparison.Ordinal) + 1;
            return _webText.Substring(pos, _webText.IndexOf("<", pos, StringComparison.Ordinal) - pos);
        }

        private string GetPhotographer()
        {
            var pos = _webText.IndexOf(">", _webText.IndexOf("Bildnachweis ", StringComparison.Ordinal), StringComparison.Ordinal) + 1;
            return _webText.Substring(pos, _webText.IndexOf("<", pos, StringComparison.Ordinal) - pos);
        }

        private string GetCategory()
        {
            // The marker "Content Headline" with its quotes is 18 characters, so +19 skips it and
            // one more character. Surrounding whitespace is trimmed.
            var pos = _webText.IndexOf("\"Content Headline\"", StringComparison.Ordinal) + 19;
            return _webText.Substring(pos, _webText.IndexOf("<", pos, StringComparison.Ordinal) - pos).Trim();
        }

        private string GetImage()
        {
            // The +5 skips "src=" and its opening quote, and the address ends at the next single
            // quote.
            var pos = _webText.IndexOf("src=", _webText.IndexOf("class='media'", StringComparison.Ordinal), StringComparison.Ordinal) + 5;
            return _webText.Substring(pos, _webText.IndexOf("'", pos, StringComparison.Ordinal) - pos);
        }

        private string GetDescription()
        {
            // Finds the current four-digit year after "Bildbeschreibung" and skips it plus one
            // character with +5. The year comes from the local clock.
            var pos = _webText.IndexOf(Convert.ToString(DateTime.Today.Year), _webText.IndexOf("Bildbeschreibung", StringComparison.Ordinal), StringComparison.Ordinal) + 5;
            return _webText.Substring(pos, _webText.IndexOf("<", pos, StringComparison.Ordinal) - pos).Trim();
        }
    }
}
