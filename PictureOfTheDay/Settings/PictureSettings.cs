/*
 * Stores the list of picture records as a user-scoped setting through the MediaPortal settings
 * manager.
 */
using System.Collections.Generic;
using MediaPortal.Common.Settings;
using PictureOfTheDay.Helper_Classes;

namespace PictureOfTheDay.Settings
{
    public class PictureSettings 
    {
        /// <summary>
        /// The parameterless constructor starts with an empty list rather than null.
        /// </summary>
        public PictureSettings()
        {
            PictureSetupList = new List<PictureInfos>();
        }

        public PictureSettings(List<PictureInfos> list)
        {
            PictureSetupList = list;
        }

        /// <summary>
        /// User scope with a default of null, so a loaded list can be null.
        /// </summary>
        [Setting(SettingScope.User, null)]
        public List<PictureInfos> PictureSetupList { get; set; }
    }
}
