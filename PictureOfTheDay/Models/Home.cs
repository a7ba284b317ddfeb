/*
 * Drives the home screen grid of daily pictures. On plugin activation and on each entry into the
 * model, it rescans the picture plugins through UpdateSites. It then fills the static DailyImages
 * list from UpdateSites.PictureSetupList, with or without a filter by plugin title. Selecting an
 * item records its local path in static fields read by DlgPictureSettings, then pushes another
 * workflow state.
 */
using MediaPortal.Common;
using MediaPortal.Common.PluginManager;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Workflow;
using PictureOfTheDay.Helper_Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PictureOfTheDay.Models
{
	public class Home : IWorkflowModel, IPluginStateTracker
	{
		#region ID

		public const string MODEL_ID_STR = "1E007FF2-AE28-4548-80EE-51168F2542A9";
		/// <summary>
		/// Key in AdditionalProperties under which each grid item carries its local image path.
		/// </summary>
		public const string IMAGE_PATH = "path";

		#endregion

		#region Variables

		public static ItemsList DailyImages = new ItemsList();

		public static string SelectedImage = string.Empty;

		#endregion

		#region Actions

		public void Init()
		{
			Update();
			FillPlugins();
		}

		public void Selected(ListItem item)
		{
			// Both copies are set, and DlgPictureSettings.Delete reads the one on Home.
			SelectedImage = (string) item.AdditionalProperties[IMAGE_PATH];
			Dialogues.DlgPictureSettings.SelectedImage = SelectedImage;
			ServiceRegistration.Get<IWorkflowManager>().NavigatePushAsync(new Guid("E84751C7-A3B8-4A28-A0EA-282B05E35C94"));
		}

		public static void FillPlugins()
		{
			DailyImages.Clear();
			var list = new List<string>();

			// Entries that share a local path are shown once, with the first entry winning.
			// FireChange runs once after all items are added, so the UI refreshes a single time.
			foreach (var pi in UpdateSites.PictureSetupList.Where(pi => !list.Contains(pi.ImageOffline)))
			{
				list.Add(pi.ImageOffline);
				FillDailyImages(pi);
			}

			DailyImages.FireChange();
		}

		public static void FillPlugins(string pluginTitel)
		{
			DailyImages.Clear();
			var list = new List<string>();

			// Same dedup as above, restricted to entries whose PluginTitel equals the argument
			// exactly.
			foreach (
				var pi in
					UpdateSites.PictureSetupList.Where(pi => !list.Contains(pi.ImageOffline))
						.Where(pi => pi.PluginTitel == pluginTitel))
			{
				list.Add(pi.ImageOffline);

				FillDailyImages(pi);
			}

			DailyImages.FireChange();
		}


		private static void FillDailyImages(PictureInfos pi)
		{
			ListItem item = new ListItem();
			item.AdditionalProperties[IMAGE_PATH] = pi.ImageOffline;
			item.SetLabel("Path", pi.ImageOffline);
			item.SetLabel("Titel", pi.Titel);
			item.SetLabel("Photographer", pi.Photographer);
			item.SetLabel("Category", pi.Category);
			item.SetLabel("Date", pi.Date);
			item.SetLabel("Description", pi.Description);
			// Every item is added already marked as selected.
			item.Selected = true;

			DailyImages.Add(item);
		}

		private static void Update()
		{
			// The plugin folder is relative to the process's current directory, not to this
			// assembly.
			UpdateSites.LoadPlugins(Environment.CurrentDirectory + "\\Plugins\\PictureOfTheDay\\");
		}

		public void Activated(PluginRuntime pluginRuntime)
		{
			Update();
		}

		public bool RequestEnd()
		{
			return true;
		}

		public void Stop()
		{
		}

		public void Continue()
		{
		}

		void IPluginStateTracker.Shutdown()
		{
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
