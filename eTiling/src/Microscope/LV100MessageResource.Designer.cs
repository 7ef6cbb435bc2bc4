namespace eTiling.Microscope {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder という、ResGen
    // または Visual Studio のようなツールを使って自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class LV100MessageResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LV100MessageResource() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("eTiling.Microscope.LV100MessageResource", typeof(LV100MessageResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        
        /// <summary>
        ///   DIC に変更できません。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string CannotChangeIntoDIC {
            get {
                return ResourceManager.GetString("CannotChangeIntoDIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続できませんでした。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string CannotConnect {
            get {
                return ResourceManager.GetString("CannotConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   すでに他のアプリケーションが使用中です。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NikonLvIsLocked {
            get {
                return ResourceManager.GetString("NikonLvIsLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ミラーセーフティー・ロックがかかっている可能性があります。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NosepieceMoveError_SafetyLock {
            get {
                return ResourceManager.GetString("NosepieceMoveError_SafetyLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Z 軸退避中のため、レボルバは移動できません。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NosepieceMoveError_ZDeviceEscaping {
            get {
                return ResourceManager.GetString("NosepieceMoveError_ZDeviceEscaping", resourceCulture);
            }
        }
    }
}
