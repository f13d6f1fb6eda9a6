/*
 * Gates the device update behind an OS version check for the "Pico_G2_4K" device type. Other
 * types, and versions not below "4.0", go straight to the UpdateDevice("", true) overload. Older
 * versions first disable the action buttons and show a modal picoVersionBox. The update goes ahead
 * only if the dialog's isOk is set; otherwise RefreshButtons(false) runs.
 */
using System;
using System.Windows.Forms;
using SharpAdbClient;
using System.Timers;
using System.Security.Principal;
using System.Security.Policy;
using System.Security.AccessControl;
using System.Net.NetworkInformation;
using System.Net.Http;
using Microsoft.Extensions.Logging.Abstractions;
using System.IO.Compression;
using Loader360;

namespace Assembly_CSharp
{
    public partial class DeviceControl : UserControl
    {
        public void UpdateDevice() {
            if (this.m360Device.type == "Pico_G2_4K")
            {
                Log("Version is " + this.m360Device.get_os_version());
                // The OS version is read once for the log and again here for the comparison
                // against "4.0".
                if (new VersionNumber(this.m360Device.get_os_version(), '.') < new VersionNumber("4.0", '.'))
                {
                    picoVersionBox picoVersionBox = new picoVersionBox();
                    // All eight action buttons are switched off before the dialog, so they stay
                    // unusable until the user's answer decides between updating and refreshing.
                    SetButton("link", false);
                    SetButton("unlink", false);
                    SetButton("install", false);
                    SetButton("uninstall", false);
                    SetButton("update", false);
                    SetButton("reset", false);
                    SetButton("kiosk", false);
                    SetButton("unkiosk", false);
                    // ShowDialog blocks until the dialog closes, so isOk is read only after the
                    // user has answered.
                    picoVersionBox.ShowDialog();
                    Log("Version Form " + picoVersionBox.isOk.ToString());
                    if (picoVersionBox.isOk)
                        UpdateDevice("", true);
                    else
                        RefreshButtons(false);
                }
                else
                    UpdateDevice("", true);
            }
            else
                UpdateDevice("", true);
            
        }
    }
}
