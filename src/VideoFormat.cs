/*
 * Parses a dynamic video-format description into a name, a priority, a list of compatible devices
 * and a download flag.
 */
using System.Collections.Generic;
using Assembly_CSharp;

internal class VideoFormat {
  public string Name;
  public int Priority;
  public List<string> Devices;
  public bool shouldDownload;

  public VideoFormat(dynamic data) {
    // Null data leaves every field at its default, including a null Devices list.
    if (data != null) {
      this.Name = (string) data.name;
      this.Priority = (int) data.priority;
      this.Devices = new List<string>();
      // In "logistic" mode every format is downloaded. Otherwise a format is downloaded only if
      // one of its compatible devices appears in Config.PreloadDeviceTypes.
      if (Config.global_mode == "logistic")
        this.shouldDownload = true;
      if (data.compatibleDevices != null) {
        foreach (dynamic compatibleDevice in data.compatibleDevices) {
          string str = (string) compatibleDevice;
          this.Devices.Add(str);
          if (!this.shouldDownload && Config.PreloadDeviceTypes.Contains(str))
            this.shouldDownload = true;
        }
      }
    }
  }
}
