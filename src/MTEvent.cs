/*
 * Serializable string-to-string map of named event entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MTEvent {
    public Dictionary<string, string> entries = new Dictionary<string, string>();

    /// <summary>
    /// The indexer overwrites an existing key instead of throwing.
    /// </summary>
    public void AddEntry(string key, string entry) => this.entries[key] = entry;
}
