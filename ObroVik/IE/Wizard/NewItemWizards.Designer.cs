namespace ObroVik.IE.Wizard {
    
    
    /// <summary>
    ///   A strongly-typed resource class: the add-item wizard files (.vsz, .vsdir) written to the item template folders.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NewItemWizards {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal NewItemWizards() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ObroVik.IE.Wizard.NewItemWizards", typeof(NewItemWizards).Assembly);
                }
                return resourceMan;
            }
        }

        internal static byte[] IEModule {
            get {
                return (byte[])ResourceManager.GetObject("IEModule");
            }
        }

        internal static byte[] IEBar {
            get {
                return (byte[])ResourceManager.GetObject("IEBar");
            }
        }

        internal static byte[] IEToolbar {
            get {
                return (byte[])ResourceManager.GetObject("IEToolbar");
            }
        }

        internal static byte[] IESharedMemory {
            get {
                return (byte[])ResourceManager.GetObject("IESharedMemory");
            }
        }

        internal static byte[] ieitems {
            get {
                return (byte[])ResourceManager.GetObject("ieitems");
            }
        }
    }
}
