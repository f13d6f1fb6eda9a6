/*
 * Builds one downloadable entry from a dynamic JSON record: LoadJson copies its fields and lists
 * the video and subtitle files as Downloadable items whose local paths start with remote_path.
 * ShouldForceCopy then compares lastUpdated and a hash of the groups list against another
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Assembly_CSharp;

[Serializable]
public class MTDownloadableItem
{
	[OnSerializing]
	internal void OnSerializingMethod(StreamingContext context)
	{
	}

	public bool LoadJson(dynamic data)
	{
		id = data.id;
		name = Program.html_decode((string)data.name);
		DateTime ParsedLastUpdated = DateTime.ParseExact((string)data.lastUpdated, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		// The parse format has no fractional seconds, so each "ff" prints "00" and the result
		// always ends in "+00:00".
		this.lastUpdated = ParsedLastUpdated.ToString("yyyy-MM-ddTHH\\:mm\\:ss+ff:ff");
		hash = data.hash;

		// remote_path is not set here and is not serialized, so it must be assigned before
		// LoadJson; if it is null, the local paths are just the bare file names.
		downloadedThumbnailRelativePath = remote_path + "thumb.jpg";
		thumbnailUrl = data.links.thumbnail;
		if (data.displayOrder != null)
			displayOrder = (int)data.displayOrder;
		groups = new List<(int, int)>();
		if (data.groups != null)
		{
			for (int i = 0; i < data.groups.Count; i++)
			{
				if (data.groups[i].displayOrder != null)
				{
					groups.Add((data.groups[i].id, data.groups[i].displayOrder));
				}
				else
				{
					// A group with no displayOrder is stored with order 0.
					groups.Add((data.groups[i].id, 0));
				}
			}
		}

		items = new List<Downloadable>();
		if (data.links.video != null)
		{
			Downloadable MainVideoDownloadable = new Downloadable
			{
				remoteUrl = data.links.video,
				localUrl = remote_path + "video.mp4",
				fileSize = data.fileSize
			};
			items.Add(MainVideoDownloadable);

			if (data.links.subtitles != null)
			{
				foreach (var subtitle in data.links.subtitles)
				{
					string subtitleName = (string)subtitle.Name;
					// The name becomes part of a local file name, so subtitles with an empty name
					// or with characters that are invalid in file names are skipped.
					if (string.IsNullOrEmpty(subtitleName) || subtitleName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
						continue;
					Downloadable subtitleDownloadable = new Downloadable
					{
						remoteUrl = subtitle.Value,
						localUrl = remote_path + "sub_" + subtitleName + ".srt",
						fileSize = -1
					};
					items.Add(subtitleDownloadable);
				}
			}
		}

		if (data.accessCode != null)
			accessCode = data.accessCode;

		return true;
	}

	protected static List<MTDownloadableItem> DownloadableItems = new List<MTDownloadableItem>();
	public int id;
	public string name;
	public string lastUpdated;
	public string hash;
	public string downloadedThumbnailRelativePath;
	public string thumbnailUrl;
	public int displayOrder = 0;
	protected List<Downloadable> items;
	public bool hiddenInMenu;
	public static List<string> availableSubtitlesLanguages = new List<string>();
	public List<(int, int)> groups;
	public bool ShouldForceCopy(MTDownloadableItem item)
	{
		// Returns true when there is no other item or when its timestamp or groups hash differs
		// from this one.
		if (item == null || item.lastUpdated != this.lastUpdated || item.groupsHash() != this.groupsHash())
			return true;
		return false;
	}
	private string groupsHash()
    {
        try
        {
			return Program.sha256_hash(JsonConvert.SerializeObject(groups));
        }
		catch
        {
			// If serialization throws, the hash comes from the current time, so the method still
			// returns a value instead of passing on the exception.
			return Program.sha256_hash(DateTime.Now.ToString());
        }
    }
	[NonSerialized]
	protected string remote_path;
	public string accessCode = "";
}
