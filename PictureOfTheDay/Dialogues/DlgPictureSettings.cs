/*
 * Lets the user delete the picture chosen on the home screen. Delete removes that picture's entry
 * from the saved settings and its downloaded file, then pushes the shortened list into UpdateSites
 * and rebuilds the home grid.
 */
using PictureOfTheDay.Helper_Classes;
using PictureOfTheDay.Models;
using PictureOfTheDay.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MediaPortal.Common;
using MediaPortal.Common.Settings;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Workflow;

namespace PictureOfTheDay.Dialogues
{

    // DialogSetting
    internal  class DlgPictureSettings : IWorkflowModel
    {
        #region ID

        public const string MODEL_ID_STR = "4C6274F6-B89D-4DF0-A5A5-BEA4405DC373";

        #endregion
        public static string SelectedImage = string.Empty;

        #region Actions

        public void Init()
        {
        }

        public void Background()
        {

        }

        public void Sreensaver()
        {

        }

        /// <summary>
        /// Matches on Home.SelectedImage, the offline path set by Home.Selected, and not on this
        /// class's own SelectedImage field. If no entry matches, the list is saved back unchanged.
        /// </summary>
        public void Delete()
        {
            var list = ServiceRegistration.Get<ISettingsManager>().Load<PictureSettings>().PictureSetupList;

            // The Where is evaluated lazily over the same list that Remove changes, so the break
            // must follow right after the removal. Enumerating a List after it has been modified
            // throws InvalidOperationException.
            foreach (var pi in list.Where(pi => pi.ImageOffline == Home.SelectedImage))
            {
                list.Remove(pi);
                File.Delete(pi.ImageOffline);
                break;
            }

            // Save first and then share the list, so settings and the in-memory list hold the same
            // entries before the grid is rebuilt.
            ServiceRegistration.Get<ISettingsManager>().Save(new PictureSettings(list));
            UpdateSites.PictureSetupList = list;


            // Rebuilds the grid with no plugin filter, even if a single site was being shown.
            Home.FillPlugins();


        }
        #endregion

        #region WorkFlow

        public Guid ModelId
        {
            get { return new Guid(MODEL_ID_STR); }
        }

        public bool CanEnterState(NavigationContext oldContext, NavigationContext newContext)
        {
            return true;
        }

        public void EnterModelContext(NavigationContext oldContext, NavigationContext newContext)
        {
            Init();
        }

        public void ExitModelContext(NavigationContext oldContext, NavigationContext newContext)
        {
        }

        public void ChangeModelContext(NavigationContext oldContext, NavigationContext newContext, bool push)
        {
        }

        public void Deactivate(NavigationContext oldContext, NavigationContext newContext)
        {
        }

        public void Reactivate(NavigationContext oldContext, NavigationContext newContext)
        {
        }

        public void UpdateMenuActions(NavigationContext context, IDictionary<Guid, WorkflowAction> actions)
        {
        }

        public ScreenUpdateMode UpdateScreen(NavigationContext context, ref String screen)
        {
            return ScreenUpdateMode.AutoWorkflowManager;
        }
        #endregion
    }
}
