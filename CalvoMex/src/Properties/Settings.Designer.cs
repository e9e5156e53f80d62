namespace CalvoMex.Properties {
    
    
    /// <summary>
    ///   The user settings of the library: the folder the licence burner saved to last.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserSavePath {
            get {
                return ((string)(this["UserSavePath"]));
            }
            set {
                this["UserSavePath"] = value;
            }
        }
    }
}
