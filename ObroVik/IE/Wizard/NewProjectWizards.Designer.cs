namespace ObroVik.IE.Wizard {
    
    
    /// <summary>
    ///   A strongly-typed resource class: the new-project wizard files (.vsz, .vsdir) written to Extensibility Projects.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NewProjectWizards {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal NewProjectWizards() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ObroVik.IE.Wizard.NewProjectWizards", typeof(NewProjectWizards).Assembly);
                }
                return resourceMan;
            }
        }

        internal static byte[] ADXIEModule {
            get {
                return (byte[])ResourceManager.GetObject("ADXIEModule");
            }
        }

        internal static byte[] ADXIEBar {
            get {
                return (byte[])ResourceManager.GetObject("ADXIEBar");
            }
        }

        internal static byte[] ADXIEToolbar {
            get {
                return (byte[])ResourceManager.GetObject("ADXIEToolbar");
            }
        }

        internal static byte[] ieprojects {
            get {
                return (byte[])ResourceManager.GetObject("ieprojects");
            }
        }
    }
}
