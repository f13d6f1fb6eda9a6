/*
 * Serializable record of one file's remote and local locations, size and download state.
 */
using System;

[Serializable]
public class Downloadable {
    public string remoteUrl;
    public string localUrl;
    public bool IsDownloading;
    public int fileSize;
}
