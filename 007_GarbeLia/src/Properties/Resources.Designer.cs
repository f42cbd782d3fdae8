namespace GarbeLia.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GarbeLia.Properties.Resources", typeof(Resources).Assembly);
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
                resourceCulture = value;
            }
        }

        internal static string CancelString {
            get {
                return ResourceManager.GetString("CancelString", resourceCulture);
            }
        }

        internal static string ConnectString {
            get {
                return ResourceManager.GetString("ConnectString", resourceCulture);
            }
        }

        internal static string CreateFolderFailedString {
            get {
                return ResourceManager.GetString("CreateFolderFailedString", resourceCulture);
            }
        }

        internal static string DownloadComplete {
            get {
                return ResourceManager.GetString("DownloadComplete", resourceCulture);
            }
        }

        internal static string DownloadFailedString {
            get {
                return ResourceManager.GetString("DownloadFailedString", resourceCulture);
            }
        }

        internal static string DownloadString {
            get {
                return ResourceManager.GetString("DownloadString", resourceCulture);
            }
        }

        internal static string ExitString {
            get {
                return ResourceManager.GetString("ExitString", resourceCulture);
            }
        }

        internal static string FailedString {
            get {
                return ResourceManager.GetString("FailedString", resourceCulture);
            }
        }

        internal static string FilesString {
            get {
                return ResourceManager.GetString("FilesString", resourceCulture);
            }
        }

        internal static string FileString {
            get {
                return ResourceManager.GetString("FileString", resourceCulture);
            }
        }

        internal static string FoldersString {
            get {
                return ResourceManager.GetString("FoldersString", resourceCulture);
            }
        }

        internal static string FromSelectedFolderString {
            get {
                return ResourceManager.GetString("FromSelectedFolderString", resourceCulture);
            }
        }

        internal static string InvalidathString {
            get {
                return ResourceManager.GetString("InvalidathString", resourceCulture);
            }
        }

        internal static string LogOffString {
            get {
                return ResourceManager.GetString("LogOffString", resourceCulture);
            }
        }

        internal static string NameString {
            get {
                return ResourceManager.GetString("NameString", resourceCulture);
            }
        }

        internal static string NewFolderString {
            get {
                return ResourceManager.GetString("NewFolderString", resourceCulture);
            }
        }

        internal static string NoFileSelectedString {
            get {
                return ResourceManager.GetString("NoFileSelectedString", resourceCulture);
            }
        }

        internal static string OkString {
            get {
                return ResourceManager.GetString("OkString", resourceCulture);
            }
        }

        internal static string PleaseWaitString {
            get {
                return ResourceManager.GetString("PleaseWaitString", resourceCulture);
            }
        }

        internal static string SelectedFileString {
            get {
                return ResourceManager.GetString("SelectedFileString", resourceCulture);
            }
        }

        internal static string SelectedFolderString {
            get {
                return ResourceManager.GetString("SelectedFolderString", resourceCulture);
            }
        }

        internal static string ToSelectedFolderString {
            get {
                return ResourceManager.GetString("ToSelectedFolderString", resourceCulture);
            }
        }

        internal static string UploadCompleteString {
            get {
                return ResourceManager.GetString("UploadCompleteString", resourceCulture);
            }
        }

        internal static string UploadFailedString {
            get {
                return ResourceManager.GetString("UploadFailedString", resourceCulture);
            }
        }

        internal static string UploadString {
            get {
                return ResourceManager.GetString("UploadString", resourceCulture);
            }
        }
    }
}
