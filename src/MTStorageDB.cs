/*
 * Serializable map from file destinations to file entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MTStorageDB {
    private Dictionary<string, string> files = new Dictionary<string, string>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the destination is already present.
    /// </summary>
    public void Add(string file_destination, string file_entry) =>
        this.files.Add(file_destination, file_entry);
}
