namespace ObroVik.IE.Wizard {
    
    
    /// <summary>
    ///   A strongly-typed resource class: the sources that the add-item wizards write.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NewItemTemplates {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal NewItemTemplates() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ObroVik.IE.Wizard.NewItemTemplates", typeof(NewItemTemplates).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string MyIEBar_cpp {
            get {
                return ResourceManager.GetString("MyIEBar_cpp");
            }
        }

        internal static string MyIEBar_cs {
            get {
                return ResourceManager.GetString("MyIEBar_cs");
            }
        }

        internal static string MyIEBar_h {
            get {
                return ResourceManager.GetString("MyIEBar_h");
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

        internal static string MyIEModule_cpp {
            get {
                return ResourceManager.GetString("MyIEModule_cpp");
            }
        }

        internal static string MyIEModule_cs {
            get {
                return ResourceManager.GetString("MyIEModule_cs");
            }
        }

        internal static string MyIEModule_h {
            get {
                return ResourceManager.GetString("MyIEModule_h");
            }
        }

        internal static string MyIEModule_js {
            get {
                return ResourceManager.GetString("MyIEModule_js");
            }
        }

        internal static string MyIEModule_pas {
            get {
                return ResourceManager.GetString("MyIEModule_pas");
            }
        }

        internal static string MyIEModule_vb {
            get {
                return ResourceManager.GetString("MyIEModule_vb");
            }
        }

        internal static string MyIEToolbar_cpp {
            get {
                return ResourceManager.GetString("MyIEToolbar_cpp");
            }
        }

        internal static string MyIEToolbar_cs {
            get {
                return ResourceManager.GetString("MyIEToolbar_cs");
            }
        }

        internal static string MyIEToolbar_h {
            get {
                return ResourceManager.GetString("MyIEToolbar_h");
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

        internal static string SharedData_cpp {
            get {
                return ResourceManager.GetString("SharedData_cpp");
            }
        }

        internal static string SharedData_cs {
            get {
                return ResourceManager.GetString("SharedData_cs");
            }
        }

        internal static string SharedData_h {
            get {
                return ResourceManager.GetString("SharedData_h");
            }
        }

        internal static string SharedData_js {
            get {
                return ResourceManager.GetString("SharedData_js");
            }
        }

        internal static string SharedData_pas {
            get {
                return ResourceManager.GetString("SharedData_pas");
            }
        }

        internal static string SharedData_vb {
            get {
                return ResourceManager.GetString("SharedData_vb");
            }
        }
    }
}
