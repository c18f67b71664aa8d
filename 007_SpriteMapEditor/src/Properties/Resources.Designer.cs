namespace SpriteMapEditor.Properties {
    
    
    /// <summary>
    ///   The toolbar images of the map view, read from Resources.resx.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SpriteMapEditor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap Play {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Play"))); }
        }
        
        internal static System.Drawing.Bitmap Stop {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Stop"))); }
        }
        
        internal static System.Drawing.Bitmap Pause {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Pause"))); }
        }
        
        internal static System.Drawing.Bitmap Letterbox {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Letterbox"))); }
        }
        
        internal static System.Drawing.Bitmap ZoomIn {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ZoomIn"))); }
        }
        
        internal static System.Drawing.Bitmap ZoomOut {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ZoomOut"))); }
        }
    }
}
