/*
 * Runs the plugin's models and site plugins directly, without the command loop of the start
 * program. The constructor gives each test a new temporary folder as its working directory and
 * registers the settings, path and workflow services over that folder. Store and Stored write and
 * read the PictureSettings kept there through the settings manager. Tests then call
 * EnterModelContext, Selected, Delete or Activated on new model objects and check
 * Home.DailyImages, the saved list, the workflow stack or the downloaded files. Home.DailyImages
 * and DlgPictureSettings.SelectedImage are read as static members, so they link model instances
 * that are created separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using MediaPortal.Common;
using MediaPortal.Common.PathManager;
using MediaPortal.Common.PluginManager;
using MediaPortal.Common.Settings;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Workflow;
using PictureOfTheDay.Dialogues;
using PictureOfTheDay.Helper_Classes;
using PictureOfTheDay.Models;
using PictureOfTheDay.Settings;
using Xunit;

namespace PictureOfTheDay.Tests
{
    /// <summary>
    /// Each test runs in a new working folder with an empty plugin folder, under the stand-in
    /// services; the site tests need the stand-in sites up (stubs/Sites/with-sites.sh).
    /// </summary>
    public class PictureOfTheDayTests : IDisposable
    {
        /// <summary>
        /// Id of the picture settings dialog state: selecting a picture must push exactly this
        /// state, and plugin.xml must bind it to DlgPictureSettings' model.
        /// </summary>
        private static readonly Guid PictureSettingsState = new Guid("E84751C7-A3B8-4A28-A0EA-282B05E35C94");
        /// <summary>
        /// A new Guid-named folder for each test, so no stored settings or files carry over between
        /// tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _pluginFolder;
        private readonly WorkflowManager _workflow = new WorkflowManager();

        public PictureOfTheDayTests()
        {
            _pluginFolder = Path.Combine(_folder, "Plugins", "PictureOfTheDay");
            Directory.CreateDirectory(_pluginFolder);
            // The relative Plugins folder is then this test's _pluginFolder, where CopySitePlugins
            // puts the site assemblies.
            Environment.CurrentDirectory = _folder;
            ServiceRegistration.Set<ISettingsManager>(new SettingsManager(Path.Combine(_folder, "Config")));
            ServiceRegistration.Set<IPathManager>(new PathManager(Path.Combine(_folder, "Data")));
            ServiceRegistration.Set<IWorkflowManager>(_workflow);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void EnteringHomeListsEachStoredPictureOnceWithItsLabels()
        {
            var picture = Picture("Frankfurter Allgemeine", "a.jpg");
            // The same path is stored twice but must be listed once.
            Store(picture, Picture("Frankfurter Allgemeine", "a.jpg"), Picture("Starobserver", "b.jpg"));

            new Home().EnterModelContext(null, null);

            Assert.Equal(new[] {"a.jpg", "b.jpg"}, Paths());
            Assert.Equal(new Dictionary<string, string>
            {
                {"Path", "a.jpg"}, {"Titel", picture.Titel}, {"Photographer", picture.Photographer},
                {"Category", picture.Category}, {"Date", picture.Date}, {"Description", picture.Description}
            }, Home.DailyImages[0].Labels);
        }

        [Fact]
        public void FilterListsEachSourceOnceAndAllLastAndShowsOnlyThePickedSource()
        {
            Store(Picture("Frankfurter Allgemeine", "a.jpg"), Picture("Starobserver", "b.jpg"), Picture("Frankfurter Allgemeine", "c.jpg"));
            new Home().EnterModelContext(null, null);
            var dialog = new DlgSelectPictureSite();

            dialog.EnterModelContext(null, null);
            // Sources come in first-seen order, each once, with All after them.
            Assert.Equal(new[] {"Frankfurter Allgemeine", "Starobserver", "All"}, dialog.Items.Select(item => item.Labels["Name"]));

            // Picking a source narrows Home's static list, and picking All restores every stored
            // picture.
            dialog.Selected(dialog.Items[0]);
            Assert.Equal(new[] {"a.jpg", "c.jpg"}, Paths());
            dialog.Selected(dialog.Items[2]);
            Assert.Equal(new[] {"a.jpg", "b.jpg", "c.jpg"}, Paths());
        }

        [Fact]
        public void SelectingAPictureOpensItsSettingsDialog()
        {
            Store(Picture("Frankfurter Allgemeine", "a.jpg"), Picture("Starobserver", "b.jpg"));
            var home = new Home();
            home.EnterModelContext(null, null);

            // Home was never pushed here, so the stack holds only what Selected pushed.
            home.Selected(Home.DailyImages[1]);

            Assert.Equal("b.jpg", DlgPictureSettings.SelectedImage);
            Assert.Equal(new[] {PictureSettingsState}, _workflow.States);
        }

        [Fact]
        public void DeleteRemovesTheSelectedPictureAndItsFileForGoodAndShowsAllTheRest()
        {
            // Only this picture has a real file, so its removal from disk can be checked.
            var file = Path.Combine(_folder, "a.jpg");
            File.WriteAllText(file, "image");
            Store(Picture("Frankfurter Allgemeine", file), Picture("Starobserver", "b.jpg"), Picture("Frankfurter Allgemeine", "c.jpg"));
            var home = new Home();
            home.EnterModelContext(null, null);
            var filter = new DlgSelectPictureSite();
            filter.EnterModelContext(null, null);
            // The list is filtered to one source first; after Delete it must show the remaining
            // pictures of all sources, not just that one.
            filter.Selected(filter.Items[0]);
            home.Selected(Home.DailyImages[0]);

            // A new dialog object still knows the picture, since SelectedImage is static.
            new DlgPictureSettings().Delete();

            Assert.False(File.Exists(file));
            Assert.Equal(new[] {"b.jpg", "c.jpg"}, Paths());
            Assert.Equal(new[] {"b.jpg", "c.jpg"}, Stored().Select(picture => picture.ImageOffline));
        }

        [Fact]
        public void EachSitePluginReadsTodaysPictureFromItsPage()
        {
            // Values follows IPlugin's member order; creating Infos reads the site page, so the
            // served pages must be up.
            Assert.Equal(new[]
            {
                "Frankfurter Allgemeine", "Sonnenaufgang am Main", "Foto: dpa", "Natur",
                "http://www.faz.net/bilder/tagesbild/pic.jpg", "Die Sonne geht hinter der Skyline auf."
            }, Values(new Frankfurter_Allgemeine.Infos()));
            Assert.Equal(new[]
            {
                "Starobserver", "Halo & Nebensonnen", "Erika Muster", "Atmosph\u00e4renph\u00e4nomene",
                "http://www.starobserver.org/bilder/tagesbild.jpg", "Ein heller Halo um die Sonne."
            }, Values(new Starobserver.Infos()));
        }

        [Fact]
        public void ActivatingStoresEachSitesNewPictureOnceAndDownloadsItsImage()
        {
            CopySitePlugins();
            // A file that is not a .dll sits beside the plugins, and activation must pass over it.
            File.WriteAllText(Path.Combine(_pluginFolder, "readme.txt"), "not a plugin");
            var proxy = WebRequest.DefaultWebProxy;
            // With every request sent to a proxy at loopback port 1, the test expects nothing to
            // be stored.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                new Home().Activated(new PluginRuntime());
            }
            finally
            {
                // Restored in finally, so later requests in this and other tests use the usual
                // proxy even if Activated throws.
                WebRequest.DefaultWebProxy = proxy;
            }
            Assert.Empty(Stored());

            // Activating twice must still leave one picture per site.
            new Home().Activated(new PluginRuntime());
            new Home().Activated(new PluginRuntime());

            var stored = Stored();
            Assert.Equal(2, stored.Count);
            foreach (var site in new IPlugin.IPlugin[] {new Frankfurter_Allgemeine.Infos(), new Starobserver.Infos()})
            {
                var picture = stored.Single(p => p.PluginTitel == site.Name);
                Assert.Equal(Values(site), new[] {picture.PluginTitel, picture.Titel, picture.Photographer, picture.Category, picture.ImageOnline, picture.Description});
                Assert.Equal(DateTime.Today.ToShortDateString(), picture.Date);
                // Expected place: the Data folder, then PictureOfTheDay, the site's Name, and
                // today's date as yyyy-MM-dd with .jpg.
                var file = Path.Combine(_folder, "Data", "PictureOfTheDay", site.Name, DateTime.Today.ToString("yyyy-MM-dd") + ".jpg");
                Assert.Equal(file, picture.ImageOffline.Replace('\\', Path.DirectorySeparatorChar));
                // The image may still be downloading after Activated returns, so this polls up to
                // 100 times at 100 ms, about ten seconds, for a non-empty file.
                for (var wait = 0; wait < 100 && !(File.Exists(file) && new FileInfo(file).Length > 0); wait++)
                    Thread.Sleep(100);
                Assert.True(File.Exists(file) && new FileInfo(file).Length > 0, file);
            }
        }

        [Fact]
        public void APictureWhoseTitleOrDescriptionIsStoredUnderAnotherPathIsNotAdded()
        {
            // Each stored picture shares only its title or only its description with a site's
            // picture of today; a count still at 2 shows neither was added.
            CopySitePlugins();
            var sameTitel = Picture("Frankfurter Allgemeine", "old.jpg");
            sameTitel.Titel = new Frankfurter_Allgemeine.Infos().Titel;
            var sameDescription = Picture("Starobserver", "old.jpg");
            sameDescription.Description = new Starobserver.Infos().Description;
            Store(sameTitel, sameDescription);

            new Home().Activated(new PluginRuntime());

            Assert.Equal(2, Stored().Count);
        }

        [Fact]
        public void PluginXmlRegistersEachModelUnderItsIdAndThePictureDialogForItsModel()
        {
            var plugin = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugin.xml"));
            var models = plugin.Descendants("Model").ToList();

            // Each Model's class must load from the plugin assembly, since GetType throws
            // otherwise, and must report the element's Id as its ModelId.
            Assert.Equal(3, models.Count);
            foreach (var model in models)
            {
                var type = typeof (Home).Assembly.GetType((string) model.Attribute("ClassName"), true);
                Assert.Equal(new Guid((string) model.Attribute("Id")), ((IWorkflowModel) Activator.CreateInstance(type)).ModelId);
            }
            var dialog = plugin.Descendants("DialogState").Single(state => new Guid((string) state.Attribute("Id")) == PictureSettingsState);
            Assert.Equal(new DlgPictureSettings().ModelId, new Guid((string) dialog.Attribute("WorkflowModel")));
        }

        private void CopySitePlugins()
        {
            foreach (var site in new[] {typeof (Frankfurter_Allgemeine.Infos), typeof (Starobserver.Infos)})
                File.Copy(site.Assembly.Location, Path.Combine(_pluginFolder, Path.GetFileName(site.Assembly.Location)));
        }

        private static IEnumerable<string> Paths()
        {
            return Home.DailyImages.Select(item => item.Labels["Path"]);
        }

        private static string[] Values(IPlugin.IPlugin site)
        {
            return new[] {site.Name, site.Titel, site.Photographer, site.Category, site.Image, site.Description};
        }

        private static List<PictureInfos> Stored()
        {
            // Reloads from the settings file on each call, so it reflects what was last saved.
            return ServiceRegistration.Get<ISettingsManager>().Load<PictureSettings>().PictureSetupList;
        }

        private static PictureInfos Picture(string site, string file)
        {
            // Every text field is derived from the file name, so pictures with different files get
            // distinct labels.
            return new PictureInfos
            {
                PluginTitel = site, ImageOffline = file, Titel = "Title of " + file, Photographer = "Photographer of " + file,
                Category = "Category of " + file, Date = "01.12.2026", Description = "Description of " + file
            };
        }

        private static void Store(params PictureInfos[] pictures)
        {
            // Saves the whole list as one PictureSettings, replacing whatever was stored before.
            ServiceRegistration.Get<ISettingsManager>().Save(new PictureSettings(pictures.ToList()));
        }
    }
}
