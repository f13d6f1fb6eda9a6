/*
 * Reads a group's JSON, sets its remote folder from the id, then queues a background download when
 * one is linked.
 */
using System;
using Assembly_CSharp;

[Serializable]
public class MTGroupDescriptor : MTDownloadableItem
{
    public string backgroundUrl;

    public new void LoadJson(dynamic data)
    {
        remote_path = Config.remote_folder + Config.folder_groups + "/" + data.id + "/";
        
        // The cast binds the call statically, because a base access cannot be dispatched
        // dynamically.
        base.LoadJson((object)data);
        backgroundUrl = data.links.background;
        
        if (backgroundUrl != null){
            items.Add(new Downloadable{
                remoteUrl = backgroundUrl,
                localUrl = remote_path + "background.jpg",
                fileSize = -1 
            });
        }
    }
}
