/*
 * Downloads one web page on construction, HTML-decodes it and extracts picture title,
 * photographer, category, image address and description by searching for fixed markers in the
 * text. The constructor loads the page first, then runs each extractor once and stores the results
 * in readonly fields that the properties return. Each extractor finds a marker with ordinal
 * IndexOf, skips the marker's length and cuts up to the next delimiter.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using IPlugin;

namespace Starobserver
{
    /// <summary>
    /// Plugin, um Bildinformationen von der entsprechenden Internetseite zu holen
    /// </summary>
    public class Infos : IPlugin.IPlugin
    {
        private const string Url = "http://www.starobserver.org/";
        /// <summary>
        /// Name des Plugins
        /// </summary>
        public string Name
        {
            get { return "Starobserver"; }
        }

        /// <summary>
        /// Titel des Bildes
        /// </summary>
        public string Titel
        {
            get { return _titel; }
        }

        /// <summary>
        /// Fotograf/Bildrechteinhaber
        /// </summary>
        public string Photographer
        {
            get { return _photographer; }
        }

        /// <summary>
        /// Kategorie (Atmosphärenphänomene usw.)
        /// </summary>
        public string Category
        {
            get { return _category; }
        }

        /// <summary>
        /// Link zum Bild
        /// </summary>
        public string Image
        {
            get { return _image; }
        }

        /// <summary>
        /// Beschreibung des Bildes
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        private readonly string _webText = string.Empty;
        private readonly string _titel = string.Empty;
        private readonly string _photographer = string.Empty;
        private readonly string _category = string.Empty;
        private readonly string _image = string.Empty;
        private readonly string _description = string.Empty;

        public Infos()
        {
            //Lade die Seite wo die Infos zum Plugin stehen
            var myWebRequest = WebRequest.Create(Url);
            myWebRequest.Credentials = CredentialCache.DefaultCredentials;
            // GetResponse blocks until the server answers and throws if the request fails, so
            // construction itself can fail.
            var str = myWebRequest.GetResponse().GetResponseStream();

            if (str != null)
            {
                using (var myReader = new StreamReader(str))
                    _webText = HttpUtility.HtmlDecode(myReader.ReadToEnd());
            }

            // The extractors all read _webText, so they must run after the page text has been
            // loaded.
            _titel = GetTitel();
            _photographer = GetPhotographer();
            _category = GetCategory();
            _image = GetImage();
            _description = GetDescription();
        }

        private string GetTitel()
        {
            // Adding 4 skips "<h3>"; if the marker is absent, IndexOf returns -1 and the search
            // starts at index 3.
            var start = _webText.IndexOf("<h3>", StringComparison.Ordinal) + 4;
            return _webText.Substring(start, _webText.IndexOf("<", start, StringComparison.Ordinal) - start);
        }

        private string GetPhotographer()
        {
            // Looks for the first "\">" after "Bildrechte", so the result is the text of the first
            // element following that word.
            var start = _webText.IndexOf("\">", _webText.IndexOf("Bildrechte", StringComparison.Ordinal), StringComparison.Ordinal) + 2;
            return _webText.Substring(start, _webText.IndexOf("<", start, StringComparison.Ordinal) - start);
        }

        private string GetCategory()
        {
            var start = _webText.IndexOf("<h1>", StringComparison.Ordinal) + 4;
            return _webText.Substring(start, _webText.IndexOf("<", start, StringComparison.Ordinal) - start).Trim();
        }

        private string GetImage()
        {
            // The image is located via the first "src=" after the current year appears in the
            // text; adding 5 skips src plus the equals sign and quote, so src="img/a.jpg" yields
            // img/a.jpg.
            var start = _webText.IndexOf("src=", _webText.IndexOf(Convert.ToString(DateTime.Today.Year), StringComparison.Ordinal), StringComparison.Ordinal) + 5;
            return Url + _webText.Substring(start, _webText.IndexOf("\"", start, StringComparison.Ordinal) - start);
        }

        private string GetDescription()
        {
            var ergebnis = string.Empty;
            // 13 is the length of "Beschreibung" plus one following character.
            var start = _webText.IndexOf("Beschreibung", StringComparison.Ordinal) + 13;
            var tempStr = _webText.Substring(start, _webText.IndexOf("</p>", start, StringComparison.Ordinal) - start);
            foreach (var str in tempStr.Split(new[] {'<'}))
            {
                // Fragments without '>' give -1 + 1 = 0 and are dropped; for ":</b> Hello
                // <i>x</i>" the pieces give " Hello " and "x", trimmed to "Hello x".
                start = str.IndexOf(">", StringComparison.Ordinal) + 1;

                if (start > 0)
                {
                    ergebnis += str.Substring(start);
                }
            }

            return ergebnis.Replace("\n", " ").Trim();
        }
    }
}
