namespace PDPairingTool.Properties
{
    /// <summary>
    /// Strongly typed access to the tool's strings and pictures in Resources.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PDPairingTool.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string IDS_MESS_APP_NAME
        {
            get
            {
                return ResourceManager.GetString("IDS_MESS_APP_NAME", resourceCulture);
            }
        }

        internal static string IDS_MESS_ERR_PAIRING_FAIL
        {
            get
            {
                return ResourceManager.GetString("IDS_MESS_ERR_PAIRING_FAIL", resourceCulture);
            }
        }

        internal static string IDS_MESS_ERR_STOP_PAIRING
        {
            get
            {
                return ResourceManager.GetString("IDS_MESS_ERR_STOP_PAIRING", resourceCulture);
            }
        }

        internal static string IDS_MESS_ERR_UNKNOWN_RESULT
        {
            get
            {
                return ResourceManager.GetString("IDS_MESS_ERR_UNKNOWN_RESULT", resourceCulture);
            }
        }

        internal static string IDS_MESS_INF_PAIRING_SUCCESS
        {
            get
            {
                return ResourceManager.GetString("IDS_MESS_INF_PAIRING_SUCCESS", resourceCulture);
            }
        }

        internal static string IDS_MESS_TOOLTIP_PB1
        {
            get
            {
                return ResourceManager.GetString("IDS_MESS_TOOLTIP_PB1", resourceCulture);
            }
        }

        internal static string IDS_MESS_TOOLTIP_PB2
        {
            get
            {
                return ResourceManager.GetString("IDS_MESS_TOOLTIP_PB2", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap PB1Pairing
        {
            get
            {
                object obj = ResourceManager.GetObject("PB1Pairing", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap PB2Pairing
        {
            get
            {
                object obj = ResourceManager.GetObject("PB2Pairing", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
