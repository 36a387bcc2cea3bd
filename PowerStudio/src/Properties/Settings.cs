/*
 * Partial part of the Settings class, adding an empty public constructor and two empty handlers
 * for setting-changing and settings-saving events.
 */
namespace PowerStudio.Properties {
    
    public sealed partial class Settings {
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
