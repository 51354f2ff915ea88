namespace AnimeSynth.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AnimeSynth.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static byte[] Ahsample1_64bits {
            get {
                object obj = ResourceManager.GetObject("Ahsample1_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] Ahsample2_64bits {
            get {
                object obj = ResourceManager.GetObject("Ahsample2_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] Ahsample3_64bits {
            get {
                object obj = ResourceManager.GetObject("Ahsample3_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] block_sample_001 {
            get {
                object obj = ResourceManager.GetObject("block_sample_001", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] brass_cycle {
            get {
                object obj = ResourceManager.GetObject("brass_cycle", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] brass_sample {
            get {
                object obj = ResourceManager.GetObject("brass_sample", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] cat_cycle_1 {
            get {
                object obj = ResourceManager.GetObject("cat_cycle_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] cat_cycle_2 {
            get {
                object obj = ResourceManager.GetObject("cat_cycle_2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] cat_cycle_3 {
            get {
                object obj = ResourceManager.GetObject("cat_cycle_3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] Ihsample1_64bits {
            get {
                object obj = ResourceManager.GetObject("Ihsample1_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] Ihsample2_64bits {
            get {
                object obj = ResourceManager.GetObject("Ihsample2_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] Ihsample3_64bits {
            get {
                object obj = ResourceManager.GetObject("Ihsample3_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] monkey_cycle_1 {
            get {
                object obj = ResourceManager.GetObject("monkey_cycle_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] monkey_cycle_2 {
            get {
                object obj = ResourceManager.GetObject("monkey_cycle_2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] monkey_cycle_3 {
            get {
                object obj = ResourceManager.GetObject("monkey_cycle_3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] ohsample1_64bits {
            get {
                object obj = ResourceManager.GetObject("ohsample1_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] ohsample2_64bits {
            get {
                object obj = ResourceManager.GetObject("ohsample2_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] ohsample3_64bits {
            get {
                object obj = ResourceManager.GetObject("ohsample3_64bits", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] punch_sample_001 {
            get {
                object obj = ResourceManager.GetObject("punch_sample_001", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] punch_sample_002 {
            get {
                object obj = ResourceManager.GetObject("punch_sample_002", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] punch_sample_003 {
            get {
                object obj = ResourceManager.GetObject("punch_sample_003", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] punch_sample_004 {
            get {
                object obj = ResourceManager.GetObject("punch_sample_004", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
