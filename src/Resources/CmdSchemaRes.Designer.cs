namespace Velvevio.Dottest.Tool.App.Resources {
    /// <summary>
    ///   Klasa zasobu wymagająca pisania tekstu itd.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie przez narzędzie StronglyTypedResourceBuilder
    // klasa za pośrednictwem narzędzia, takiego jak ResGen lub Visual Studio.
    // Aby dodać członka lub usunąć, należy edytować plik ResX, a następnie
    // ponownie uruchomić narzędzie ResGen z opcją /str lub ponownie uruchomić narzędzie Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CmdSchemaRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CmdSchemaRes() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie klasy ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velvevio.Dottest.Tool.App.Resources.CmdSchemaRes", typeof(CmdSchemaRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów za pomocą tej zaawansowanej klasy zasobów.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CONFIG_SWITCH_DESC {
            get {
                return ResourceManager.GetString("CONFIG_SWITCH_DESC", resourceCulture);
            }
        }

        internal static string CONFIGS_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("CONFIGS_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string COVERAGE_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("COVERAGE_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string DYN_COV_SWITCH_DESC {
            get {
                return ResourceManager.GetString("DYN_COV_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string ENCODEPASS_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("ENCODEPASS_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string ENCODEPASS_SWITCH_DESC {
            get {
                return ResourceManager.GetString("ENCODEPASS_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string EXCLUDE_SWITCH_DESC {
            get {
                return ResourceManager.GetString("EXCLUDE_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string EXE_SWITCH_DESC {
            get {
                return ResourceManager.GetString("EXE_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string FAIL_SWITCH_DESC {
            get {
                return ResourceManager.GetString("FAIL_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string HELP_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("HELP_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string HELP_SWITCH_DESC {
            get {
                return ResourceManager.GetString("HELP_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string INCLUDE_SWITCH_DESC {
            get {
                return ResourceManager.GetString("INCLUDE_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string LIST_CONFIGS_SWITCH_DESC {
            get {
                return ResourceManager.GetString("LIST_CONFIGS_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string MACHINE_ID_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("MACHINE_ID_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string MACHINE_ID_SWITCH_DESC {
            get {
                return ResourceManager.GetString("MACHINE_ID_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string NOBUILD_SWITCH_DESC {
            get {
                return ResourceManager.GetString("NOBUILD_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string OUT_SWITCH_DESC {
            get {
                return ResourceManager.GetString("OUT_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string PROJECT_CONFIG_SWITCH_DESC {
            get {
                return ResourceManager.GetString("PROJECT_CONFIG_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string PROJECT_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("PROJECT_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string PROJECT_SWITCH_DESC {
            get {
                return ResourceManager.GetString("PROJECT_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string PROPERTY_SWITCH_DESC {
            get {
                return ResourceManager.GetString("PROPERTY_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string PUBLISH_SWITCH_DESC {
            get {
                return ResourceManager.GetString("PUBLISH_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string REFERENCE_SWITCH_DESC {
            get {
                return ResourceManager.GetString("REFERENCE_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string REPORT_SWITCH_DESC {
            get {
                return ResourceManager.GetString("REPORT_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string RESOURCE_SWITCH_DESC {
            get {
                return ResourceManager.GetString("RESOURCE_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string RESOURCED_DESC {
            get {
                return ResourceManager.GetString("RESOURCED_DESC", resourceCulture);
            }
        }
        
        internal static string SETTINGS_SWITCH_DESC {
            get {
                return ResourceManager.GetString("SETTINGS_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string SHOW_SETTINGS_SWITCH_DESC {
            get {
                return ResourceManager.GetString("SHOW_SETTINGS_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string SHOWSETTINGS_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("SHOWSETTINGS_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string SOLUTION_CONFIG_SWITCH_DESC {
            get {
                return ResourceManager.GetString("SOLUTION_CONFIG_SWITCH_DESC", resourceCulture);
            }
        }
		
        internal static string SOLUTION_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("SOLUTION_SCHEMA_DESC", resourceCulture);
            }
        }
		
        internal static string SOLUTION_SWITCH_DESC {
            get {
                return ResourceManager.GetString("SOLUTION_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string STATIC_COV_SWITCH_DESC {
            get {
                return ResourceManager.GetString("STATIC_COV_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string TARGET_PLATFORM_SWITCH_DESC {
            get {
                return ResourceManager.GetString("TARGET_PLATFORM_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string TESTTAGFILTER_SWITCH_DESC {
            get {
                return ResourceManager.GetString("TESTTAGFILTER_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string TIA_REF_CVG_SWITCH_DESC {
            get {
                return ResourceManager.GetString("TIA_REF_CVG_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string TIA_REF_REP_SWITCH_DESC {
            get {
                return ResourceManager.GetString("TIA_REF_REP_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string VERSION_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("VERSION_SCHEMA_DESC", resourceCulture);
            }
        }
        
        internal static string VERSION_SWITCH_DESC {
            get {
                return ResourceManager.GetString("VERSION_SWITCH_DESC", resourceCulture);
            }
        }
        
        internal static string WEBSITE_SCHEMA_DESC {
            get {
                return ResourceManager.GetString("WEBSITE_SCHEMA_DESC", resourceCulture);
            }
        }
		
        internal static string WEBSITE_SWITCH_DESC {
            get {
                return ResourceManager.GetString("WEBSITE_SWITCH_DESC", resourceCulture);
            }
        }
    }
}
