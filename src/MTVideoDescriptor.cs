using System;
using System.Collections.Generic;
using Assembly_CSharp;

[Serializable]
public class MTVideoDescriptor : MTDownloadableItem
{
    Dictionary<string, Downloadable> subtitles;

    [NonSerialized]
    public string videoUrl;
    [NonSerialized]
    public string videoPath;
    [NonSerialized]
    public long videoSize;

    bool isAlwaysVisible;

    public void LoadJson(dynamic data)
    {
        subtitles = new Dictionary<string, Downloadable>();

        // Built before the subtitle loop because each subtitle's local path is derived from it,
        // e.g. the remote folder, then the video folder, then "/" + id + "/".
        remote_path = Config.remote_folder + Config.folder_videos + "/" + data.id + "/";

        if(data.links.subtitles != null)
        {
            foreach (dynamic subData in data.links.subtitles)
            {
                Downloadable subtitle = new Downloadable()
                {
                    remoteUrl = subData.Value,
                    localUrl = remote_path + "sub_" + subData.Name + ".srt",
                    fileSize = -1
                };

                // Add throws on a repeated subtitle name, so duplicate keys in the JSON abort
                // loading.
                subtitles.Add(subData.Name, subtitle);
            }
        }

        // A missing flag defaults to false.
        if (data.isAlwaysVisible != null)
        {
            isAlwaysVisible = data.isAlwaysVisible;
        }
        else
        {
            isAlwaysVisible = false;
        }

        // Base loading runs last, after subtitles and visibility are set.
        base.LoadJson((object)data);
    }
}
