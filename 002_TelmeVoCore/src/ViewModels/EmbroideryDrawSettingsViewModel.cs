/*
 * Reads and writes the pen line correction value kept in the user profile. Setting the value saves
 * the profile and then passes the value to the canvas document of the edit delegate. The delegate
 * is held weakly, so if the canvas has been collected, only the profile is updated.
 */
using System;
using TelmeVo.Core.Models.DataBase;
using FreeEditView.Core;

namespace TelmeVo.Core.ViewModels
{
    public class EmbroideryDrawSettingsViewModel : BaseViewModel
    {
        public WeakReference<ICanvasEditDelegate> EditDelegate { get; set; }
        /// <summary>
        /// The setter does not check the value against these bounds; they are there for callers to
        /// read.
        /// </summary>
        public readonly int MinPenLineCorrection = 0;
        public readonly int MaxPenLineCorrection = 100;
        public int CurrentPenLineCorrection
        {
            get
            {
                return DataContext.Instance.UserProfile.EmbroideryDrawPenLineCorrection;
            }
            set
            {
                DataContext.Instance.UserProfile.EmbroideryDrawPenLineCorrection = value;
                DataContext.Instance.SaveUserProfile();
                ChangePenLineCorrection();
            }
        }
        private void ChangePenLineCorrection()
        {
            GetCanvasEditDelegate()?.Document.ChangePenLineCorrection(CurrentPenLineCorrection);
        }
        private ICanvasEditDelegate GetCanvasEditDelegate()
        {
            // A missing reference and a collected target both give null, so
            // ChangePenLineCorrection then does nothing.
            if (EditDelegate == null || !EditDelegate.TryGetTarget(out ICanvasEditDelegate eDelegate))
            {
                return null;
            }
            return eDelegate;
        }
    }
}
