/*
 * Exposes the recent-images setting to the view. List and IsVisible read the settings on every
 * access. A subscription to the "RecentImages" setting change raises notifications for both, so
 * bound controls read them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.Common;
using Privito.Common.PubSubEvents;
using Tools.Common.Settings;
using ValUE.Common.Settings;
using System.Collections;

namespace ValUE.ViewModels
{
   public class RecentImagesViewModel : ViewModelBaseExtended
   {
      #region Constructor
      public RecentImagesViewModel() : base()
      {
         EventAggregator.Subscribe<SettingChangedEvent>(e => e.Name == "RecentImages"
                                                          , e =>
                                                            {
                                                               RaisePropertyChanged("List");
                                                               RaisePropertyChanged("IsVisible");
                                                            });
      }
      #endregion Constructor
      #region ViewModel Properties
      public IEnumerable<string> List => ValUESettings.RecentImages;
      /// <summary>
      /// False when the recent list is empty.
      /// </summary>
      public bool IsVisible => ValUESettings.RecentImages.Any();
      #endregion ViewModel Properties
   }
}
