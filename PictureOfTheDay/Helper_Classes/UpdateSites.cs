/*
 * Finds picture plugins and records each plugin's current picture. It loads every .dll in a
 * folder, creates each public non-abstract type implementing IPlugin.IPlugin, and turns each
 * plugin's data into a PictureInfos. A record is kept only if its local path, title and
 * description are all new, and for each kept record an asynchronous download of the image starts.
 * The static PictureSetupList is the list shared with Home and the dialogs, and it is saved to
 * settings when the scan ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using MediaPortal.Common;
using MediaPortal.Common.PathManager;
using MediaPortal.Common.Settings;
using PictureOfTheDay.Settings;


    namespace PictureOfTheDay.Helper_Classes
    {
        public class UpdateSites
        {
           
            public static List<PictureInfos> PictureSetupList = new List<PictureInfos>();

            public static void LoadPlugins(string path)
            {
                // GetFiles does not search subfolders.
                string[] files = Directory.GetFiles(path);

                // Replaces the shared list with the saved copy on each call, so entries added only
                // in memory are dropped.
                PictureSetupList = ServiceRegistration.Get<ISettingsManager>().Load<PictureSettings>().PictureSetupList ??
                                   new List<PictureInfos>();

                // The extension check is case-sensitive, so a file ending in ".DLL" is not loaded.
                // Errors from Assembly.LoadFrom or GetTypes propagate out of this method.
                foreach (var modul in from file in files
                    select new {file, fileInfo = new FileInfo(file)}
                    into a
                    where (a.fileInfo.Extension.Equals(".dll"))
                    select GetModul(a.file, typeof (IPlugin.IPlugin))
                    into dictionary
                    from a in dictionary
                    select a)
                {
                    IPlugin.IPlugin plugin = modul.Value as IPlugin.IPlugin;

                    if (plugin == null)
                        continue;

                    PictureInfos pi = new PictureInfos
                    {
                        PluginTitel = plugin.Name,
                        Date = DateTime.Today.ToShortDateString(),
                        Titel = plugin.Titel,
                        Category = plugin.Category,
                        Description = plugin.Description,
                        ImageOnline = plugin.Image,
                        ImageOffline = GetOfflinePath(plugin.Name, DateTime.Today.ToString("yyyy-MM-dd"), plugin.Image),
                        Photographer = plugin.Photographer
                    };



                    // The local path is built from the plugin name and the date as yyyy-MM-dd, so
                    // running a second time on the same day produces the same path and the plugin
                    // is skipped.
                    if(!IsNewImage(pi))
                        continue;


                    if (!IsNewTitel(pi))
                        continue;

                    if (!IsNewDescription(pi))
                        continue;

                    // The list is saved below while downloads may still be running, so a saved
                    // entry can point to a file that is not yet complete.
                    PictureSetupList.Add(pi);
                    SaveImage(plugin.Image, pi.ImageOffline);

                }

                //save
                ServiceRegistration.Get<ISettingsManager>().Save(new PictureSettings(PictureSetupList));


            }

            /// <summary>
            /// Builds &lt;DATA&gt;\PictureOfTheDay\&lt;name&gt;\&lt;date&gt;&lt;extension&gt; and
            /// creates the folder if needed; an image URL ending in "pic.jpg" yields the date as
            /// yyyy-MM-dd followed by ".jpg".
            /// </summary>
            private static string GetOfflinePath(string name, string date, string online)
            {
                string path = Path.Combine(ServiceRegistration.Get<IPathManager>().GetPath("<DATA>") + "\\PictureOfTheDay", name);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // A URL without a dot makes LastIndexOf return -1, and Substring then throws
                // ArgumentOutOfRangeException. Anything after the last dot, such as a query
                // string, becomes part of the file name.
                return Path.Combine(path,
                    date + online.Substring(online.LastIndexOf(@".", StringComparison.Ordinal)));
            }

            private static bool IsNewImage(PictureInfos pi)
            {
                // Each IsNew check returns true on an empty list, because All over no elements is
                // true.
                return PictureSetupList.All(piOld => piOld.ImageOffline != pi.ImageOffline);
            }

            private static bool IsNewDescription(PictureInfos pi)
            {
                return PictureSetupList.All(piOld => piOld.Description != pi.Description);
            }

            private static bool IsNewTitel(PictureInfos pi)
            {
                return PictureSetupList.All(piOld => piOld.Titel != pi.Titel);
            }


            private static void SaveImage(string url, string path)
            {

                //create the web client instance
                WebClient wcDownload = new WebClient();
                // The client is disposed only when the download completes, since the download runs
                // after this method has returned.
                wcDownload.DownloadFileCompleted += (sender, e) => wcDownload.Dispose();

                //initiate the download
                wcDownload.DownloadFileAsync(new Uri(url), path);
            }


            private static Dictionary<string, object> GetModul(string pFileName, Type pTypeInterface)
            {
                var modules = new Dictionary<string, object>();

                Assembly aModuleToLoad = Assembly.LoadFrom(pFileName);
                // The interface is looked up by its full name with case ignored. Types without a
                // public parameterless constructor make CreateInstance throw exceptions other than
                // the caught one, and these propagate.
                foreach (var type in aModuleToLoad.GetTypes()
                    .Where(type => type.IsPublic && !type.IsAbstract)
                    .Select(type => new {type, typeInterface = type.GetInterface(pTypeInterface.ToString(), true)})
                    .Where(a => a.typeInterface != null)
                    .Select(a => a.type))
                    {
                        object instance;
                        try
                        {
                            instance = Activator.CreateInstance(type);
                        }
                        catch (TargetInvocationException)
                        {
                            // A plugin whose constructor throws, e.g. because its page cannot be
                            // downloaded, is skipped.
                            continue;
                        }
                        // Entries are keyed by the simple type name, and Add throws if two
                        // matching types in one assembly share that name.
                        modules.Add(type.Name, instance);
                    }
                return modules;
            }
        }
    }
