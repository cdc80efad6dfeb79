namespace Gardenor.Client.Reviewer.Properties {
    /// <summary>
    /// 通过基类提供 SettingsBase 的某些使用功能和特性，使该类能够支持设置。
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// 转换后，整体宽度。
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("646")]
        public int ConvertedControlWidth {
            get {
                return ((int)(this["ConvertedControlWidth"]));
            }
        }
        
        /// <summary>
        /// 转换后，上盖区域高度。
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("40")]
        public int ConvertedCcbControlHeight {
            get {
                return ((int)(this["ConvertedCcbControlHeight"]));
            }
        }
        
        /// <summary>
        /// 转换后，下盖区域高度。
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("260")]
        public int ConvertedFcbControlHeight {
            get {
                return ((int)(this["ConvertedFcbControlHeight"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int LoadDoneSleep_ms {
            get {
                return ((int)(this["LoadDoneSleep_ms"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LoadConstantly {
            get {
                return ((bool)(this["LoadConstantly"]));
            }
        }
        
        /// <summary>
        /// 读取图像数据开关。
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LoadImageRequired {
            get {
                return ((bool)(this["LoadImageRequired"]));
            }
        }
        
        /// <summary>
        /// 转换热键。
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("F5")]
        public global::System.Windows.Forms.Keys ConvertHotKey {
            get {
                return ((global::System.Windows.Forms.Keys)(this["ConvertHotKey"]));
            }
        }
        
        /// <summary>
        /// 下盖显示方式。
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Tab")]
        public string FcbInfoShowMode {
            get {
                return ((string)(this["FcbInfoShowMode"]));
            }
        }
    }
}
