namespace ObroVik.SetupWizard {
    
    
    /// <summary>
    ///   A strongly-typed resource class: the setup-project (.vdproj) template.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SetupProject {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal SetupProject() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ObroVik.SetupWizard.SetupProject", typeof(SetupProject).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   The .vdproj text, with the $...$ placeholders that SetupWizardForm fills.
        /// </summary>
        internal static string Setup {
            get {
                return ResourceManager.GetString("Setup");
            }
        }
    }
}
