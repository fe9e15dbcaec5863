namespace Evdador.Podium.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Built on the first call to ResourceManager and then shared by every property here. The
        /// null check is not locked, so two threads making the first call together may each create
        /// one, and the one assigned last is kept.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null means each lookup uses the calling thread's CurrentUICulture, falling back through
        /// parent cultures to the neutral resources.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Every member is static, so nothing here needs an instance.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the namespace-qualified name of the embedded
                    // resources. If the namespace or resource file is renamed without regenerating
                    // this class, every lookup throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evdador.Podium.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // This field is static, so a value set here applies to every lookup through this
                // class on all threads. The threads' own CurrentUICulture stays unchanged.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ActorDisabled {
            get {
                // Keys are matched case-sensitively. A name with no entry in the chosen culture or
                // its fallbacks gives null rather than an exception.
                object obj = ResourceManager.GetObject("ActorDisabled", resourceCulture);
                // A null lookup result passes through the cast unchanged. An entry stored under
                // this name as any type other than byte[] makes the cast throw
                // InvalidCastException.
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ActorEnabled {
            get {
                // Each property passes its own name as the key, so renaming a property without
                // renaming the resource entry breaks the lookup.
                object obj = ResourceManager.GetObject("ActorEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] AddDisabled {
            get {
                object obj = ResourceManager.GetObject("AddDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] AddEnabled {
            get {
                object obj = ResourceManager.GetObject("AddEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ClearSelectionDisabled {
            get {
                object obj = ResourceManager.GetObject("ClearSelectionDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ClearSelectionEnabled {
            get {
                object obj = ResourceManager.GetObject("ClearSelectionEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ColourOptions {
            get {
                object obj = ResourceManager.GetObject("ColourOptions", resourceCulture);
                // The cast fails if this entry holds raw bytes instead of a bitmap.
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ContinueRecording {
            get {
                object obj = ResourceManager.GetObject("ContinueRecording", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] CopyDisabled {
            get {
                object obj = ResourceManager.GetObject("CopyDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] CopyEnabled {
            get {
                object obj = ResourceManager.GetObject("CopyEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] CropDisabled {
            get {
                object obj = ResourceManager.GetObject("CropDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] CropEnabled {
            get {
                object obj = ResourceManager.GetObject("CropEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] CutDisabled {
            get {
                // CutButton.SetDisabledImage decodes these bytes with Image.FromStream, so they
                // must be in a format GDI+ can load.
                object obj = ResourceManager.GetObject("CutDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] CutEnabled {
            get {
                // CutButton.SetEnabledImage decodes this entry the same way as CutDisabled.
                object obj = ResourceManager.GetObject("CutEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] DeleteDisabled {
            get {
                object obj = ResourceManager.GetObject("DeleteDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] DeleteEnabled {
            get {
                object obj = ResourceManager.GetObject("DeleteEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeletePicture {
            get {
                object obj = ResourceManager.GetObject("DeletePicture", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ExportDisabled {
            get {
                object obj = ResourceManager.GetObject("ExportDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ExportEnabled {
            get {
                object obj = ResourceManager.GetObject("ExportEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap HueSaturationColourWheel {
            get {
                object obj = ResourceManager.GetObject("HueSaturationColourWheel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ImportDisabled {
            get {
                object obj = ResourceManager.GetObject("ImportDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ImportEnabled {
            get {
                object obj = ResourceManager.GetObject("ImportEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] LeftDisabled {
            get {
                object obj = ResourceManager.GetObject("LeftDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] LeftEnabled {
            get {
                object obj = ResourceManager.GetObject("LeftEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] NewDisabled {
            get {
                object obj = ResourceManager.GetObject("NewDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] NewEnabled {
            get {
                object obj = ResourceManager.GetObject("NewEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] OpenDisabled {
            get {
                object obj = ResourceManager.GetObject("OpenDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] OpenEnabled {
            get {
                object obj = ResourceManager.GetObject("OpenEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Padlock {
            get {
                object obj = ResourceManager.GetObject("Padlock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PasteDisabled {
            get {
                object obj = ResourceManager.GetObject("PasteDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PasteEnabled {
            get {
                object obj = ResourceManager.GetObject("PasteEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PauseDisabled {
            get {
                object obj = ResourceManager.GetObject("PauseDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PauseRecording {
            get {
                object obj = ResourceManager.GetObject("PauseRecording", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PlayDisabled {
            get {
                object obj = ResourceManager.GetObject("PlayDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PlayEnabled {
            get {
                object obj = ResourceManager.GetObject("PlayEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string Podcasting {
            get {
                // GetString returns null for a missing key and throws InvalidOperationException if
                // the entry under this name is not a string.
                return ResourceManager.GetString("Podcasting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon PodiumIcon {
            get {
                // Cast to Icon, so the entry must be stored as an icon rather than as a bitmap or
                // raw bytes.
                object obj = ResourceManager.GetObject("PodiumIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PrintDisabled {
            get {
                object obj = ResourceManager.GetObject("PrintDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PrintEnabled {
            get {
                object obj = ResourceManager.GetObject("PrintEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PromoteDisabled {
            get {
                object obj = ResourceManager.GetObject("PromoteDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PromoteEnabled {
            get {
                object obj = ResourceManager.GetObject("PromoteEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PublishLargeDisabled {
            get {
                object obj = ResourceManager.GetObject("PublishLargeDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PublishLargeEnabled {
            get {
                object obj = ResourceManager.GetObject("PublishLargeEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] PublishSmall {
            get {
                object obj = ResourceManager.GetObject("PublishSmall", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RecordDisabled {
            get {
                object obj = ResourceManager.GetObject("RecordDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RecordEnabled {
            get {
                object obj = ResourceManager.GetObject("RecordEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RecordingLeft {
            get {
                object obj = ResourceManager.GetObject("RecordingLeft", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RecordingRight {
            get {
                object obj = ResourceManager.GetObject("RecordingRight", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RedoDisabled {
            get {
                object obj = ResourceManager.GetObject("RedoDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RedoEnabled {
            get {
                object obj = ResourceManager.GetObject("RedoEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RehearsalLeft {
            get {
                object obj = ResourceManager.GetObject("RehearsalLeft", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RehearsalRight {
            get {
                object obj = ResourceManager.GetObject("RehearsalRight", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RightDisabled {
            get {
                object obj = ResourceManager.GetObject("RightDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] RightEnabled {
            get {
                object obj = ResourceManager.GetObject("RightEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] SaveDisabled {
            get {
                object obj = ResourceManager.GetObject("SaveDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] SaveDisabled1 {
            get {
                // This is a separate entry from SaveDisabled; each property reads only its own
                // key.
                object obj = ResourceManager.GetObject("SaveDisabled1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] SaveEnabled {
            get {
                object obj = ResourceManager.GetObject("SaveEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] SaveFileSchema {
            get {
                object obj = ResourceManager.GetObject("SaveFileSchema", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] StopDisabled {
            get {
                object obj = ResourceManager.GetObject("StopDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] StopEnabled {
            get {
                object obj = ResourceManager.GetObject("StopEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] StopRecording {
            get {
                object obj = ResourceManager.GetObject("StopRecording", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] TextBiggerDisabled {
            get {
                object obj = ResourceManager.GetObject("TextBiggerDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] TextBiggerEnabled {
            get {
                object obj = ResourceManager.GetObject("TextBiggerEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] TextSmallerDisabled {
            get {
                object obj = ResourceManager.GetObject("TextSmallerDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] TextSmallerEnabled {
            get {
                object obj = ResourceManager.GetObject("TextSmallerEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Tool_Factory_Podcasting_Lozenge {
            get {
                // The key keeps the underscores of the property name, so the two must change
                // together.
                object obj = ResourceManager.GetObject("Tool_Factory_Podcasting_Lozenge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon ToolFactoryIcon {
            get {
                object obj = ResourceManager.GetObject("ToolFactoryIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] UndoDisabled {
            get {
                object obj = ResourceManager.GetObject("UndoDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] UndoEnabled {
            get {
                object obj = ResourceManager.GetObject("UndoEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ZoomInDisabled {
            get {
                object obj = ResourceManager.GetObject("ZoomInDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ZoomInEnabled {
            get {
                object obj = ResourceManager.GetObject("ZoomInEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ZoomOutDisabled {
            get {
                object obj = ResourceManager.GetObject("ZoomOutDisabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ZoomOutEnabled {
            get {
                object obj = ResourceManager.GetObject("ZoomOutEnabled", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
