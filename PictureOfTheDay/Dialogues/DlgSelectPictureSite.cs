/*
 * Offers a filter over the downloaded pictures by source plugin. Init lists each distinct plugin
 * title once, in the order it first appears in UpdateSites.PictureSetupList, and then adds a final
 * "All" entry. Selected stores the chosen title in a static field and has Home rebuild its grid,
 * either filtered to that title or unfiltered.
 */
using PictureOfTheDay.Helper_Classes;
using PictureOfTheDay.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Workflow;

namespace PictureOfTheDay.Dialogues
{
    internal  class DlgSelectPictureSite : IWorkflowModel
    {
        #region ID

        public const string MODEL_ID_STR = "051C2B61-840F-48DE-AC19-1405F14D468A";

        #endregion

        #region Variables

        public ItemsList Items = new ItemsList();
        /// <summary>
        /// Key in AdditionalProperties under which each list item carries its plugin title, read
        /// back by Selected.
        /// </summary>
        public const string NAME = "name";
        /// <summary>
        /// Holds the last chosen title, including the literal "All".
        /// </summary>
        public static string PluginTitel = string.Empty;

        #endregion

        #region Actions

        public void Init()
        {
            Items.Clear();
            var list = new List<string>();

            // The lambda captures list and is checked for each element while the loop adds to it,
            // so repeats are skipped. For entries titled A, B, A, the items become A, B and then
            // All.
            foreach (var pi in UpdateSites.PictureSetupList.Where(pi => !list.Contains(pi.PluginTitel)))
            {
                list.Add(pi.PluginTitel);

                ListItem item = new ListItem();
                item.AdditionalProperties[NAME] = pi.PluginTitel;
                item.SetLabel("Name", pi.PluginTitel);
                Items.Add(item);
            }

            ListItem all = new ListItem();
            all.AdditionalProperties[NAME] = "All";
            all.SetLabel("Name", "All");
            Items.Add(all);
        }

        public void Selected(ListItem item)
        {
            PluginTitel = (string) item.AdditionalProperties[NAME];

            // An item whose title is the text "All" also takes this branch, so it shows every
            // picture.
            if (PluginTitel == "All")
            {
                Home.FillPlugins();
            }
            else
            {
                Home.FillPlugins(PluginTitel);
            }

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
