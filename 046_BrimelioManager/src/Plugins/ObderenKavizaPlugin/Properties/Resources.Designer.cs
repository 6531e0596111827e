namespace Brimelio.Manager.Plugins.ObderenKavizaPlugin.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimelio.Manager.Plugins.ObderenKavizaPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Icon connection16 {
            get {
                object obj = ResourceManager.GetObject("connection16", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon connection32 {
            get {
                object obj = ResourceManager.GetObject("connection32", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon connection32_alt {
            get {
                object obj = ResourceManager.GetObject("connection32_alt", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap header {
            get {
                object obj = ResourceManager.GetObject("header", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string KAVIZA_CONNECTIONS_KEY {
            get {
                return ResourceManager.GetString("KAVIZA_CONNECTIONS_KEY", resourceCulture);
            }
        }
        
        internal static string KAVIZA_EXE_PATH {
            get {
                return ResourceManager.GetString("KAVIZA_EXE_PATH", resourceCulture);
            }
        }
        
        internal static string KAVIZA_KEY {
            get {
                return ResourceManager.GetString("KAVIZA_KEY", resourceCulture);
            }
        }
        
        internal static string KAVIZA_PACKAGE_PATH {
            get {
                return ResourceManager.GetString("KAVIZA_PACKAGE_PATH", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_CONNNAME {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_CONNNAME", resourceCulture);
            }
        }

        internal static string KAVIZA_VAL_DELETE_ARGS {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_DELETE_ARGS", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_DELETE_EXE {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_DELETE_EXE", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_INTERACTIVE {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_INTERACTIVE", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_KIOSK {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_KIOSK", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_PORT {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_PORT", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_PROP_ARGS {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_PROP_ARGS", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_PROP_EXE {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_PROP_EXE", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_PROTOCOL {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_PROTOCOL", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_RECONNECT {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_RECONNECT", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_SERVER {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_SERVER", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_START_ARGS {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_START_ARGS", resourceCulture);
            }
        }
        
        internal static string KAVIZA_VAL_START_EXE {
            get {
                return ResourceManager.GetString("KAVIZA_VAL_START_EXE", resourceCulture);
            }
        }
        
        internal static string MRU_PREFIX {
            get {
                return ResourceManager.GetString("MRU_PREFIX", resourceCulture);
            }
        }
        
        internal static string REG_MAIN_KEY_PATH {
            get {
                return ResourceManager.GetString("REG_MAIN_KEY_PATH", resourceCulture);
            }
        }
        
        internal static string SERVERS_SUBKEY {
            get {
                return ResourceManager.GetString("SERVERS_SUBKEY", resourceCulture);
            }
        }
    }
}
