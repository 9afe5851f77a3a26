namespace ObroVik.IE.Wizard {
    
    
    /// <summary>
    ///   A strongly-typed resource class: the files of a new project: project files, modules, AssemblyInfo and the other files the new-project wizard writes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NewProjectTemplates {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal NewProjectTemplates() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ObroVik.IE.Wizard.NewProjectTemplates", typeof(NewProjectTemplates).Assembly);
                }
                return resourceMan;
            }
        }

        internal static byte[] Application {
            get {
                return (byte[])ResourceManager.GetObject("Application");
            }
        }

        internal static string AssemblyInfo_cs {
            get {
                return ResourceManager.GetString("AssemblyInfo_cs");
            }
        }

        internal static string AssemblyInfo_js {
            get {
                return ResourceManager.GetString("AssemblyInfo_js");
            }
        }

        internal static string AssemblyInfo_pas {
            get {
                return ResourceManager.GetString("AssemblyInfo_pas");
            }
        }

        internal static string AssemblyInfo_vb {
            get {
                return ResourceManager.GetString("AssemblyInfo_vb");
            }
        }

        internal static string AssemblyInfo_vc {
            get {
                return ResourceManager.GetString("AssemblyInfo_vc");
            }
        }

        internal static string IEBarModule_cs {
            get {
                return ResourceManager.GetString("IEBarModule_cs");
            }
        }

        internal static string IEBarModule_h_vc {
            get {
                return ResourceManager.GetString("IEBarModule_h_vc");
            }
        }

        internal static string IEBarModule_js {
            get {
                return ResourceManager.GetString("IEBarModule_js");
            }
        }

        internal static string IEBarModule_pas {
            get {
                return ResourceManager.GetString("IEBarModule_pas");
            }
        }

        internal static string IEBarModule_vb {
            get {
                return ResourceManager.GetString("IEBarModule_vb");
            }
        }

        internal static string IEBarModule_vc {
            get {
                return ResourceManager.GetString("IEBarModule_vc");
            }
        }

        internal static string IEModule_cs {
            get {
                return ResourceManager.GetString("IEModule_cs");
            }
        }

        internal static string IEModule_h_vc {
            get {
                return ResourceManager.GetString("IEModule_h_vc");
            }
        }

        internal static string IEModule_js {
            get {
                return ResourceManager.GetString("IEModule_js");
            }
        }

        internal static string IEModule_pas {
            get {
                return ResourceManager.GetString("IEModule_pas");
            }
        }

        internal static string IEModule_vb {
            get {
                return ResourceManager.GetString("IEModule_vb");
            }
        }

        internal static string IEModule_vc {
            get {
                return ResourceManager.GetString("IEModule_vc");
            }
        }

        internal static string IEToolBarModule_cs {
            get {
                return ResourceManager.GetString("IEToolBarModule_cs");
            }
        }

        internal static string IEToolBarModule_js {
            get {
                return ResourceManager.GetString("IEToolBarModule_js");
            }
        }

        internal static string IEToolBarModule_vb {
            get {
                return ResourceManager.GetString("IEToolBarModule_vb");
            }
        }

        internal static string IEToolbarModule_h_vc {
            get {
                return ResourceManager.GetString("IEToolbarModule_h_vc");
            }
        }

        internal static string IEToolbarModule_pas {
            get {
                return ResourceManager.GetString("IEToolbarModule_pas");
            }
        }

        internal static string IEToolbarModule_vc {
            get {
                return ResourceManager.GetString("IEToolbarModule_vc");
            }
        }

        internal static string Icons {
            get {
                return ResourceManager.GetString("Icons");
            }
        }

        internal static string MyIEAddon_cs {
            get {
                return ResourceManager.GetString("MyIEAddon_cs");
            }
        }

        internal static string MyIEAddon_filters_vcx {
            get {
                return ResourceManager.GetString("MyIEAddon_filters_vcx");
            }
        }

        internal static string MyIEAddon_js {
            get {
                return ResourceManager.GetString("MyIEAddon_js");
            }
        }

        internal static string MyIEAddon_pas {
            get {
                return ResourceManager.GetString("MyIEAddon_pas");
            }
        }

        internal static string MyIEAddon_vb {
            get {
                return ResourceManager.GetString("MyIEAddon_vb");
            }
        }

        internal static string MyIEAddon_vc {
            get {
                return ResourceManager.GetString("MyIEAddon_vc");
            }
        }

        internal static string MyIEAddon_vcx {
            get {
                return ResourceManager.GetString("MyIEAddon_vcx");
            }
        }

        internal static string MyIEBar_cs {
            get {
                return ResourceManager.GetString("MyIEBar_cs");
            }
        }

        internal static string MyIEBar_filters_vcx {
            get {
                return ResourceManager.GetString("MyIEBar_filters_vcx");
            }
        }

        internal static string MyIEBar_js {
            get {
                return ResourceManager.GetString("MyIEBar_js");
            }
        }

        internal static string MyIEBar_pas {
            get {
                return ResourceManager.GetString("MyIEBar_pas");
            }
        }

        internal static string MyIEBar_vb {
            get {
                return ResourceManager.GetString("MyIEBar_vb");
            }
        }

        internal static string MyIEBar_vc {
            get {
                return ResourceManager.GetString("MyIEBar_vc");
            }
        }

        internal static string MyIEBar_vcx {
            get {
                return ResourceManager.GetString("MyIEBar_vcx");
            }
        }

        internal static string MyIEToolbar_cs {
            get {
                return ResourceManager.GetString("MyIEToolbar_cs");
            }
        }

        internal static string MyIEToolbar_filters_vcx {
            get {
                return ResourceManager.GetString("MyIEToolbar_filters_vcx");
            }
        }

        internal static string MyIEToolbar_js {
            get {
                return ResourceManager.GetString("MyIEToolbar_js");
            }
        }

        internal static string MyIEToolbar_pas {
            get {
                return ResourceManager.GetString("MyIEToolbar_pas");
            }
        }

        internal static string MyIEToolbar_vb {
            get {
                return ResourceManager.GetString("MyIEToolbar_vb");
            }
        }

        internal static string MyIEToolbar_vc {
            get {
                return ResourceManager.GetString("MyIEToolbar_vc");
            }
        }

        internal static string MyIEToolbar_vcx {
            get {
                return ResourceManager.GetString("MyIEToolbar_vcx");
            }
        }

        internal static string Resources {
            get {
                return ResourceManager.GetString("Resources");
            }
        }

        internal static byte[] SampleIcon1 {
            get {
                return (byte[])ResourceManager.GetObject("SampleIcon1");
            }
        }

        internal static byte[] SampleIcon2 {
            get {
                return (byte[])ResourceManager.GetObject("SampleIcon2");
            }
        }

        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings");
            }
        }

        internal static string Stdafx_h_vc {
            get {
                return ResourceManager.GetString("Stdafx_h_vc");
            }
        }

        internal static string Stdafx_vc {
            get {
                return ResourceManager.GetString("Stdafx_vc");
            }
        }
    }
}
